/*
 * Holds a file name and a key, P by default; Start is empty.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour 
{
	public string filename = "Screenshot";
	public KeyCode key = KeyCode.P;
	
	void Start () 
	{
	
	}
}
