/*
 * Base for tutorial steps. StartTutorial runs Initialize once if needed, activates the object and
 * starts the overridable Do_TutorialLogic coroutine. IsCompleted reports completion from an
 * inspector override or from PersistenceData by id. Do_SelectionFeatherCombo guides the player
 * through selecting a fixed chain of board cells. It blocks every other gem, shows the path with
 * LineDrawer, unlocks chain cells as the selection grows, and restores all colliders once the game
 * reaches the blowing state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialBase : MonoBehaviour {

	public string tuturialName = "tut name";

    [Tooltip("1 = completed | -1 -not completed")]
	public int forceState;
	
	public int id;
	
	public LineDrawer lineDrawer;

	private bool wasInit;
	/// <summary>
	/// Set when the logic starts and never cleared in this class, so StartTutorial launches
	/// Do_TutorialLogic at most once per instance.
	/// </summary>
	private bool isWorking;

	public virtual void Initialize()
	{
		wasInit = true;
	}

	public void StartTutorial()
	{
		if (!wasInit)
		{
			Initialize();
			// Set here as well so the flag holds even if an override of Initialize does not call
			// the base.
			wasInit = true;
		}
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		if (!isWorking)
		{
			isWorking = true;
			StopCoroutine("Do_TutorialLogic");
			StartCoroutine("Do_TutorialLogic");
		}
	}

	public virtual IEnumerator Do_TutorialLogic()
	{
		Debug.Log("start " + tuturialName);
		yield return null;
	}

	public virtual bool IsCompleted()
	{
		if (forceState != 0) 
		{
			Debug.Log(tuturialName + " is forced state: " + forceState);
			if (forceState == 1)
			{
				return true;
			}
			if (forceState == -1)
			{
				return false;
			}
		}
		bool completed = MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(id);
		return completed;
	}
	
	public virtual bool IsWorking()
	{
		return isWorking;
	}

	public IEnumerator Do_SelectionFeatherCombo(Vector2[] cellBoardPoses, List<Cell> goodCells)
	{
		var gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		var crystalsMoved = false;

		var cellPoses = new List<Vector3>();
		goodCells = new List<Cell>();
		// Board coordinates are truncated to ints. goodCells[i] and cellPoses[i] share an index,
		// so the array order is the path the feather draws.
		for (int i = 0; i < cellBoardPoses.Length; i++)
		{
			var pos = cellBoardPoses[i];
			goodCells.Add(gameLogic.getCell((int)pos.x, (int)pos.y));
			cellPoses.Add(goodCells[i].transform.position);
		}

		// The predicate also disables the collider of every gem outside the chain, and the
		// returned list is used at the end to re-enable them.
		var wrongCells = gameLogic.GetAllGemsOnBoardByCondition(g => 
		{
			if (g != null && !goodCells.Contains(g))
			{
				if (g.col)
				{
					g.col.enabled = false;
				}
				return true;
			}
			return false;
		});

		for (int i = 0; i < goodCells.Count; i++)
		{
			goodCells[i].col.enabled = false;
		}

		lineDrawer.StartMove(cellPoses);
		var isFeatherMoving = true;

		yield return new WaitForSeconds(0.1f);
		
		// Only the first chain cell accepts input at the start, so selection must begin there.
		goodCells[0].col.enabled = true;
		var selectedCells = gameLogic.GetSelectedCells();
		Cell cell = null;

		while (!crystalsMoved)
		{
			// The feather fades as soon as anything is selected and replays from the start if the
			// selection is emptied.
			if (selectedCells.Count > 0)
			{
				if (isFeatherMoving)
				{
					isFeatherMoving = false;
					lineDrawer.StopMoveFade();
				}
			}
			else
			{
				if (!isFeatherMoving)
				{
					isFeatherMoving = true;
					lineDrawer.StartMove(null);
				}
			}

			if (gameLogic.State == GameLogic.STATE.ST_SELECTING)
			{
				// Cell i is enabled while i is at most the selection count; with a 4-cell chain
				// and 1 cell selected, only goodCells[1] is enabled, and goodCells[2] and
				// goodCells[3] stay off.
				for (int i = 1; i < goodCells.Count; i++)
				{
					cell = goodCells[i];
					if (i > selectedCells.Count)
					{
						if (cell)
						{
							cell.col.enabled = false;
						}
					}
					else
					{
						if (cell)
						{
							cell.col.enabled = true;
						}
					}
				}
			}
			else
			{
				for (int i = 1; i < goodCells.Count; i++)
				{
					cell = goodCells[i];
					if (cell)
					{
						cell.col.enabled = false;
					}
				}
			}
			// Reaching the blowing state ends the guidance.
			if (gameLogic.State == GameLogic.STATE.ST_BLOWING)
			{
				crystalsMoved = true;
				break;
			}
			yield return null;
		}

		// Index 0 was never disabled after the start, so the restore loop begins at 1; afterwards
		// every blocked gem is re-enabled and the feather is faded if it is still running.
		for (int i = 1; i < goodCells.Count; i++)
		{
			cell = goodCells[i];
			if (cell)
			{
				cell.col.enabled = true;
			}
		}

		for (int i = 0; i < wrongCells.Count; i++)
		{
			cell = wrongCells[i];
			if (cell)
			{
				if (cell.col)
				{
					cell.col.enabled = true;
				}
			}
		}

		if (isFeatherMoving)
		{
			isFeatherMoving = false;
			lineDrawer.StopMoveFade();
		}
	}
}
