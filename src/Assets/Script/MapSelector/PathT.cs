/*
 * Turns this object's children into a walk path: Awake stores each child's local position offset
 * by this object's own localPosition, in child order, and the editor draws the path while the
 * object is selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathT : MonoBehaviour
{
	public List<Vector3> PointsArry = new List<Vector3>();

	void Awake()
	{
		for (int i=0; i<transform.childCount; i++) {
			PointsArry.Add(transform.GetChild(i).localPosition + transform.localPosition);
		}
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		for (int i=0; i<(transform.childCount-1); i++) {
			Gizmos.DrawLine(transform.GetChild(i).position, transform.GetChild(i+1).position);
		}

		Gizmos.color = Color.blue;
		for (int i=0; i<transform.childCount; i++) {
			Gizmos.DrawSphere(transform.GetChild(i).position, 0.02f);
		}
	}

}
