/*
 * Finds every T_CHIMERA cell on the board, turns it into a T_HOLE carrying a ChimeraBeh, and then
 * forwards round ends, burn refreshes, step checks and map previews to all of those chimeras.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChimeraManager : MonoBehaviour 
{
	public GameLogic gameLogic;

	public GameObject Fire;
	public GameObject Poison;
	public GameObject Electric;
	public GameObject Ice;

	List<ChimeraBeh> chimeraArry = new List<ChimeraBeh>();

	public void Init()
	{
		int width = gameLogic.GetWidth();
		int height = gameLogic.GetHeight();
		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				Cell cell = gameLogic.BoardArr[x,y];
				if (cell == null)
					continue;
				if (cell.Type == Cell.TYPE.T_CHIMERA)
				{
					// The type is changed before the behaviour is attached, so the board treats
					// the spot as a hole.
					cell.Type = Cell.TYPE.T_HOLE;
					ChimeraBeh beh = cell.gameObject.AddComponent<ChimeraBeh>();
					beh.Init(cell.customId, cell, this);
					chimeraArry.Add(beh);
				}
			}
		}
	}

	public void OnEndRound()
	{
		for(int i = 0; i < chimeraArry.Count; i ++)
			chimeraArry[i].OnEndRound();

		// Enemies are prepared only after every chimera has switched state.
		gameLogic.EnemyMan.BeforPlayerTurn();
	}

	public void RefreshBurnCells()
	{
		for(int i = 0; i < chimeraArry.Count; i ++)
			chimeraArry[i].RefreshBurnCells();
	}

	 public bool CheckStep(Cell cell)
	{
		EnemyBeh enemyB = cell.gameObject.GetComponent<EnemyBeh>();
		// A cell holding a boss enemy is never reported as hit.
		if (enemyB != null && enemyB.bossBeh != null)
		{
			return false;
		}

		for(int i = 0; i < chimeraArry.Count; i ++)
		{
			if (chimeraArry[i].IsCellHit(cell))
				return true;
		}

		return false;
	}

	public void OnMapPreview(bool show)
	{
		for(int i = 0; i < chimeraArry.Count; i ++)
			chimeraArry[i].OnMapPreview(show);
	}
}
