/*
 * Search record for one board cell in AStar: G is the cost so far, H the estimate to the goal, F
 * their sum. Reset clears the search marks but keeps IsWalkable.
 */
using UnityEngine;

public class ANode
{
	public int LocX;
	public int LocY;
	public bool IsWalkable = true;

	[HideInInspector]
	public int G;
	[HideInInspector]
	public int H;
	[HideInInspector]
	public ANode Parent;
	[HideInInspector]
	public bool Closed;
	[HideInInspector]
	public bool Opened;

	public int F
	{
		get { return G + H; }
	}

	public ANode(int x, int y)
	{
		LocX = x;
		LocY = y;
	}

	public void Reset()
	{
		G = 0;
		H = 0;
		Parent = null;
		Closed = false;
		Opened = false;
	}
}
