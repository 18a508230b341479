// Stands in for NGUI's SpringPanel: eases an object's local position to a target over the frames, then stops.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		// Unlike NGUI, no panel clip offset shifts with the move.
		Vector3 p = Vector3.Lerp(transform.localPosition, target, strength * Time.deltaTime);
		if ((p - target).sqrMagnitude < 0.01f)
		{
			p = target;
			enabled = false;
		}
		transform.localPosition = p;
	}
}
