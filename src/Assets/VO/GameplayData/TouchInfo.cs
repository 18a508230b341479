/*
 * A touch's finger id paired with a position vector.
 */
using UnityEngine;

public class TouchInfo
{
	public int FingerID;
	public Vector2 Position;
}
