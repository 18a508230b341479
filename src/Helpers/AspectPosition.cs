using UnityEngine;

[ExecuteInEditMode]
public class AspectPosition : MonoBehaviour
{
	public Vector3 position_16_9;
	public Vector3 position_4_3;
	public bool updateOnStart = true;
	public bool useWorldPosition;

	public bool wasInit;

	void Start ()
	{
		if (updateOnStart) 
		{
			UpdatePosition ();
		}
	}

	public void UpdatePosition ()
	{
		Vector3 targetPosition = Helpers.LerpVectorByAspects (position_16_9, position_4_3);
		if (useWorldPosition) 
		{
			this.transform.position = targetPosition;
		}
		else
		{
			this.transform.localPosition = targetPosition;
		}
	}
	#if UNITY_EDITOR
	[ContextMenu ("Set 16x9 to cur pos")]
	void Set_16_9_ToCurPos ()
	{
		if (useWorldPosition) 
		{
			position_16_9 = this.transform.position;
		}
		else
		{
			position_16_9 = this.transform.localPosition;
		}
	}
	[ContextMenu ("Set 4x3 to cur pos")]
	void Set_4_3_ToCurPos ()
	{
		if (useWorldPosition) 
		{
			position_4_3 = this.transform.position;
		}
		else
		{
			position_4_3 = this.transform.localPosition;
		}
	}
	#endif
}
