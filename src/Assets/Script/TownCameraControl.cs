/*
 * Moves and zooms the town view with an eased 0.6-second tween, clamping the visible area to the
 * rectangle between pointLeftBottom and pointRightTop. Position is read from and written to this
 * object's transform, while zoom is set on Camera.main. Each new move, ZoomOut or reset stops all
 * running coroutines, so only the latest request runs and a replaced move never calls its
 * onFinish.
 */
using System;
using System.Collections;
using UnityEngine;

public class TownCameraControl : MonoBehaviourSingleton<TownCameraControl>
{
	public Transform pointLeftBottom;
	public Transform pointRightTop;
	public bool test;
	public float CameraSizeIPHONE = 1.8f;
	public float CameraSizeIPAD = 1.98f;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// In test mode, each click stops the current move and travels to the clicked world point
		// with a random zoom between 0.5 and 3.
		if (test && Input.GetButtonDown("Fire1")) {
			StopAllCoroutines();
			Vector3 dest = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			dest.z = transform.position.z;
			CamMoveZoom(dest, UnityEngine.Random.Range(0.5f, 3f), delegate {
				Debug.Log("Finish move");
			});
		}
	}
	
	public void ZoomOut(Action onFinish, bool instant = false)
	{
		Vector3 originPoint = Vector3.zero;
		originPoint.z = Camera.main.transform.position.z;
		CamMoveZoom(originPoint, TownLogic.CameraSize, onFinish, instant);
	}
	
	public void CamMoveZoom(Vector3 destPos, float destZoom, Action onFinish, bool instant = false)
	{
		StopAllCoroutines();
		// The string form of StartCoroutine takes a single argument, so the four values travel in
		// an object array that Do_CamMoveZoom unpacks in the same order.
		StartCoroutine("Do_CamMoveZoom", new object[] { destPos, destZoom, onFinish , instant});
	}
	
	public void ResetBaseZoomPosInstant()
	{
		var mainCam = Camera.main;
		mainCam.orthographicSize = TownLogic.CameraSize;
		var originPoint = Vector3.zero;
		originPoint.z = Camera.main.transform.position.z;
		mainCam.transform.position = originPoint;
		// Any move in progress is stopped after the jump, and its onFinish is never called.
		StopAllCoroutines();
	}

	IEnumerator Do_CamMoveZoom(object[] args)
	{
		Vector3 destPos = (Vector3)args[0];
		float destZoom = (float)args[1];
		Action onFinish = (Action)args[2];
		bool instant = (bool)args[3];

		Camera cam = Camera.main;
		Vector3 startPos = transform.position;
		float startZoom = cam.orthographicSize;
		
		destPos.z = cam.transform.position.z;
		
		float duration = 0.6f;
		float timeLeft = 0;
		if (!instant) {
			while (true) {
				// timeLeft is progress from 0 to 1, and the sine gives an ease-out. For example,
				// halfway through the time, t is about 0.71 of the way.
				timeLeft += Time.deltaTime / duration;
				float t = Mathf.Sin(timeLeft * Mathf.PI * 0.5f);
				Vector3 newPos = Vector3.Lerp(startPos, destPos, t);
				cam.orthographicSize = Mathf.Lerp(startZoom, destZoom, t);
				
				// CLAMP
				float camW = cam.orthographicSize * cam.aspect;
				float camH = cam.orthographicSize;
				// camW is half the view width. With size 2 and aspect 1.5, x is kept between the
				// left point plus 3 and the right point minus 3, so no edge of the view passes the
				// bounds.
				newPos.x = Mathf.Clamp(newPos.x, pointLeftBottom.position.x + camW, pointRightTop.position.x - camW);
				newPos.y = Mathf.Clamp(newPos.y, pointLeftBottom.position.y + camH, pointRightTop.position.y - camH);
				
				transform.position = newPos;
				if (timeLeft >= 1) {
					break;
				}
				yield return null;
			}
		} else {
			// The instant path runs inside the StartCoroutine call itself, before it returns, and
			// calls onFinish without any wait.
			Vector3 newPos = destPos;
			cam.orthographicSize = destZoom;
			// CLAMP
			float camW = cam.orthographicSize * cam.aspect;
			float camH = cam.orthographicSize;
			newPos.x = Mathf.Clamp(newPos.x, pointLeftBottom.position.x + camW, pointRightTop.position.x - camW);
			newPos.y = Mathf.Clamp(newPos.y, pointLeftBottom.position.y + camH, pointRightTop.position.y - camH);
			
			transform.position = newPos;
		}

		if (!instant) {
			// Animated moves pause 0.1 seconds before reporting completion.
			yield return new WaitForSeconds(0.1f);
		}

		if (onFinish != null) {
			onFinish();
		}

		yield return null;
	}
}
