/*
 * Holds one preset of each boss skill on an asset and finds a preset by its numeric id or by its
 * class; below it are the serializable skill base class and several skills. A skill instance is
 * tied to its boss through Initialize, which has to come first because the other methods read the
 * stored behaviours. PickChance returns a random weight for choosing the skill, and OnEnterLogic
 * and OnUpdateLogic run it. The skill reports its progress by writing the boss's curState.
 * CopyStats carries tuned values from a preset onto another instance of the same class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class BossSkillsPresets : ScriptableObject
{
    [Header("Spider Boss")]
    public WebCellsBoss webbCellsBoss;

    [Header("Spider Boss, Giant Wasp")]
    public SpawnChildrenBoss spawnChildrenBoss;

    [Header("Ant Queen")]
    public JumpDestroySpecials jumpDestroySpecials;
    public TeleportAway teleportAway;

    [Header("Giant Scorpion")]
    public PoisonBlastBoss poisonBlastBoss;
    public PoisonBombBoss poisonPoisonBombBoss;

    [Header("World Eater")]
    public CrystalSucker crystalSucker;

    [Header("Abomination")]
    public FreezeBallBoss freezeBallBoss;
    public IceCloneBoss iceCloneBoss;

    [Header("Jotun King")]
    public IceSpinBoss iceSpinBoss;
    public IceBombBoss iceBombBoss;

    [Header("Wicked Vessel")]
    public Telekinesis telekinesisBoss;
    public PylonChargeBoss pylonChargeBoss;

    [Header("Lord Mornteeth")]
    public FrostBeamBoss frostBeamBoss;

    [Header("Giant Rock Golem")]
    public StoneThrowPortalBoss stoneThrowPortalBoss;
    public JumpToPlayerBoss jumpToPlayer;

    [Header("Feral Ogre")]
    public StoneBombThrowerBoss stoneBombThrowerBoss;
    public FeralOgreJumpBoss feralOgreJumpBoss;
    public BigBiteBoss bigBiteBoss;

    [Header("Golden Dragon")]
    public Incirenate incirenateBoss;

    [Header("Iron Giant")]
    public FireBlastBoss fireBlastBoss;
    public VaporizingShieldBoss vaporizingShieldBoss;

    [Header("Dark Lord - Diablo 1")]
    public FireSpinBoss fireSpinBoss;

    [Header("Dark Lord - Diablo 2")]
    public AnnihilationBoss annihilationBoss;
    public ArmagedonBoss armagedonBoss;
    public FireWallBoss fireWallBoss;

    /// <summary>
    /// Tests the presets in a fixed order that differs from the field order above and returns the
    /// first whose id equals the argument, so with a duplicated id the earlier test wins; no match
    /// gives null. Each field tested before the match is dereferenced, so it must be assigned in
    /// the asset.
    /// </summary>
    public BossLogicBase GetSkill(int id)
    {
        if (webbCellsBoss.id == id) return webbCellsBoss;
        if (spawnChildrenBoss.id == id) return spawnChildrenBoss;

        if (jumpDestroySpecials.id == id) return jumpDestroySpecials;
        if (teleportAway.id == id) return teleportAway;

        if (poisonBlastBoss.id == id) return poisonBlastBoss;
        if (poisonPoisonBombBoss.id == id) return poisonPoisonBombBoss;

        if (crystalSucker.id == id) return crystalSucker;

        if (freezeBallBoss.id == id) return freezeBallBoss;
        if (iceCloneBoss.id == id) return iceCloneBoss;

        if (iceSpinBoss.id == id) return iceSpinBoss;
        if (frostBeamBoss.id == id) return frostBeamBoss;
        if (iceBombBoss.id == id) return iceBombBoss;

        if (stoneThrowPortalBoss.id == id) return stoneThrowPortalBoss;
        if (telekinesisBoss.id == id) return telekinesisBoss;
        if (jumpToPlayer.id == id) return jumpToPlayer;

        if (stoneBombThrowerBoss.id == id) return stoneBombThrowerBoss;
        if (feralOgreJumpBoss.id == id) return feralOgreJumpBoss;

        if (incirenateBoss.id == id) return incirenateBoss;
        if (fireBlastBoss.id == id) return fireBlastBoss;
        if (fireSpinBoss.id == id) return fireSpinBoss;

        if (annihilationBoss.id == id) return annihilationBoss;
        if (armagedonBoss.id == id) return armagedonBoss;
        if (fireWallBoss.id == id) return fireWallBoss;

        if (bigBiteBoss.id == id) return bigBiteBoss;
        if (pylonChargeBoss.id == id) return pylonChargeBoss;
        if (vaporizingShieldBoss.id == id) return vaporizingShieldBoss;

        return null;
    }

    /// <summary>
    /// Returns the first field whose runtime class is T or derives from T, in the same order as the
    /// id lookup; an unassigned field fails the is test and is skipped. Asking for a base class
    /// returns the first match, e.g. GetSkill&lt;BossLogicBase&gt;() gives webbCellsBoss when it is
    /// assigned.
    /// </summary>
    public T GetSkill<T>() where T : BossLogicBase
    {
        if (webbCellsBoss is T) return webbCellsBoss as T;
        if (spawnChildrenBoss is T) return spawnChildrenBoss as T;

        if (jumpDestroySpecials is T) return jumpDestroySpecials as T;
        if (teleportAway is T) return teleportAway as T;

        if (poisonBlastBoss is T) return poisonBlastBoss as T;
        if (poisonPoisonBombBoss is T) return poisonPoisonBombBoss as T;

        if (crystalSucker is T) return crystalSucker as T;

        if (freezeBallBoss is T) return freezeBallBoss as T;
        if (iceCloneBoss is T) return iceCloneBoss as T;

        if (iceSpinBoss is T) return iceSpinBoss as T;
        if (frostBeamBoss is T) return frostBeamBoss as T;
        if (iceBombBoss is T) return iceBombBoss as T;

        if (stoneThrowPortalBoss is T) return stoneThrowPortalBoss as T;
        if (telekinesisBoss is T) return telekinesisBoss as T;
        if (jumpToPlayer is T) return jumpToPlayer as T;

        if (stoneBombThrowerBoss is T) return stoneBombThrowerBoss as T;
        if (feralOgreJumpBoss is T) return feralOgreJumpBoss as T;

        if (incirenateBoss is T) return incirenateBoss as T;
        if (fireBlastBoss is T) return fireBlastBoss as T;
        if (fireSpinBoss is T) return fireSpinBoss as T;

        if (annihilationBoss is T) return annihilationBoss as T;
        if (armagedonBoss is T) return armagedonBoss as T;
        if (fireWallBoss is T) return fireWallBoss as T;

        if (bigBiteBoss is T) return bigBiteBoss as T;
        if (pylonChargeBoss is T) return pylonChargeBoss as T;
        if (vaporizingShieldBoss is T) return vaporizingShieldBoss as T;

        return null;
    }
}

/// <summary>
/// Only id and icon are saved with the asset; every NonSerialized field is runtime state filled in
/// by Initialize or by the skill itself.
/// </summary>
[Serializable]
public abstract class BossLogicBase
{
    public int id;
    public Sprite icon;

    [NonSerialized]
    public bool wasInit;

    [NonSerialized]
    public bool forcePick;

    [NonSerialized]
    public EnemyBeh enemyBeh;

    [NonSerialized]
    public BossBeh bossBeh;

    [NonSerialized]
    public PlayerLogic playerLogic;

    [NonSerialized]
    public GameLogic gameLogic;

    [NonSerialized]
    public Transform transf;

    /// <summary>
    /// Last weight computed by the base PickChance; Initialize resets it to zero.
    /// </summary>
    [NonSerialized]
    public float lastPickChance;

    /// <summary>
    /// Stores both behaviours, fetches the player and game singletons, caches the enemy's transform
    /// and marks the instance initialized; every later call on the skill reads these references.
    /// </summary>
    public virtual void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    {
        this.enemyBeh = enemyBeh;
        this.bossBeh = bossBeh;

        this.playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;
        this.gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        this.transf = enemyBeh.transform;

        this.wasInit = true;

        this.lastPickChance = 0f;
    }

    /// <summary>
    /// Copies the tuned id and icon from a preset. Overrides cast preset to their own class, so a
    /// preset of another class makes the cast null and the following field read throws.
    /// </summary>
    public virtual void CopyStats(BossLogicBase preset)
    {
        this.id = preset.id;
        this.icon = preset.icon;
    }

    public virtual void OnEnterLogic()
    {
        this.bossBeh.curState = BossState.UsingSkill;
    }

    /// <summary>
    /// Marks the skill finished on its first update, so a skill without its own logic lasts one
    /// update.
    /// </summary>
    public virtual void OnUpdateLogic()
    {
        this.bossBeh.curState = BossState.UsingSkillDone;
    }

    public virtual void OnExitLogic()
    {
    }

    /// <summary>
    /// Weight bands depend on the boss's previous skill: this same skill gives 0 to 0.25, another
    /// skill 0.25 to 0.5, and no previous skill 0.5 to 1. A repeat therefore never weighs more than
    /// a change.
    /// </summary>
    public virtual float PickChance()
    {
        if (this.bossBeh.previousSkillLogic == this) this.lastPickChance = UnityEngine.Random.Range(0f, 0.25f);
        else if (this.bossBeh.previousSkillLogic != null) this.lastPickChance = UnityEngine.Random.Range(0.25f, 0.5f);
        else this.lastPickChance = UnityEngine.Random.Range(0.5f, 1f);

        return lastPickChance;
    }

    public virtual int GetDamage()
    {
        return 0;
    }

    public virtual void OnEndTurn() { }
}

[Serializable]
public class FakeSkillBoss : BossLogicBase
{
    public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    {
        base.Initialize(enemyBeh, bossBeh);
    }

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
    }

    /// <summary>
    /// Every fake skill reports zero weight; its subclasses in this file override at most
    /// CopyStats.
    /// </summary>
    public override float PickChance()
    {
        return 0f;
    }
}

[Serializable]
public class BigBiteBoss : FakeSkillBoss
{
    public float healthPercentage = 7f;

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
        this.healthPercentage = (preset as BigBiteBoss).healthPercentage;
    }
}

[Serializable]
public class PylonChargeBoss : FakeSkillBoss { }

[Serializable]
public class VaporizingShieldBoss : FakeSkillBoss { }

[Serializable]
public class WebCellsBoss : BossLogicBase
{
    /// <summary>
    /// Inclusive bounds on how many cells one cast webs; OnEnterLogic adds one to maxVal because
    /// the integer Random.Range excludes its upper end.
    /// </summary>
    public int minVal = 1;
    public int maxVal = 3;

    public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    {
        base.Initialize(enemyBeh, bossBeh);
    }

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
        this.minVal = (preset as WebCellsBoss).minVal;
        this.maxVal = (preset as WebCellsBoss).maxVal;
    }

    public override void OnEnterLogic()
    {
        this.bossBeh.curState = BossState.UsingSkill;

        Vector2 centerPoint = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        List<Cell> cellsWithWebInThisRange = new List<Cell>();
        // Scans radius 2 around the player's cell. A cell that already has a web goes to the side
        // list and is rejected; any other cell is kept only if it is regular, not ghost-locked and
        // unwebbed.
        List<Cell> cellsToWeb = MonoBehaviourSingleton<GameLogic>.Instance.GetCellsInRange((int)centerPoint.x, (int)centerPoint.y, 2, c =>
        {
            if (c && c.webEffect != null)
            {
                cellsWithWebInThisRange.Add(c);
                return false;
            }

            if (c && c.IsRegularType() && !c.isGhostLock && c.webEffect == null)
            {
                return true;
            }

            return false;
        });

        // shuffle
        Helpers.Shuffle(cellsToWeb);

        // Random cells are dropped until count remain, e.g. 7 candidates and a roll of 2 remove 5;
        // with fewer candidates than the roll, all of them are kept.
        int count = UnityEngine.Random.Range(this.minVal, this.maxVal + 1);
        while (cellsToWeb.Count > count && cellsToWeb.Count > 0)
        {
            cellsToWeb.RemoveAt(UnityEngine.Random.Range(0, cellsToWeb.Count));
        }

        if (cellsToWeb.Count > 0)
        {
            MonoBehaviourSingleton<SndManager>.Instance.PlayWeb();
        }

        // Projectiles leave 0.25 s apart, so three cells get delays of 0, 0.25 and 0.5 s. Only the
        // last one, which has the longest delay, sets UsingSkillDone, and it does so from its
        // landing callback.
        for (int i = 0; i < cellsToWeb.Count; i++)
        {
            // Declared inside the loop body, so each lambda captures its own cell.
            Cell cellToWeb = cellsToWeb[i];
            if (i < cellsToWeb.Count - 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(this.enemyBeh.transform.position, cellToWeb.transform.position, Color.white, 0.25f * i, () =>
                {
                    MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Web, cellToWeb, true, -1);
                });
            }
            else
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(this.enemyBeh.transform.position, cellToWeb.transform.position, Color.white, 0.25f * i, () =>
                {
                    MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Web, cellToWeb, true, -1);
                    this.bossBeh.curState = BossState.UsingSkillDone;
                });
            }
        }

        // With nothing to web, the boss returns to Attacking and drops the current skill at once,
        // since no landing callback would ever set UsingSkillDone.
        if (cellsToWeb.Count <= 0)
        {
            this.bossBeh.curState = BossState.Attacking;
            this.bossBeh.currentSkillLogic = null;
        }
        else
        {
            // Player input stays off while the camera pans to the boss, waits 0.7 s and pans back
            // to the player's cell; only the last callback of that chain turns input on again.
            MonoBehaviourSingleton<InputController>.Instance.enabled = false;
            MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(this.enemyBeh.transform.position, 2f, () =>
            {
                this.gameLogic.InvokeAfterTime(0.7f, () =>
                {
                    MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(this.playerLogic.playerCell.transform.position, 2f, () =>
                    {
                        MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                    });
                });
            });
        }
    }

    /// <summary>
    /// Left empty so the base version does not end the skill on its first update; the last landing
    /// callback ends it instead.
    /// </summary>
    public override void OnUpdateLogic()
    {
    }

    public override void OnExitLogic()
    {
    }

    /// <summary>
    /// Returns zero when both components of the distance to the player are at most 1, or when fewer
    /// than 3 cells within radius 2 pass the same filter as OnEnterLogic. Otherwise it uses lower
    /// bands than the base: a repeat gives 0 to 0.1, after another skill 0.1 to 0.25, and with no
    /// previous skill 0.25 to 1. Unlike the base, it does not store lastPickChance.
    /// </summary>
    public override float PickChance()
    {
        Vector2 centerPoint = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        Vector2 distance = this.enemyBeh.GetDistanceToPlayer();

        if (distance.x <= 1 && distance.y <= 1) return 0f;

        List<Cell> cellsToWeb = MonoBehaviourSingleton<GameLogic>.Instance.GetCellsInRange((int)centerPoint.x, (int)centerPoint.y, 2, c =>
        {
            if (c && c.webEffect != null)
            {
                return false;
            }

            if (c && c.IsRegularType() && !c.isGhostLock && c.webEffect == null)
            {
                return true;
            }

            return false;
        });

        if (cellsToWeb.Count < 3) return 0f;

        if (this.bossBeh.previousSkillLogic == this) return UnityEngine.Random.Range(0f, 0.1f);

        if (this.bossBeh.previousSkillLogic != null) return UnityEngine.Random.Range(0.1f, 0.25f);
        else return UnityEngine.Random.Range(0.25f, 1f);
    }
}
