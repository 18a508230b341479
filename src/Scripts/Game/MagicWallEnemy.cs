/*
 * A magic skill that, once selected with enough mana, turns regular cells around a tapped enemy
 * into holes for a number of turns. OnHitCell collects those cells through GetCellsAroundEnemy and
 * wraps them in a MagicWallElem, which sets each one to T_HOLE and shows a wall effect. It then
 * spends mana and hands the turn to enemy logic. OnEndTurn advances every wall's counter and
 * removes expired walls, restoring each cell's RealType. Several walls can exist at once, each
 * tracked in magicWalls.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicWallEnemy : MagicSkill
{
    List<Cell> cellsToBlock = new List<Cell>();
    public int wallSize = 1;
    public int maxTurns = 1;

    /// <summary>
    /// One active wall: the cells it blocks and how many turns it has lasted.
    /// </summary>
    public class MagicWallElem
    {
        public List<Cell> blockedCells;
        public int turnsPassed = 0;
        public int maxTurns = 0;

        public MagicWallElem()
        {
        }

        public void Init(List<Cell> cellsToBlock, int maxTurns)
        {
            turnsPassed = 0;
            this.maxTurns = maxTurns;
            // A copy, so clearing cellsToBlock afterwards does not empty the wall.
            blockedCells = new List<Cell>(cellsToBlock);
            foreach (Cell cell in blockedCells)
            {
                cell.Type = Cell.TYPE.T_HOLE;
                // A cell without a wall effect gets a new one. An existing effect is reused by
                // swapping its sprite.
                if (cell.wallEffect == null)
                {
                    MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Wall_Block, cell, true);
                }
                else
                {
                    cell.wallEffect.SetSprite(MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite("stone_lock_v1"));
                }
            }
        }

        public void RemoveWall()
        {
            foreach (Cell cell in blockedCells)
            {
				// Restores the type each cell had before it became a hole.
				cell.Type = cell.RealType;
                if (cell.wallEffect != null)
                {
                    cell.RemoveEffect(cell.wallEffect);
                }
            }
            blockedCells.Clear();
        }

        /// <summary>
        /// Called once per turn end. The sprite changes on the second call, and the wall is removed
        /// when turnsPassed reaches maxTurns + 1. Example: with maxTurns 1, call 1 gives 1 and the
        /// wall stays; call 2 gives 2, which swaps the sprite and removes the wall in the same
        /// call.
        /// </summary>
        public bool TurnPassed()
        {
            turnsPassed++;

            if (turnsPassed == 2)
            {
                foreach (Cell cell in blockedCells)
                {
                    cell.wallEffect.SetSprite(MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite("stone_lock_v2"));
                }
            }
            
            if (turnsPassed >= maxTurns +1)
            {
                this.RemoveWall();
                return true;
            }
            return false;
        }
    }

    public List<MagicWallElem> magicWalls = new List<MagicWallElem>();

    protected override void Start()
    {
        base.Start();
    }

    public override void Init(SkillButton skillButton, GameItem gameItem)
    {
        base.Init(skillButton, gameItem);
        cellsToBlock.Clear();
        magicWalls.Clear();
    }

    public override void OnSelect()
    {
        if(gameLogic.State == GameLogic.STATE.ST_DONOTHING)
        {
            if (HasMana())
            {
                SetWorking(true);
                gameLogic.currentMagicSkill = this;
                gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
                skillButton.SetInUse(true);
            }
            else
            {
                Debug.Log("Cant USe");
                OnDeselect();
                skillButton.SetInUse(false);
            }
        }   
    }

    /// <summary>
    /// Unlike the other skills, this always resets fully: it clears the work flag, unregisters
    /// itself and returns the working state to idle.
    /// </summary>
    public override void OnDeselect()
    {
        cellsToBlock.Clear();
        SetWorking(false);

        if (gameLogic.currentMagicSkill == this)
        {
            gameLogic.currentMagicSkill = null;
        }
 
        skillButton.SetInUse(false);
        if (gameLogic.State == GameLogic.STATE.ST_MAGIC_WORKING)
        {
            gameLogic.State = GameLogic.STATE.ST_DONOTHING;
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
        if (c != null && c.IsRegularType() && c.isGhostLock == false && cellsToBlock.Contains(c) == false)
        {
            cellsToBlock.Add(c);
        }
    }

    public override void OnHitCell(Cell hitCell)
    {
        cellsToBlock.Clear();
        // Only enemy cells are accepted. A tap on any other cell is logged, and the skill stays
        // selected.
        if (hitCell.Type == Cell.TYPE.T_ENEMY)
        {
            EnemyBeh ge = (hitCell.enemyBeh ? hitCell.enemyBeh : hitCell.ghost);
            Vector2 enemyPos = ge.GetPos();
            // Uses enemyBeh, or the ghost if there is none. The enemy's width from GetEnemySize is
            // passed along with wallSize to size the ring of cells.
            gameLogic.GetCellsAroundEnemy(
                (int)enemyPos.x,
                (int)enemyPos.y,
                wallSize,
                (int)Helpers.GetEnemySize(ge.EnemyType).x, new System.Func<Cell, bool>(
                (c) =>
                {
                    AddToProperList(c);
                    return false;
                }));

            if (cellsToBlock.Count > 0)
            {
                MagicWallElem elem = new MagicWallElem();
                elem.Init(cellsToBlock, maxTurns);
                magicWalls.Add(elem);
                ConsumeMana();
                OnDeselect();
                // OnDeselect has just set the state to idle. This overrides it so that enemy logic
                // runs next.
                gameLogic.State = GameLogic.STATE.ST_ENEMY_LOGIC;
                gameLogic.wasSkillUsed = true;
                Debug.Log("!!!!!!!!!!!!!!!!!!!!GameLogic.STATE.ST_ENEMY_LOGIC");
                cellsToBlock.Clear();
            }
            else
            {
                // No free cells: the skill cancels without spending mana, but wasSkillUsed is
                // still set.
                Debug.Log("No cells arround enemy to block");
                OnDeselect();
                gameLogic.State = GameLogic.STATE.ST_DONOTHING;
                gameLogic.wasSkillUsed = true;
            }
        }
        else
        {
            Debug.Log("Wrong cell hit");
        }
    }

    /// <summary>
    /// Removes expired walls while iterating. The i-- after RemoveAt keeps the next wall from being
    /// skipped.
    /// </summary>
    public void OnEndTurn()
    {
        for (int i = 0; i < magicWalls.Count; i++)
        {
            if (magicWalls[i].TurnPassed())
            {
                magicWalls.RemoveAt(i);
                i--;
                continue;
            }            
        }
    }

    /// <summary>
    /// True from selection until OnDeselect clears the work flag.
    /// </summary>
    public override bool OnWorking()
    {
        return this.IsWorking();
    }

    public override void Clear()
    {
        SetWorking(false);
        cellsToBlock.Clear();
    }

}
