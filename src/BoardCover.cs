/*
 * Covers chest, diamond and door cells that lie outside the camera's view range around the player,
 * using this object's child sprites in order with a random sprite from SpriteCellTab each; once
 * the children run out, the remaining cells stay uncovered.
 */
using UnityEngine;

public class BoardCover : MonoBehaviour {
	public Sprite[] SpriteCellTab;

	public void CoverBoard(GameLogic gameLogic,int playerX,int playerY)
	{
		// Half of the camera's cell width, truncated: a width of 7 gives 3, so cells up to 3
		// columns from the player are skipped.
		int cellCntX= (int)(Camera.main.GetComponent<CamareLogic>().CamCellsWidthCnt / 2);
		int cellCntY= (int)(Camera.main.GetComponent<CamareLogic>().CamCellsHeightCnt / 2);
		int ndx = 0;
		for (int xndx = 0; xndx < gameLogic.BoardArr.GetLength(0); xndx++)
		{
			for (int yndx = 0; yndx < gameLogic.BoardArr.GetLength(1); yndx++)
			{
				if (gameLogic.BoardArr[xndx, yndx] == null)
				{
					continue;
				}
		
				Cell cell = gameLogic.BoardArr[xndx, yndx];
		
				if (Mathf.Abs(playerX - cell.X) <= cellCntX &&
				    Mathf.Abs(playerY - cell.Y) <= cellCntY)
				{
					continue;
				}

				if (cell.Type == Cell.TYPE.T_CHEST 
					|| cell.Type == Cell.TYPE.T_DIAMOND
					|| cell.Type == Cell.TYPE.T_DOOR)
				{
					initCell(cell.transform, ndx++);
				}
			}
		}
	}
	
	void initCell(Transform trans,int index)
	{
		// Out-of-range indexes yield null, so no child is covered.
		Transform cell = index < gameObject.transform.childCount ? gameObject.transform.GetChild(index) : null;
		if (cell == null)
		{
			return;
		}

		cell.position = trans.position;
		cell.gameObject.SetActive(true);
		cell.GetComponent<SpriteRenderer>().sprite= SpriteCellTab[Random.Range(0,SpriteCellTab.Length)];
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
}
