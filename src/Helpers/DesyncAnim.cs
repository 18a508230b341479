/*
 * Starts the named Animator state on layer 0 at a random normalized time, so copies of one
 * animation run out of step.
 */
using UnityEngine;

public class DesyncAnim : MonoBehaviour
{
	public string animName;
	Animator anim;
	public bool onEnable = false;
	public bool onStart = true;

	// Use this for initialization
	void Start ()
	{
		if (onStart) 
		{
			Desync ();
		}
	}

	void OnEnable ()
	{
		if (onEnable)
		{
			Desync ();
		}
	}


	public void Desync ()
	{
		if (!anim) 
		{
			anim = GetComponent <Animator>();
		}

		if (anim)
		{
			anim.Play (animName, 0, Random.value);
		}
	}
}
