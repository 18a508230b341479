/*
 * Shows frames per second averaged over windows of at least a quarter second, carrying leftover
 * time into the next window.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	public UILabel Txt;
	int frameCount = 0;
	float dt = 0;
	[HideInInspector]
	public float fps;
	float updateRate = 4;  

	
	void Update (){
		frameCount++;
		dt += Time.deltaTime;
		if (dt > 1/updateRate)
		{
			fps = frameCount / dt;
			this.Txt.text = ((int)fps).ToString ();
			frameCount = 0;
			dt -= 1/updateRate;
		}
	}
}
