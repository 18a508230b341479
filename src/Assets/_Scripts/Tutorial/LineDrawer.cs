/*
 * Animates a tutorial guide. A line object with a trail travels through world-space waypoints
 * while a feather sprite follows the same points projected into UI-camera space; afterwards both
 * fade out and the run repeats. StartMove loads new waypoints, or reuses the current ones when
 * given null, then resets progress and starts Do_Move. Do_Move fades the feather in, walks each
 * segment at constant speed, fades out, runs onApproarched, waits, and calls StartMove(null), so
 * it loops until StopMoveFade or another StartMove replaces it. StopMoveFade stops the loop and
 * only fades out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LineDrawer : MonoBehaviour {

	public Camera camUI;
	public Camera cam;
	public TrailRenderer trail;
	public ParticleSystem ps;
	public Transform lineTransf;
	public Transform featherTransf;
	public UI2DSprite featherSptite;
	public List<Vector3> wayPoints = new List<Vector3>();
	/// <summary>
	/// Parallel to wayPoints: entry i is wayPoints[i] projected to the screen by cam, back to world
	/// by camUI, with z set to 0.
	/// </summary>
	public List<Vector3> featherWaypoints = new List<Vector3>();
	/// <summary>
	/// Index of the current segment's start point; the segment runs from curIndex to curIndex + 1.
	/// </summary>
	public int curIndex;
	
	public float speed = 2f;
	public float fadeSpeed = 1f;
	
	/// <summary>
	/// Length of the current segment and the progress along it, in world units; their ratio is the
	/// interpolation fraction.
	/// </summary>
	private float distance;
	private float distanceCovered;
	
	public float repeatTime;
	public string sortingLayer = "SL_Score";
	/// <summary>
	/// When set, projections are recomputed every frame so the feather stays over the world path
	/// even if either camera moves.
	/// </summary>
	public bool keepGameToUIPos;
	[NonSerialized]
	public bool isFinished;
	
	/// <summary>
	/// Run after each pass has faded out. NGUI removes delegates marked oneShot after they run, so
	/// by default they fire on the first pass only.
	/// </summary>
	public List<EventDelegate> onApproarched = new List<EventDelegate>();


	IEnumerator Do_Move () 
	{
		// A trail time of 0 keeps no trail points, which hides the trail while the feather fades
		// in.
		trail.time = 0;
		if (wayPoints.Count <= 1) yield break;

		var worldPos = wayPoints[0];

		// Feather to be active;
		while (true)
		{
			// Alpha rises by fadeSpeed per second; with fadeSpeed 1 the fade-in takes one second.
			featherSptite.alpha += fadeSpeed * Time.deltaTime;
			if (featherSptite.alpha >= 1f)
			{
				featherSptite.alpha = 1f;
				break;
			}
			if (keepGameToUIPos)
			{
				var screenPos = cam.WorldToScreenPoint(worldPos);
				screenPos = camUI.ScreenToWorldPoint(screenPos);
				screenPos.z = 0;
				featherTransf.position = screenPos;
			}
			yield return null;
		}

		isFinished = false;

		float time = 0f;
		        
		distance = Vector3.Distance(wayPoints[curIndex], wayPoints[curIndex + 1]);
		trail.time = 100f;
		
		// sharedMaterial is changed, so the alpha affects every renderer using that material. It
		// is reset to 1 because the previous fade left it at 0.
		var col = trail.sharedMaterial.color;
		col.a = 1f;
		trail.sharedMaterial.color = col; 

		Quaternion rotR = Quaternion.Euler(0f,0f,-15f);
		Quaternion rotL = Quaternion.Euler(0f,0f,15f);
		Vector3 prevPos = featherTransf.position;

		if (ps)
		{
			ps.Play();
		}

		while(true)
		{
			// For example, with speed 2 and a segment of length 2, each segment takes one second,
			// and at distanceCovered 0.5 the fraction is 0.25.
			time = distanceCovered/distance;
			time = Mathf.Min(time,1);

			lineTransf.position = Vector3.Lerp(wayPoints[curIndex],wayPoints[curIndex+1],time);
			
			if (keepGameToUIPos)
			{
				for (int i = 0; i < wayPoints.Count; i++)
				{
					var screenPos = wayPoints[i];
					screenPos = cam.WorldToScreenPoint(screenPos);
					screenPos = camUI.ScreenToWorldPoint(screenPos);
					screenPos.z = 0;
					featherWaypoints[i] = (screenPos);
				}
			}
			featherTransf.position = Vector3.Lerp(featherWaypoints[curIndex],featherWaypoints[curIndex+1],time);

			// The sum of x and y movement picks the tilt: a positive sum eases toward -15°, a
			// negative sum toward +15°, and a sum near zero eases back to upright.
			var diff = featherTransf.position - prevPos;
			if (diff.x + diff.y > 0.001f)
			{
				featherTransf.localRotation = Quaternion.Slerp(featherTransf.localRotation, rotR, Time.deltaTime * 2f);
			}
			else if (diff.x + diff.y < -0.001f)
			{
				featherTransf.localRotation = Quaternion.Slerp(featherTransf.localRotation, rotL, Time.deltaTime * 2f);
			}
			else
			{
				featherTransf.localRotation = Quaternion.Slerp(featherTransf.localRotation, Quaternion.identity, Time.deltaTime * 2f);
			}

			prevPos = featherTransf.position;
			
			// Any overshoot past the end of the segment is dropped. With 3 waypoints, segments 0
			// and 1 run, then curIndex becomes 2, which is at least Count - 1, so the loop ends.
			if(time >= 1 )
			{
				curIndex++;
				
				distanceCovered = 0;
					
				if(curIndex >= wayPoints.Count - 1) break;

				distance = Vector3.Distance(wayPoints[curIndex] ,wayPoints[curIndex+1]);
			}
			
			yield return null;
			// Progress is added after the yield, so the first frame of a pass is drawn exactly at
			// the start point.
			distanceCovered += speed * Time.deltaTime;
		}

		isFinished = true;

		if (ps)
		{
			ps.Stop();
		}

		col = trail.sharedMaterial.color;
		// The feather is kept over the line's final world position while both alphas fall; the
		// loop ends only when both reach 0.
		worldPos = lineTransf.position;
		while (true)
		{
			if (col.a > 0f)
			{
				col.a -= Time.deltaTime * fadeSpeed;
				col.a = Mathf.Clamp01(col.a);
				trail.sharedMaterial.color = col;
			}
			if (featherSptite.alpha > 0f)
			{
				featherSptite.alpha -= fadeSpeed * Time.deltaTime;
			}
			if (col.a <= 0f && featherSptite.alpha <= 0f)
			{
				featherSptite.alpha = 0f;
				break;
			}
			if (keepGameToUIPos)
			{
				var screenPos = cam.WorldToScreenPoint(worldPos);
				screenPos = camUI.ScreenToWorldPoint(screenPos);
				screenPos.z = 0;
				featherTransf.position = screenPos;
			}
			yield return null;
		}

		EventDelegate.Execute(onApproarched);
		
		// After the optional pause the trail is cleared, and after a further 0.1 s StartMove(null)
		// replays the same waypoints.
		if(repeatTime > 0) yield return new WaitForSeconds(repeatTime);
		
		trail.time = 0;
		yield return new WaitForSeconds(0.1f);
		StartMove(null);
	}


	/// <summary>
	/// With null or fewer than two positions, the stored waypoints are kept. featherWaypoints[0] is
	/// still read below, so an earlier call with at least two positions is required.
	/// </summary>
	public void StartMove(List<Vector3> positions)
	{
		if (positions != null && positions.Count > 1)
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			wayPoints.Clear();
			featherWaypoints.Clear();
			wayPoints.AddRange(positions);
			if (!camUI)
			{
				camUI = UICamera.mainCamera; // hardcode for both UICameras in different scenes
			}
			if (!cam)
			{
				cam = Camera.main;
			}
			for (int i = 0; i < wayPoints.Count; i++)
			{
				var screenPos = wayPoints[i];
				screenPos = cam.WorldToScreenPoint(screenPos);
				screenPos = camUI.ScreenToWorldPoint(screenPos);
				screenPos.z = 0;
				featherWaypoints.Add(screenPos);
			}
			trail.sortingLayerName = sortingLayer;
		}
		featherTransf.gameObject.SetActive(true);
		featherSptite.alpha = 0f;
		featherTransf.position = featherWaypoints[0];
		featherTransf.localRotation = Quaternion.identity;

		curIndex = 0;
		distanceCovered = 0;
		// Stops any running Do_Move or Do_StopMoveFade before the new pass starts.
		StopAllCoroutines();
		StartCoroutine("Do_Move");
	}

	/// <summary>
	/// Unlike the end of Do_Move, this neither runs onApproarched nor restarts the loop; particles
	/// stop at once.
	/// </summary>
	public void StopMoveFade()
	{
		StopAllCoroutines();
		StartCoroutine("Do_StopMoveFade");
		if (ps)
		{
			ps.Stop();
		}
	}

	public IEnumerator Do_StopMoveFade()
	{
		// Same fade as the end of Do_Move, but without repositioning the feather; the trail is
		// cleared afterwards.
		var col = trail.sharedMaterial.color;
		while (true)
		{
			if (col.a > 0f)
			{
				col.a -= Time.deltaTime * fadeSpeed;
				col.a = Mathf.Clamp01(col.a);
				trail.sharedMaterial.color = col;
			}
			if (featherSptite.alpha > 0f)
			{
				featherSptite.alpha -= fadeSpeed * Time.deltaTime;
			}
			if (col.a <= 0f && featherSptite.alpha <= 0f)
			{
				featherSptite.alpha = 0f;
				break;
			}
			yield return null;
		}

		trail.time = 0;
	}

	public void AddOnApproachedEvent(Action action, bool oneShot = true)
	{
		var ev = new EventDelegate(action.Invoke);
		ev.oneShot = oneShot;
		onApproarched.Add(ev);
	}
}
