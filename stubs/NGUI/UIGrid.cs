// Stands in for NGUI's UIGrid: lays its (active) children out in cells of cellWidth x cellHeight, maxPerLine to a line.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Children are placed in their GetChildList order, at Start and on each Reposition call; each
/// keeps its z, and nothing is animated.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Custom }

	public Arrangement arrangement;
	public Sorting sorting;
	public Comparison<Transform> onCustomSort;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	public bool hideInactive = true;

	protected virtual void Start()
	{
		Reposition();
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public virtual void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int place = maxPerLine > 0 ? i % maxPerLine : i;
			Vector3 p = list[i].localPosition;
			if (arrangement == Arrangement.Horizontal) { p.x = place * cellWidth; p.y = -line * cellHeight; }
			else { p.x = line * cellWidth; p.y = -place * cellHeight; }
			list[i].localPosition = p;
		}
	}
}
