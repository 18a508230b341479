/*
 * Copies the current dungeon level's cells into a width by height array; until LoadLevel runs, the
 * array is 0 by 0.
 */
using UnityEngine;

public class BoardArry : MonoBehaviourSingleton<BoardArry>
{
	[HideInInspector]
	public BData[,] BOARD = new BData[0, 0];

	public void LoadLevel()
	{
		LevelInfo info = ASingleton<GameManager>.Instance.currentDungeon.GetCurLevelMapInfo().levelInfo;
		BOARD = new BData[info.width, info.height];
		for (int x = 0; x < info.width; x++)
		{
			for (int y = 0; y < info.height; y++)
			{
				BOARD[x, y] = info.GetCell(x, y);
			}
		}
	}
}
