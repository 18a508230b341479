/*
 * Spawns and times the game's visual effects. Each Play method looks up a GameObject reference
 * from the serialized fields by a TYPE or a DamageType, clones it with Instantiate, switches the
 * clone on and gives it a lifetime, either through a delayed Destroy or a DestroyTime component
 * whose afterTime it sets. Awake first deactivates a group of template objects, which is why the
 * spawn paths call SetActive(true) on each clone. The Fire and Throw methods instead fly a clone
 * along an arc with the Do_Move coroutine and run a callback when it lands. ThrowStone,
 * ThrowStoneBomb and ThrowMine also prepare or retype the target Cell, so the lasting effect
 * appears only at the moment of arrival.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Derives from the same MonoBehaviourSingleton base that the Throw methods use to reach
/// CellEffectManager, GameLogic and GemSpriteManager through Instance.
/// </summary>
public class ParticleManager : MonoBehaviourSingleton<ParticleManager>
{
    /// <summary>
    /// Keys for PlayParticle. Not every value has a case of its own there: IceBlast, PoisonBlast
    /// and LightingBlast fall to the default branch and spawn HitParticle1 for 0.5 seconds.
    /// LightingRow and LightingLine log an error and spawn the same object.
    /// </summary>
    public enum TYPE
    {
        Hit1,
        Arrow1,
        Fireball1,
        LightingRow,
        LightingLine,
        MagicFire1,
        HitRange1,
        Boss_Dead1,
        Boss_Dead2,
        Boss_Dead3,
        Enemy_Dead1,
        Boss_Dust,
        WebOn,
        WebOff,
        BlingBling,
        SmokeDoor,
        Portal,
        BloodScreen,
        Footsteps_Hero,
        Footsteps_Enemy,
        Spawn_Enemy,
        Ressurection,
        LevelUp,
        Berserk,
        Berserk_Player,
        FireBlast,
        IceBlast,
        PoisonBlast,
        LightingBlast,
        Bite,
        ArmorUp,
        Steal_Gold,
        ArmorElemental,
        Slime,
        Mine_Explode,
        Kamikaze,
        Heal_Cast,
        Heal_Receive,
        Trap_Damage,
        Doom_Damage,
        Glow_Fire,
        Glow_Ice,
        Glow_Poison,
        Glow_Lighting,
        LifeDrain,
        Shuffle,
        Shield_Fire,
        Shield_Ice,
        Shield_Poison,
        Shield_Lighting,
        Shield_Magic,
        Double_Crystals,
        Phoenix_feather,
        TelekinesisBlow,
        ShadowPhase_IN,
        ShadowPhase_OUT,
        EarthCage,
        Tranquilize_Shot,
        Lure_Shot,
        Smoke_Blow,
        Radar_Wave,
        PoisonBomb,
        ElectricShock,
        IceRay,
        DoorToBoss,
        DoorToTown,
        Dig,
        Poison_Bomb_Boss_Fire,
        Poison_Bomb_Boss_Target,
        Poison_Bomb_Boss_Blow,
        Ice_Bomb_Boss_Fire,
        Ice_Bomb_Boss_Target,
        Ice_Bomb_Boss_Blow,
        Fire_Bomb_Boss_Fire,
        Fire_Bomb_Boss_Target,
        Fire_Bomb_Boss_Blow,
        Boss_Absorb,
        Boss_Absorb_Red,
        Boss_Absorb_Yellow,
        Boss_Absorb_Blue,
        Boss_Absorb_Green,
        Glow_Ice_Boss,
        Portal_Plug,
        Ogre_Jump,
        Ogre_Scream,
        Orb_Shield_Cast,
        Orb_Shield_Receive,
        Orb_Heal_Cast,
        Orb_Heal_Receive,
        Orb_Life_Cast,
        Orb_Life_Receive,
        Boss_Freeze_Crystals,
        Boss_Freeze_Crystals_Aim,
        Boss_Ice_Clone_Start,
        Boss_Ice_Clone_End,
        Boss_Ice_Laser,
        Boss_Ice_Laser_Charge,
        Boss_Ice_Laser_Blast,
        Boss_Rock_Telekinesis_Start,
        Boss_Rock_Telekinesis_End,
        Boss_Rock_Pylon_Charge,
        Boss_Rock_Pylon_HitOnPylon,
        Boss_Rock_Pylon_HitOnBoss,
        Boss_Gigant_Shield,
        Boss_Gigant_ShieldBreak,
        Boss_Incinirate,
        BossDiablo5_Dead,
        BossDiablo5_Annihilate,
        BossDiablo5_AnnihilatePlayer,
        BossDiablo5_Armageddon,
        BossDiablo5_FireWall,
        BossDiablo5_FireWallPlayer,
        BossDiablo5_ArmageddonAim,
        BossDiablo5_ArmageddonExplode,
        BossDiablo5_TeleportBegin,
        BossDiablo5_TeleportEnd,
        Boss_Dragon_Up,
        Boss_Dragon_Down,
        Doom_Init,
    };

    /// <summary>
    /// Prefab references are assigned in the Inspector, because public fields of a MonoBehaviour
    /// are serialized. PlayParticle clones each one by its TYPE, so a TYPE can only spawn once its
    /// field is set.
    /// </summary>
    public GameObject prefabSpawnEnemy;
    public GameObject prefabRessurection;
    public GameObject prefabLevelUp;
    public GameObject prefabBerserk;
    public GameObject prefabBerserkPlayer;
    public GameObject prefabFireBlast;
    public GameObject prefabIceBlast;
    public GameObject prefabPoisonBlast;
    public GameObject prefabLightingBlast;
    public GameObject prefabBite;
    public GameObject prefabArmorUp;
    public GameObject prefabStealGold;
    public GameObject prefabArmorElemental;
    public GameObject prefabSlime;
    public GameObject prefabMineExplode;
    public GameObject prefabKamikaze;
    public GameObject prefabHealCast;
    public GameObject prefabHealReceive;
    public GameObject prefabTrapDamage;
    public GameObject prefabDoomDamage;
    public GameObject prefabDoomInit;
    public GameObject prefabGlowFire;
    public GameObject prefabGlowIce;
    public GameObject prefabGlowIceBoss;
    public GameObject prefabGlowPois;
    public GameObject prefabGlowLigh;
    public GameObject prefabLifeDrain;
    public GameObject prefabShuffle;
    public GameObject prefabShieldFire;
    public GameObject prefabShieldIce;
    public GameObject prefabShieldPoison;
    public GameObject prefabShieldLighting;
    public GameObject prefabShieldMagic;
    public GameObject prefabDoubleCrystals;
    public GameObject prefabPhoenixFeather;
    public GameObject prefabTelekinesis;
    public GameObject prefabShadowPhaseIn;
    public GameObject prefabShadowPhaseOut;
    public GameObject prefabEarthCage;
    public GameObject prefabTranquilizeShot;
    public GameObject prefabLureShot;
    public GameObject prefabSmokeBlow;
    public GameObject prefabRadarWave;
    public GameObject prefabPoisonBomb;
    public GameObject prefabElectricShock;
    public GameObject prefabIceRay;
    /// <summary>
    /// These four are read only by PlayMineBlow, which picks one by DamageType.
    /// </summary>
    public GameObject prefabMineFire;
    public GameObject prefabMineIce;
    public GameObject prefabMinePoison;
    public GameObject prefabMineLighting;

    public GameObject prefabFootstepsHero;
    public GameObject prefabFootstepsEnemy;

    public GameObject prefabBlingBling;
    public GameObject prefabSmoke;
    public GameObject prefabWebOn;
    public GameObject prefabWebOff;
    public GameObject prefabBossDust;

    public GameObject prefabPortal;
    public GameObject prefabBloodScreen;

    /// <summary>
    /// Awake switches this group off, from HitParticle1 down to the door objects. Clones made from
    /// an inactive object start inactive too, so every method that spawns from these calls
    /// SetActive(true) on the clone.
    /// </summary>
    public GameObject HitParticle1;
    public GameObject HitArrowParticle1;
    public GameObject FireballParticle1;
    /// <summary>
    /// PlayLightingLine chooses among these four by DamageType. DamageType.None and any unlisted
    /// type share LightingLineLighting.
    /// </summary>
    public GameObject LightingLineLighting;
    public GameObject LightingLineFire;
    public GameObject LightingLineIce;
    public GameObject LightingLinePoison;
    public GameObject BossDeadParticle1;
    public GameObject BossDeadParticle2;
    public GameObject BossDeadParticle3;
    public GameObject EnemyDeadParticle1;
    public GameObject HitRangeParticle1;
    public GameObject MagicFireParticle1;
    /// <summary>
    /// FireArrow selects one of the seven arrow objects by EnemyPreset.ARROWTYPE. FireBoss1 clones
    /// fireBoss1Prefab.
    /// </summary>
    public GameObject arrowBasicPrefab;
    public GameObject arrowFirePrefab;
    public GameObject arrowForrestPrefab;
    public GameObject arrowIcePrefab;
    public GameObject arrowSandPrefab;
    public GameObject arrowRockArrowPrefab;
    public GameObject arrowRockStonePrefab;
    public GameObject fireBoss1Prefab;
    /// <summary>
    /// Do_Move evaluates this easing curve to remap flight progress for FireBoss1 and FireSprite,
    /// and so also for FireTrap and the Throw methods. FireArrow passes no curve and moves
    /// linearly.
    /// </summary>
    public AnimationCurve arrowCurve;

    /// <summary>
    /// PlayParticle spawns the doors with whatever destroyTime the caller gives. With the default
    /// of -1 no DestroyTime is attached, and the caller keeps the door until it removes it.
    /// </summary>
    public GameObject DoorToBoss;
    public GameObject DoorToTown;

    public GameObject prefabDig;

    public GameObject prefabPoisonBombBossFire;
    public GameObject prefabPoisonBombBossTarget;
    public GameObject prefabPoisonBombBossBlow;
    public GameObject prefabIceBombBossFire;
    public GameObject prefabIceBombBossTarget;
    public GameObject prefabIceBombBossBlow;
    public GameObject prefabFireBombBossFire;
    public GameObject prefabFireBombBossTarget;
    public GameObject prefabFireBombBossBlow;

    public GameObject prefabBossAbsorb;
    public GameObject prefabBossAbsorbRed;
    public GameObject prefabBossAbsorbYellow;
    public GameObject prefabBossAbsorbBlue;
    public GameObject prefabBossAbsorbGreen;

    public GameObject prefabPortalPlug;

    public GameObject prefabOgreJump;
    public GameObject prefabOgreScream;

    public GameObject prefabOrbShieldCast;
    public GameObject prefabOrbShieldReceive;
    public GameObject prefabOrbHealCast;
    public GameObject prefabOrbHealReceive;
    public GameObject prefabOrbLifeCast;
    public GameObject prefabOrbLifeReceive;

    public GameObject prefabBossFreezeCrystals;
    public GameObject prefabBossFreezeCrystalsAim;
    public GameObject prefabBossIceCloneStart;
    public GameObject prefabBossIceCloneEnd;

    public GameObject prefabBossLaser;
    public GameObject prefabBossLaserCharge;
    public GameObject prefabBossLaserBlast;

    /// <summary>
    /// FireSprite uses this as its carrier: the first SpriteRenderer in its children, inactive ones
    /// included, receives the sprite to fly. sprTrap is the sprite FireTrap sends.
    /// </summary>
    public GameObject prefabEmptySr;
    public Sprite sprTrap;

    public GameObject prefabBossTelekinesisStart;
    public GameObject prefabBossTelekinesisEnd;
    public GameObject prefabBossPylonCharge;
    public GameObject prefabBossPylonHitOnPylon;
    public GameObject prefabBossPylonHitOnBoss;

    public GameObject prefabBossGigantShield;
    public GameObject prefabBossGigantShieldBreak;

    public GameObject prefabBossIncinirate;

    public GameObject prefabBossDiablo5Dead;
    public GameObject prefabBossDiablo5Annihilate;
    public GameObject prefabBossDiablo5AnnihilatePlayer;
    public GameObject prefabBossDiablo5Armageddon;
    public GameObject prefabBossDiablo5FireWall;
    public GameObject prefabBossDiablo5FireWallPlayer;
    public GameObject prefabBossDiablo5ArmageddonAim;
    public GameObject prefabBossDiablo5ArmageddonExplode;
    public GameObject prefabBossDiablo5TeleportBegin;
    public GameObject prefabBossDiablo5TeleportEnd;

    public GameObject prefabBossDragonUp;
    public GameObject prefabBossDragonDown;

    /// <summary>
    /// Deactivates the template objects once, when the component loads, so they stay hidden and
    /// clones of them start switched off. The prefab fields not listed here are never deactivated
    /// by this class; their clones are activated anyway by the spawn methods.
    /// </summary>
    void Awake()
    {
        HitParticle1.SetActive(false);
        FireballParticle1.SetActive(false);
        HitArrowParticle1.SetActive(false);
        MagicFireParticle1.SetActive(false);
        HitRangeParticle1.SetActive(false);
        EnemyDeadParticle1.SetActive(false);

        BossDeadParticle1.SetActive(false);
        BossDeadParticle2.SetActive(false);
        BossDeadParticle3.SetActive(false);

        fireBoss1Prefab.SetActive(false);

        arrowBasicPrefab.SetActive(false);
        arrowFirePrefab.SetActive(false);
        arrowForrestPrefab.SetActive(false);
        arrowIcePrefab.SetActive(false);
        arrowSandPrefab.SetActive(false);
        arrowRockArrowPrefab.SetActive(false);
        arrowRockStonePrefab.SetActive(false);

        DoorToBoss.SetActive(false);
        DoorToTown.SetActive(false);
    }

    /// <summary>
    /// Spawns an elemental mine explosion at pos and schedules its removal with Unity's delayed
    /// Destroy. Ice and Fire last 2.5 seconds, Poison and Lighting last 3.5 seconds. For example,
    /// DamageType.Poison clones prefabMineLighting's sibling prefabMinePoison and destroys it after
    /// 3.5 seconds.
    /// </summary>
    public GameObject PlayMineBlow(DamageType damageType, Vector3 pos)
    {
        // DamageType.None, or any type not in the switch, leaves prefab null, so the method
        // returns null and spawns nothing. Callers must allow for a null result.
        GameObject prefab = null;
        float destroyTime = 1f;

        switch (damageType)
        {
            case DamageType.Ice: prefab = prefabMineIce; destroyTime = 2.5f; break;
            case DamageType.Poison: prefab = prefabMinePoison; destroyTime = 3.5f; break;
            case DamageType.Lighting: prefab = prefabMineLighting; destroyTime = 3.5f; break;
            case DamageType.Fire: prefab = prefabMineFire; destroyTime = 2.5f; break;
        }
        if (prefab == null)
            return null;

        // The clone keeps the prefab's own active state and is never switched on here, unlike the
        // other spawn paths.
        GameObject go = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
        Destroy(go, destroyTime);
        return go;

    }

    /// <summary>
    /// Spawns a lightning-style line at pos, rotated by rotation degrees about z and stretched
    /// along its local y by cells. destroyTime overrides the lifetime when positive; otherwise
    /// every branch uses 1.083 seconds.
    /// </summary>
    public GameObject PlayLightingLine(DamageType damageType, Vector3 pos, float destroyTime = -1.0f, float rotation = 0f, int cells = 5)
    {
        GameObject prefab;

        float time = 0.5f;
        switch (damageType)
        {
            // The default label shares the DamageType.None section, so unknown types draw the
            // lightning-coloured line.
            default:
            case DamageType.None: prefab = LightingLineLighting; if (destroyTime <= 0) time = 1.083f; break;
            case DamageType.Ice: prefab = LightingLineIce; if (destroyTime <= 0) time = 1.083f; break;
            case DamageType.Poison: prefab = LightingLinePoison; if (destroyTime <= 0) time = 1.083f; break;
            case DamageType.Lighting: prefab = LightingLineLighting; if (destroyTime <= 0) time = 1.083f; break;
            case DamageType.Fire: prefab = LightingLineFire; if (destroyTime <= 0) time = 1.083f; break;
        }
        // A positive destroyTime always wins over the per-type default. Zero or negative keeps the
        // 1.083 seconds set above.
        if (destroyTime > 0f)
        {
            time = destroyTime;
        }

        GameObject go = Instantiate(prefab, pos, Quaternion.Euler(0f, 0f, rotation)) as GameObject;
        if (time > 0f)
        {
            // The lifetime goes to an added DestroyTime component rather than to Destroy, the same
            // as in PlayBlast and PlayParticle.
            DestroyTime dt = go.AddComponent<DestroyTime>() as DestroyTime;
            dt.afterTime = time;
        }

        // cells/5 is clamped to 0..1 by Mathf.Lerp, so the y scale runs from 0.3 up to 1. For
        // example, cells=5 gives 1, cells=2 gives 0.3+0.7*0.4=0.58, and cells=0 or any negative
        // count gives 0.3. Counts above 5 stay at 1. Only y is scaled; x and z stay at 1.
        float xyScale = Mathf.Lerp(0.3f, 1f, cells / 5.0f);
        go.transform.localScale = new Vector3(1, xyScale, 1);
        go.SetActive(true);

        return go;
    }

    // Play a Blast Particle using a source and a destination
    public GameObject PlayBlast(DamageType damageType, Vector3 fromPos, Vector3 toPos, float destroyTime = -1.0f)
    {
        // Every branch sets three seconds, so the DamageType only picks the prefab. None and
        // unknown types reuse the fire blast.
        GameObject prefab;
        float dur = 0.5f;
        switch (damageType)
        {
            case DamageType.None: prefab = prefabFireBlast; dur = 3f; break;
            case DamageType.Ice: prefab = prefabIceBlast; dur = 3f; break;
            case DamageType.Poison: prefab = prefabPoisonBlast; dur = 3f; break;
            case DamageType.Lighting: prefab = prefabLightingBlast; dur = 3f; break;
            case DamageType.Fire: prefab = prefabFireBlast; dur = 3f; break;
            default: prefab = prefabFireBlast; dur = 3f; break;
        }
        if (destroyTime > 0f)
            dur = destroyTime;

        // The blast is aimed in the xy plane, with z ignored. For example, toPos directly above
        // fromPos gives dir (0,1) and a 90 degree z rotation. If the two points coincide, dir
        // normalizes to zero and Atan2(0,0) gives 0 degrees.
        Vector2 dir = ((Vector2)toPos - (Vector2)fromPos).normalized;
        Quaternion rot = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        // The blast is placed at the source, not the destination; the rotation alone points it at
        // toPos.
        GameObject go = Instantiate(prefab, fromPos, rot) as GameObject;
        if (dur > 0f)
        {
            DestroyTime dt = go.AddComponent<DestroyTime>() as DestroyTime;
            dt.afterTime = dur;
        }
        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Spawns the effect registered for particleType at pos and returns the clone. The lifetime is
    /// chosen in three ways. Some cases use a default only when destroyTime is not positive. Some
    /// set a fixed time. Some take destroyTime as it is, or use -1 so the effect persists. In every
    /// case, a positive destroyTime overrides the choice after the switch.
    /// </summary>
    public GameObject PlayParticle(TYPE particleType, Vector3 pos, float destroyTime = -1.0f)
    {
        GameObject particleGO;
        ParticleSystem ps;
        // dtime ends up as the value given to DestroyTime. A value of zero or less means no
        // DestroyTime is attached and the clone stays until something else removes it.
        float dtime = 0.5f;
        switch (particleType)
        {
            case TYPE.Fireball1:
                particleGO = FireballParticle1;
                if (destroyTime <= 0)
                    dtime = 3f;
                break;
            case TYPE.Arrow1:
                particleGO = HitArrowParticle1;
                if (destroyTime <= 0)
                    dtime = 3f;
                break;
            case TYPE.Hit1:
                particleGO = HitParticle1;
                if (destroyTime <= 0)
                    dtime = 0.5f;
                break;
            case TYPE.Boss_Dead1:
                particleGO = BossDeadParticle1;
                if (destroyTime <= 0)
                    dtime = 3f;
                break;
            case TYPE.Boss_Dead2:
                particleGO = BossDeadParticle2;
                if (destroyTime <= 0)
                    dtime = 3f;
                break;
            case TYPE.Boss_Dead3:
                particleGO = BossDeadParticle3;
                if (destroyTime <= 0)
                    dtime = 5f;
                break;
            case TYPE.Enemy_Dead1:
                particleGO = EnemyDeadParticle1;
                if (destroyTime <= 0)
                    dtime = 1.5f;
                break;
            case TYPE.HitRange1:
                particleGO = HitRangeParticle1;
                if (destroyTime <= 0)
                    dtime = 1f;
                break;
            case TYPE.MagicFire1:
                particleGO = MagicFireParticle1;
                if (destroyTime <= 0)
                    dtime = 1.5f;
                break;

            case TYPE.Boss_Dust:
                particleGO = prefabBossDust;
                if (destroyTime <= 0)
                    dtime = 4f;
                break;

            // These cases copy destroyTime directly. A call with the default -1 therefore leaves
            // smoke, sparkle, portal, blood screen, footsteps and door effects alive until the
            // caller removes them.
            case TYPE.SmokeDoor:
                particleGO = prefabSmoke;
                dtime = destroyTime;
                break;
            case TYPE.BlingBling:
                particleGO = prefabBlingBling;
                dtime = destroyTime;
                break;
            case TYPE.WebOn:
                particleGO = prefabWebOn;
                if (destroyTime <= 0)
                    dtime = 3f;
                break;

            case TYPE.WebOff:
                particleGO = prefabWebOff;
                if (destroyTime <= 0)
                    dtime = 3f;
                break;

            case TYPE.Portal:
                particleGO = prefabPortal;
                dtime = destroyTime;
                break;

            case TYPE.BloodScreen:
                particleGO = prefabBloodScreen;
                dtime = destroyTime;
                break;

            case TYPE.Footsteps_Hero:
                particleGO = prefabFootstepsHero;
                dtime = destroyTime;
                break;
            case TYPE.Footsteps_Enemy:
                particleGO = prefabFootstepsEnemy;
                dtime = destroyTime;
                break;

            // From here on, most cases set a fixed time without checking destroyTime, but a
            // positive destroyTime still replaces it below. For example, Bite with no destroyTime
            // lasts 3 seconds, and Bite with destroyTime 1 lasts 1 second.
            case TYPE.Spawn_Enemy:
                particleGO = prefabSpawnEnemy;
                dtime = 4f;
                break;
            case TYPE.Ressurection:
                particleGO = prefabRessurection;
                dtime = 4f;
                break;
            case TYPE.LevelUp:
                particleGO = prefabLevelUp;
                dtime = 4f;
                break;
            case TYPE.Berserk:
                particleGO = prefabBerserk;
                dtime = 1f;
                break;
            case TYPE.Berserk_Player:
                particleGO = prefabBerserkPlayer;
                dtime = 1f;
                break;
            case TYPE.FireBlast:
                particleGO = prefabFireBlast;
                dtime = 3f;
                break;
            case TYPE.Bite:
                particleGO = prefabBite;
                dtime = 3f;
                break;
            case TYPE.ArmorUp:
                particleGO = prefabArmorUp;
                dtime = 4f;
                break;
            case TYPE.Steal_Gold:
                particleGO = prefabStealGold;
                dtime = 3f;
                break;
            case TYPE.ArmorElemental:
                particleGO = prefabArmorElemental;
                dtime = 4f;
                break;
            case TYPE.Slime:
                particleGO = prefabSlime;
                dtime = 4f;
                break;
            case TYPE.Mine_Explode:
                particleGO = prefabMineExplode;
                dtime = 3f;
                break;
            case TYPE.Kamikaze:
                particleGO = prefabKamikaze;
                dtime = 4f;
                break;
            case TYPE.Heal_Cast:
                particleGO = prefabHealCast;
                dtime = 4f;
                break;
            case TYPE.Heal_Receive:
                particleGO = prefabHealReceive;
                dtime = 4f;
                break;
            case TYPE.Trap_Damage:
                particleGO = prefabTrapDamage;
                dtime = 4f;
                break;
            case TYPE.Doom_Damage:
                particleGO = prefabDoomDamage;
                dtime = 3f;
                break;
            case TYPE.Doom_Init:
                particleGO = prefabDoomInit;
                dtime = 3f;
                break;
            case TYPE.Glow_Fire:
                particleGO = prefabGlowFire;
                dtime = 3f;
                break;
            case TYPE.Glow_Ice:
                particleGO = prefabGlowIce;
                dtime = 3f;
                break;
            case TYPE.Glow_Ice_Boss:
                particleGO = prefabGlowIceBoss;
                dtime = 3f;
                break;
            case TYPE.Glow_Lighting:
                particleGO = prefabGlowLigh;
                dtime = 3f;
                break;
            case TYPE.Glow_Poison:
                particleGO = prefabGlowPois;
                dtime = 3f;
                break;
            case TYPE.LifeDrain:
                particleGO = prefabLifeDrain;
                dtime = 3f;
                break;
            case TYPE.Shuffle:
                particleGO = prefabShuffle;
                dtime = 3f;
                break;

            case TYPE.Shield_Fire:
                particleGO = prefabShieldFire;
                dtime = 3f;
                break;
            case TYPE.Shield_Ice:
                particleGO = prefabShieldIce;
                dtime = 3f;
                break;
            case TYPE.Shield_Poison:
                particleGO = prefabShieldPoison;
                dtime = 3f;
                break;
            case TYPE.Shield_Lighting:
                particleGO = prefabShieldLighting;
                dtime = 3f;
                break;
            case TYPE.Shield_Magic:
                particleGO = prefabShieldMagic;
                dtime = 3f;
                break;
            case TYPE.Double_Crystals:
                particleGO = prefabDoubleCrystals;
                dtime = 3f;
                break;
            case TYPE.Phoenix_feather:
                particleGO = prefabPhoenixFeather;
                dtime = 7f;
                break;
            case TYPE.TelekinesisBlow:
                particleGO = prefabTelekinesis;
                dtime = 2f;
                break;
            case TYPE.ShadowPhase_IN:
                particleGO = prefabShadowPhaseIn;
                dtime = 2f;
                break;
            case TYPE.ShadowPhase_OUT:
                particleGO = prefabShadowPhaseOut;
                dtime = 2f;
                break;
            case TYPE.EarthCage:
                particleGO = prefabEarthCage;
                dtime = 2f;
                break;
            case TYPE.Tranquilize_Shot:
                particleGO = prefabTranquilizeShot;
                dtime = 3f;
                break;
            case TYPE.Lure_Shot:
                particleGO = prefabLureShot;
                dtime = 3f;
                break;
            case TYPE.Smoke_Blow:
                particleGO = prefabSmokeBlow;
                dtime = 5f;
                break;
            case TYPE.Radar_Wave:
                particleGO = prefabRadarWave;
                dtime = 5f;
                break;
            case TYPE.ElectricShock:
                particleGO = prefabElectricShock;
                dtime = 5f;
                break;
            case TYPE.PoisonBomb:
                particleGO = prefabPoisonBomb;
                dtime = 5f;
                break;
            case TYPE.IceRay:
                particleGO = prefabIceRay;
                dtime = 5f;
                break;

            case TYPE.DoorToBoss:
                particleGO = DoorToBoss;
                dtime = destroyTime;
                break;
            case TYPE.DoorToTown:
                particleGO = DoorToTown;
                dtime = destroyTime;
                break;

            case TYPE.Dig:
                particleGO = prefabDig;
                dtime = 5f;
                break;

            case TYPE.Poison_Bomb_Boss_Fire:
                particleGO = prefabPoisonBombBossFire;
                dtime = 5f;
                break;
            case TYPE.Ice_Bomb_Boss_Fire:
                particleGO = prefabIceBombBossFire;
                dtime = 5f;
                break;
            case TYPE.Fire_Bomb_Boss_Fire:
                particleGO = prefabFireBombBossFire;
                dtime = 5f;
                break;

            // The bomb target markers, together with Boss_Absorb_Red, Boss_Ice_Laser_Charge,
            // Boss_Rock_Pylon_Charge and Boss_Gigant_Shield further down, use -1. They persist
            // unless the caller passes a positive destroyTime or removes the returned object.
            case TYPE.Poison_Bomb_Boss_Target:
                particleGO = prefabPoisonBombBossTarget;
                dtime = -1f;
                break;
            case TYPE.Ice_Bomb_Boss_Target:
                particleGO = prefabIceBombBossTarget;
                dtime = -1f;
                break;
            case TYPE.Fire_Bomb_Boss_Target:
                particleGO = prefabFireBombBossTarget;
                dtime = -1f;
                break;

            case TYPE.Poison_Bomb_Boss_Blow:
                particleGO = prefabPoisonBombBossBlow;
                dtime = 5f;
                break;
            case TYPE.Ice_Bomb_Boss_Blow:
                particleGO = prefabIceBombBossBlow;
                dtime = 5f;
                break;
            case TYPE.Fire_Bomb_Boss_Blow:
                particleGO = prefabFireBombBossBlow;
                dtime = 5f;
                break;

            case TYPE.Portal_Plug:
                particleGO = prefabPortalPlug;
                dtime = 5f;
                break;

            case TYPE.Orb_Shield_Cast:
                particleGO = prefabOrbShieldCast;
                dtime = 5f;
                break;
            case TYPE.Orb_Shield_Receive:
                particleGO = prefabOrbShieldReceive;
                dtime = 5f;
                break;
            case TYPE.Orb_Heal_Cast:
                particleGO = prefabOrbHealCast;
                dtime = 5f;
                break;
            case TYPE.Orb_Heal_Receive:
                particleGO = prefabOrbHealReceive;
                dtime = 5f;
                break;
            case TYPE.Orb_Life_Cast:
                particleGO = prefabOrbLifeCast;
                dtime = 5f;
                break;
            case TYPE.Orb_Life_Receive:
                particleGO = prefabOrbLifeReceive;
                dtime = 5f;
                break;
            case TYPE.Ogre_Jump:
                particleGO = prefabOgreJump;
                dtime = 5f;
                break;
            case TYPE.Ogre_Scream:
                particleGO = prefabOgreScream;
                dtime = 1.75f;
                break;

            case TYPE.Boss_Absorb:
                particleGO = prefabBossAbsorb;
                dtime = 6f;
                break;
            case TYPE.Boss_Absorb_Red:
                particleGO = prefabBossAbsorbRed;
                dtime = -1f;
                break;
            case TYPE.Boss_Absorb_Blue:
                particleGO = prefabBossAbsorbBlue;
                dtime = 4f;
                break;
            case TYPE.Boss_Absorb_Green:
                particleGO = prefabBossAbsorbGreen;
                dtime = 4f;
                break;
            case TYPE.Boss_Absorb_Yellow:
                particleGO = prefabBossAbsorbYellow;
                dtime = 2f;
                break;

            case TYPE.Boss_Freeze_Crystals:
                particleGO = prefabBossFreezeCrystals;
                dtime = 5f;
                break;
            case TYPE.Boss_Freeze_Crystals_Aim:
                particleGO = prefabBossFreezeCrystalsAim;
                dtime = 5f;
                break;
            case TYPE.Boss_Ice_Clone_Start:
                particleGO = prefabBossIceCloneStart;
                dtime = 5f;
                break;
            case TYPE.Boss_Ice_Laser:
                particleGO = prefabBossLaser;
                dtime = 5f;
                break;
            case TYPE.Boss_Ice_Laser_Charge:
                particleGO = prefabBossLaserCharge;
                dtime = -1f;
                break;
            case TYPE.Boss_Ice_Laser_Blast:
                particleGO = prefabBossLaserBlast;
                dtime = 5f;
                break;
            case TYPE.Boss_Ice_Clone_End:
                particleGO = prefabBossIceCloneEnd;
                dtime = 5f;
                break;

            case TYPE.Boss_Rock_Telekinesis_Start:
                particleGO = prefabBossTelekinesisStart;
                dtime = 5f;
                break;
            case TYPE.Boss_Rock_Telekinesis_End:
                particleGO = prefabBossTelekinesisEnd;
                dtime = 5f;
                break;
            case TYPE.Boss_Rock_Pylon_Charge:
                particleGO = prefabBossPylonCharge;
                dtime = -1f;
                break;
            case TYPE.Boss_Rock_Pylon_HitOnPylon:
                particleGO = prefabBossPylonHitOnPylon;
                dtime = 5f;
                break;
            case TYPE.Boss_Rock_Pylon_HitOnBoss:
                particleGO = prefabBossPylonHitOnBoss;
                dtime = 5f;
                break;

            case TYPE.Boss_Gigant_Shield:
                particleGO = prefabBossGigantShield;
                dtime = -1f;
                break;
            case TYPE.Boss_Gigant_ShieldBreak:
                particleGO = prefabBossGigantShieldBreak;
                dtime = 5f;
                break;

            case TYPE.Boss_Incinirate:
                particleGO = prefabBossIncinirate;
                dtime = 5f;
                break;

            case TYPE.BossDiablo5_Dead:
                particleGO = prefabBossDiablo5Dead;
                dtime = 5f;
                break;
            case TYPE.BossDiablo5_Annihilate:
                particleGO = prefabBossDiablo5Annihilate;
                dtime = 5f;
                break;
            case TYPE.BossDiablo5_AnnihilatePlayer:
                particleGO = prefabBossDiablo5AnnihilatePlayer;
                dtime = 5f;
                break;
            case TYPE.BossDiablo5_Armageddon:
                particleGO = prefabBossDiablo5Armageddon;
                dtime = 5f;
                break;
            case TYPE.BossDiablo5_FireWall:
                particleGO = prefabBossDiablo5FireWall;
                dtime = 5f;
                break;
            case TYPE.BossDiablo5_FireWallPlayer:
                particleGO = prefabBossDiablo5FireWallPlayer;
                dtime = 2f;
                break;
            case TYPE.BossDiablo5_ArmageddonAim:
                particleGO = prefabBossDiablo5ArmageddonAim;
                dtime = 2f;
                break;
            case TYPE.BossDiablo5_ArmageddonExplode:
                particleGO = prefabBossDiablo5ArmageddonExplode;
                dtime = 2f;
                break;
            case TYPE.BossDiablo5_TeleportBegin:
                particleGO = prefabBossDiablo5TeleportBegin;
                dtime = 2f;
                break;
            case TYPE.BossDiablo5_TeleportEnd:
                particleGO = prefabBossDiablo5TeleportEnd;
                dtime = 2f;
                break;

            case TYPE.Boss_Dragon_Up:
                particleGO = prefabBossDragonUp;
                dtime = 5f;
                break;
            case TYPE.Boss_Dragon_Down:
                particleGO = prefabBossDragonDown;
                dtime = 5f;
                break;

            // LightingRow and LightingLine have no dedicated object. They log an error and fall
            // back to HitParticle1, and LightingRow is still turned 90 degrees after spawning.
            case TYPE.LightingRow:
                Debug.LogError("PlayParticle ERROR: NO PARTICLE");
                particleGO = HitParticle1;
                if (destroyTime <= 0)
                    dtime = 0.5f;
                break;
            case TYPE.LightingLine:
                Debug.LogError("PlayParticle ERROR: NO PARTICLE");
                particleGO = HitParticle1;
                if (destroyTime <= 0)
                    dtime = 0.5f;
                break;
            default:
                particleGO = HitParticle1;
                if (destroyTime <= 0)
                    dtime = 0.5f;
                break;
        }

        // Applied after the switch, so a positive destroyTime overrides every case, including the
        // fixed ones and the -1 markers.
        if (destroyTime > 0)
        {
            dtime = destroyTime;
        }

        // The clone is made without a position and placed after activation. Its rotation is the
        // template's own.
        GameObject go = (GameObject)GameObject.Instantiate(particleGO);
        if (dtime > 0)
        {
            DestroyTime dtg = (DestroyTime)go.AddComponent<DestroyTime>();
            dtg.afterTime = dtime;
        }

        go.SetActive(true);

        go.transform.position = pos;

        // This quarter turn about z is the only per-type transform change in this method.
        if (particleType == TYPE.LightingRow)
            go.transform.Rotate(new Vector3(0, 0, 90f));
       
        // Only a ParticleSystem on the clone's root is found. Stop followed by Play restarts it
        // from the beginning, even if the template was saved mid-play or with play-on-awake
        // settings. Systems in child objects are not touched here.
        ps = go.GetComponent<ParticleSystem>();
        if (ps)
        {
            ps.Stop();
            ps.Play();
        }
        return go;
    }

    /// <summary>
    /// Flies an arrow from startPos to endPos at 25 units per second, with no easing curve and no
    /// delay. The arrow turns to face its path on every frame, and onArrived runs when it lands,
    /// just before the arrow is destroyed.
    /// </summary>
    public void FireArrow(Vector3 startPos, Vector3 endPos, EnemyPreset.ARROWTYPE arrowType, System.Action onArrived = null)
    {
        // The basic arrow is the fallback, so an ARROWTYPE not tested below still fires the basic
        // prefab.
        GameObject prefab = arrowBasicPrefab;
        if (arrowType == EnemyPreset.ARROWTYPE.BASIC)
            prefab = arrowBasicPrefab;
        else
        if (arrowType == EnemyPreset.ARROWTYPE.FIRE)
            prefab = arrowFirePrefab;
        else
        if (arrowType == EnemyPreset.ARROWTYPE.FORREST)
            prefab = arrowForrestPrefab;
        else
        if (arrowType == EnemyPreset.ARROWTYPE.ICE)
            prefab = arrowIcePrefab;
        else
        if (arrowType == EnemyPreset.ARROWTYPE.SAND)
            prefab = arrowSandPrefab;
        else
        if (arrowType == EnemyPreset.ARROWTYPE.ROCK_ARROW)
            prefab = arrowRockArrowPrefab;
        else
        if (arrowType == EnemyPreset.ARROWTYPE.ROCK_STONE)
            prefab = arrowRockStonePrefab;

        GameObject go = Instantiate(prefab) as GameObject;
        go.SetActive(true);
        StartCoroutine(Do_Move(go, startPos, endPos, 1.5f, 25f, 0f, null, onArrived, true));
    }

    /// <summary>
    /// Flies the fireBoss1Prefab clone at 10 units per second along arrowCurve, after an optional
    /// wait. The clone is tinted with col before it becomes visible.
    /// </summary>
    public void FireBoss1(Vector3 startPos, Vector3 endPos, Color col, float wait = 0f, System.Action onArrived = null)
    {
        GameObject go = Instantiate(fireBoss1Prefab) as GameObject;
        ParticleSystem ps = go.GetComponentInChildren<ParticleSystem>();
        // Only the first ParticleSystem found among the clone and its children gets the colour.
        // Because it is set before SetActive, the first emitted particles already carry it.
        ps.startColor = col;
        go.SetActive(true);
        StartCoroutine(Do_Move(go, startPos, endPos, 1.5f, 10f, wait, arrowCurve, onArrived));
    }

    /// <summary>
    /// Clones the empty sprite carrier, shows spr on it and flies it along arrowCurve at speed
    /// units per second after wait seconds. The clone is returned so callers can adjust it while it
    /// flies. The sprite never turns to face its path, because Do_Move is always passed false for
    /// that; with fullRotation it makes one full turn over the flight instead.
    /// </summary>
    public GameObject FireSprite(Vector3 startPos, Vector3 endPos, Sprite spr, float wait = 0f, System.Action onArrived = null, bool rotDir = true, float spin = 1.5f, float speed = 10f, bool fullRotation = false)
    {
        GameObject go = Instantiate(prefabEmptySr) as GameObject;
        SpriteRenderer src = go.GetComponentInChildren<SpriteRenderer>(true);
        src.sprite = spr;
        go.SetActive(true);
        StartCoroutine(Do_Move(go, startPos, endPos, spin, speed, wait, arrowCurve, onArrived, false, fullRotation));

        return go;
    }

    /// <summary>
    /// Sends the trap sprite at 7 units per second without spinning, then enlarges it.
    /// </summary>
    public void FireTrap(Vector3 startPos, Vector3 endPos, float wait = 0f, System.Action onArrived = null)
    {
        GameObject go= FireSprite(startPos, endPos, sprTrap, wait, onArrived, false, 1.5f, 7f, false);
        // StartCoroutine runs Do_Move synchronously up to its first yield before FireSprite
        // returns, so this scale is applied before the sprite is ever rendered. The factor is
        // relative to a unit scale, not to the prefab's own scale.
        go.transform.localScale = Vector3.one * 4.25f;
    }

    /// <summary>
    /// Throws a stone at destCell: the flying sprite copies the stone effect's sprite, travels at 7
    /// units per second with one full turn, and on landing reveals the stone and calls PlaAddEffect
    /// before onArrived.
    /// </summary>
    public void ThrowStone(Vector3 startPos,Cell destCell, float wait = 0f, System.Action onArrived = null)
    {
        CellEffectStone stone = null;
        if (destCell != null)
        {
            // A cell without a stone gets one at once through CellEffectManager, which leaves
            // destCell.stoneEffect set. The new stone is hidden at once, so it only appears when
            // the thrown sprite lands.
            if (destCell.stoneEffect == null)
            {
                MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Stone, destCell);
                stone = destCell.stoneEffect;
                stone.gameObject.SetActive(false);
            }
            // Re-read in both branches: an existing stone is used as it is and is not hidden
            // during the flight.
            stone = destCell.stoneEffect;
        }
       
        // The lambda captures stone, so the landing step acts on the same effect chosen above even
        // if the cell changes during the flight.
        System.Action cb = (() =>
        {
            if (stone != null)
            {
                stone.gameObject.SetActive(true);
                stone.PlaAddEffect();
            }
            if (onArrived != null)
                onArrived();
            return;
        });

        // The flying sprite is looked up on the stone's own hierarchy, inactive renderers
        // included, so it matches the stone that will appear.
        Sprite spr = stone.GetComponentInChildren<SpriteRenderer>(true).sprite;

        FireSprite(startPos, destCell.transform.position, spr, wait, cb, false, 1.5f, 7f, true);
    }

    /// <summary>
    /// Throws a stone bomb at destCell. The cell is retyped at once, and when the sprite lands the
    /// cell is replaced through GameLogic with a fresh T_STONE_BOMB cell at the same grid position.
    /// </summary>
    public void ThrowStoneBomb(Vector3 startPos, Cell destCell, float wait = 0f, System.Action onArrived = null)
    {
        // The type changes before the flight starts, so any game logic reading this cell in the
        // meantime already sees a stone bomb.
        destCell.Type = Cell.TYPE.T_STONE_BOMB;
        // The grid position is captured now because the cell object is destroyed in the callback.
        // The floats are cast to int with truncation when the new cell is added.
        Vector2 desPos = destCell.GetPos();
        System.Action cb = (() =>
        {
            MonoBehaviourSingleton<GameLogic>.Instance.DestroySilentlyCell(destCell);
            // The replacement cell is created with the same T_STONE_BOMB type and the -1 argument
            // that the sprite lookup below also uses.
            MonoBehaviourSingleton<GameLogic>.Instance.AddCell((int)desPos.x, (int)desPos.y, Cell.TYPE.T_STONE_BOMB, -1);
            if (onArrived != null)
                onArrived();
            return;
        });
        
        // Uses the gem sprite set's image for a stone bomb, so the thrown sprite matches the cell
        // that replaces it.
        Sprite spr = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(Cell.TYPE.T_STONE_BOMB,-1);
        
        FireSprite(startPos, destCell.transform.position, spr, wait, cb, false, 1.5f, 7f, true);
    }

    /// <summary>
    /// Throws a mine at destCell, following the ThrowStone pattern with a mine effect. It arms the
    /// mine with a timer of 2 and dmg as its damage, flies at 9 units per second with one full
    /// turn, and reveals the mine on landing. The turns argument is not read here.
    /// </summary>
    public void ThrowMine(int dmg, int turns, Vector3 startPos, Cell destCell, float wait = 0f, System.Action onArrived = null)
    {
        CellEffectMine mine = null;
        if (destCell != null)
        {
            // A newly added mine is hidden until the sprite lands, while an existing mine stays
            // visible. Either one has its timer and damage reset below.
            if (destCell.mineEffect == null)
            {
                MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Mine, destCell);
                mine = destCell.mineEffect;
                mine.gameObject.SetActive(false);
            }
            mine = destCell.mineEffect;
            mine.SetTimer(2);
            mine.damage = dmg;
        }

        System.Action cb = (() =>
        {
            if (mine != null)
            {
                mine.gameObject.SetActive(true);
                mine.PlaAddEffect();
            }
            if (onArrived != null)
                onArrived();
            return;
        });
        
        // As in ThrowStone, the flying sprite comes from the mine's own renderer, inactive ones
        // included.
        Sprite spr = mine.GetComponentInChildren<SpriteRenderer>(true).sprite;

        FireSprite(startPos, destCell.transform.position, spr, wait, cb, false, 1.5f, 9f, true);
    }

    /// <summary>
    /// Moves go from startPos to endPos over dist/speed seconds, lifted into an arc. It then calls
    /// onArrived and destroys go. The spin argument is not read. rotateDir points the object along
    /// its motion each frame, and fullRotation, used only when rotateDir is false, turns it once
    /// over the flight.
    /// </summary>
    IEnumerator Do_Move(GameObject go, Vector3 startPos, Vector3 endPos, float spin, float speed, float wait = 0.0f, AnimationCurve curve = null, System.Action onArrived = null, bool rotateDir = false, bool fullRotation = false)
    {
        // The delay comes before the object is placed, so for the first wait seconds the clone
        // sits wherever Instantiate left it.
        if (wait > 0f)
            yield return new WaitForSeconds(wait);

        Transform transf = go.transform;
        transf.position = startPos;
        // Duration follows the straight-line distance. For example, 15 units at speed 25 takes 0.6
        // seconds. If startPos equals endPos, duration is 0, the first step makes t infinite, and
        // the loop ends after one frame.
        float distSQ = (endPos - startPos).sqrMagnitude;
        float dist = Mathf.Sqrt(distSQ);
        float duration = dist / speed;
        float t = 0f;
        float rotDir = 1f;

        // Flights heading right use a negative direction, so fullRotation turns the object the
        // opposite way to flights heading left or straight up or down.
        if (endPos.x - startPos.x > 0)
        {
            rotDir = -1f;
        }

        Vector3 newPos = startPos;
        while (true)
        {
            float t_ = t;

            // With a curve, progress t is remapped before interpolating, which eases the travel.
            // The raw t still drives the arc height and the loop exit.
            if (curve != null)
            {
                t_ = curve.Evaluate(t);
                newPos = Vector3.Lerp(startPos, endPos, t_);
            }
            else
            {
                newPos = Vector3.Lerp(startPos, endPos, t_);
            }

            // The arc adds a vertical lift of sin(t*pi)*dist/4. It is zero at both ends and peaks
            // at t=0.5; for example, an 8-unit flight rises 2 units above the straight line at its
            // midpoint.
            Vector3 addSpin = Vector3.up * Mathf.Sin(t * Mathf.PI) * (dist / 4);
            if (rotateDir)
            {
                // The facing is taken from the object's current position to the next arc position,
                // before the transform moves. It therefore follows the curved path, not the
                // straight start-to-end line.
                Vector2 dir = (Vector2)(newPos + addSpin - transf.position).normalized;
                transf.rotation = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(dir.y, dir.x));
            }
            else if (fullRotation)
            {
                // Uses the eased progress, so a full flight turns the object through 360 degrees
                // in total.
                transf.rotation = Quaternion.Euler(0f, 0f, 360f * t_ * rotDir);
            }

            transf.position = newPos + addSpin;

            // Progress advances by the frame's share of the duration. The loop exits as soon as t
            // reaches 1, without another placement, so the last position shown is the one from the
            // previous value of t.
            t += Time.deltaTime / duration;
            if (t >= 1.0f)
            {
                break;
            }
            yield return null;
        }

        // The callback runs before Destroy, so on that frame it can still read go, and it can
        // start follow-up effects such as revealing a stone or mine.
        if (onArrived != null)
        {
            onArrived();
            onArrived = null;
        }

        // Unity defers the actual destruction to the end of the frame.
        Destroy(go);
    }
}
