using UnityEngine;

public abstract class ASingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance = null;
	
	/// <summary>
	/// This singleton instance
	/// </summary>
	/// <value>The instance.</value>
	public static T Instance 
	{	    
		get    
		{						        
			// The search runs only while no instance is cached, including after the cached one was
			// destroyed.
			if (_instance == null)
			{
				// case scene has tagged singleton
				T[] skus = FindObjectsOfType (typeof(T)) as T[];
				
				if(skus.Length > 0)
				{
					_instance = skus[0];
					
					// Set to root GameObject and keep it as singleton
					DontDestroyOnLoad (_instance.gameObject);				
				}
				
				// There shoud be one tagged singleton per scene
				if(skus.Length > 1)
				{		
					// Starting at 1 keeps the copy chosen above and destroys every other one.
					for (int i = 1; i < skus.Length; i++) 
					{
						if(skus[i] != null)
						{
							DestroyImmediate(skus[i].gameObject);
						}
					}
				}
				
			}
			
			// if still haven't found -> instantiation
			if (_instance == null)
			{	
				// case there is a prefab -> use prefab
				T _go = Resources.Load<T> (typeof(T).Name);

				if (_go)
				{
					_instance = Instantiate (_go);
					
					// add to root object if not already done
					DontDestroyOnLoad (_instance.gameObject);	
				}
				else // -> create new instance
				{
					_go = new GameObject().AddComponent<T>();
					
					if (_go)
					{
						_instance = _go;
						_go.name = _instance.GetType().FullName;
						
						 // Make instance persistent.
						DontDestroyOnLoad (_instance.gameObject);
					}
				}
			}

			return _instance;
		}
	}

	protected virtual void Awake ()
	{

		// Reading Instance here may run the lookup itself. Any copy that is not the chosen one
		// loses its whole GameObject.
		if (this != Instance && this != null)
		{
			DestroyImmediate (this.gameObject);
		}

	}
}
