using System.Collections.Generic;
using UnityEngine;

public class CellManager : MonoBehaviourSingleton<CellManager>
{
	public GameObject CellPrefab;

	private List<Cell> poolFree = new List<Cell>();

	public Cell GetCell()
	{
		Cell cell;
		if (poolFree.Count > 0)
		{
			cell = poolFree[0];
			poolFree.RemoveAt(0);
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
