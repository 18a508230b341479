/*
 * Runs a lever-driven boss fight. Init swaps the cell at (19, 36) for a metal lock carrying the
 * lever, raises the boss's armor and listens to its hurt event. StartShowLever shields the boss
 * and, with input blocked, moves the camera past four board cells and back to the player. After a
 * cell is selected and a blowing phase ends, the lever flips, the armor drops, the shield breaks
 * and the camera returns. With no boss, Init removes the lever and StartShowLever, EndRound and
 * doHurtBoss return at once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class LockManager : MonoBehaviour
{
    public GameLogic gameLogic;

    ChimeraBeh chimeraToChange;

    [HideInInspector]
    public EnemyBeh boss;

    Cell selected;

    public Sprite SpawnSprite;

    public Transform lever;

    bool leverSwitch = false;

    GameObject shield;

    public int ResBeforLever = 100;
    public int ResAfterLever = 10;

    public void Init()
    {
        boss = gameLogic.EnemyMan.GetBoss(50);

        if (boss == null)
        {
            Destroy(lever.gameObject);
            return;
        }
#region Win
        // The chimera at (12, 11) gets ChangeLayer(true) here and is set back only when the camera
        // tour ends in endPlayer.
        Cell c = gameLogic.getCell(12, 11);
        if (c != null)
        {
            chimeraToChange = c.gameObject.GetComponent<ChimeraBeh>();
            chimeraToChange.ChangeLayer(true);
        }
#endregion

#region Lever
        int x = 19;
        int y = 36;
        // The existing cell is removed silently and replaced by a T_METAL_LOCK cell, whose
        // position the lever sprite then takes.
        gameLogic.DestroySilentlyCell(gameLogic.getCell(x, y));
        gameLogic.AddCell(x, y, Cell.TYPE.T_METAL_LOCK);
        lever.position = gameLogic.getCell(x, y).transform.position;

        boss.OnDoHurt += doHurtBoss;
        // All five armor values start at ResBeforLever and stay there until the lever is switched.
        boss.SetArmor(ResBeforLever, ResBeforLever, ResBeforLever, ResBeforLever, ResBeforLever);

#endregion

    }
    
    public void StartShowLever()
    {
        if (boss == null)
        {
            return;
        }

        shield = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Gigant_Shield, boss.transform.position);
        // Parenting keeps the shield on the boss until endShield destroys it.
        shield.transform.parent = boss.transform;

        // Input stays blocked through the callback chain endOne to endFour; only endPlayer enables
        // it again.
        MonoBehaviourSingleton<InputController>.Instance.enabled = false;
        MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
        Vector3 vec = gameLogic.getCell(4, 19).transform.position;
        vec.z = Camera.main.transform.position.z;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(vec, 1, endOne);


    }
    private void endOne()
    {
        Vector3 vec = gameLogic.getCell(19, 4).transform.position;
        vec.z = Camera.main.transform.position.z;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(vec, 1, endTwo);
    }
    private void endTwo()
    {
        Vector3 vec = gameLogic.getCell(34, 19).transform.position;
        vec.z = Camera.main.transform.position.z;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(vec, 1, endThree);
    }
    private void endThree()
    {
        Vector3 vec = gameLogic.getCell(19, 36).transform.position;
        vec.z = Camera.main.transform.position.z;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(vec, 1, endFour);
    }
    private void endFour()
    {
        Vector3 vec = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position;
        vec.z = Camera.main.transform.position.z;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(vec, 1, endPlayer);
    }

    private void endPlayer()
    {
        MonoBehaviourSingleton<InputController>.Instance.enabled = true;
        MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(false);
        chimeraToChange.ChangeLayer(false);
    }

    public void EndRound()
    {
        if (boss == null)
        {
            return;
        }

        // Every hive spawner is blocked when a round ends, and once none remain the boss's first
        // skill, cast to FireBlastBoss, is activated.
        List<EnemyBeh> spawners = gameLogic.EnemyMan.GetSpawners();

        for (var i = 0; i < spawners.Count; i++)
        {
            ESkill_HiveSpawner sh = spawners[i].GetSkill<ESkill_HiveSpawner>();
            if (sh != null)
            {
                sh.blockUse = true;
            }
        }

        // if there are no spawners left
        if (spawners.Count == 0)
        {
            FireBlastBoss firebastBoss = (FireBlastBoss)boss.bossBeh.skillsLogics[0];
            firebastBoss.Active = true;
        }
    }
    public void EndBlowing()
    {
        // The lever can be switched only once; after that CanSelect returns false.
        if (leverSwitch)
        {
            return;
        }

        // selected is set by SelectedCell and cleared at the end of every call, so the lever flips
        // only if a cell was selected since the previous blowing phase ended.
        if (selected != null)
        {
            leverSwitch = true;
            lever.GetComponent<SpriteRenderer>().flipY = true;
            MonoBehaviourSingleton<InputController>.Instance.enabled = false;
            MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
            // Holding the camera where it is for 0.5 s delays the shield sequence that starts in
            // beforEndShield.
            MonoBehaviourSingleton<CenterCamera>.Instance.CustomMoveByTime(Camera.main.transform.position, 0.5f, beforEndShield);
        }

        selected = null;
    }
    private void beforEndShield()
    {
        boss.SetArmor(ResAfterLever, ResAfterLever, ResAfterLever, ResAfterLever, ResAfterLever);
        Vector3 vec = boss.cell.transform.position;
        vec.z = Camera.main.transform.position.z;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(vec, 1, endShield);
        FireBlastBoss firebastBoss = (FireBlastBoss)boss.bossBeh.skillsLogics[0];
        firebastBoss.Active = true;
    }
    private void endShield()
    {
        Destroy(shield);
        shield = null;
        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Gigant_ShieldBreak, boss.cell.transform.position);
        Vector3 vec = Camera.main.transform.position;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMoveByTime(vec, 1.5f, endShieldOff);
        MonoBehaviourSingleton<SndManager>.Instance.PlayBossGenerator();
    }
    
    private void endShieldOff()
    {
        // Reuses the last tour step to move back to the player and finish in endPlayer, which
        // enables input again.
        endFour();
    }

    public void SelectedCell(Cell c)
    {
        selected = c;
    }

    public bool CanSelect()
    {
        return !leverSwitch;
    }
    
    public void doHurtBoss()
    {
        if (boss == null)
        {
            return;
        }

        List<EnemyBeh> spawners = gameLogic.EnemyMan.GetSpawners();

        // Once no spawners remain or the lever is switched, hurting the boss activates its fire
        // blast instead of releasing spawners.
        if (spawners.Count == 0 || leverSwitch)
        {
            FireBlastBoss firebastBoss = (FireBlastBoss)boss.bossBeh.skillsLogics[0];
            firebastBoss.Active = true;
        }
        else
        {
            for (var i = 0; i < spawners.Count; i++)
            {
                ESkill_HiveSpawner sh = spawners[i].GetSkill<ESkill_HiveSpawner>();
                if (sh != null)
                {
                    int id = 44;

                    // Each spawner gets one of the two enemy list ids with roughly equal odds, a
                    // zero NEXT_USE_DELAY and blockUse cleared.
                    if(UnityEngine.Random.value > 0.5f)
                    {
                        id = 41;
                    }

                    sh.NEXT_USE_DELAY = 0;
                    sh.ChangeEnemyList(id);
                    sh.blockUse = false;
                }
            }
        }
    }
}
