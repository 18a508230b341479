/*
 * Runs a boss skill that destroys the regular, unfrozen cells around the boss and hurts the
 * player. It uses the same timed sequence as FireSpinBoss. At 0.25 s torches on the affected cells
 * are unlit, a falling gem is shown for each cell, the cell is destroyed and the player takes
 * damage. The board is refilled at 0.5 s, and result reaches 2 at 0.8 s, which lets OnUpdateLogic
 * end the skill. PickChance matches FireSpinBoss except that it has no orb limit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class IceSpinBoss : BossLogicBase
{
    public int damage = 10;
    public int range = 2;
    
    public IceSpinBoss()
    {
    }
    
    public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    {
        base.Initialize(enemyBeh, bossBeh);
    }
    
    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
        // The preset must be an IceSpinBoss; any other type makes the as-cast yield null and
        // reading its fields throws.
        damage = (preset as IceSpinBoss).damage;
        range = (preset as IceSpinBoss).range;
    }

    /// <summary>
    /// 0 while waiting, 1 after the refill, 2 when OnUpdateLogic may finish; reset on each entry.
    /// </summary>
    int result = 0;
    public override void OnEnterLogic()
    {
        result = 0;
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Glow_Ice_Boss, enemyBeh.transform.position);

        // Captured by the delayed callback, which checks each cell again because the board can
        // change during the delay.
        List<Cell> cells = gameLogic.GetCellsAroundEnemy(enemyBeh.cell.X, enemyBeh.cell.Y, range, (int)enemyBeh.size.x, (c) => 
		    { 
			    if (c && c.IsRegularType())
				    return true;
			    else 
				    return false; 
		    });

        MonoBehaviourSingleton<SndManager>.Instance.PlayCellIce();

        gameLogic.InvokeAfterTime(0.25f, () => {

            for (int i = 0; i < cells.Count; i++) 
            {
                Cell c = cells[i];

                if (c && c.powerEffect != null)
                    c.RemoveSpecialForce();

                // Frozen, ghost-locked or enemy-occupied cells survive the spin.
                if ( c && c.IsRegularType() && !c.isGhostLock && c.enemyBeh == null && c.freezeEffect == null )
                {
                    List<TorchBeh> torches = gameLogic.torchManager.FindAllTorchesInPosition(c.X, c.Y, true);
                    for (int j = 0; j < torches.Count; j++) 
                    {
                        // Torches on the cell are unlit before the cell is removed.
                        torches[j].SetFired(false);
                    }

					// The gem reads RealType and position before DestroySilentlyCell removes the
					// cell.
					GemMove gem = MonoBehaviourSingleton<FillUpManager>.Instance.GetGem();
					gem.Init(c.RealType, c.transform.position, GemMove.RemoveCellType.Fall_Rot);
                    gameLogic.DestroySilentlyCell(c);
                }
            }
            // The damage goes in the fourth argument of Hurt, unlike FireSpinBoss, which uses the
            // second.
            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, 0, GetDamage(), 0);
        });

        gameLogic.InvokeAfterTime(0.5f, () =>
		    {
                // Refills the spots emptied by the destruction 0.25 s earlier.
                gameLogic.FillEmptyBoardSpots();
			    result = 1;
		    });

        gameLogic.InvokeAfterTime(0.8f, () =>
		    {
			    result = 2;
		    });

        bossBeh.curState = BossState.UsingSkill;
    }
    
    public override void OnUpdateLogic()
    {
        if (result == 2)
            bossBeh.curState = BossState.UsingSkillDone;
    }
    
    public override void OnExitLogic()
    {
        
    }
    
    /// <summary>
    /// Example with range 2: distance (2,1) gives a random weight, 0.7–1 if no skill has been used
    /// yet. Distance (1,0) falls through to base.PickChance.
    /// </summary>
    public override float PickChance()
    {
        if (playerLogic.PlayerStats.StatsHealth <= 0.0f)
            return 0;

        Vector2 playerDist = enemyBeh.GetDistanceToPlayer();
        if (playerDist.x > range || playerDist.y > range)
            return 0;

        if ((int)playerDist.x > 1 || (int)playerDist.y > 1)
        {
            if (bossBeh.previousSkillLogic == (BossLogicBase)this)
            {
                return UnityEngine.Random.Range(0.0f, 0.35f);
            }
            else if (bossBeh.previousSkillLogic != null)
            {
                return UnityEngine.Random.Range(0.35f, 0.7f);
            }
            else
            {
                return UnityEngine.Random.Range(0.7f, 1.0f);
            }
        }

        return base.PickChance();
    }
    

    public override int GetDamage()
    {
        return damage;
    }
}
