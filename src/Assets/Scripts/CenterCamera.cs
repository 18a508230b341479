/*
 * Moves the camera in four ways: a Move target eased toward in Update, an endless player-follow
 * coroutine, and two one-shot coroutines, where CustomMove eases by speed and CustomMoveByTime
 * interpolates linearly over a duration. Moves driven by Update report completion to
 * Logic.CameraFinishedMove, while the coroutine moves call an optional callback instead. The move
 * flag is shared between them. Starting a custom move while it is set ends that move and reports
 * it finished, and setting it again through Move makes a running custom coroutine break out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CenterCamera : MonoBehaviourSingleton<CenterCamera>
{
	/// <summary>
	/// move marks a move driven by Update toward toFallow; isCustomMove stays true from CustomMove
	/// or CustomMoveByTime until their coroutine ends.
	/// </summary>
	private bool move, isCustomMove;
	private Vector3 toFallow = Vector3.zero;
	private float speed = 1f;

	public GameLogic Logic;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!move) return;
		// Each frame covers deltaTime*4*speed of the remaining distance, so the camera eases in
		// and never lands exactly; at 60 fps with speed 1 that is about 6.7% per frame.
		transform.position = Vector3.Lerp(transform.position, toFallow, Time.deltaTime * 4f * speed);
		// A squared distance of 0.00051 is about 0.023 world units; within it the camera snaps to
		// the target and notifies Logic once.
		if ((transform.position - toFallow).sqrMagnitude <= 0.00051f)
		{
			move = false;
			transform.position = toFallow;
			Logic.CameraFinishedMove();
		}
	}
	
	public void StopCameraForce()
	{
		move = false;
	}

	public bool IsMoving()
	{
		// True during either kind of move, while IsMovingRelease reports only the move driven by
		// Update.
		return move || isCustomMove;
	}

	public bool IsMovingRelease()
	{
		return move;
	}

	public void Move(Vector3 to, bool instant = false, float speed = 1f)
	{
		move = true;
		toFallow = to;
		this.speed = speed;
		// An instant move snaps without calling CameraFinishedMove.
		if (instant)
		{
			move = false;
			transform.position = toFallow;
		}
	}

	public void FollowPlayer()
	{
		// Started by name so StopCoroutine with the same string can end it; stopping first keeps
		// two followers from running at once.
		StopCoroutine("Do_FollowPlayer");
		StartCoroutine("Do_FollowPlayer");
	}

	public void StopFollowPlayer()
	{
		StopCoroutine("Do_FollowPlayer");
	}

	private float timeCnt = 0f;
	private IEnumerator Do_FollowPlayer()
	{
		Transform playerT = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform;
		Transform camT = this.transform;

		while(true)
		{
			Vector3 newPos = playerT.position;
			// Keeps the player offset by CAM_OFFSET_X and the camera's own z, easing at
			// 5*deltaTime per frame until StopFollowPlayer; the move flags are not touched.
			newPos.x -= Declarations.CAM_OFFSET_X;
			newPos.z = camT.position.z;
			camT.position = Vector3.Lerp(camT.position, newPos, 5f * Time.deltaTime);
			yield return null;
		}
	}

	public void CustomMove(Vector3 destPos, float speedVal, Action onFinish = null)
	{
		// A move driven by Update is ended and reported finished, so Logic is not left waiting for
		// it.
		if (move)
		{
			move = false;
			Logic.CameraFinishedMove();
		}
		isCustomMove = true;
		// Both custom coroutines are stopped so only one of them positions the camera.
		StopCoroutine("Do_Move");
		StopCoroutine("Do_MoveByTime");
		StartCoroutine("Do_Move", new object[]{destPos, speedVal, onFinish});
	}

	private IEnumerator Do_Move(object[] parameters)
	{
		Vector3 destPos = (Vector3)parameters[0];
		float speedVal = (float)parameters[1];
		Action onFinish = (Action)parameters[2];
		Transform transf = this.transform;
		destPos.z = transf.position.z;
		float distSQ = (transf.position - destPos).sqrMagnitude;

		while (distSQ > 0.00551f)
		{
			// Calling Move ends this loop early, yet the camera still snaps to destPos and
			// onFinish still runs.
			if (move) break;
			transf.position = Vector3.Lerp(transf.position, destPos, Time.deltaTime * speedVal * 4f);
			distSQ = (transf.position - destPos).sqrMagnitude;
			yield return null;
		}

		transf.position = destPos;

		if (onFinish != null)
			onFinish();

		isCustomMove = false;
	}

	public Vector3 GetFallowPoint()
	{
		return this.toFallow;
	}

	public void CustomMoveByTime(Vector3 destPos, float time, Action onFinish = null)
	{
		if (move)
		{
			move = false;
			Logic.CameraFinishedMove();
		}
		// timeCnt is a field read by the coroutine, so it must be reset before starting it.
		timeCnt = 0f;
		isCustomMove = true;
		StopCoroutine("Do_MoveByTime");
		StopCoroutine("Do_Move");
		StartCoroutine("Do_MoveByTime", new object[]{destPos, time, onFinish});
	}
	
	private IEnumerator Do_MoveByTime(object[] parameters)
	{
		Vector3 destPos = (Vector3)parameters[0];
		float time = (float)parameters[1];
		Action onFinish = (Action)parameters[2];
		Transform transf = this.transform;
		destPos.z = transf.position.z;
		float distSQ = (transf.position - destPos).sqrMagnitude;
		float factor = timeCnt / time;
		Vector3 begin = transf.position;
		
		while (factor < 1)
		{
			if (move) break;
			// factor is taken before timeCnt grows, so the first frame stays at begin; with time
			// 2, after 1 second factor is 0.5 and the camera sits halfway from begin to destPos.
			factor = timeCnt / time;
			timeCnt += Time.deltaTime;
			transf.position = Vector3.Lerp(begin, destPos, factor);
			distSQ = (transf.position - destPos).sqrMagnitude;
			yield return null;
		}

		transf.position = destPos;
		
		if (onFinish != null)
			onFinish();
		
		isCustomMove = false;
	}
}
