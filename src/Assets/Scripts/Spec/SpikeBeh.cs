/*
 * Drives a spike hazard placed on a grid cell by a PylonManager. Init positions it and calls
 * initCell to choose the cells it will hit and the cells it blocks. It then turns the blocked
 * cells into holes, saving their type in RealType. EndRound counts down roundsToActive while the
 * spike is armed, and ReadyToUse reports when it has reached zero. Attack disarms the spike and
 * plays its animation. AnimOver then hurts the player if they stand on an attacked cell, restores
 * the blocked cells, deactivates the object and tells the manager. The expected order is Init,
 * EndRound/ReadyToUse, Attack, AnimOver.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SpikeBeh : MonoBehaviour {
	
	/// <summary>
	/// INVALID matches no branch in initCell, so such a spike attacks and blocks no cells.
	/// </summary>
	public enum STYPE {
		INVALID = 0,
		SMALL = 1,
		BIG = 2,
		CORNER = 3
	}

	public SpikeBeh.STYPE SType;

	private bool isRotate = false;

	private bool readyToAttack;
	private Cell cellBase;

	/// <summary>
	/// Stored as coordinates so AnimOver can compare them directly with the player's cell X and Y.
	/// </summary>
	private List<Vector2> toAttack = new List<Vector2>();
	/// <summary>
	/// Holds the cell objects themselves so AnimOver can restore each one's Type from RealType.
	/// </summary>
	private List<Cell> blockList = new List<Cell>();

	private PylonManager 	pylonMan;
	private Animator		animator;

	private int roundsToActive;

	void Awake () {
		animator = gameObject.GetComponent<Animator>();
	}

	/// <summary>
	/// round is the number of EndRound calls needed before ReadyToUse turns true. With round 2, two
	/// calls bring roundsToActive to 0.
	/// </summary>
	public void Init(PylonManager man, Cell cellToPlace, int round) {
		gameObject.SetActive(true);
		animator.Play("Spawn", 0);

		// Reset before initCell so only a fresh random roll can rotate this placement; CORNER is
		// never rotated.
		isRotate = false;

		pylonMan = man;
		cellBase = cellToPlace;
		readyToAttack = true;

		transform.position = cellToPlace.transform.position;
		// Must run after cellBase is set, because it reads its coordinates, and before the loop
		// below, which iterates the blockList it fills.
		initCell();

		roundsToActive = round;
		
		for(int i=0; i<blockList.Count; ++i) {
			Cell cell = blockList[i];
			// initCell skips cells that are already holes, so RealType never records T_HOLE from
			// this spike's own change.
			cell.RealType = cell.Type;
			cell.Type = Cell.TYPE.T_HOLE;
		}

	}

	public bool ReadyToUse () {
		if(readyToAttack && roundsToActive <= 0)
			return true;

		return false;
	}

	/// <summary>
	/// Clearing readyToAttack stops EndRound from counting and keeps ReadyToUse false until the
	/// next Init.
	/// </summary>
	public void Attack() {
		readyToAttack = false;
		animator.enabled = true;
		animator.Play("Attack", 0);

		MonoBehaviourSingleton<SndManager>.Instance.PlayBossRockTrans();
	}

	public void AnimOver() {	
		PlayerLogic logic =  MonoBehaviourSingleton<PlayerLogic>.Instance;
		// The break hurts the player at most once, even though toAttack is checked entry by entry.
		// Damage comes from the boss's first skill, cast to Telekinesis.
		for(int i=0; i<toAttack.Count; i++) {
			if(logic.playerCell.X == toAttack[i].x) {
				if(logic.playerCell.Y == toAttack[i].y) {
					Telekinesis kines = (Telekinesis)pylonMan.boss.bossBeh.skillsLogics[0];
					MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(kines.Damge, 0, 0, 0, 0);
					break;
				}
			}
		}

		// Restores each blocked cell to the type saved in Init, then notifies the manager last.
		gameObject.SetActive(false);
		for(int i=0; i<blockList.Count; ++i) {
			Cell cell = blockList[i];
			cell.Type = cell.RealType;
		}
		pylonMan.SpikeAnimEnd();
	}

	/// <summary>
	/// Cells outside the grid (null) or already holes are skipped, so the attack area shrinks near
	/// edges and gaps.
	/// </summary>
	private void addCellToAttack(int x, int y) {
		Cell cell = pylonMan.gameLogic.getCell(x, y);
		if(cell == null || cell.Type == Cell.TYPE.T_HOLE)
			return;
		toAttack.Add(new Vector2(cell.X, cell.Y));
	}

	private void addCellToBlock(int x, int y) {
		Cell cell = pylonMan.gameLogic.getCell(x, y);
		if(cell == null || cell.Type == Cell.TYPE.T_HOLE)
			return;
		blockList.Add(cell);
	}

	public void EndRound() {
		if(!readyToAttack)
			return;	
		roundsToActive--;
	}

	/// <summary>
	/// SMALL and BIG rotate with 50% chance. SMALL hits the 3x3 around the base and blocks a 3-cell
	/// line two steps away on both sides: along Y when unrotated, along X when rotated. For a base
	/// at (5,5), unrotated, it hits x 4..6, y 4..6 and blocks (4..6, 3) and (4..6, 7). BIG hits 3
	/// wide by 5 tall when rotated and 5 wide by 3 tall otherwise, blocking the two lines just
	/// beyond the long sides.
	/// </summary>
	private void initCell() {
		if(SType == STYPE.SMALL || SType == STYPE.BIG) {
			if(UnityEngine.Random.value > 0.5f) {
				isRotate = true;
			}
		}

		if(isRotate) {
			transform.eulerAngles = new Vector3(0, 0, 90);
		}else {
			transform.eulerAngles = new Vector3(0, 0, 0);
		}

		// The component is reused across placements, so earlier cell lists must be emptied first.
		toAttack.Clear();
		blockList.Clear();

		if(SType == STYPE.SMALL) {
			addCellToAttack(cellBase.X-1, cellBase.Y+1);
			addCellToAttack(cellBase.X-1, cellBase.Y+0);
			addCellToAttack(cellBase.X-1, cellBase.Y-1);
			addCellToAttack(cellBase.X+0, cellBase.Y+1);
			addCellToAttack(cellBase.X+0, cellBase.Y+0);
			addCellToAttack(cellBase.X+0, cellBase.Y-1);
			addCellToAttack(cellBase.X+1, cellBase.Y+1);
			addCellToAttack(cellBase.X+1, cellBase.Y+0);
			addCellToAttack(cellBase.X+1, cellBase.Y-1);

			if (isRotate) {
				addCellToBlock(cellBase.X-2, cellBase.Y+1);
				addCellToBlock(cellBase.X-2, cellBase.Y+0);
				addCellToBlock(cellBase.X-2, cellBase.Y-1);

				addCellToBlock(cellBase.X+2, cellBase.Y+1);
				addCellToBlock(cellBase.X+2, cellBase.Y+0);
				addCellToBlock(cellBase.X+2, cellBase.Y-1);
			}else {
				addCellToBlock(cellBase.X-1, cellBase.Y-2);
				addCellToBlock(cellBase.X+0, cellBase.Y-2);
				addCellToBlock(cellBase.X+1, cellBase.Y-2);

				addCellToBlock(cellBase.X-1, cellBase.Y+2);
				addCellToBlock(cellBase.X+0, cellBase.Y+2);
				addCellToBlock(cellBase.X+1, cellBase.Y+2);
			}
		}else if(SType == STYPE.BIG) {
			if(isRotate) {
				addCellToAttack(cellBase.X-1, cellBase.Y+2);
				addCellToAttack(cellBase.X-1, cellBase.Y+1);
				addCellToAttack(cellBase.X-1, cellBase.Y+0);
				addCellToAttack(cellBase.X-1, cellBase.Y-1);
				addCellToAttack(cellBase.X-1, cellBase.Y-2);

				addCellToAttack(cellBase.X+0, cellBase.Y+2);
				addCellToAttack(cellBase.X+0, cellBase.Y+1);
				addCellToAttack(cellBase.X+0, cellBase.Y+0);
				addCellToAttack(cellBase.X+0, cellBase.Y-1);
				addCellToAttack(cellBase.X+0, cellBase.Y-2);

				addCellToAttack(cellBase.X+1, cellBase.Y+2);
				addCellToAttack(cellBase.X+1, cellBase.Y+1);
				addCellToAttack(cellBase.X+1, cellBase.Y+0);
				addCellToAttack(cellBase.X+1, cellBase.Y-1);
				addCellToAttack(cellBase.X+1, cellBase.Y-2);

				addCellToBlock(cellBase.X-2, cellBase.Y-2);
				addCellToBlock(cellBase.X-2, cellBase.Y-1);
				addCellToBlock(cellBase.X-2, cellBase.Y+0);
				addCellToBlock(cellBase.X-2, cellBase.Y+1);
				addCellToBlock(cellBase.X-2, cellBase.Y+2);

				addCellToBlock(cellBase.X+2, cellBase.Y-2);
				addCellToBlock(cellBase.X+2, cellBase.Y-1);
				addCellToBlock(cellBase.X+2, cellBase.Y+0);
				addCellToBlock(cellBase.X+2, cellBase.Y+1);
				addCellToBlock(cellBase.X+2, cellBase.Y+2);
			}else {
				addCellToAttack(cellBase.X-2, cellBase.Y+1);
				addCellToAttack(cellBase.X-2, cellBase.Y+0);
				addCellToAttack(cellBase.X-2, cellBase.Y-1);
				addCellToAttack(cellBase.X-1, cellBase.Y+1);
				addCellToAttack(cellBase.X-1, cellBase.Y+0);
				addCellToAttack(cellBase.X-1, cellBase.Y-1);
				addCellToAttack(cellBase.X+0, cellBase.Y+1);
				addCellToAttack(cellBase.X+0, cellBase.Y+0);
				addCellToAttack(cellBase.X+0, cellBase.Y-1);
				addCellToAttack(cellBase.X+1, cellBase.Y+1);
				addCellToAttack(cellBase.X+1, cellBase.Y+0);
				addCellToAttack(cellBase.X+1, cellBase.Y-1);
				addCellToAttack(cellBase.X+2, cellBase.Y+1);
				addCellToAttack(cellBase.X+2, cellBase.Y+0);
				addCellToAttack(cellBase.X+2, cellBase.Y-1);

				addCellToBlock(cellBase.X-2, cellBase.Y+2);
				addCellToBlock(cellBase.X-1, cellBase.Y+2);
				addCellToBlock(cellBase.X+0, cellBase.Y+2);
				addCellToBlock(cellBase.X+1, cellBase.Y+2);
				addCellToBlock(cellBase.X+2, cellBase.Y+2);

				addCellToBlock(cellBase.X-2, cellBase.Y-2);
				addCellToBlock(cellBase.X-1, cellBase.Y-2);
				addCellToBlock(cellBase.X+0, cellBase.Y-2);
				addCellToBlock(cellBase.X+1, cellBase.Y-2);
				addCellToBlock(cellBase.X+2, cellBase.Y-2);
			}
		}else if(SType == STYPE.CORNER) {
			// CORNER hits the 3x3 around the base and blocks four 2x2 squares at offsets 2..3 on
			// each diagonal.
			addCellToAttack(cellBase.X-1, cellBase.Y+1);
			addCellToAttack(cellBase.X-1, cellBase.Y+0);
			addCellToAttack(cellBase.X-1, cellBase.Y-1);
			addCellToAttack(cellBase.X+0, cellBase.Y+1);
			addCellToAttack(cellBase.X+0, cellBase.Y+0);
			addCellToAttack(cellBase.X+0, cellBase.Y-1);
			addCellToAttack(cellBase.X+1, cellBase.Y+1);
			addCellToAttack(cellBase.X+1, cellBase.Y+0);
			addCellToAttack(cellBase.X+1, cellBase.Y-1);
			
			addCellToBlock(cellBase.X+2, cellBase.Y+2);
			addCellToBlock(cellBase.X+2, cellBase.Y+3);
			addCellToBlock(cellBase.X+3, cellBase.Y+3);
			addCellToBlock(cellBase.X+3, cellBase.Y+2);
			addCellToBlock(cellBase.X-2, cellBase.Y-2);
			addCellToBlock(cellBase.X-2, cellBase.Y-3);
			addCellToBlock(cellBase.X-3, cellBase.Y-3);
			addCellToBlock(cellBase.X-3, cellBase.Y-2);
			addCellToBlock(cellBase.X+2, cellBase.Y-2);
			addCellToBlock(cellBase.X+2, cellBase.Y-3);
			addCellToBlock(cellBase.X+3, cellBase.Y-3);
			addCellToBlock(cellBase.X+3, cellBase.Y-2);
			addCellToBlock(cellBase.X-2, cellBase.Y+2);
			addCellToBlock(cellBase.X-2, cellBase.Y+3);
			addCellToBlock(cellBase.X-3, cellBase.Y+3);
			addCellToBlock(cellBase.X-3, cellBase.Y+2);
		}
	}
}
