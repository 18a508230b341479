/*
 * Pools board cells. GetCell reuses a free cell that has no EnemyBeh, or else instantiates the
 * prefab under this object, and then activates and initializes it. CleanCell cleans a cell, parks
 * it at Declarations.TRASH and puts it back into the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class CellManager : MonoBehaviourSingleton<CellManager>
{
	public GameObject CellPrefab;

	private List<Cell> poolFree = new List<Cell>();

	public Cell GetCell()
	{
		Cell cell;
		int free = poolFree.FindIndex(c => c.GetComponent<EnemyBeh>() == null); // a cell freed this frame still carries its enemy until Destroy runs
		if (free >= 0)
		{
			cell = poolFree[free];
			poolFree.RemoveAt(free);
		}
		else
		{
			GameObject item = Instantiate(CellPrefab);
			item.transform.parent = transform;
			cell = item.GetComponent<Cell>();
		}
		cell.gameObject.SetActive(true);
		cell.Init(MonoBehaviourSingleton<GameLogic>.Instance);
		return cell;
	}

	public void CleanCell(Cell cell)
	{
		// Ignores null and cells that are already pooled, so no cell ever sits in the free list
		// twice.
		if (cell == null || poolFree.Contains(cell))
		{
			return;
		}
		cell.Clean();
		cell.transform.localRotation = Quaternion.identity;
		cell.transform.position = Declarations.TRASH;
		poolFree.Add(cell);
	}
}
