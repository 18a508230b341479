/*
 * Sets the transform's scale on the chosen axes to a value picked by screen aspect ratio. The
 * value is either interpolated between the 16:9 and 4:3 values or, with use_4_3_only, the 4:3
 * value scaled by aspect; unchosen axes keep their current scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectScale : MonoBehaviour
{
	public bool scaleX = true;
	public bool scaleY = true;
	public bool scaleZ;
	public bool updateOnStart = true;
	public float scale_16_9 = 1f;
	public float scale_4_3 = 1f;
	public bool use_4_3_only;

	void Start ()
	{
		if (updateOnStart) 
		{
			UpdateScale ();
		}
	}

	public void UpdateScale ()
	{
		float targetValue = 1f;
		if (use_4_3_only) 
		{
			targetValue = Helpers.LerpValuesByAspects_4_3 (scale_4_3);
		}
		else
		{
			targetValue = Helpers.LerpValuesByAspects (scale_16_9, scale_4_3);
		}
		Vector3 localScale = this.transform.localScale;
		this.transform.localScale = new Vector3 (scaleX ? targetValue : localScale.x, scaleY ? targetValue : localScale.y, scaleZ ? targetValue : localScale.z);
	}
}
