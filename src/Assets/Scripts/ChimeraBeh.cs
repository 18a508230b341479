/*
 * Runs one chimera placed on a board cell. It faces one of four directions and, while active,
 * marks up to three regular cells in a straight line ahead as burning and reports steps into that
 * line as hits. Init decodes the cell's custom number into direction, decoration prefab and
 * optional starting state, then applies that state. OnEndRound flips between active and inactive
 * every second round, and stateChanged keeps decoration visibility and burn flags in step with the
 * state. ChimeraManager creates it and forwards round, refresh and preview calls.
 */
using UnityEngine;

public class ChimeraBeh : MonoBehaviour 
{
	private enum ATYPE
	{
		ACTIVE = 0,
		INACTIVE
	}
	
	private enum DTYPE
	{
		NORTH = 0,
		SOUTH,
		WEST,
		EAST
	}
	
	private ATYPE aType = ATYPE.INACTIVE;
	private DTYPE dType = DTYPE.EAST;
	
	private Cell cellBase;
	private GameObject decoration;
	private GameLogic gameLogic;

	/// <summary>
	/// Rounds left until the next switch between active and inactive; reset to 2 after each switch.
	/// </summary>
	private int tourToSwitch = 2;

	public void Init(int custom, Cell cell, ChimeraManager man)
	{
		gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		this.cellBase = cell;

		aType = Random.value > 0.5f ? ATYPE.ACTIVE : ATYPE.INACTIVE;
		aType = ATYPE.ACTIVE;

		// Digits of custom are read by position: first the direction, second the decoration type,
		// and an optional third the starting state. For example 231 faces east, rotated 90
		// degrees, uses Electric and starts active.
		string infoStr = custom.ToString();

		if (infoStr[0].Equals('1'))
		{
			dType = DTYPE.NORTH;
			transform.eulerAngles = new Vector3(0f,0f,180f);
		}
		else if (infoStr[0].Equals('2'))
		{
			dType = DTYPE.EAST;
			transform.eulerAngles = new Vector3(0f,0f,90f);
		}
		else if (infoStr[0].Equals('3'))
		{
			dType = DTYPE.SOUTH;
			transform.eulerAngles = new Vector3(0f,0f,0f);
		}
		else if (infoStr[0].Equals('4'))
		{
			dType = DTYPE.WEST;
			transform.eulerAngles = new Vector3(0f,0f,-90f);
		}

		GameObject deck = null;
		// The second digit picks which of the manager's prefabs is instantiated; the copy is
		// parented to the cell at its local origin with no rotation.
		if (infoStr[1].Equals('1'))
			deck = man.Fire;
		else if (infoStr[1].Equals('2'))
			deck = man.Poison;
		else if (infoStr[1].Equals('3'))
			deck = man.Electric;
		else if (infoStr[1].Equals('4'))
			deck = man.Ice;

		decoration = Instantiate(deck) as GameObject;
		decoration.transform.parent = cell.transform;
		decoration.transform.localPosition = Vector3.zero;
		decoration.transform.localEulerAngles = Vector3.zero;
		decoration.name = man.Fire.name;
		// Without a third digit the chimera starts active.
		if (infoStr.Length >= 3)
			if (infoStr[2].Equals('1'))
				aType = ATYPE.ACTIVE;
			else if (infoStr[2].Equals('0'))
				aType = ATYPE.INACTIVE;

		stateChanged();
	}

	public void OnEndRound()
	{
		tourToSwitch--;
		if (tourToSwitch <= 0)
		{
			tourToSwitch = 2;
			if (aType == ATYPE.ACTIVE)
				aType = ATYPE.INACTIVE;
			else
			{
				aType = ATYPE.ACTIVE;
				
				// The sound plays only when the chimera turns active and its position projects
				// inside the screen rectangle.
				Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
				
				//check if its on screen
				if (screenPos.x >= 0f && screenPos.x <= Screen.width && screenPos.y >= 0f && screenPos.y <= Screen.height)
				{
					MonoBehaviourSingleton<SndManager>.Instance.PlayFireLight();
				}
			}
			stateChanged();
		}
	}

	public void RefreshBurnCells()
	{
		stateChanged();
	}

	/// <summary>
	/// Shows or hides the decoration and sets or clears chimeraBurn on the facing line, so calling
	/// it again with the same state gives the same result.
	/// </summary>
	private void stateChanged()
	{
		if (aType == ATYPE.ACTIVE)
		{
			decoration.SetActive(true);
			SetBurnCells(dType, true);//burn cell
		}
		else
		{
			decoration.SetActive(false);
			SetBurnCells(dType, false);//not burn cell
		}
	}

