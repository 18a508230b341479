/*
 * Draws the selection path as a LineRenderer through the stored points and rebuilds them from the
 * selected cells' positions on Refresh. Initialize finds or adds the renderer and must run before
 * anything is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectLine : MonoBehaviourSingleton<SelectLine>
{
	public LineRenderer line;

	[HideInInspector]
	public List<Vector3> points = new List<Vector3>();

	public void Initialize()
	{
		if (line == null)
		{
			line = GetComponent<LineRenderer>();
		}
		if (line == null)
		{
			line = gameObject.AddComponent<LineRenderer>();
		}
		Clear();
	}

	public void StartSelect(Vector3 pos)
	{
		points.Clear();
		points.Add(pos);
		draw();
	}

	public void Refresh(bool added, List<Cell> selectedCells)
	{
		points.Clear();
		for (int i = 0; i < selectedCells.Count; i++)
		{
			points.Add(selectedCells[i].transform.position);
		}
		draw();
	}

	public void Clear()
	{
		points.Clear();
		draw();
	}

	private void draw()
	{
		// With one point or none, nothing is drawn, because a line needs two vertices; every drawn
		// point gets z set to -1.
		if (points.Count <= 1)
		{
			line.SetVertexCount(0);
			return;
		}
		line.SetVertexCount(points.Count);
		for (int i = 0; i < points.Count; i++)
		{
			Vector3 pos = points[i];
			pos.z = -1f;
			line.SetPosition(i, pos);
		}
	}
}
