using UnityEngine;

public class PortalBeh : MonoBehaviour 
{

	private float timeCnt;
	private bool update;

	public SpriteRenderer Spr;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!update)
			return;

		timeCnt += Time.deltaTime;
		var c = Spr.color;
		// Alpha falls from 1 to 0 as timeCnt reaches one second; Lerp clamps, so it then stays
		// transparent.
		c.a = Mathf.Lerp(1, 0, timeCnt);
		Spr.color = c;
	}

	public void StartClose()
	{
		update = true;
		var c = Spr.color;
		c.a = 1;
		Spr.color = c;
	}
}
