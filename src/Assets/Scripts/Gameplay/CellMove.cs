/*
 * Moves its object along a copied list of points at a fixed speed. Each Update covers as far as
 * that frame's step allows, across several points if needed. Reaching a point fires
 * OnMovePointAction, and reaching the end fires OnEndMoveAction. When the move finishes or is
 * stopped, the component stops the footstep particles and destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CellMove : MonoBehaviour
{
	public Action<Vector3, float> OnEndMoveAction;
	public Action<Vector3> OnMovePointAction;

	private List<Vector3> points = new List<Vector3>();
	private int pointIndex;
	private float speed;
	private Transform footSteps;

	public void Init(List<Vector3> movePoints, float moveSpeed, Transform footStepsTrans)
	{
		points = new List<Vector3>(movePoints);
		pointIndex = 0;
		speed = moveSpeed;
		footSteps = footStepsTrans;
		if (footSteps)
		{
			footSteps.gameObject.SetActive(true);
			ParticleSystem ps = footSteps.GetComponentInChildren<ParticleSystem>();
			if (ps)
			{
				ps.Play();
			}
		}
		enabled = true;
	}

	private void Update()
	{
		float step = speed * Time.deltaTime;
		// Leftover step carries on to the next point; for example, a step of 5 with 2 left to a
		// point reaches it and then moves 3 toward the next one.
		while (pointIndex < points.Count)
		{
			Vector3 target = points[pointIndex];
			target.z = transform.position.z;
			Vector3 dir = target - transform.position;
			float dist = dir.magnitude;
			if (dist > step)
			{
				transform.position += dir / dist * step;
				if (footSteps)
				{
					footSteps.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f);
				}
				return;
			}
			step -= dist;
			transform.position = target;
			pointIndex++;
			if (OnMovePointAction != null)
			{
				OnMovePointAction(target);
			}
			// A point callback may call StopForce, which disables the component; in that case no
			// end callback runs.
			if (!enabled)
			{
				return;
			}
		}
		Vector3 endPos = transform.position;
		finish();
		if (OnEndMoveAction != null)
		{
			OnEndMoveAction(endPos, 1f);
		}
	}

	public void StopForce()
	{
		finish();
	}

	private void finish()
	{
		if (footSteps)
		{
			ParticleSystem ps = footSteps.GetComponentInChildren<ParticleSystem>();
			if (ps)
			{
				ps.Stop(true);
			}
		}
		enabled = false;
		Destroy(this);
	}
}
