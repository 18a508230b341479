/*
 * CalcPath runs A* over the ANode grid that Init sizes from BoardArr. Init must come first, since
 * a null Board yields an empty path. Search marks live in the shared nodes and are reset on every
 * call, while IsWalkable blocks stay until ClearData. Intermediate steps must fit the mover's
 * whole footprint, and the goal needs only its own cell.
 */
using UnityEngine;
using System.Collections.Generic;

// Path finding for enemies on the board grid: 8 neighbours (enemies reach and attack diagonally),
// a path is returned from the goal back to the first step (start excluded), empty when there is none.
public class AStar : MonoBehaviourSingleton<AStar>
{
	/// <summary>
	/// Ten and fourteen stand for 1 and about √2 in integers, so costs stay whole numbers.
	/// </summary>
	public const int COST_STRAIGHT = 10;
	public const int COST_DIAGONAL = 14;

	[HideInInspector]
	public ANode[,] Board;

	private GameLogic gameLogic;

	public void Init(GameLogic logic)
	{
		gameLogic = logic;
		int width = logic.BoardArr.GetLength(0);
		int height = logic.BoardArr.GetLength(1);
		Board = new ANode[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				Board[x, y] = new ANode(x, y);
			}
		}
	}

	// forgets the marks of the last search and the cells blocked by hand (Board[x,y].IsWalkable = false)
	public void ClearData()
	{
		if (Board == null)
			return;
		foreach (ANode node in Board)
		{
			node.Reset();
			node.IsWalkable = true;
		}
	}

	public List<ANode> CalcPath(int startX, int startY, int endX, int endY, int size = 1)
	{
		List<ANode> path = new List<ANode>();
		if (Board == null || !InBoard(startX, startY) || !InBoard(endX, endY))
			return path;

		foreach (ANode node in Board)
			node.Reset();

		Cell startCell = gameLogic.BoardArr[startX, startY];
		// The start cell's enemy, if any, becomes the mover, and its own cells stay passable.
		EnemyBeh mover = startCell != null ? startCell.enemyBeh : null;

		ANode start = Board[startX, startY];
		ANode end = Board[endX, endY];
		List<ANode> open = new List<ANode>();
		start.H = Heuristic(startX, startY, endX, endY);
		start.Opened = true;
		open.Add(start);

		while (open.Count > 0)
		{
			ANode current = open[0];
			for (int i = 1; i < open.Count; i++)
			{
				// A linear scan picks the lowest F, with ties going to the lower H, the node
				// estimated nearer the goal.
				if (open[i].F < current.F || (open[i].F == current.F && open[i].H < current.H))
					current = open[i];
			}

			if (current == end)
			{
				// Walks the Parent links back and leaves out start; when start equals end, the
				// path is empty.
				while (current != start)
				{
					path.Add(current);
					current = current.Parent;
				}
				return path;
			}

			open.Remove(current);
			current.Closed = true;

			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					if (dx == 0 && dy == 0)
						continue;
					int nx = current.LocX + dx;
					int ny = current.LocY + dy;
					if (!InBoard(nx, ny))
						continue;
					ANode next = Board[nx, ny];
					if (next.Closed)
						continue;
					// The goal is checked as one cell, not as a footprint, so a large mover can
					// still reach a single target cell.
					if (next != end && !CanStand(nx, ny, size, mover))
						continue;
					if (next == end && !CanEnter(nx, ny, mover))
						continue;

					int g = current.G + (dx != 0 && dy != 0 ? COST_DIAGONAL : COST_STRAIGHT);
					// A node that is already open is re-parented when this route is cheaper;
					// closed nodes are never revisited.
					if (!next.Opened || g < next.G)
					{
						next.G = g;
						next.H = Heuristic(nx, ny, endX, endY);
						next.Parent = current;
						if (!next.Opened)
						{
							next.Opened = true;
							open.Add(next);
						}
					}
				}
			}
		}

		return path;
	}

	private bool InBoard(int x, int y)
	{
		return x >= 0 && y >= 0 && x < Board.GetLength(0) && y < Board.GetLength(1);
	}

	private int Heuristic(int x, int y, int endX, int endY)
	{
		int dx = Mathf.Abs(x - endX);
		int dy = Mathf.Abs(y - endY);
		// With dx 3 and dy 1: 10·3 + 4·1 = 34, which equals one diagonal step plus two straight
		// steps.
		return COST_STRAIGHT * Mathf.Max(dx, dy) + (COST_DIAGONAL - COST_STRAIGHT) * Mathf.Min(dx, dy);
	}

	// a size x size enemy with its top-left corner on (x,y) fits there
	private bool CanStand(int x, int y, int size, EnemyBeh mover)
	{
		for (int k = 0; k < size; k++)
		{
			for (int j = 0; j < size; j++)
			{
				if (!InBoard(x + k, y + j) || !CanEnter(x + k, y + j, mover))
					return false;
			}
		}
		return true;
	}

	private bool CanEnter(int x, int y, EnemyBeh mover)
	{
		if (!Board[x, y].IsWalkable)
			return false;
		Cell cell = gameLogic.BoardArr[x, y];
		if (cell == null)
			return false;
		// Cells whose enemyBeh or ghost is the mover pass, so a large enemy is not blocked by
		// itself; null cells never pass.
		if (mover != null && (cell.enemyBeh == mover || cell.ghost == mover))
			return true;
		return cell.IsRegularType() || cell.Type == Cell.TYPE.T_PLAYER;
	}
}
