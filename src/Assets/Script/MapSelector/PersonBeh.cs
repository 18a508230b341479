/*
 * Moves one pooled person along a PathT and returns it to PeopleManager at the end. StartWalk
 * copies the path forward or reversed, places the person on its first point and turns on movement.
 * Update then advances along the current segment at a constant speed until the remaining distance
 * runs out. reachPoint then turns toward the next point or recycles the person.
 */
using System.Collections.Generic;
using UnityEngine;

public class PersonBeh : MonoBehaviour
{
	public SpriteRenderer SprRenderer;
	public Sprite[] SprArry;
	public SpriteRenderer SprShadow;
	private Vector3 target;
	private float distance;
	private bool move;
	private float speed;
	private List<Vector3> pointsArry = new List<Vector3>();
	private int index = 1;
	private int level;
	
	void Update()
	{
		if (!move) return;
		
		Vector3 p = transform.localPosition;
		float step = speed * Time.deltaTime;
		// Direction comes from the stored points, and the position is not snapped on arrival. An
		// overshoot of up to one frame's step therefore carries into the next segment, whose
		// distance is measured from the actual position.
		p += ((pointsArry[index] - pointsArry[index-1]).normalized * step);
		transform.localPosition = p;
		distance -= step;
		if (distance <= 0f) {
			reachPoint();
		}
	}
	
	public void StartWalk(int l, PathT path,int order, float walkSpeed)
	{
		// A zero or negative speed picks a random speed between 0.2 and 0.3 units per second.
		if (walkSpeed > 0)
			speed = walkSpeed;
		else
			speed = Random.Range(0.2f, 0.3f);
		// The shadow sorts one below the body so it draws underneath.
		SprShadow.sortingOrder = (order - 1);
		SprRenderer.sortingOrder = order;
		pointsArry.Clear();
		if (Random.value > 0.5f) {
			for (int i=0; i<path.PointsArry.Count; i++) {
				pointsArry.Add(path.PointsArry[i]);
			}
		} else {
			for (int i=path.PointsArry.Count - 1; i >= 0; i--) {
				pointsArry.Add(path.PointsArry[i]);
			}
		}
		level = l;
		move = true;
		index = 1;
		// The path needs at least two points; the walk starts at point 0 and heads toward point 1.
		target = pointsArry[index];
		transform.localPosition = pointsArry[index-1];
		distance = (transform.localPosition - target).magnitude;
		// flipX is set when the next point lies to the right.
		SprRenderer.flipX = (target.x - transform.localPosition.x) > 0 ? true : false;  // flip
	}
	
	private void reachPoint()
	{
		if (index >= (pointsArry.Count - 1)) {
			recycling();
		} else {
			index++;
			target = pointsArry[index];
			distance = (transform.localPosition - target).magnitude;
			SprRenderer.flipX = (target.x - transform.localPosition.x) > 0 ? true : false;  // flip
		}
	}
	
	public void recycling()
	{
		move = false;
		transform.position = Declarations.TRASH;
		PeopleManager.Instance.Recycling(level, this);
	}
	
	public void anim0()
	{
		SprRenderer.sprite = SprArry[0];
	}
	public void anim1()
	{
		SprRenderer.sprite = SprArry[1];
	}
	public void anim2()
	{
		SprRenderer.sprite = SprArry[2];
	}
	public void anim3()
	{
		SprRenderer.sprite = SprArry[3];
	}
	public void anim4()
	{
		SprRenderer.sprite = SprArry[4];
	}
	public void anim5()
	{
		SprRenderer.sprite = SprArry[5];
	}
}
