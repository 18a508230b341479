/*
 * Scrolls a view at a speed that drops to zero while the object is pressed and otherwise moves
 * toward speedVec. The view moves only while speed.y is above zero.
 */
using UnityEngine;

public class ScrollCreditsAnim : MonoBehaviour
{
	public GameObject container;
	public UIScrollView scrollView;
	public UIDragScrollView dragScroll;

	public Vector3 speedVec = new Vector3(0, -1f, 0);
	private Vector3 speed = Vector3.zero;

	private bool isDown = false;

	public void Lunch()
	{

	}

	void Update()
	{
		if(isDown)
		{
			speed.y = 0f;
		}
		else
		{
			if(speed.y < speedVec.y)
			{

				if(speed.y < speedVec.y + 0.001f)
				{
					speed = speedVec;
				}

				speed = Vector3.Lerp(speed, speedVec, Time.deltaTime);
			}
		}


		if(speed.y > 0f)
		{
			scrollView.MoveAbsolute(speed * Time.deltaTime);
		}
	}

	/// <summary>
	/// NGUI sends OnPress when the collider is pressed or released. The state is stored for Update.
	/// </summary>
	private void OnPress(bool isDown)
	{
		this.isDown = isDown;
	}
}
