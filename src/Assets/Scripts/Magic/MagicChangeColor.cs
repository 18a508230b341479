/*
 * Colour-change spell. Selecting it while the board is idle and the player has enough mana does
 * three things: it sets ST_MAGIC_WORKING, registers this as gameLogic.currentMagicSkill and opens
 * the colour picker. A picker button stores selectedColor and hides the picker. The next OnHitCell
 * recolours the hit cell and the cells GetCellsInRange reports around it for size, charges
 * consumeMana, and hands the board to ST_BLOWING. Closing the picker, lacking mana or hitting no
 * cell deselects the spell instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MagicChangeColor : MagicSkill
{
    public GameObject uiMagicChangeColor;

    float timer = 0;

    public Cell.TYPE selectedColor = Cell.TYPE.T_INVALID;

    private List<Cell> cellsToChange = new List<Cell>();

    public int size = 1;

    protected override void Start()
    {
        uiMagicChangeColor.SetActive(false);
        base.Start();
    }

    public override void Init(SkillButton skillButton, GameItem gameItem)
    {
        base.Init(skillButton, gameItem);

        cellsToChange.Clear();
        selectedColor = Cell.TYPE.T_INVALID;
        timer = 0;
    }

    public override void OnSelect()
    {
        // Selection is ignored in any state other than ST_DONOTHING.
        if (gameLogic.State == GameLogic.STATE.ST_DONOTHING)
        {
            if (HasMana())
            {
                SetWorking(true);
                gameLogic.currentMagicSkill = this;
                gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

                uiMagicChangeColor.SetActive(true);
                skillButton.SetInUse(true);
            }
            else
            {
                Debug.Log("Cant USe");
                OnDeselect();
                MonoBehaviourSingleton<SndManager>.Instance.PlayError();
            }
        }
    }
    public override void OnDeselect()
    {
        SetWorking(false);
        skillButton.SetInUse(false);

        // Shared state is reset only when this spell is the registered one, and the state drops
        // back to idle only from ST_MAGIC_WORKING, so a state set elsewhere stays.
        if (gameLogic.currentMagicSkill == this)
        {
            selectedColor = Cell.TYPE.T_INVALID;
            gameLogic.currentMagicSkill = null;
            if (gameLogic.State == GameLogic.STATE.ST_MAGIC_WORKING)
            {
                gameLogic.State = GameLogic.STATE.ST_DONOTHING;
            }
        }
        if (uiMagicChangeColor.activeSelf)
        {
            uiMagicChangeColor.SetActive(false);
        }
    }

    public bool HasMana()
    {
        if(playerLogic.PlayerStats.StatsMana >= consumeMana)
        {
            return true;
        }
        return false;
    }

    public void ConsumeMana()
    {
        playerLogic.PlayerStats.StatsMana -= consumeMana;
        playerLogic.UpdateContainerPlayer();
    }

    void AddToProperList(Cell c)
    {
        // Skips null cells, non-regular types, cells already of the target colour and duplicates,
        // so mana is spent only when at least one cell will change.
        if(c!=null && c.IsRegularType() && c.Type != selectedColor && !cellsToChange.Contains(c))
        {
            cellsToChange.Add(c);
        }
    }

    public override void OnHitCell(Cell hitCell)
    {
        // Hits are ignored while the picker is open or before a colour is chosen, which leaves the
        // spell armed.
        if (uiMagicChangeColor.activeSelf)
            return;

        if (selectedColor == Cell.TYPE.T_INVALID)
            return;

        cellsToChange.Clear();

        if (hitCell != null)
        {
            AddToProperList(hitCell);

            // Each cell reported in range passes through the same filter as the hit cell.
            gameLogic.GetCellsInRange(hitCell.X, hitCell.Y, size,(c) => { AddToProperList(c); return false; });

            if (cellsToChange.Count > 0)
            {
                // Mana is charged once per cast, not once per recoloured cell.
                ConsumeMana();

                for (int i = 0; i < cellsToChange.Count; i++)
                {
                    int x = cellsToChange[i].X;
                    int y = cellsToChange[i].Y;
                    // The power effect is read before InitRegular so that its special and damage
                    // types can be applied again to the recoloured cell.
                    CellEffectPower eff = cellsToChange[i].powerEffect;

                    cellsToChange[i].InitRegular(x,y,false,selectedColor);

                    if (eff)
                    {
                        cellsToChange[i].SetSpecial(eff.specialType, eff.damageType);
                    }
                }

                // OnDeselect sets the state back to ST_DONOTHING, so ST_BLOWING has to be set
                // after it.
                OnDeselect();
                gameLogic.State = GameLogic.STATE.ST_BLOWING;
            }
            else
            {
                Debug.Log("Nothing in range changed");
                OnDeselect();
                gameLogic.State = GameLogic.STATE.ST_DONOTHING;
            }

        }
        else
        {
            Debug.Log("Wrong cell");
            OnDeselect();
        }
    }
    public override bool OnWorking()
    {
        return true;
    }

    public override void Clear ()
    {
        SetWorking(false);
        cellsToChange.Clear();
        selectedColor = Cell.TYPE.T_INVALID;
        timer = 0;
    }

    public void OnSelectAttack()
    {
        selectedColor = Cell.TYPE.T_ATTACK;
        uiMagicChangeColor.SetActive(false);
    }
    public void OnSelectMoney()
    {
        selectedColor = Cell.TYPE.T_MONEY;
        uiMagicChangeColor.SetActive(false);
    }
    public void OnSelectHealth()
    {
        selectedColor = Cell.TYPE.T_HEALTH;
        uiMagicChangeColor.SetActive(false);
    }
    public void OnSelectMana()
    {
        selectedColor = Cell.TYPE.T_MANA;
        uiMagicChangeColor.SetActive(false);
    }
    public void OnCloseBtn()
    {
        uiMagicChangeColor.SetActive(false);
        OnDeselect();
    }
}
