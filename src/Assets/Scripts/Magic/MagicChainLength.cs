/*
 * Keeps a list of chosen gem cells and moves consumeMana in and out of the player's mana.
 * CheckCondition tests mana and an optional colour filter, and AddCell and RemoveCell edit the
 * list. RemoveCellsReturnMana refunds one cost for each cell still held. The skill button's in-use
 * effect follows isWorking on select, on deselect and in every Update through OnWorking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MagicChainLength : MagicSkill
{
    //Color

    public Cell.TYPE newColor = Cell.TYPE.T_INVALID;

    public List<Cell> cells = new List<Cell>();

    protected override void Start()
    {
        base.Start();
    }

    public override void Init (SkillButton skillButton, GameItem gameItem)
    {
        base.Init(skillButton, gameItem);

        cells = new List<Cell>();
        newColor = Cell.TYPE.T_INVALID;
    }

    void Update ()
    {
        if (wasInit && isActive)
        {//Working

            OnWorking();
        }
    }

    public override void OnSelect ()
    {
        playerLogic.UnSelectInventoryItem(gameItem);

        if (IsWorking())
        {
            skillButton.ShowInUseEffect(true);
        }
        else
        {
            skillButton.ShowInUseEffect(false);
        }
    }

    public override void OnDeselect ()
    {
        if (IsWorking()) {
            skillButton.ShowInUseEffect(true);
        }
        else {
            skillButton.ShowInUseEffect(false);
        }
    }

    public override void SetWorking (bool value)
    {
        isWorking = value;

        if (!value)
        {
            // Stopping resets the colour filter so any type passes CheckCondition again, and
            // OnDeselect then turns the in-use effect off.
            newColor = Cell.TYPE.T_INVALID;
            OnDeselect();
        }
    }
    public override bool IsWorking ()
    {
        return isWorking;
    }

    public bool AddCell (Cell cell)
    {
        // Only the five regular gem types are accepted; any other type, or a cell already in the
        // list, returns false and leaves the list unchanged.
        switch (cell.Type)
        {
            case Cell.TYPE.T_ATTACK:
            case Cell.TYPE.T_HEALTH:
            case Cell.TYPE.T_MANA:
            case Cell.TYPE.T_MONEY:
            case Cell.TYPE.T_EXP:
                {
                    if (!cells.Contains(cell))
                    {
                        cells.Add(cell);
                        return true;
                    }
                    return false;
                }
            default:
                {
                    return false;
                }
        }
    }

    public bool RemoveCell (Cell cell)
    {
        return cells.Remove(cell);
    }

    public bool RemoveCellsReturnMana ()
    {
        bool ret = false;
        // Each removed cell refunds consumeMana, so three held cells at a cost of 5 give back 15
        // mana; an already empty list returns false.
        while (cells.Count > 0)
        {
            cells.RemoveAt(cells.Count - 1);
            AddMana();
            ret = true;
        }
        return ret;
    }

    public bool CheckCondition (Cell cell)
    {

        // With newColor at T_INVALID any cell type passes and only mana is checked; otherwise the
        // cell must also match newColor.
        if (playerLogic.PlayerStats.StatsMana >= consumeMana &&
            (newColor == Cell.TYPE.T_INVALID || cell.Type == newColor))
        {
            return true;
        }

        return false;
    }

    public void ConsumeMana ()
    {
        playerLogic.PlayerStats.StatsMana -= consumeMana;
        playerLogic.UpdateContainerPlayer();
    }

    public void AddMana ()
    {
        playerLogic.PlayerStats.StatsMana += consumeMana;
        playerLogic.UpdateContainerPlayer();
    }

    public override void Clear ()
    {
        // SetWorking(false) already resets newColor; the list is emptied here without any refund,
        // unlike RemoveCellsReturnMana.
        SetWorking(false);
        cells.Clear();
        newColor = Cell.TYPE.T_INVALID;
    }

    public override bool OnWorking ()
    {
        if (IsWorking()) {
            skillButton.ShowInUseEffect(true);
        }
        else {
            skillButton.ShowInUseEffect(false);
        }

        return IsWorking();
    }
}