	private void SetBurnCells(DTYPE dType, bool value)
	{
		// Cells lie 1 to 3 steps from the base along the facing axis, where NORTH decreases y and
		// WEST decreases x; cells getCell does not return and cells that are not regular are
		// skipped.
		Cell xcell1 = null; Cell xcell2 = null; Cell xcell3 = null;
		int x = cellBase.X;
		int y = cellBase.Y;

		switch (dType)
		{
		case DTYPE.NORTH:
			xcell1 = gameLogic.getCell(x, y - 1);
			if (xcell1 && xcell1.IsRegularType()) xcell1.chimeraBurn = value;
			xcell2 = gameLogic.getCell(x, y - 2);
			if (xcell2 && xcell2.IsRegularType()) xcell2.chimeraBurn = value;
			xcell3 = gameLogic.getCell(x, y - 3);
			if (xcell3 && xcell3.IsRegularType()) xcell3.chimeraBurn = value;
			break;
		case DTYPE.SOUTH:
			xcell1 = gameLogic.getCell(x, y + 1);
			if (xcell1 && xcell1.IsRegularType()) xcell1.chimeraBurn = value;
			xcell2 = gameLogic.getCell(x, y + 2);
			if (xcell2 && xcell2.IsRegularType()) xcell2.chimeraBurn = value;
			xcell3 = gameLogic.getCell(x, y + 3);
			if (xcell3 && xcell3.IsRegularType()) xcell3.chimeraBurn = value;
			break;
		case DTYPE.WEST:
			xcell1 = gameLogic.getCell(x - 1, y);
			if (xcell1 && xcell1.IsRegularType()) xcell1.chimeraBurn = value;
			xcell2 = gameLogic.getCell(x - 2, y);
			if (xcell2 && xcell2.IsRegularType()) xcell2.chimeraBurn = value;
			xcell3 = gameLogic.getCell(x - 3, y);
			if (xcell3 && xcell3.IsRegularType()) xcell3.chimeraBurn = value;
			break;
		case DTYPE.EAST:
			xcell1 = gameLogic.getCell(x + 1, y);
			if (xcell1 && xcell1.IsRegularType()) xcell1.chimeraBurn = value;
			xcell2 = gameLogic.getCell(x + 2, y);
			if (xcell2 && xcell2.IsRegularType()) xcell2.chimeraBurn = value;
			xcell3 = gameLogic.getCell(x + 3, y);
			if (xcell3 && xcell3.IsRegularType()) xcell3.chimeraBurn = value;
			break;
		}
	}

	/// <summary>
	/// Checks the same three cells as SetBurnCells by coordinates: facing NORTH from (4,5), steps
	/// at (4,4), (4,3) and (4,2) are hits. An inactive chimera never hits.
	/// </summary>
	public bool IsCellHit(Cell step)
	{
		if (aType == ATYPE.INACTIVE) return false;

		if (dType == DTYPE.NORTH)
		{
			if (step.X == cellBase.X)
				if (cellBase.Y == step.Y + 1 || cellBase.Y == step.Y + 2 || cellBase.Y == step.Y + 3)
					return true;
		}
		else if (dType == DTYPE.SOUTH)
		{
			if (step.X == cellBase.X)
				if (cellBase.Y == step.Y - 1 || cellBase.Y == step.Y - 2 || cellBase.Y == step.Y - 3)
					return true;
		}
		else if (dType == DTYPE.WEST)
		{
			if (step.Y == cellBase.Y)
				if (cellBase.X == step.X + 1 || cellBase.X == step.X + 2 || cellBase.X == step.X + 3)
					return true;
		}
		else if (dType == DTYPE.EAST)
		{
			if (step.Y == cellBase.Y)
				if (cellBase.X == step.X - 1 || cellBase.X == step.X - 2 || cellBase.X == step.X - 3)
					return true;
		}

		return false;
	}

	public void OnMapPreview(bool show)
	{
		// Showing always activates; hiding leaves the chimera visible when its cell in
		// BoardPreviewArr is marked Visited.
		if (show)
		{
			gameObject.SetActive(show);
		}
		else
		{
			if (!MonoBehaviourSingleton<GameLogic>.Instance.BoardPreviewArr[cellBase.X,cellBase.Y].Visited)
				gameObject.SetActive(show);
		}
	}

	public void ChangeLayer(bool turn)
	{
		ParticleSystemRenderer parts = gameObject.GetComponentInChildren<ParticleSystemRenderer>();

		if (turn)
		{
			parts.sortingLayerName = "SL_CELL";
			parts.sortingOrder = 200;
		}
		else
		{
			parts.sortingLayerName = "SL_TEXT";
			parts.sortingOrder = 0;
		}
	}
}
