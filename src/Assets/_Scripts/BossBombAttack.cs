/*
 * Runs a boss bomb attack as a staged state machine driven by the base class's enter, update and
 * exit calls. SetParams must fill in the launch and target positions, range, damage, element and
 * the two delays before OnEnterLogic fires a projectile particle from startPos. OnUpdateLogic then
 * counts waitTime down each frame while curState is Working, with result as the stage number. It
 * marks the target area, pans the camera when the target is far from the player, detonates, and
 * waits before reporting FinishedAll. OnExitLogic runs the onExit callback, removes the marker and
 * restores input and camera.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BossBombAttack : EnemySpecialAttackBase
{
    /// <summary>
    /// Radius in board cells passed to GetCellsInRange, and also the factor the target marker's
    /// scale is multiplied by.
    /// </summary>
    public int attackRange = 3;
    public int damage = 10;
    /// <summary>
    /// Countdown shared by every stage: loaded from baseWaitTime on entry, from baseWaitTime2
    /// before the blast, and set to 2 after the blast.
    /// </summary>
    private float waitTime = 0.5f;
    /// <summary>
    /// Both delays are replaced by the t1 and t2 arguments of SetParams.
    /// </summary>
    private float baseWaitTime = 1.5f;
    private float baseWaitTime2 = 0.5f;
    [NonSerialized]
    public BossBeh bossBeh;
    [NonSerialized]
    public EnemyBeh enemyBeh;
    /// <summary>
    /// Stage marker read by OnUpdateLogic: 1 while the projectile flies, 99 while waiting for the
    /// camera-delay callback, 2 while waiting to detonate, and 4 while lingering before finishing.
    /// </summary>
    [NonSerialized]
    public int result;
    /// <summary>
    /// Target marker particle; hidden when the blast plays and destroyed in OnExitLogic.
    /// </summary>
    private GameObject areaEffect;
    private GameObject bullet;
    public Vector3 startPos;
    public Vector3 finalPos;
    /// <summary>
    /// Optional callback, invoked once from OnExitLogic before cleanup.
    /// </summary>
    public Action onExit;
    public DamageType damageType;

    /// <summary>
    /// Needs to run before OnEnterLogic, which reads startPos and baseWaitTime. t1 is the delay
    /// from launch to marking the target, and t2 is the delay from the marker to the blast.
    /// </summary>
    public void SetParams(Vector3 startPos, Vector3 finalPos, int attackRange, int damage, DamageType damageType, float t1, float t2)
    {
        this.startPos = startPos;
        this.finalPos = finalPos;
        this.attackRange = attackRange;
        this.damage = damage;
        this.baseWaitTime = t1;
        this.baseWaitTime2 = t2;
        this.damageType = damageType;
    }

    /// <summary>
    /// Either component may be missing on the owner, so the id checks below test enemyBeh before
    /// reading id.
    /// </summary>
    public override void Initialize(GameObject owner)
    {
        base.Initialize(owner);
        this.enemyBeh = owner.GetComponent<EnemyBeh>();
        this.bossBeh = owner.GetComponent<BossBeh>();

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// The projectile particle is chosen by owner id first, then by element. For example, a Fire
    /// bomb from an owner with neither special id gets Fire_Bomb_Boss_Fire. An Ice bomb takes the
    /// second branch whatever the owner, because the || there binds looser than the &amp;&amp;.
    /// </summary>
    public override void OnEnterLogic()
    {
        this.result = 1;

        this.curState = SpecialAttackState.Working;
        if (this.enemyBeh && this.enemyBeh.id == 38)
            this.bullet = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Absorb_Yellow, this.startPos, -1f);
        else if (this.enemyBeh && this.enemyBeh.id == 12 || this.damageType == DamageType.Ice) // world eater
            this.bullet = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ice_Bomb_Boss_Fire, this.startPos, -1f);
        else
        {
            // Reached only when the owner id matched neither check and the element is not Ice.
            switch (damageType)
            {
                case DamageType.Ice:
                    this.bullet = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ice_Bomb_Boss_Fire, this.startPos, -1f);
                    break;
                case DamageType.Poison:
                    this.bullet = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Fire, this.startPos, -1f);
                    break;
                case DamageType.Lighting:
                    this.bullet = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Fire, this.startPos, -1f);
                    break;
                case DamageType.Fire:
                    this.bullet = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Fire_Bomb_Boss_Fire, this.startPos, -1f);
                    break;
                default:
                    this.bullet = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Fire, this.startPos, -1f);
                    break;
            }
        }

        // Starts the stage-1 countdown that OnUpdateLogic consumes.
        this.waitTime = this.baseWaitTime;
    }

    /// <summary>
    /// Shortcut to stage 2 without the camera-distance check: places the marker at once and loads
    /// the detonation delay. It leaves curState at FinishedStep, and OnUpdateLogic only counts down
    /// while curState is Working.
    /// </summary>
    public void PlayAreaEffectOnTarget()
    {
        switch (damageType)
        {
            case DamageType.Ice:
                this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ice_Bomb_Boss_Target, this.finalPos, -1f);
                break;
            case DamageType.Poison:
                this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ice_Bomb_Boss_Target, this.finalPos, -1f);
                break;
            case DamageType.Lighting:
                this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ice_Bomb_Boss_Target, this.finalPos, -1f);
                break;
            case DamageType.Fire:
                this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Fire_Bomb_Boss_Target, this.finalPos, -1f);
                break;
            default:
                this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Target, this.finalPos, -1f);
                break;
        }
        
        // Scales the marker by the cell radius. For example, attackRange 3 makes the prefab three
        // times larger on every axis.
        this.areaEffect.transform.localScale *= this.attackRange;

        this.result = 2;
        this.curState = SpecialAttackState.FinishedStep;
        this.waitTime = this.baseWaitTime2;
    }

    /// <summary>
    /// Each stage either subtracts the frame time from waitTime or, once it reaches zero or below,
    /// acts and moves to the next stage. Nothing runs unless curState is Working.
    /// </summary>
    public override void OnUpdateLogic()
    {
        if (this.curState == SpecialAttackState.Working)
        {
            if (this.result == 1)
            {
                // For example, baseWaitTime 1.5 at 60 frames per second lasts about 90 frames.
                if (this.waitTime > 0f)
                {
                    this.waitTime -= Time.deltaTime;
                }
                else
                {
                    this.result = 99; // dont do anything, the camera will move and then do the area thing (this one)

                    if (this.enemyBeh && this.enemyBeh.id == 38) // scorpion
                        this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Target, this.finalPos, -1f);
                    else if (this.enemyBeh && this.enemyBeh.id == 12 || this.damageType == DamageType.Ice) // world eater
                        this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ice_Bomb_Boss_Target, this.finalPos, -1f);
                    else if (this.damageType == DamageType.Fire)
                        this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Fire_Bomb_Boss_Target, this.finalPos, -1f);
                    else
                        this.areaEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Target, this.finalPos, -1f);

                    // Same radius scaling as in PlayAreaEffectOnTarget, so the marker size matches
                    // the cells that will be hit.
                    this.areaEffect.transform.localScale *= this.attackRange;


                    // Check how far we have to move camera
                    // if far, move then do attack
                    // if close, do attack
                    Vector2 boardPos = Helpers.WorldToBoardPos(this.finalPos);
                    // The player's board cell is compared with the target's board cell to decide
                    // whether the camera has to travel before the blast.
                    int playerX = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X;
                    int playerY = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y;
                    Vector2 distance = Helpers.GetBoardDistance(playerX, playerY, (int)boardPos.x, (int)boardPos.y);
                    // Far means more than two cells on either axis. For example, a distance of (3,
                    // 1) triggers the camera pan, while (2, 2) goes straight to stage 2.
                    if ((int)distance.x > 2 || (int)distance.y > 2)
                    {
                        // Input stays off while the camera moves and comes back in the pan's
                        // completion callback.
                        MonoBehaviourSingleton<InputController>.Instance.enabled = false;
                        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(this.finalPos, 2f, () =>
                        {
                            MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                        });

                        // Until this fires 0.8 s later, result stays 99 and every update skips all
                        // stages.
                        MonoBehaviourSingleton<GameLogic>.Instance.InvokeAfterTime(0.8f, () =>
                        {
                            this.result = 2;
                            this.curState = SpecialAttackState.FinishedStep;
                            this.waitTime = this.baseWaitTime2;
                        });
                    }
                    else
                    {
                        // Close targets skip the pan and start the detonation countdown on this
                        // frame.
                        this.result = 2;
                        this.curState = SpecialAttackState.FinishedStep;
                        this.waitTime = this.baseWaitTime2;
                    }

                }
            }
            else if (this.result == 2)
            {
                if (this.waitTime > 0f)
                {
                    this.waitTime -= Time.deltaTime;
                }
                else
                {
                    // This value is overwritten with 4 at the end of the same block, so no later
                    // frame sees stage 3.
                    this.result = 3;

                    // The camera is centred on the blast, and input is re-enabled when the pan
                    // completes.
                    MonoBehaviourSingleton<InputController>.Instance.enabled = false;
                    MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(this.finalPos, 2f, () =>
                    {
                        MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                    });

                    // The marker is hidden, not destroyed, so OnExitLogic can still destroy it.
                    areaEffect.SetActive(false);

                    GameObject blow = null;
                    switch (damageType)
                    {
                        case DamageType.Ice:
                            blow = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ice_Bomb_Boss_Blow, this.finalPos, -1f);
                            break;
                        case DamageType.Poison:
                            blow = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Blow, this.finalPos, -1f);
                            break;
                        case DamageType.Lighting:
                            blow = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Blow, this.finalPos, -1f);
                            break;
                        case DamageType.Fire:
                            blow = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Fire_Bomb_Boss_Blow, this.finalPos, -1f);
                            break;
                        default:
                            blow = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Poison_Bomb_Boss_Blow, this.finalPos, -1f);
                            break;
                    }

                    // The affected cells are collected now but only changed 0.25 s later. Cells
                    // that change in between are still processed, which is why each entry is
                    // null-checked.
                    Vector2 boardPos = Helpers.WorldToBoardPos(this.finalPos);
                    List<Cell> cellsInRange = MonoBehaviourSingleton<GameLogic>.Instance.GetCellsInRange((int)boardPos.x, (int)boardPos.y, this.attackRange, null);

                    // The delay lets the blast particle play before damage, sounds and cell
                    // removal happen.
                    MonoBehaviourSingleton<GameLogic>.Instance.InvokeAfterTime(0.25f, () =>
                    {
                        // Only Ice bombs do this: torches found at the target's board position are
                        // switched to unfired.
                        if (damageType == DamageType.Ice)
                        {
                            List<TorchBeh> frozenTorches = MonoBehaviourSingleton<GameLogic>.Instance.torchManager.FindAllTorchesInPosition((int)boardPos.x, (int)boardPos.y, true, false);
                            for (int i = 0; i < frozenTorches.Count; i++)
                            {
                                TorchBeh burningTorch = frozenTorches[i];
                                burningTorch.SetFired(false);
                            }
                        }

                        switch (damageType)
                        {
                            case DamageType.Ice:
                                MonoBehaviourSingleton<SndManager>.Instance.PlayCellIce();
                                break;
                            case DamageType.Poison:
                                MonoBehaviourSingleton<SndManager>.Instance.PlayCellPoison();
                                break;
                            case DamageType.Lighting:
                                MonoBehaviourSingleton<SndManager>.Instance.PlayCellElectric();
                                break;
                            case DamageType.Fire:
                                MonoBehaviourSingleton<SndManager>.Instance.PlayCellFire();
                                break;
                            default:
                                break;
                        }


                        // Every cell in range loses its power effect. The player cell takes
                        // damage, and plain unoccupied cells are destroyed.
                        for (int i = 0; i < cellsInRange.Count; i++)
                        {
                            Cell node = cellsInRange[i];

                            if (node != null)
                            {
                                if (node.powerEffect != null)
                                {
                                    node.powerEffect.RemoveEffect();
                                }

                                if (node.Type == Cell.TYPE.T_PLAYER) // hit player
                                {
                                    // Damage is skipped once health is at 0 or below. The element
                                    // picks which Hurt argument carries it; for example, Fire with
                                    // damage 10 calls Hurt(0, 10, 0, 0, 0), and an element outside
                                    // the four cases uses the first argument.
                                    if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth > 0f)
                                    {
                                        switch (damageType)
                                        {
                                            case DamageType.Ice:
                                                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, 0, this.damage, 0);
                                                break;
                                            case DamageType.Poison:
                                                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, this.damage, 0, 0);
                                                break;
                                            case DamageType.Lighting:
                                                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, 0, 0, this.damage);
                                                break;
                                            case DamageType.Fire:
                                                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, this.damage, 0, 0, 0);
                                                break;
                                            default:
                                                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(this.damage, 0, 0, 0, 0);
                                                break;
                                        }
                                    }

                                }
                                else if (node.IsRegularType() && !node.isGhostLock)
                                {
                                    // Only cells without an enemy, ghost or freeze effect are
                                    // removed. A GemMove shows the removal animation with the
                                    // cell's real type and position, then the cell is destroyed
                                    // without the normal destruction handling.
                                    if (node.enemyBeh == null &&
                                        node.ghost == null &&
                                        node.freezeEffect == null)
                                    {
                                        // destroy regular cell

                                        GemMove instance = MonoBehaviourSingleton<FillUpManager>.Instance.GetGem();
                                        instance.Init(node.RealType, node.transform.position, GemMove.RemoveCellType.Fall_Rot);

                                        MonoBehaviourSingleton<GameLogic>.Instance.DestroySilentlyCell(node);
                                    }
                                }

                            }
                        }
                    });


                    // The refill runs 0.5 s after the cells are removed, so the empty spots exist
                    // by then.
                    MonoBehaviourSingleton<GameLogic>.Instance.InvokeAfterTime(0.75f, () =>
                    {
                        MonoBehaviourSingleton<GameLogic>.Instance.FillEmptyBoardSpots();
                    });

                    // Stage 4 waits a fixed 2 s so the blast can finish before the attack reports
                    // completion.
                    this.result = 4;
                    this.waitTime = 2f;

                }
            }
            else if (this.result == 4) // destroy bullet
            {
                if (this.waitTime > 0f)
                {
                    this.waitTime -= Time.deltaTime;
                }
                else
                {
                    // Signals that every stage is done.
                    this.curState = SpecialAttackState.FinishedAll;
                }
            }
        }
    }
    /// <summary>
    /// onExit runs before cleanup. Input is forced back on in case a camera-pan callback has not
    /// yet re-enabled it, and the camera is recentred.
    /// </summary>
    public override void OnExitLogic()
    {
        if (this.onExit != null)
        {
            this.onExit();
        }

        if (this.areaEffect != null)
            Destroy(this.areaEffect);

        MonoBehaviourSingleton<InputController>.Instance.enabled = true;
        MonoBehaviourSingleton<GameLogic>.Instance.centerCamera(false);
    }

    /// <summary>
    /// Uses the same range query as the blast, with no filter, and returns true if any returned
    /// cell holds the player.
    /// </summary>
    public bool IsPlayerInRange()
    {
        Vector2 boardPos = Helpers.WorldToBoardPos(this.finalPos);
        Cell cellWithPlayer = MonoBehaviourSingleton<GameLogic>.Instance.GetCellsInRange((int)boardPos.x, (int)boardPos.y, this.attackRange, null).Find(c => c != null && c.Type == Cell.TYPE.T_PLAYER);
        return cellWithPlayer != null;
    }
}
