using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  The PvP opponent on the board (an enemy cell): replays the path the other player walked on their turn
/// </summary>
public class OpponentBeh : MonoBehaviour
{
	public float stepTime = 0.15f;

	[HideInInspector]
	public bool IsMoving = false;

	public void PlayPath(List<Vector2> path, Action onFinished)
	{
		StartCoroutine(Do_PlayPath(path, onFinished));
	}

	IEnumerator Do_PlayPath(List<Vector2> path, Action onFinished)
	{
		IsMoving = true;
		GameLogic logic = MonoBehaviourSingleton<GameLogic>.Instance;
		Cell cell = GetComponent<Cell>();

		for (int i = 1; i < path.Count; i++)
		{
			int x = (int)path[i].x;
			int y = (int)path[i].y;
			Cell stepCell = logic.BoardArr[x, y];
			if (stepCell == cell)
			{
				continue;
			}
			// the path ends on my hero: the attack comes with the hits
			if (stepCell != null && stepCell.Type == Cell.TYPE.T_PLAYER)
			{
				break;
			}
			logic.DestroySilentlyCell(stepCell);
			logic.BoardArr[cell.X, cell.Y] = null;
			logic.BoardArr[x, y] = cell;
			cell.SetEnemyPos(x, y);
			yield return new WaitForSeconds(stepTime);
		}

		IsMoving = false;
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
