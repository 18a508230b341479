/*
 * Takes the boss off the board and brings it back through BackToBoard. OnEnterLogic alternates on
 * state. From 0 it sets Times from remaining health, writes the ghost cell back into BoardArr,
 * hides and deactivates the boss, and starts the pylon telekinesis. From 1 it only resets state
 * and forcePick. Both branches finish the skill at once.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Telekinesis : BossLogicBase
{
    public float TH2 = 0.6f;    //60% 阶段2
    public float TH3 = 0.3f;    //30% 阶段3

    public int Damge = 20;

    [HideInInspector]
    public int Times = 1;

    int state = 0;      //1 准备传送 0 回来了

    public override void Initialize ( EnemyBeh enemyBeh, BossBeh bossBeh ) {
        base.Initialize ( enemyBeh, bossBeh );
    }

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
    }

    public override void OnEnterLogic () 
    {
        if (state == 0)       //BossSleep
        {
            // Health fraction. Live 50 of 100 gives 0.5, which lies between TH3 and TH2 and sets
            // Times to 2. Exactly 0.6 or 0.3 also gives 2.
            float l = (float)enemyBeh.live / (float)enemyBeh.liveMax;

            if (l > TH2)
            {
                Times = 1;
            }
            else if (TH3 <= l && l <= TH2)
            {
                Times = 2;
            }
            else
            {
                Times = 3;
            }

            forcePick = true;
            state = 1;

            enemyBeh.Sleeping = true;
            enemyBeh.SetGhosts(false);
            if (enemyBeh.ghost != null)
            {
                enemyBeh.ghost.SetGhost(false);
                // The ghost cell goes back into BoardArr at its own coordinates before the
                // reference is dropped.
                gameLogic.BoardArr[enemyBeh.ghost.X, enemyBeh.ghost.Y] = enemyBeh.ghost;
            }
            enemyBeh.ghost = null;

            enemyBeh.gameObject.SetActive(false);
            gameLogic.pylonManager.DoTelekinesis(1);

            MonoBehaviourSingleton<SndManager>.Instance.PlaySkillTeleport();
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Rock_Telekinesis_Start, enemyBeh.transform.position);
        }
        else if (state == 1)    //BossBack
        {
            state = 0;
            forcePick = false;
        }
        bossBeh.curState = BossState.UsingSkillDone;
    }

    /// <summary>
    /// Reads the cell at the pylon's return position and keeps it as the ghost before that BoardArr
    /// slot is overwritten with the boss cell. It then reactivates and wakes the boss and sets
    /// Times to 0.
    /// </summary>
    public void BackToBoard()
    {
        Cell cell = gameLogic.pylonManager.GetBossBack();
        enemyBeh.ghost = gameLogic.BoardArr[cell.X, cell.Y];
        enemyBeh.ghost.SetGhost(true, enemyBeh);

        enemyBeh.cell.SetEnemyPos(cell.X, cell.Y);
        enemyBeh.SetGhosts(true);
        gameLogic.BoardArr[enemyBeh.cell.X, enemyBeh.cell.Y] = enemyBeh.cell;


        enemyBeh.gameObject.SetActive(true);

        enemyBeh.Sleeping = false;
        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Rock_Telekinesis_End, enemyBeh.transform.position);

        Times = 0;
    }

    public override void OnUpdateLogic()
    {

    }

    public override void OnExitLogic () 
    {

    }

    public override float PickChance () 
    {
        return 0;
    }

    public override int GetDamage () 
    {
        return 0;
    }

    public override void OnEndTurn()
    {
    }
}
