using UnityEngine;


public class DestroyTime : MonoBehaviour {
	
	public float afterTime;
	private float dt = 0;

    // Use this for initialization
	void Start () {
	
	
	}
	
	// Update is called once per frame
	void Update () {
		
		dt += Time.deltaTime;
		
		// An afterTime of zero or less destroys the object on its first Update.
		if (dt >=afterTime){
			DestroyImmediate(this.gameObject);	
		}
		
	}
	

}
