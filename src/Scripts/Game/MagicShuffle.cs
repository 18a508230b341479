/*
 * A magic skill that spends mana as soon as it is selected and randomly permutes the positions of
 * regular, non-ghost-locked cells within range of the player's cell. StartShuffle collects those
 * cells, shuffles a list of their coordinates, and moves each cell with ChangePos while writing it
 * into BoardArr at its new slot. GameLogic stays in ST_MAGIC_WORKING until OnWorking finds that no
 * shuffled cell has Move set, then returns to ST_DONOTHING. With fewer than two cells nothing
 * moves and the skill deselects at once, after mana has already been deducted.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicShuffle : MagicSkill
{
    List<Cell> cellsToShuffle = new List<Cell>();

    public int range = 2;

    protected override void Start()
    {
        base.Start();
    }

    public override void Init(SkillButton skillButton, GameItem gameItem)
    {
        base.Init(skillButton, gameItem);
        cellsToShuffle.Clear();
    }

    /// <summary>
    /// Works only from the idle state, starting from the cell that FindPlayer returns.
    /// </summary>
    public override void OnSelect()
    {
        if (gameLogic.State == GameLogic.STATE.ST_DONOTHING)
        {
            if (HasMana())
            {
                // Mana is taken before StartShuffle knows whether anything will move.
                ConsumeMana();
                StartShuffle(gameLogic.FindPlayer(), range);
    
                gameLogic.currentMagicSkill = this;
                skillButton.SetInUse(true);
            }
            else
            {
                skillButton.SetInUse(false);
                Debug.Log("Cant use");
            }
        }
    }

    /// <summary>
    /// The button stays in use while the shuffle is animating.
    /// </summary>
    public override void OnDeselect()
    {
        if (IsWorking() == false)
        {
            skillButton.SetInUse(false);
        }
        else
        {
            skillButton.SetInUse(true);
        }
    }

    public bool HasMana()
    {
        return playerLogic.PlayerStats.StatsMana >= consumeMana;
    }

    public void ConsumeMana()
    {
        playerLogic.PlayerStats.StatsMana -= consumeMana;
        playerLogic.UpdateContainerPlayer();
    }

    void AddToProperList(Cell c)
    {
        if (c != null && c.IsRegularType() && c.isGhostLock == false && cellsToShuffle.Contains(c) == false)
        {
            cellsToShuffle.Add(c);
        }
    }

    public void StartShuffle(Cell fromCell, int size)
    {
        cellsToShuffle.Clear();
        gameLogic.GetCellsInRange(
            fromCell.X,
            fromCell.Y,
            size, new System.Func<Cell, bool>(
            (c) =>
            {
                AddToProperList(c);
                return false;
            }));

        // At least two cells are needed for a swap.
        if (cellsToShuffle.Count > 1)
        {
            SetWorking(true);
            gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
            List<Vector2> cellsPos = new List<Vector2>();
            foreach (Cell c in cellsToShuffle)
            {
                cellsPos.Add(new Vector2(c.X, c.Y));
            }
            // Swaps each position except the last with a random different index. Example with 3
            // cells: i = 0 swaps with 1 or 2, then i = 1 swaps with 0 or 2. Once Count is 2 or
            // more, the retry loop always finds some k that is not i.
            for (int i = 0; i < cellsPos.Count - 1; i++)
            {
                Vector2 v1 = cellsPos[i];
                int k = UnityEngine.Random.Range(0, cellsPos.Count);
                while (k == i)
                {
                    k = UnityEngine.Random.Range(0, cellsPos.Count);
                }
                Vector2 v2 = cellsPos[k];

                cellsPos[i] = v2;
                cellsPos[k] = v1;
            }

            Cell tmpCell = null;
            for (int i = 0; i < cellsToShuffle.Count; i++)
            {
                tmpCell = cellsToShuffle[i];
                Vector2 cPos = cellsPos[i];


                tmpCell.ChangePos((int)cPos.x, (int)cPos.y);
                // The new positions are a permutation of the old ones, so every old slot among
                // these cells is overwritten with the cell that now occupies it.
                gameLogic.BoardArr[(int)cPos.x, (int)cPos.y] = tmpCell;
            }
        }
        else
        {
            SetWorking(false);
            OnDeselect();
            if (gameLogic.currentMagicSkill == this)
            {
                gameLogic.currentMagicSkill = null;
            }
            gameLogic.State = GameLogic.STATE.ST_DONOTHING;
        }
    }

    /// <summary>
    /// Polled while the shuffle runs. It returns true until every shuffled cell has stopped moving.
    /// </summary>
    public override bool OnWorking()
    {
        if (cellsToShuffle.Count > 1)
        {            
            bool allStopped = true;
            for (int i=0; i<cellsToShuffle.Count; i++)
            {
                if (cellsToShuffle[i].Move == true)
                {
                    allStopped = false;
                    break;
                }
            }

            if (allStopped == true)
            {
                SetWorking(false);
                if (gameLogic.currentMagicSkill == this)
                {
                    gameLogic.currentMagicSkill = null;
                }
                OnDeselect();
                gameLogic.State = GameLogic.STATE.ST_DONOTHING;
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            // Nothing was shuffled, so GameLogic goes back to idle at once.
            gameLogic.State = GameLogic.STATE.ST_DONOTHING;
            return false;
        }
    }

    public override void Clear()
    {
        SetWorking(false);
        cellsToShuffle.Clear();
    }
}
