/*
 * Spawns a torch visual on every torch cell and answers which torches light a board square. A
 * torch starts lit when its cell's customId is above zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class TorchManager : MonoBehaviour
{
	public TorchObject torchPrefab;
	public int lightRange = 2;

	[HideInInspector]
	public List<TorchBeh> torches = new List<TorchBeh>();

	public void Init()
	{
		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		torches.Clear();
		foreach (Cell cell in gameLogic.GetAllGemsOnBoardByTypes(new List<Cell.TYPE> { Cell.TYPE.T_TORCH }))
		{
			TorchObject torch = Instantiate(torchPrefab) as TorchObject;
			torch.transform.parent = cell.transform;
			torch.transform.localPosition = Vector3.zero;
			torch.gameObject.SetActive(true);
			TorchBeh beh = torch.gameObject.AddComponent<TorchBeh>();
			beh.Init(cell, torch, cell.customId > 0);
			torches.Add(beh);
		}
	}

	public TorchBeh FindTorch(Cell cell)
	{
		if (cell == null)
		{
			return null;
		}
		return torches.Find(t => t.cell == cell);
	}

	public TorchObject FindTorchInPosition(int x, int y)
	{
		// Finds any torch in light range, lit or not.
		TorchBeh beh = FindTorchInPosition(x, y, false);
		return beh ? beh.torch : null;
	}

	public TorchBeh FindTorchInPosition(int x, int y, bool onlyFired, bool onlyOwnCell = false)
	{
		return torches.Find(t => isLighting(t, x, y, onlyFired, !onlyOwnCell));
	}

	public List<TorchBeh> FindAllTorchesInPosition(int x, int y, bool onlyFired, bool onlyOwnCell = false)
	{
		return torches.FindAll(t => isLighting(t, x, y, onlyFired, !onlyOwnCell));
	}

	private bool isLighting(TorchBeh torch, int x, int y, bool onlyFired, bool useRange)
	{
		if (onlyFired && !torch.IsFired())
		{
			return false;
		}
		// Chebyshev distance, so light covers a square: a torch at (3,3) and square (5,4) give
		// max(2,1) = 2, inside the default range of 2; with onlyOwnCell only the torch's own
		// square matches.
		int dist = Mathf.Max(Mathf.Abs(torch.cell.X - x), Mathf.Abs(torch.cell.Y - y));
		return useRange ? dist <= lightRange : dist == 0;
	}
}
