/*
 * Gives each subclass a lazily found single Instance. On first use it takes the first T in the
 * scene and logs an error if there are more. If there are none, it makes a new GameObject carrying
 * T. Later reads return the cached object.
 */
using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : Component 
{
    protected static T _instance;
    public static T Instance
    {
        get
        {
            // Unity's null check is also true for a destroyed object, so a destroyed instance is
            // looked up again.
            if (_instance == null)
            {
                T[] objects = FindObjectsOfType(typeof(T)) as T[];
                if (objects.Length > 0) 
					_instance = objects[0]; 

				if (objects.Length > 1) 
					Debug.LogError("There is more than one " + typeof(T).Name + " in the scene."); 
                
                if (_instance == null)
                {
                    GameObject go = new GameObject();
                    T newcomponent = go.AddComponent<T>();
                    go.name = typeof(T).Name;
                    _instance = newcomponent;
                }
            }
            return _instance;
        }
    }
}
