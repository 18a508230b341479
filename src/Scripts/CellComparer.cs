/*
 * Sorts cells with higher Y first and, within equal Y, by ascending X; for example (0,5) precedes
 * (3,2), which follows (1,2).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CellComparer : IComparer <Cell> {
	
	public int Compare(Cell c1, Cell c2)
	{
		if (c1.Y > c2.Y)
		{
			return -1;
		}
		else if (c1.Y < c2.Y)
		{
			return 1;
		}
		else if (c1.Y == c2.Y)
		{
			return c1.X.CompareTo(c2.X);
		}
		else
		{
			Debug.LogError("CellComparer Error 1");
			return 0;
		}
	}
}
