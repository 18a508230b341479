/*
 * Casts an instant fire burst around the player's cell. Nearby regular cells are destroyed, unless
 * a freeze or stone effect on them is stripped instead. Enemies in range take fire damage once
 * each, and unlit torches are lit. OnClickSelect calls UseSkill right away, with no target step.
 * OnWorking spins the player cell toward 360 degrees while the spell works. A callback after 1.1
 * seconds ends the spell: it resets result, sets the game to ST_BLOWING and resets the rotation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class PlayerSkill_FireGlow : PlayerSkillBase
{
    /// <summary>
    /// These are copied from the preset. range sets the radius for GetCellsToConsider.
    /// </summary>
    public int damage = 10;
    public int range = 1;

    /// <summary>
    /// Target z rotation for OnWorking. UseSkill sets it to 360.
    /// </summary>
    float angle = 0.0f;
    public PlayerSkill_FireGlow()
    {
    }

    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);
        damage = (preset as PlayerSkill_FireGlow).damage;
        range = (preset as PlayerSkill_FireGlow).range;
    }

    public override bool CanUseSkill()
    {
        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        // Regular cells in range count only while this state is set.
        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

        List<Cell> cellsInRange = GetCellsToConsider();
        
        // The list is checked before each hit, so an enemy spanning several cells is hurt once.
        List<EnemyBeh> damagedEnemies = new List<EnemyBeh>(); // do not damage the same enemy more than once (enemy can occupy more than 1 cell)

        angle = 360.0f;
        // The turn is started before any AddCellToDestroy or AddAnimToSpawn call, so those are
        // recorded within it.
        if (gameLogic.IsOnlineGame())
        {
            gameLogic.networkGame.StartTurn();
        }

        for (int i = 0; i < cellsInRange.Count; ++i)
        {
            Cell c = cellsInRange[i];

            if (c.IsRegularType() && !c.isGhostLock)
            {
                bool destroyCell = true;

                // Mana cells that are about to be destroyed are marked so they award no points.
                // The freeze branch below sets this back to true when the cell survives.
                if (c.Type == Cell.TYPE.T_MANA)
                {
                    c.canAddPoints = false;
                }

                // A frozen cell is thawed instead of destroyed. The frozen place is cleared and
                // the thaw counts toward the remove-effect quest.
                if (c.freezeEffect)
                {
                    gameLogic.RemoveFrozenPlace(c.X, c.Y);
                    gameLogic.AddQuestValue(QuestType.Q_RemoveEffect, (int)c.freezeEffect.effectType);
                    c.freezeEffect.RemoveEffect();
                    c.canAddPoints = true;
                    destroyCell = false;
                }

                // A stone effect is removed instead of destroying the cell. A cell with both
                // freeze and stone loses both and stays.
                if (c.stoneEffect != null)
                {
                    c.stoneEffect.RemoveEffect();
                    destroyCell = false;
                }

                if (destroyCell)
                {
                    if (gameLogic.IsOnlineGame())
                    {
                        gameLogic.networkGame.AddCellToDestroy(new UnityEngine.Vector2(c.X, c.Y));
                    }

                    gameLogic.destroyCell(c);  
                }

            } else if (c.Type == Cell.TYPE.T_ENEMY)
            {
                // get enemy
                EnemyBeh enemy = c.enemyBeh;
                // look for ghost version
                if (enemy == null)
                    enemy = c.ghost;

                if (enemy)
                {
                    if (!damagedEnemies.Contains(enemy))
                    {
                        damagedEnemies.Add(enemy);

                        HitInfo hitInfo = new HitInfo();
                        // The damage goes into the second slot of SetDamage, which is the slot
                        // this fire skill fills. The ice, poison and lightning skills use other
                        // slots.
                        hitInfo.SetDamage(0, GetDamage(), 0,0,0);
                        hitInfo.itemType = Item.TYPE.MAGIC;
                        hitInfo.itemId = this.id;

                        enemy.DoHurt(hitInfo);
                        enemy.SpotPlayerAction(true);
                    }
                }
            } 
            else if(c.Type == Cell.TYPE.T_TORCH)
            {
                // A torch that is already lit is skipped, so the quest counter only rises for
                // newly lit torches.
                TorchBeh tb = gameLogic.torchManager.FindTorch(c);

                if (tb && !tb.IsFired())
                {
                    gameLogic.AddQuestValue(QuestType.Q_FireTorch, 0, 1);
                    tb.SetFired(true);
                }
            }
        }

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Glow_Fire, this.playerCell.transform.position);
        // After 1.1 seconds the skill is released and result ends as NOT_USED. Until then
        // isSelected stays true, which makes OnClickSelect ignore clicks.
        playerLogic.InvokeAfterTime(1.1f, () => {
            result = CANT_USE;
            isSelected = false;
            gameLogic.State = GameLogic.STATE.ST_BLOWING;
            skillButton.ShowInUseEffect(false);
            playerLogic.UnSelectInventoryItem(this.gameItem);
            result = NOT_USED;
            playerCell.transform.localRotation = Quaternion.identity;
        });

        if (gameLogic.IsOnlineGame())
        {
            gameLogic.networkGame.AddAnimToSpawn(playerCell.transform.position, 0, "SpinF", string.Empty);
        }
        MonoBehaviourSingleton<SndManager>.Instance.PlayCellFire();
        skillButton.UpdateState();
        skillButton.SkillClicked( );
    }

    public override void OnWorking()
    {
        base.OnWorking();
        // The angle is eased toward 360 each frame and stops once it is within one degree. For
        // example, from 0 at a deltaTime of 0.02 the step factor is 0.2, so z becomes 72.
        float currentAngle = playerCell.transform.eulerAngles.z;
        if (Mathf.Abs(currentAngle - angle) > 1.0f)
        {
            currentAngle = Mathf.Lerp(currentAngle, angle, Time.deltaTime * 10);

            playerCell.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, currentAngle);
        }
    }


    public int GetDamage()
    {
        // 70 percent of MaxMana, truncated. For example, MaxMana 45 gives 31.5, which becomes 31.
        return (int)(MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.MaxMana * 0.7f);
    }

    public override string GetStringDmg()
    {
        return GetDamage().ToString();
    }

    public override void OnClickSelect()
    {
        // A second click while the spell runs, or before result returns to NOT_USED, does nothing.
        if (isSelected)
            return;

        if ( result != NOT_USED)
            return;

        if (CanUseSkill())
        {
            isSelected = true;
            skillButton.ShowInUseEffect(true);
            UseSkill();
            skillButton.UpdateState();
            DeselectOtherSpells();
        }
    }

    List<Cell> GetCellsToConsider()
    {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 playerCellPos = playerCell.GetPos();

        // CellCheck picks which cells GetCellsInRange returns around the player's grid position.
        return gameLogic.GetCellsInRange((int)playerCellPos.x, (int)playerCellPos.y, range, CellCheck);
    }

    bool CellCheck(Cell cell)
    {
        if (cell)
        {
            // Torches are included here so the loop can light them. Cells with a stone effect are
            // included whatever their type.
            if (Cell.IsRegularType(cell.Type) || cell.Type == Cell.TYPE.T_ENEMY || cell.Type == Cell.TYPE.T_TORCH || cell.stoneEffect != null)
                return true;
        }

        return false;
    }
}
