/*
 * Shakes the object this is attached to around the world origin. StartShake sets strength and
 * length from a level; Update then eases the position toward a new random target every 0.05
 * seconds while time remains, and afterwards eases back to the origin and snaps there.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour 
{

	private enum STATE
	{
		INVALID = 0,
		INPROGRESS = 1,
		ENDING = 2
	};
	private float duration = 0.35f;
	private float speed = 20f;

	private STATE state;
	Vector3 toFallow = Vector3.zero;
	private bool shake;
	private float timer;
	private float len;
	private int index;

	void Awake()
	{
		timer = 0;
		duration = 0;
	}

	void Update () {
		if (!shake)
			return;

		timer -= Time.deltaTime;
		duration -= Time.deltaTime;

		if (duration > 0)
		{
			var f = Vector3.Lerp(transform.position, toFallow, Time.deltaTime * speed);
			transform.position = f;
			if (timer <= 0)
			{
				nextDraw();
			}
		}
		else if (duration <= 0.0f && state == STATE.INPROGRESS)
		{
			state = STATE.ENDING;
		}
		else if (state == STATE.ENDING)
		{
			var f = Vector3.Lerp(transform.position, Vector3.zero, Time.deltaTime * speed);
			transform.position = f;
			// Snaps home once within about 0.03 units of the origin, because the easing alone
			// would only approach zero.
			if (f.sqrMagnitude <= 0.001f)
			{
				state = STATE.INVALID;
				transform.position = Vector3.zero;
			}
		}
	}

	void nextDraw()
	{
		timer += 0.05f;
		float x = 0;
		float y = 0;

		// The index cycles through four diagonal directions, with each axis offset between 80% and
		// 100% of len, so successive targets jump across the origin.
		if (index == 0)
		{
			x = Random.Range(-len, -len * 0.8f);
			y = Random.Range(len, len * 0.8f);
		}
		else if (index == 1)
		{
			x = Random.Range(len, len * 0.8f);
			y = Random.Range(-len, -len * 0.8f);
		}
		else if (index == 2)
		{
			x = Random.Range(len, len * 0.8f);
			y = Random.Range(len, len * 0.8f);
		}
		else if (index == 3)
		{
			x = Random.Range(-len, -len * 0.8f);
			y = Random.Range(-len, -len * 0.8f);
		}

		index++;
		if (index >= 4)
			index = 0;

		toFallow = new Vector3(x, y, 0);
	}

	public void StartShake(int level)
	{
		// Calls during an active shake are ignored, but a call during the ending phase restarts
		// the shake. Level 3, for example, gives 0.25 seconds, which is about five targets at
		// 0.05-second spacing.
		if (state == STATE.INPROGRESS)
		{
			return;
		}
		shake = true;
		timer = 0;
		if (level == 1)
		{
			len = 0.2f;
			duration = 0.2f;
			speed = 10;
		}
		else if (level == 2)
		{
			len = 0.4f;
			duration = 0.2f;
			speed = 12;
		}
		else if (level == 3)
		{
			len = 0.6f;
			duration = 0.25f;
			speed = 14;
		}
		else if (level == 4)
		{
			len = 0.8f;
			duration = 0.3f;
			speed = 16;
		}
		else if (level == 5)
		{
			len = 0.9f;
			duration = 0.325f;
			speed = 18;
		}

		// Picks the first target at once; a level outside 1 to 5 keeps the previous len, speed and
		// duration.
		nextDraw();
		state = STATE.INPROGRESS;
	}
}
