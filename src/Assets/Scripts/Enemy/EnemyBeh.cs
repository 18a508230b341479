/*
 * Drives one enemy on the board. Init builds its stats from a preset and level, claims the board
 * cell beneath it as a ghost, lays out its bars and badges, and rolls its skills into skillsInUse.
 * Incoming damage from DoHurdSpecial, DoHurtAbsolute and the shell-armor reflection in Update all
 * passes through DoHurt, which applies armor, shields and boss and orb rules, lowers live and
 * hands death to EnemyManager. DoHurtPlayer spends currentMoves to hurt the player and starts the
 * lunge that Update animates. FallowPlayer and JumpOnCell move the enemy and report to
 * EnemyManager.EndEnemyMove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBeh : MonoBehaviour {
    /// <summary>
    /// Fetches the Cell on this GameObject the first time it is read and caches it in _cell; if the
    /// setter points it at another Cell, the getter keeps returning that one.
    /// </summary>
    public Cell cell
    {
        get
        {
            if (_cell == null)
                _cell = GetComponent<Cell>();
            return _cell;
        }
        set { _cell = value; }
    }
    /// <summary>
    /// Holds every HitInfo received through DoHurt, plus the fatal ones added by the chimera step
    /// checks, since the last OnEndRound or Init; both of those clear it.
    /// </summary>
    public List<HitInfo> HitInfoArry = new List<HitInfo>();
    public Cell.ENEMYTYPE EnemyType = Cell.ENEMYTYPE.E_1x1;
    /// <summary>
    /// Copied from the preset in Init, where currentMoves is also reset to it; each attack in
    /// DoHurtPlayer spends one of currentMoves.
    /// </summary>
    public int maxMoves = 3;
    /// <summary>
    /// currentSight is the square radius that CanSpotPlayer tests. SpotPlayerAction switches it
    /// between sight while unaware and chase after spotting, so a larger chase lets a spotted enemy
    /// keep the player in view from farther away.
    /// </summary>
    public int currentSight = 2;
    public int sight = 2;
    public int chase = 3;
    /// <summary>
    /// Maximum distance on each axis for a full ranged or boss attack; Init replaces a non-positive
    /// preset value with 1 for CLOSE and 3 for RANGE.
    /// </summary>
    public int attackRange = 1;
    /// <summary>
    /// Footprint in board cells, from Helpers.GetEnemySize. Its x picks the bar and frame sprite
    /// index (size.x - 1) and drives the distance adjustments, and both axes bound the footprint
    /// loops in SetGhosts and OnPositionChanged.
    /// </summary>
    public Vector2 size = Vector2.one;
    /// <summary>
    /// Per-enemy instances created in Init from the shared skill presets; PickSkill chooses among
    /// them and GetSkill&lt;T&gt; searches them in list order.
    /// </summary>
    public List<EnemySkillBase> skillsInUse = new List<EnemySkillBase>();
    public bool canUseSkills = true;
    /// <summary>
    /// Invoked at the very start of every DoHurt call, before armor is applied and even when the
    /// enemy is already dead.
    /// </summary>
    public Action OnDoHurt;
    private Cell _cell;
    public CellEffectAttackModifier attackModifier;
    public CellEffectDefenseModifier defenseModifier;
    public CellEffectMovementModifier movementModifier;
    public CellEffectHealthModifier healthModifier;
    /// <summary>
    /// Must be assigned before any hit or move, because DoHurt, onMovePointAction and
    /// onEndMoveAction call it without a null check.
    /// </summary>
    [HideInInspector] public EnemyManager EnemyMan;
    private GameObject mark;
    private GameObject healthBar;
    private SpriteRenderer frame;
    /// <summary>
    /// Current health, capped by liveMax. AddHelath never raises live above liveMax, but nothing
    /// here stops live going below zero, and IsDeath treats any value at or below zero as dead.
    /// </summary>
    public int live;
    public int liveMax;
    /// <summary>
    /// When true, Init skips the ghost cell and the level badge, SpotPlayerAction never marks the
    /// player as spotted, and a death in DoHurt ends the network game.
    /// </summary>
    [HideInInspector] public bool IsPvP = false;
    /// <summary>
    /// Board coordinates of the footprint's origin cell. The other cells of the footprint lie
    /// toward larger x and y, since SetGhosts and OnPositionChanged walk from here by +i and +j.
    /// </summary>
    private int x;
    private int y;
    /// <summary>
    /// Destination saved by FallowPlayer. It is copied into x and y only when the move ends in
    /// onEndMoveAction, so GetPos still reports the starting cell while the walk animates.
    /// </summary>
    private int toFallowX;
    private int toFallowY;
    [HideInInspector] public bool Sleeping;
    public E_TYPE Type;
    public E_LOGIC Logic;
    public bool SpotPlayer;
    /// <summary>
    /// Set once DoHurt has passed the enemy to EnemyMan.KillEnemy, so later hits on the corpse do
    /// not kill it a second time.
    /// </summary>
    public bool wasKilled = false;
    public int exp;
    public int currentMoves;
    public int id;
    /// <summary>
    /// Euclidean distance that CalcDistToPlayer computes from the footprint-adjusted distances on
    /// each axis.
    /// </summary>
    [HideInInspector] public float DistToPlayer;
    public EnemyData enemyData;
    [NonSerialized] public EnemyPreset enemyPreset;
    /// <summary>
    /// Lunge animation state. DoHurtPlayer sets the endpoints and clears back, then Update moves
    /// lerpTime up and back down between them while attackAnim is true.
    /// </summary>
    private float lerpTime;
    private Vector3 startPos;
    private Vector3 endPos;
    private bool back;
    private bool attackAnim;
    public int level;
    public Cell lastHitBy;
    /// <summary>
    /// Set only for bosses in Init. The chimera step checks spare any enemy that has one, and the
    /// BOSS branch of DoHurtPlayer reads its skills.
    /// </summary>
    public BossBeh bossBeh;
    public Stats debugStats = new Stats();
    /// <summary>
    /// The ordinary board cell under the enemy's origin. Init claims it, SawpGhost writes it back
    /// into BoardArr, and OnPositionChanged clears its stone effect.
    /// </summary>
    public Cell ghost;
    public HealthbarItem bossHealthbar;
    /// <summary>
    /// When set, this enemy counts as having spotted the player whenever the parent has, as decided
    /// in SpotPlayerAction.
    /// </summary>
    public EnemyBeh parentEnemy;
    /// <summary>
    /// Direct references to the skill instances that DoHurtPlayer and DoHurt trigger. Init clears
    /// all four and sets each one only when the matching skill is learned.
    /// </summary>
    [NonSerialized] public ESkill_Ressurection ressurection = null;
    [NonSerialized] public ESkill_Kamikaze kamikaze = null;
    [NonSerialized] public ESkill_Bite bite = null;
    [NonSerialized] public ESkill_Steal steal = null;
    /// <summary>
    /// Result of the last successful PickSkill. Init resets it to null, but a failed PickSkill
    /// leaves the previous choice in place.
    /// </summary>
    [NonSerialized] public EnemySkillBase pickedSkill = null;

    /// <summary>
    /// Collects the active skills that are not blocked, not passive, not reserved for attacks and
    /// that report CanUseSkill. Each candidate is kept only if its own pick chance beats a fresh
    /// random roll, so a skill with chance 0.3 survives about 30 percent of the time. One survivor
    /// is then chosen uniformly, stored in pickedSkill, and the method returns true. It returns
    /// false when skills are disabled or nothing survives.
    /// </summary>
    public bool PickSkill(){
        if (!canUseSkills || skillsInUse.Count < 0)
            return false;

        var skill = skillsInUse.FindAll(s=>
        s != null && 
        !s.blockUse &&
        s.CanUseSkill() &&
        !s.isPassive && !s.useDuringAttack &&
        s.GetPickChance() > UnityEngine.Random.value
        );

        if (skill.Count <= 0)
            return false;

        pickedSkill = skill[UnityEngine.Random.Range(0, skill.Count)];
        if (pickedSkill == null)
            return false;

        return true;
    }

    void Start ()
    {
		
	}
    /// <summary>
    /// Must run before the enemy is used, because every other method reads enemyData, mark,
    /// healthBar or frame, which are set here. The steps run in a fixed order: the level is settled
    /// first, the ghost claims the board slot, enemyData is built from preset and level, visuals
    /// are laid out by footprint, skills are rolled and created, and Refresh draws the bar. It can
    /// run again on a reused object, because hit history, the kill flag, skill references and the
    /// skill list are all reset here.
    /// </summary>
    public void Init(int xx, int yy, EnemyPreset enemyPreset, int level)
    {
        HitInfoArry.Clear(); 
        wasKilled = false;
        x = xx;
        y = yy;
        // For bosses only, a non-negative bossLevel on the current map overrides the level passed
        // in; a negative value keeps the caller's level.
        if (enemyPreset.attackType == E_TYPE.BOSS)
        {
            int backupLvl = GameLogic.Instance.dungeon.GetCurLevelMapInfo().bossLevel;
            if (backupLvl >= 0)
            {
                level = backupLvl;
            }
        }
        this.level = level;
        this.enemyPreset = enemyPreset;

        //setting the ghost
        if (ghost == null && !IsPvP)
        {
            // The board slot under the origin decides the ghost. Another existing cell there is
            // adopted as it is, and an empty slot gets a fresh regular cell from CellManager,
            // placed at (x, y) and activated.
            Cell curCell = GameLogic.Instance.BoardArr[x, y];
            if (curCell && curCell != GetComponent<Cell>())
                ghost = curCell;
            else if(!curCell)
            {
                ghost = CellManager.Instance.GetCell();
                ghost.InitRegular(x, y);
                ghost.gameObject.SetActive(true);
            }
            else
            {
                //destroy item here
                GameLogic.Instance.DestroySilentlyCell(curCell);
                ghost = CellManager.Instance.GetCell();
                ghost.InitRegular(x, y);
                ghost.gameObject.SetActive(true);
            }
        }
        // Whichever path ran, the ghost is flagged as covered by this enemy. In PvP, or when a
        // ghost was kept from earlier, the board is not inspected at all.
        if(ghost)
            ghost.SetGhost(true, this);
        // The scaleFactor from the preset manager feeds the level scaling. Health, exp, id and
        // Type below are all read from this freshly built EnemyData.
        enemyData = new EnemyData(enemyPreset, level, GameLogic.Instance.enemyPresetManager.scaleFactor);

        // Enemies start at full health, because live and liveMax both take the scaled Health.
        live = enemyData.Info.Health;
        liveMax = enemyData.Info.Health;
        id = enemyData.Id;
        exp = enemyData.Info.Exp;
        Type = enemyData.Type;
        EnemyType = enemyPreset.enemyType;

        SpotPlayer = false;
        size = Helpers.GetEnemySize(EnemyType);
        // These child objects must exist under the enemy with exactly these names; otherwise Find
        // returns null and these lines throw.
        mark = transform.Find("Mark").gameObject;
        healthBar = transform.Find("HealthBar").gameObject;
        GameObject possLevel = GetComponent<Cell>().Level;
        if (IsPvP == false)
        {
            possLevel.SetActive(true);
            // The badge shows the level counted from one, so level 0 displays as 1.
            possLevel.GetComponentInChildren<TextMesh>(true).text = (level + 1).ToString();
        }
        frame = transform.Find("Frame").GetComponent<SpriteRenderer>();
        mark.SetActive(false);
        healthBar.SetActive(true);
        SpriteRenderer boarder = healthBar.GetComponent<SpriteRenderer>();
        SpriteRenderer hp = healthBar.transform.Find("bar").GetComponent<SpriteRenderer>();
        // Sprite variants are indexed by footprint width minus one: 1x1 uses 0, 2x2 uses 1, 3x3
        // uses 2 and 5x5 uses 4. The first argument is 1 for the border and 0 for the fill.
        boarder.sprite = GemSpriteManager.Instance.sprGemSet.GetHealthbar(1, (int)size.x - 1);
        hp.sprite = GemSpriteManager.Instance.sprGemSet.GetHealthbar(0, (int)size.x - 1);
        // Shifts the fill left by half its sprite width; Refresh later scales only the fill's x by
        // live / liveMax.
        hp.transform.localPosition = new Vector3(-hp.sprite.bounds.extents.x, 0, 0);

        // The frame follows the strongest property code: 0 none, 1 fire, 2 poison, 3 ice and 4
        // lighting. Any other value leaves the frame sprite as it was.
        int strongestProperty = enemyData.GetStrongerProperty();
        if (strongestProperty == 0)
        {
            frame.sprite = GemSpriteManager.Instance.sprGemSet.GetFrame(DamageType.None, (int)size.x - 1);
        }
        else if (strongestProperty == 1)
        {
            frame.sprite = GemSpriteManager.Instance.sprGemSet.GetFrame(DamageType.Fire, (int)size.x - 1);
        }
        else if (strongestProperty == 2)
        {
            frame.sprite = GemSpriteManager.Instance.sprGemSet.GetFrame(DamageType.Poison, (int)size.x - 1);
        }
        else if (strongestProperty == 3)
        {
            frame.sprite = GemSpriteManager.Instance.sprGemSet.GetFrame(DamageType.Ice, (int)size.x - 1);
        }
        else if (strongestProperty == 4)
        {
            frame.sprite = GemSpriteManager.Instance.sprGemSet.GetFrame(DamageType.Lighting, (int)size.x - 1);
        }

        // Reach, moves, sight and chase come straight from the preset and are not scaled by level
        // here. currentSight starts at plain sight because the player is not yet spotted.
        attackRange = enemyPreset.attackRange;
        maxMoves = enemyPreset.moves;
        currentSight = enemyPreset.sight;
        sight = enemyPreset.sight;
        chase = enemyPreset.chase;

        // Fixed local positions for the level badge, health bar and spotted mark for each
        // footprint; a footprint not listed keeps its prefab positions. The Hive uses the 1x1
        // layout, but its mark is made fully transparent, so showing it in SpotPlayerAction has no
        // visible effect.
        switch (EnemyType)
        {
            case Cell.ENEMYTYPE.E_1x1:
            case Cell.ENEMYTYPE.E_Hive_1:
            case Cell.ENEMYTYPE.E_ORB:
            {
                    possLevel.transform.localPosition = new Vector3(0.633f, 0.603f, 0);
                    healthBar.transform.localPosition = new Vector3(0, -0.618f, 0f);
                    mark.transform.localPosition = new Vector3(0.604f, -0.207f, 0);
                    if (EnemyType == Cell.ENEMYTYPE.E_Hive_1)
                    {
                        mark.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                    }
                    break;
                }
            case Cell.ENEMYTYPE.E_2x2:
            {
                    healthBar.transform.localPosition = new Vector3(0, -1.34f, 0f);
                    mark.transform.localPosition = new Vector3(1.241f, -0.706f, 0);
                    mark.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                    possLevel.transform.localPosition = new Vector3(1.448f, 1.444f, 0);
                    break;
                }
            case Cell.ENEMYTYPE.E_3x3:
            {
                    healthBar.transform.localPosition = new Vector3(0, -2.18f, 0f);
                    mark.transform.localPosition = new Vector3(1.95f, -1.34f, 0);
                    mark.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    possLevel.transform.localPosition = new Vector3(2.255f, 2.24f, 0);
                    break;
                }
            case Cell.ENEMYTYPE.E_5x5:
            {
                    healthBar.transform.localPosition = new Vector3(0, -3.777f, 0f);
                    mark.transform.localPosition = new Vector3(3.4964f, -3.4971f, 0);
                    mark.transform.localScale = new Vector3(1.01f, 1.01f, 1);
                    possLevel.transform.localPosition = new Vector3(3.971f, 3.971f, 0);
                    break;
                }
        }

        // Falls back to a default reach when the preset gives none: CLOSE gets 1, RANGE gets 3,
        // and BOSS or BLOCKER keep the non-positive value.
        if (attackRange <= 0)
        {
            switch (Type)
            {
                case E_TYPE.CLOSE:
                    {
                        attackRange = 1;
                        break;
                    }
                case E_TYPE.RANGE:
                    {
                        attackRange = 3;
                        break;
                    }
            }
        }
        
        // Moves start full, so the enemy can attack on its first turn.
        currentMoves = maxMoves;
        // A snapshot taken only here; later buffs, level changes or damage do not update it.
        debugStats.Health = enemyData.Info.Health;
        debugStats.Damage = enemyData.Info.Damage;
        debugStats.DmgFire = enemyData.Info.DmgFire;
        debugStats.DmgIce = enemyData.Info.DmgIce;
        debugStats.DmgLighting = enemyData.Info.DmgLighting;
        debugStats.DmgPoison = enemyData.Info.DmgPoison;
        debugStats.Armor = enemyData.Info.Armor;
        debugStats.DefFire = enemyData.Info.DefFire;
        debugStats.DefIce = enemyData.Info.DefIce;
        debugStats.DefLighting = enemyData.Info.DefLighting;
        debugStats.DefPoison = enemyData.Info.DefPoison;
        debugStats.Exp = enemyData.Info.Exp;

        // Bosses get a separate health bar from HealthbarManager, except preset id 75, and a
        // BossBeh component initialised with this enemy. The BOSS attack in DoHurtPlayer relies on
        // bossBeh, and OnEndRound ticks its skill logics.
        if (Type == E_TYPE.BOSS)
        {
            if (enemyPreset.id != 75)
            {
                HealthbarManager.Instance.AddBossHealthBar(this);
            }

            switch (EnemyType)
            {
                case Cell.ENEMYTYPE.E_1x1:
                    {
                        break;
                    }
                case Cell.ENEMYTYPE.E_2x2:
                    {
                        break;
                    }
                case Cell.ENEMYTYPE.E_3x3:
                    {
                        break;
                    }
                case Cell.ENEMYTYPE.E_5x5:
                    {
                        break;
                    }
             }
            bossBeh = gameObject.AddComponent<BossBeh>();
            bossBeh.Init(this);
        }


        // Clears per-instance skill state before rolling, so a reused object never keeps skills
        // from an earlier Init.
        ressurection = null;
        kamikaze = null;
        bite = null;
        steal = null;
        skillsInUse.Clear();

        // Walks the slots from the highest down and stops at the first one whose level requirement
        // is met and whose 40 percent roll (a value above 0.6) succeeds; that slot's index plus
        // one is the skill count. Example with requirements {0, 5, 10} at level 7: slot 2 fails on
        // level, slot 1 gives 2 skills 40 percent of the time, otherwise slot 0 gives 1 skill 40
        // percent of the time, otherwise the count is 0.
        int skillsToLearn = 0;
        for (int i = enemyPreset.skillSlotsLvlReq.Length - 1; i >= 0; i--)
        {
            float rndSlotValue = UnityEngine.Random.value;
            if (level >= enemyPreset.skillSlotsLvlReq[i] && rndSlotValue > 0.6f)
            {
                skillsToLearn = i + 1;
                break;
            }
        }
    
        
        // Copies the preset list so the removals don't touch the preset. Picks that need a higher
        // level than the enemy's are dropped unless they are marked forcePick.
        List<SkillPick> allowedSkills = new List<SkillPick>(enemyPreset.skillsPicks);
        allowedSkills.RemoveAll(
            sk => (!sk.forcePick && sk.reqLvl > level)
            );


        // The comparison ignores both items and returns a random result, which leaves the list in
        // an unpredictable order.
        allowedSkills.Sort((lhs,rhs) => UnityEngine.Random.value.CompareTo(0.5f));
        // Moves every forcePick entry to the front. When entry i moves to index 0, the earlier
        // entries shift right by one, so index i+1 still holds the next unvisited entry and none
        // is skipped.
        for (int i = 0; i < allowedSkills.Count; i++)
        {
            var skillPick = allowedSkills[i];
            if (skillPick.forcePick)
            {
                allowedSkills.RemoveAt(i);
                allowedSkills.Insert(0, skillPick);
            }
        }

        // Keeps only the first skillsToLearn entries, so forced picks are kept ahead of random
        // ones; when skillsToLearn is 0, even forced picks are dropped.
        while (allowedSkills.Count > skillsToLearn)
        {
            allowedSkills.RemoveAt(allowedSkills.Count-1);
        }


        var skillsPresets = GameManager.Instance.enemySkillsPresets;

        // A Hive always gets the hive spawner skill. It is appended after the trim, so it does not
        // use up one of the rolled slots, and the Find prevents a second copy when the spawner was
        // already rolled.
        if (EnemyType == Cell.ENEMYTYPE.E_Hive_1)
        {
            var hiveSkill = skillsPresets.GetSkill(typeof(ESkill_HiveSpawner)) as ESkill_HiveSpawner;
            var existingHive = allowedSkills.Find(sk=>sk.id == hiveSkill.id);
            if (existingHive == null)
            {
                var pick = new SkillPick(hiveSkill.id, level);
                allowedSkills.Add(pick);
                skillsToLearn++;
            }
        }


        // An orb discards every rolled skill and instead gets a fixed set chosen by its enemy id
        // (79, 80, 81 or 82); an orb with any other id ends up with no skills.
        if (EnemyType == Cell.ENEMYTYPE.E_ORB)
        {
            //overriding due to orbs logic
            allowedSkills.Clear();
            skillsToLearn = 0;

            if (id == 79)
            {
                    var s1 = skillsPresets.GetSkill(typeof(ESkill_OrbRed_FireBomb)) as ESkill_OrbRed_FireBomb;
                    var sp1 = new SkillPick(s1.id, level);
                    allowedSkills.Add(sp1);
                    skillsToLearn++;

                    var s7 = skillsPresets.GetSkill(typeof(ESkill_OrbRed_FireBombUltra)) as ESkill_OrbRed_FireBombUltra;
                    var sp7 = new SkillPick(s7.id, level);
                    allowedSkills.Add(sp7);
                    skillsToLearn++;
            }
            else if (id == 80)
            {
                var s2 = skillsPresets.GetSkill(typeof(ESkill_OrbGreen_Heal)) as ESkill_OrbGreen_Heal;
                var sp2 = new SkillPick(s2.id, level);
                allowedSkills.Add(sp2);
                skillsToLearn++;

                var s4 = skillsPresets.GetSkill(typeof(ESkill_OrbGreen_Life)) as ESkill_OrbGreen_Life;
                var sp4 = new SkillPick(s4.id, level);
                allowedSkills.Add(sp4);
                skillsToLearn++;

                var s6 = skillsPresets.GetSkill(typeof(ESkill_OrbGreen_UltraHeal)) as ESkill_OrbGreen_UltraHeal;
                var sp6 = new SkillPick(s6.id, level);
                allowedSkills.Add(sp6);
                skillsToLearn++;
            }
            else if (id == 81)
            {
                var s3 = skillsPresets.GetSkill(typeof(ESkill_OrbBlue_Shield)) as ESkill_OrbBlue_Shield;
                var sp3 = new SkillPick(s3.id, level);
                allowedSkills.Add(sp3);
                skillsToLearn++;

                var s5 = skillsPresets.GetSkill(typeof(ESkill_OrbBlue_UltraShield)) as ESkill_OrbBlue_UltraShield;
                var sp5 = new SkillPick(s5.id, level);
                allowedSkills.Add(sp5);
                skillsToLearn++;
            }
            else if (id == 82)
            {
                //new skill for golem
                
                var s7 = skillsPresets.GetSkill(typeof(ESkill_OrbYellowGolemSummon)) as ESkill_OrbYellowGolemSummon;
                var sp7 = new SkillPick(s7.id, level);
                allowedSkills.Add(sp7);
                skillsToLearn++;

                var s8 = skillsPresets.GetSkill(typeof(ESkill_OrbYellowUltraSummon)) as ESkill_OrbYellowUltraSummon;
                var sp8= new SkillPick(s8.id, level);
                allowedSkills.Add(sp8);
                skillsToLearn++;
            }
        }


        // Turns each pick into a live skill. The shared preset is looked up by id, a new instance
        // of the same concrete class is created, CopyStats copies the preset's values into it, and
        // Initialize binds it to this enemy. Ids already in skillsInUse are skipped, so duplicates
        // collapse to one instance, and a preset that matches none of the types below is left out
        // without any message.
        for (int i = 0; i < allowedSkills.Count; i++)
        {
            var skillPick = allowedSkills[i];
            int skillId = skillPick.id;

            var skillPrefab = skillsPresets.GetSkill(skillId);
            var existing = skillsInUse.Find(sk => sk.id == skillId);
            if (existing != null)
                continue;

            // The first matching "is" test wins, so if one listed skill class ever derives from
            // another, the derived class must be tested before its base.
            if (skillPrefab  is ESkill_SpawnAlly)
            {
                var skillSA = new ESkill_SpawnAlly();
                skillSA.CopyStats(skillPrefab);
                skillSA.Initialize(this);
                skillsInUse.Add(skillSA);
            }
            else if (skillPrefab is ESkill_Ressurection)
            {
                var skillR = new ESkill_Ressurection();
                // Kept so that DoHurt can let this skill prevent the kill.
                ressurection = skillR;
                skillR.CopyStats(skillPrefab);
                skillR.Initialize(this);
                skillsInUse.Add(skillR);
            }
            else if (skillPrefab is ESkill_Levelup)
            {
                var skillLvlUp = new ESkill_Levelup();
                skillLvlUp.CopyStats(skillPrefab);
                skillLvlUp.Initialize(this);
                skillsInUse.Add(skillLvlUp);
            }

            else if (skillPrefab is ESkill_Berserk)
            {
                var skillBRKR = new ESkill_Berserk();
                skillBRKR.CopyStats(skillPrefab);
                skillBRKR.Initialize(this);
                skillsInUse.Add(skillBRKR);
            }
            else if (skillPrefab is ESkill_BlockCells)
            {
                var skillBlocker = new ESkill_BlockCells();
                skillBlocker.CopyStats(skillPrefab);
                skillBlocker.Initialize(this);
                skillsInUse.Add(skillBlocker);
            }
            else if (skillPrefab is ESkill_Heal)
            {
                var skillHealer = new ESkill_Heal();
                skillHealer.CopyStats(skillPrefab);
                skillHealer.Initialize(this);
                skillsInUse.Add(skillHealer);
            }
            else if (skillPrefab is ESkill_FireBlast)
            {
                var skillFBlaster = new ESkill_FireBlast();
                skillFBlaster.CopyStats(skillPrefab);
                skillFBlaster.Initialize(this);
                skillsInUse.Add(skillFBlaster);
            }
            else if (skillPrefab is ESkill_IceBlast)
            {
                var skillIBlaster = new ESkill_IceBlast();
                skillIBlaster.CopyStats(skillPrefab);
                skillIBlaster.Initialize(this);
                skillsInUse.Add(skillIBlaster);
            }
            else if (skillPrefab is ESkill_PoisonBlast)
            {
                var skillPBlaster = new ESkill_PoisonBlast();
                skillPBlaster.CopyStats(skillPrefab);
                skillPBlaster.Initialize(this);
                skillsInUse.Add(skillPBlaster);
            }
            else if (skillPrefab is ESkill_LightingBlast)
            {
                var skillLBlaster = new ESkill_LightingBlast();
                skillLBlaster.CopyStats(skillPrefab);
                skillLBlaster.Initialize(this);
                skillsInUse.Add(skillLBlaster);
            }                                                                                             
            else if (skillPrefab is ESkill_FifthElement)
            {
                var skillFifth = new ESkill_FifthElement();
                skillFifth.CopyStats(skillPrefab);
                skillFifth.Initialize(this);
                skillsInUse.Add(skillFifth);
            }
            else if((skillPrefab is ESkill_Kamikaze))
            {
                var skillKamikaze = new ESkill_Kamikaze();
                skillKamikaze.CopyStats(skillPrefab);
                skillKamikaze.Initialize(this);
                skillsInUse.Add(skillKamikaze);
                // Kept so that DoHurtPlayer can make the enemy drop its own health to zero after
                // an attack.
                kamikaze = skillKamikaze;
            }
            else if(skillPrefab is ESkill_Bite)
            {
                var skillBite = new ESkill_Bite();
                skillBite.CopyStats(skillPrefab);
                skillBite.Initialize(this);
                skillsInUse.Add(skillBite);
                // Kept so that DoHurtPlayer can trigger it after each attack, unless the kamikaze
                // took effect.
                bite = skillBite;
            }
            else if (skillPrefab is ESkill_ArmorUp)
            {
                var skillArmor = new ESkill_ArmorUp();
                skillArmor.CopyStats(skillPrefab);
                skillArmor.Initialize(this);
                skillsInUse.Add(skillArmor);
            }
            else if(skillPrefab is ESkill_ElementalArmor)
            {
                var skillArmorLite = new ESkill_ElementalArmor();
                skillArmorLite.CopyStats(skillPrefab);
                skillArmorLite.Initialize(this);
                skillsInUse.Add(skillArmorLite);
            }
            else if (skillPrefab is ESkill_Steal)
            {
                var skillSteal = new ESkill_Steal();
                skillSteal.CopyStats(skillPrefab);
                skillSteal.Initialize(this);
                skillsInUse.Add(skillSteal);
                // Kept so that DoHurtPlayer can trigger it after every attack, regardless of
                // kamikaze or bite.
                steal = skillSteal;
            }
            else if (skillPrefab is ESkill_Slime)
            {
                var skillSlimer= new ESkill_Slime();
                skillSlimer.CopyStats(skillPrefab);
                skillSlimer.Initialize(this);
                skillsInUse.Add(skillSlimer);
            }
            else if (skillPrefab is ESkill_Mines)
            {
                var skillMines = new ESkill_Mines();
                skillMines.CopyStats(skillPrefab);
                skillMines.Initialize(this);
                skillsInUse.Add(skillMines);
            }
            else if (skillPrefab is ESkill_MinesTrap)
            {
                var skillMinesTrap = new ESkill_MinesTrap();
                skillMinesTrap.CopyStats(skillPrefab);
                skillMinesTrap.Initialize(this);
                skillsInUse.Add(skillMinesTrap);
            }
            else if (skillPrefab is ESkill_WebCells)
            {
                var skillWeb = new ESkill_WebCells();
                skillWeb.CopyStats(skillPrefab);
                skillWeb.Initialize(this);
                skillsInUse.Add(skillWeb);
            }
            else if(skillPrefab is ESkill_HiveSpawner)
            {
                var skillHiveSpawner = new ESkill_HiveSpawner();
                skillHiveSpawner.CopyStats(skillPrefab);
                skillHiveSpawner.Initialize(this);
                skillsInUse.Add(skillHiveSpawner);
            }
            else if (skillPrefab is ESkill_Charge)
            {
                var skillCharge = new ESkill_Charge();
                skillCharge.CopyStats(skillPrefab);
                skillCharge.Initialize(this);
                skillsInUse.Add(skillCharge);
            }
            else if(skillPrefab is ESkill_OrbGreen_Heal)
            {
                var skillHealer2= new ESkill_OrbGreen_Heal();
                skillHealer2.CopyStats(skillPrefab);
                skillHealer2.Initialize(this);
                skillsInUse.Add(skillHealer2);
            }
            else if(skillPrefab is ESkill_OrbGreen_Life)
            {
                var skillLife= new ESkill_OrbGreen_Life();
                skillLife.CopyStats(skillPrefab);
                skillLife.Initialize(this);
                skillsInUse.Add(skillLife);

            }
            else if(skillPrefab is ESkill_OrbGreen_UltraHeal)
            {
                var skillUltra = new ESkill_OrbGreen_UltraHeal();
                skillUltra.CopyStats(skillPrefab);
                skillUltra.Initialize(this);
                skillsInUse.Add(skillUltra);
            }
            else if(skillPrefab is ESkill_OrbYellowGolemSummon)
            {
                var skillSummoner = new ESkill_OrbYellowGolemSummon();
                skillSummoner.CopyStats(skillPrefab);
                skillSummoner.Initialize(this);
                skillsInUse.Add(skillSummoner);
            }
            else if(skillPrefab is ESkill_OrbYellowUltraSummon)
            {
                var skillUltraSumm = new ESkill_OrbYellowUltraSummon();
                skillUltraSumm.CopyStats(skillPrefab);
                skillUltraSumm.Initialize(this);
                skillsInUse.Add(skillUltraSumm);
            }
            else if(skillPrefab is ESkill_OrbBlue_Shield)
            {
                var skillShield = new ESkill_OrbBlue_Shield();
                skillShield.CopyStats(skillPrefab);
                skillShield.Initialize(this);
                skillsInUse.Add(skillShield);
            }
            else if(skillPrefab is ESkill_OrbBlue_UltraShield)
            {
                var skillUShield = new ESkill_OrbBlue_UltraShield();
                skillUShield.CopyStats(skillPrefab);
                skillUShield.Initialize(this);
                skillsInUse.Add(skillUShield);
            }
            else if(skillPrefab is ESkill_OrbRed_FireBomb)
            {
                var skillBoomber= new ESkill_OrbRed_FireBomb();
                skillBoomber.CopyStats(skillPrefab);
                skillBoomber.Initialize(this);
                skillsInUse.Add(skillBoomber);
            }
            else if (skillPrefab is ESkill_OrbRed_FireBombUltra)
            {
                var skillUltraBoomber= new ESkill_OrbRed_FireBombUltra();
                skillUltraBoomber.CopyStats(skillPrefab);
                skillUltraBoomber.Initialize(this);
                skillsInUse.Add(skillUltraBoomber);
            }
        }
        // Clears any choice left from an earlier Init, then initialises every instance a second
        // time, so each skill's Initialize also runs with the full skillsInUse list in place.
        pickedSkill = null;
        for (int i = 0; i < skillsInUse.Count; i++)
        {
            skillsInUse[i].Initialize(this);
        }

        // If the player's radar skill is active, a newly placed enemy gets a radar effect at once,
        // unless a radar item is already attached to its cell.
        if (PlayerLogic.Instance.playerCell != null)
        {
            var radarSkill = GameLogic.Instance.playerSkillsInUse.Find(sk=>sk is PlayerSkill_Radar) as PlayerSkill_Radar;
            if(radarSkill != null)
            if (radarSkill.isActivated)
            {
                var radarMan = Radar.Instance;
                var hasRadar = radarMan.radarItems.Find(r => r.addedOnCell == cell) != null;
                if (!hasRadar)
                {
                    CellEffectManager.Instance.AddEffect(CellEffectType.RadarEffect, cell);
                }
               
            }
        }

        // Records the monster id as unlocked in persistent data each time an enemy is initialised.
        PersistenceData.Instance.SetMonsterUnlocked(id, true, true);
        // Draws the health bar at full length, since live equals liveMax at this point.
        Refresh();
    }

    /// <summary>
    /// Hands the ghost role to newGhost. The old ghost is written back into BoardArr at its own
    /// coordinates, reactivated and unflagged before it is dropped; passing null leaves the enemy
    /// with no ghost.
    /// </summary>
    public void SawpGhost(Cell newGhost)
    {
        if (ghost)
        {
            GameLogic.Instance.BoardArr[ghost.X, ghost.Y] = ghost;
            ghost.gameObject.SetActive(true);
            ghost.SetGhost(false);
            ghost = null;
        }
        ghost = newGhost;
        if(newGhost)
        ghost.SetGhost(true, this);
    }

    /// <summary>
    /// Flags or unflags every cell under the footprint except the origin, which is handled through
    /// the ghost field instead. Example: a 2x2 enemy at (4, 6) touches (4, 7), (5, 6) and (5, 7).
    /// The whole footprint must lie inside BoardArr, or the indexing throws.
    /// </summary>
    public void SetGhosts(bool value)
    {
        int xx = (int)GetPos().x;
        int yy = (int)GetPos().y;
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                Cell curCell = GameLogic.Instance.BoardArr[xx + i, yy + j];
                if (i == 0 && j == 0)
                    continue;//keeps the origin cell
                if(curCell != null)
                {
                    if(value == true)
                    {
                        curCell.SetGhost(true, this);
                    }
                    else
                    {
                        curCell.SetGhost(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first instance in skillsInUse that is of type T or a subclass of it, or null
    /// when none matches.
    /// </summary>
    public T GetSkill<T>() where T : EnemySkillBase
    {
        for (int i = 0; i < skillsInUse.Count; i++)
        {
            if (skillsInUse[i] is T)
                return skillsInUse[i] as T;
        }
        return null;
    }

    /// <summary>
    /// Coroutines can only be started on an active GameObject, so an inactive enemy hands the delay
    /// to GameLogic instead.
    /// </summary>
    public void InvokeAfterTime(float waitTime, Action onFinish)
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine(Do_InvokeAfterTime(waitTime, onFinish));
        }
        else
        {
            GameLogic.Instance.InvokeAfterTime(waitTime, onFinish);
        }
    }

    /// <summary>
    /// onFinish may be null. WaitForSeconds counts scaled game time, so the delay stretches with
    /// Time.timeScale.
    /// </summary>
    private IEnumerator Do_InvokeAfterTime(float waitTime, Action onFinish)
    {
        yield return new WaitForSeconds(waitTime);
        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// Rebuilds the stat block for the new level, moves health by the change in the maximum, then
    /// caps both at the new maximum. Example: liveMax 100, live 40 and a new Health of 130 give a
    /// change of 30, so live becomes 70 and liveMax 130. Because Info is replaced, earlier changes
    /// made through SetDamage, AddArmors or the Multiplay methods are lost.
    /// </summary>
    public void SetNewLevel(int newLevel)
    {
        level = newLevel;
        enemyData.Info = new EnemyInfo(enemyPreset, newLevel, GameLogic.Instance.enemyPresetManager.scaleFactor);
        int deltaHelth = enemyData.Info.Health - liveMax;
        live += deltaHelth;
        live = Mathf.Min(enemyData.Info.Health, live);

        liveMax += deltaHelth;
        liveMax = Mathf.Min(enemyData.Info.Health, liveMax);
        exp = enemyData.Info.Exp;

        GameObject possLevel = GetComponent<Cell>().Level;
        possLevel.GetComponentInChildren<TextMesh>(true).text = (level + 1).ToString();

        Refresh();
    }

    /// <summary>
    /// Only the four elemental defenses count, and only when they are strictly positive; any other
    /// DamageType, including None, returns false.
    /// </summary>
    public bool HasResistance(DamageType resistanceType)
    {
        if (resistanceType == DamageType.Ice && enemyData.Info.DefIce > 0)
            return true;

        if (resistanceType == DamageType.Fire && enemyData.Info.DefFire > 0)
            return true;

        if (resistanceType == DamageType.Lighting && enemyData.Info.DefLighting > 0)
            return true;

        if (resistanceType == DamageType.Poison && enemyData.Info.DefPoison > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Returns the distance from the footprint to the player's board cell on each axis, not a
    /// single number.
    /// </summary>
    public Vector2 GetDistanceToPlayer()
    {
        Vector2 getPlayerPos = GameLogic.Instance.GetPlayerPos();
        int xx = (int)getPlayerPos.x;
        int yy = (int)getPlayerPos.y;
        return GetDistanceTo(xx, yy);
    }

    /// <summary>
    /// Measures the distance on each axis from the footprint to cell (x, y), not from the origin.
    /// When the target lies beyond the origin on an axis, the footprint's extra width is subtracted
    /// and the result is clamped at 0. Example: a 2x2 enemy at (2, 3) and a player at (5, 3) give
    /// distX 3 - 1 = 2 and distY 0, while a player at (0, 3) leaves distX at 2. The adjustment only
    /// runs when size.x is above 1.
    /// </summary>
    public Vector2 GetDistanceTo(int x, int y)
    {
        Vector2 pos = GetPos();
        int xx = (int)pos.x;
        int yy = (int)pos.y;
        int distX = Mathf.Abs(x - xx);
        int distY = Mathf.Abs(y - yy);
        if (size.x > 1)
        {
            if (x > xx)
            {
                distX -= ((int)size.x - 1);
                distX = Mathf.Max(distX, 0);
            }
            if (y > yy)
            {
                distY -= ((int)(size.y - 1));
                distY = Mathf.Max(distY, 0);
            }
        }

        return new Vector2(distX, distY);
    }

    /// <summary>
    /// Applies the same footprint adjustment for an origin given as (xEnemy, yEnemy), but without
    /// the clamp, so a target inside the footprint yields a negative value. Example: a 3x3 enemy at
    /// x 2 with a target at x 3 gives 1 - 2 = -1.
    /// </summary>
    public Vector2 GetDistanceTo(int xEnemy,int yEnemy, int x,int y)
    {
        int distX = Mathf.Abs(x - xEnemy);
        int distY = Mathf.Abs(y - yEnemy);
        if (size.x > 1)
        {
            if (x > xEnemy)
            {
                distX -= ((int)size.x - 1);
            }
            if (y > yEnemy)
            {
                distY -= ((int)(size.y - 1));
            }
        }
        return new Vector2(distX, distY);
    }
    /// <summary>
    /// Overwrites all five damage components in the order physical, fire, poison, ice, lighting.
    /// Unlike the Multiplay and Add methods, it does not call Refresh.
    /// </summary>
    public void SetDamage(int damage, int dmgFire, int dmgPoison, int dmgIce, int dmgLighting)
    {
        enemyData.Info.Damage = damage;
        enemyData.Info.DmgFire = dmgFire;
        enemyData.Info.DmgPoison = dmgPoison;
        enemyData.Info.DmgIce = dmgIce;
        enemyData.Info.DmgLighting = dmgLighting;
    }

    /// <summary>
    /// Scales every damage component by the same factor with Mathf.RoundToInt, which rounds halves
    /// to the nearest even number: 5 * 0.5 gives 2 and 7 * 0.5 gives 4.
    /// </summary>
    public void MultiplayDamage(float multiplier)
    {
        enemyData.Info.Damage = Mathf.RoundToInt(enemyData.Info.Damage * multiplier);
        enemyData.Info.DmgFire =  Mathf.RoundToInt((enemyData.Info.DmgFire * multiplier));
        enemyData.Info.DmgPoison = Mathf.RoundToInt(enemyData.Info.DmgPoison * multiplier);
        enemyData.Info.DmgIce = Mathf.RoundToInt(enemyData.Info.DmgIce * multiplier);
        enemyData.Info.DmgLighting = Mathf.RoundToInt(enemyData.Info.DmgLighting * multiplier);
        Refresh();
    }

    /// <summary>
    /// Takes a factor for each element in the order physical, fire, ice, poison, lighting, which
    /// differs from SetDamage's fire, poison, ice order.
    /// </summary>
    public void MultiplayDamage(float mDmg, float mFire, float mIce, float mPois, float mLigh)
    {
        enemyData.Info.Damage = Mathf.RoundToInt(enemyData.Info.Damage * mDmg);
        enemyData.Info.DmgFire = Mathf.RoundToInt((enemyData.Info.DmgFire * mFire));
        enemyData.Info.DmgPoison = Mathf.RoundToInt(enemyData.Info.DmgPoison * mPois);
        enemyData.Info.DmgIce = Mathf.RoundToInt(enemyData.Info.DmgIce * mIce);
        enemyData.Info.DmgLighting = Mathf.RoundToInt(enemyData.Info.DmgLighting * mLigh);

        Refresh();
    }

    /// <summary>
    /// Adds flat amounts in the order physical, fire, ice, poison, lighting. Negative values lower
    /// the damage, and nothing here stops a component going below zero.
    /// </summary>
    public void AddDamage(int dmg, int fire, int ice, int pois, int ligh)
    {
        enemyData.Info.Damage += dmg;
        enemyData.Info.DmgFire += fire;
        enemyData.Info.DmgPoison += pois;
        enemyData.Info.DmgIce += ice;
        enemyData.Info.DmgLighting += ligh;

        Refresh();
    }

    /// <summary>
    /// Scales armor and the four elemental defenses by one factor, with the same rounding of halves
    /// to even as MultiplayDamage.
    /// </summary>
    public void MultiplayArmor(float multiplier)
    {
        enemyData.Info.Armor = Mathf.RoundToInt(enemyData.Info.Armor * multiplier);
        enemyData.Info.DefFire = Mathf.RoundToInt(enemyData.Info.DefFire * multiplier);
        enemyData.Info.DefPoison = Mathf.RoundToInt(enemyData.Info.DefPoison * multiplier);
        enemyData.Info.DefIce = Mathf.RoundToInt(enemyData.Info.DefIce * multiplier);
        enemyData.Info.DefLighting = Mathf.RoundToInt(enemyData.Info.DefLighting * multiplier);
        Refresh();
    }

    /// <summary>
    /// Takes its parameters in the order armor, fire, poison, ice, lighting, the same order as
    /// SetArmor.
    /// </summary>
    public void AddArmors(int armor, int defFire, int defPoison, int defIce, int defLighting)
    {
        enemyData.Info.Armor += armor;
        enemyData.Info.DefFire += defFire;
        enemyData.Info.DefPoison += defPoison;
        enemyData.Info.DefIce += defIce;
        enemyData.Info.DefLighting += defLighting;
        Refresh();
    }

    /// <summary>
    /// Sets normal sight, current sight and chase range to one value, so spotting the player no
    /// longer widens the view.
    /// </summary>
    public void SetSight(int val)
    {
        sight = currentSight = chase = val;
    }

    /// <summary>
    /// Overwrites armor without calling Refresh. DoHurtAbsolute restores its saved values through
    /// this method in the same parameter order.
    /// </summary>
    public void SetArmor(int armor, int defFire, int defPoison, int defIce, int defLighting)
    {
        enemyData.Info.Armor= armor;
        enemyData.Info.DefFire= defFire;
        enemyData.Info.DefPoison= defPoison;
        enemyData.Info.DefIce = defIce;
        enemyData.Info.DefLighting = defLighting;
    }

    /// <summary>
    /// Sets both current and maximum health, so it also fully heals the enemy.
    /// </summary>
    public void SetMaxHelath(int value)
    {
        live = value;
        liveMax = value;
        Refresh();
    }

    /// <summary>
    /// A negative value damages directly and skips the armor, shields and death handling in DoHurt.
    /// live is capped at liveMax but may fall to zero or below.
    /// </summary>
    public void AddHelath(int value)
    {
        live += value;
        live = Mathf.Min(live, liveMax);
        Refresh();
    }

    /// <summary>
    /// Performs this enemy's attack on the player according to Type, taking the distance from
    /// GetDistanceToPlayer.
    /// </summary>
    public void DoHurtPlayer(int xPlayer, int yPlayer)
    {
        Vector2 dist = GetDistanceToPlayer();
        // A CLOSE enemy needs the player within one cell on both axes, diagonals included, and at
        // least one move left; otherwise nothing happens.
        if (Type == E_TYPE.CLOSE)
        {
            Vector2 size = Helpers.GetEnemySize(EnemyType);
            if (Mathf.Abs(dist.x) <= 1 && Mathf.Abs(dist.y) <= 1)
            {
                if (currentMoves > 0)
                {
                    currentMoves--;

                    PlayerLogic.Instance.Hurt(enemyData.Info.Damage, enemyData.Info.DmgFire, enemyData.Info.DmgPoison, enemyData.Info.DmgIce, enemyData.Info.DmgLighting);
                    // When the player carries a health modifier, its hit value comes back at this
                    // enemy as poison damage through DoHurt, so the attacker can die from its own
                    // attack here.
                    if (PlayerLogic.Instance.healthModifier != null)
                    {
                        HitInfo hitInfo = new HitInfo();
                        hitInfo.effectType = PlayerLogic.Instance.healthModifier.effectType;
                        hitInfo.DmgPoison = PlayerLogic.Instance.healthModifier.hitValue;
                        hitInfo.hitBy = PlayerLogic.Instance.playerCell;
                        DoHurt(hitInfo);
                    }
                    // The lunge only starts if the enemy survived that returned hit. startPos is
                    // offset by GetAddPos(size), the same offset onMovePointAction removes when it
                    // maps world points back to cells.
                    if (live > 0)
                    {
                        endPos = PlayerLogic.Instance.playerCell.gameObject.transform.position;
                        startPos = Helpers.BoardToWorldPos(GetPos());
                        startPos += Helpers.GetAddPos(size);
                        back = false;
                        attackAnim = true;
                        lerpTime = 0;

                        ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Hit1, endPos);
                    }

                    // Kamikaze comes first: the enemy drops its own health to zero and bite is
                    // skipped. Steal below runs in either case.
                    if (kamikaze != null && kamikaze.isActivated)
                    {
                        AddHelath(-live);//we have to kill self
                        ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Kamikaze, endPos);
                    }
                    else
                    if (bite != null && bite.CanUseSkill())
                    {
                        bite.UseSkill();
                    }

                    if(steal != null && steal.CanUseSkill())
                    {
                        steal.UseSkill();

                    }
                }
            }
        }
        else if (Type == E_TYPE.RANGE)
        {
            // A RANGE enemy always fires, even when out of range or out of moves. It deals full
            // damage and spends a move only when the player is within attackRange on both axes and
            // a move is left.
            bool fullDamage = Mathf.Abs(dist.y) <= attackRange && Mathf.Abs(dist.x) <= attackRange && currentMoves > 0;
            if (fullDamage)
            {
                currentMoves--;
            }
            // The arrow particle is parented to the player's cell, so it follows that cell's
            // transform.
            endPos = PlayerLogic.Instance.playerCell.gameObject.transform.position;
            GameObject temp = ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Arrow1, endPos);
            temp.transform.parent = PlayerLogic.Instance.playerCell.transform;

            int damage = enemyData.Info.Damage;
            int fire = enemyData.Info.DmgFire;
            int poison = enemyData.Info.DmgPoison;
            int ice = enemyData.Info.DmgIce;
            int lighting = enemyData.Info.DmgLighting;

            // Out of range, every component is halved with truncation and floored at 1, so even an
            // element the enemy lacks deals 1: damage 7 becomes 3 and fire 0 becomes 1.
            if (fullDamage)
            {
            }
            else
            {
                damage = (int)(damage * 0.5f);
                if (damage <= 0)
                    damage = 1;

                fire = (int)(fire * 0.5f);
                if (fire <= 0)
                    fire = 1;

                poison = (int)(poison * 0.5f);
                if (poison <= 0)
                    poison = 1;

                ice = (int)(ice * 0.5f);
                if (ice <= 0)
                    ice = 1;

                lighting= (int)(lighting * 0.5f);
                if (lighting <= 0)
                    lighting = 1;
            }

            PlayerLogic.Instance.Hurt(damage, fire, poison, ice, lighting);
            if (PlayerLogic.Instance.healthModifier != null)
            {
                HitInfo hitInfo = new HitInfo();
                hitInfo.effectType = PlayerLogic.Instance.healthModifier.effectType;
                hitInfo.DmgPoison = PlayerLogic.Instance.healthModifier.hitValue;
                hitInfo.hitBy = PlayerLogic.Instance.playerCell;
                DoHurt(hitInfo);
            }
            if (kamikaze != null && kamikaze.isActivated)
            {
                AddHelath(-live);//we have to kill self
                ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Kamikaze, endPos);
            }
            else
            if (bite != null && bite.CanUseSkill())
            {
                bite.UseSkill();
            }

            if (steal != null && steal.CanUseSkill())
            {
                steal.UseSkill();

            }
            // Checks spotting again after each ranged attack, so the alert mark follows the
            // current distance.
            SpotPlayerAction(CanSpotPlayer());
        }
        else if (Type == E_TYPE.BOSS)
        {
            // A BOSS spends a move whenever it has one, whether or not the player was in range;
            // the attack itself needs the player within attackRange on both axes.
            if (currentMoves > 0)
            {
                if (Mathf.Abs(dist.y) <= attackRange && Mathf.Abs(dist.x) <= attackRange)
                {
                    endPos = PlayerLogic.Instance.playerCell.gameObject.transform.position;
                    // A reach above 1 shows an arrow; a reach of 1 or less uses the same lunge as
                    // CLOSE enemies.
                    if (attackRange > 1)
                    {
                        GameObject temp = ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Arrow1, endPos);
                        temp.transform.parent = PlayerLogic.Instance.playerCell.transform;
                    }
                    else
                    {
                        startPos = Helpers.BoardToWorldPos(GetPos());
                        startPos += Helpers.GetAddPos(size);
                        back = false;
                        attackAnim = true;
                        lerpTime = 0;
                        ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Hit1, endPos);
                    }
                    CrystalSucker sucker = bossBeh.GetSkill<CrystalSucker>();
                  
                    // For the boss whose id is 63, a SpawnLogic roll that returns id 1 heals it by
                    // liveMax times healthFactor before it hits. healthFactor is 7 percent by
                    // default, or BigBiteBoss.healthPercentage / 100 when that skill exists.
                    // Example: liveMax 500 with the default heals 35, capped at liveMax by
                    // AddHelath.
                    if (id == 63)
                    {
                        int rnd = SpawnLogic.GetRandomSpawn(new[] { new SpawnLogic(0, true, 1.0f, "SpawnElem"), new SpawnLogic(1, true, 0.2f, "SpawnElem") }).idToSpawn;
                        if (rnd == 1)
                        {
                            float healthFactor = 0.07f;
                           var bigBiteSkill = bossBeh.GetSkill<BigBiteBoss>();
                           if(bigBiteSkill != null)
                            {
                                healthFactor = bigBiteSkill.healthPercentage / 100f;
                            }

                            AddHelath(Mathf.RoundToInt(liveMax * healthFactor));

                            ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Bite, PlayerLogic.Instance.playerCell.transform.position);
                            SndManager.Instance.PlayVampier();
                        }
                    }
 
                    PlayerLogic.Instance.Hurt(enemyData.Info.Damage, enemyData.Info.DmgFire, enemyData.Info.DmgPoison, enemyData.Info.DmgIce, enemyData.Info.DmgLighting);

                    // If the CrystalSucker's red state is active, this hit ends it, and the
                    // berserk effect on the cell is removed as well.
                    if (sucker != null)
                    {
                        if (sucker.isRedActive)
                        {
                            sucker.isRedActive = false;
                            if (cell.berserkEffect != null)
                                cell.berserkEffect.RemoveEffect();
                        }
                    }

                    if (PlayerLogic.Instance.healthModifier != null)
                    {
                        HitInfo hitInfo = new HitInfo();
                        hitInfo.effectType = PlayerLogic.Instance.healthModifier.effectType;
                        hitInfo.DmgPoison = PlayerLogic.Instance.healthModifier.hitValue;
                        hitInfo.hitBy = PlayerLogic.Instance.playerCell;
                        DoHurt(hitInfo);
                    }

                    if (kamikaze != null && kamikaze.isActivated)
                    {
                        AddHelath(-live);//we have to kill self
                    } 
                }
                currentMoves--;

            }
        }
    }

    /// <summary>
    /// PvP form of the CLOSE attack. There is no distance or move check and no PlayerLogic.Hurt
    /// call, only the modifier's returned hit, the lunge animation and the kamikaze, bite and steal
    /// follow-ups. RANGE enemies do nothing here.
    /// </summary>
    public void DoHurtPlayerPvP(int xPlayer, int yPlayer)
    {
        Vector2 dist = GetDistanceToPlayer();
        if (Type == E_TYPE.CLOSE)
        {
            {
                if (PlayerLogic.Instance.healthModifier != null)
                {
                    HitInfo hitInfo = new HitInfo();
                    hitInfo.effectType = PlayerLogic.Instance.healthModifier.effectType;
                    hitInfo.DmgPoison = PlayerLogic.Instance.healthModifier.hitValue;
                    hitInfo.hitBy = PlayerLogic.Instance.playerCell;
                    DoHurt(hitInfo);
                }
                if (live > 0)
                {
                    endPos = PlayerLogic.Instance.playerCell.gameObject.transform.position;
                    startPos = Helpers.BoardToWorldPos(GetPos());
                    startPos += Helpers.GetAddPos(size);
                    back = false;
                    attackAnim = true;
                    lerpTime = 0;

                    ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Hit1, endPos);
                }

                if (kamikaze != null && kamikaze.isActivated)
                {
                    AddHelath(-live);//we have to kill self
                    ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Kamikaze, endPos);
                }
                else
                if (bite != null && bite.CanUseSkill())
                {
                    bite.UseSkill();
                }

                if (steal != null && steal.CanUseSkill())
                {
                    steal.UseSkill();

                }
            }
        }
        else if (Type == E_TYPE.RANGE)
        {
           
        }
    }

    /// <summary>
    /// Applies a special cell's elemental blast through DoHurt, putting the whole amount in one
    /// element: 5 times the special's damage scale plus (player level + 1) / 2, where that division
    /// is done on integers. Example: scale 2 and level 4 give 10 + 2 = 12. A damage type outside
    /// the four elements still plays the blast but sends an empty HitInfo, which DoHurt turns into
    /// a hit of 1.
    /// </summary>
    public void DoHurdSpecial(DamageType damageType, Cell.SPECIALTYPE specialType)
    {
        ParticleManager.Instance.PlayMineBlow(damageType, transform.position);
        var hitInfo = new HitInfo();
        hitInfo.specialType = specialType;
        // The itemId is passed on to the network report and the quest update in DoHurt.
        hitInfo.itemId = Declarations.SPECIAL_DMG_ID;

        var level = PlayerLogic.Instance.PlayerStats.Level;
        var dmgScale = GameLogic.GetSpecialDmgScale(specialType);
        switch(damageType){
            case DamageType.Ice:
                hitInfo.SetDamage(0, 0, (int)( 5 * dmgScale + (level+1)/2), 0, 0);
                SndManager.Instance.PlayCellIce();
                break;
            case DamageType.Poison:
                hitInfo.SetDamage(0, 0, 0, (int)(5 * dmgScale + (level + 1) / 2), 0);
                SndManager.Instance.PlayCellPoison();
                break;
            case DamageType.Lighting:
                hitInfo.SetDamage(0, 0, 0, 0, (int)(5 * dmgScale + (level + 1) / 2));
                SndManager.Instance.PlayCellElectric();
                break;
            case DamageType.Fire:
                hitInfo.SetDamage(0, (int)(5 * dmgScale + (level + 1) / 2), 0, 0, 0);
                SndManager.Instance.PlayCellFire();
                break;
        }
        DoHurt(hitInfo);
    }

    /// <summary>
    /// Central damage entry point, where DoHurdSpecial, DoHurtAbsolute and the shell-armor
    /// reflection all end. The steps run in this order: notify, record, wake the hive or orb 82,
    /// subtract armor and defenses, shield, minimum of 1, network report, orb damage passed to boss
    /// 51, split, apply, remove blindness and lure, stats and quests, redraw, then death handling.
    /// With useKillMethod false the caller handles removal, and wasKilled stays false.
    /// </summary>
    public void DoHurt(HitInfo hitInfo,bool useKillMethod= true)
    {
        if (OnDoHurt != null)
        {
            OnDoHurt();
        }

        HitInfoArry.Add(hitInfo);

        if (!IsDeath())
        {
            // A hit on a living Hive switches its spawner on and forces the spotted state; for the
            // orb whose id is 82, the summon skill is forced on instead.
            if (EnemyType == Cell.ENEMYTYPE.E_Hive_1)
            {
                var hiveSkill = GetSkill<ESkill_HiveSpawner>();
                if (hiveSkill != null)
                {
                    hiveSkill.blockUse = false;
                    SpotPlayerAction(true);
                }
            }//hive
            else if (EnemyType == Cell.ENEMYTYPE.E_ORB && id == 82)
            {//golem part 2
                var golemSummon = GetSkill<ESkill_OrbYellowGolemSummon>();
                if (golemSummon != null)
                {
                    golemSummon.forceUse = true;
                    SpotPlayerAction(true);
                }
            }
        }
        int dmg = hitInfo.Damage;
        int dmgFire = hitInfo.DmgFire;
        int dmgPoison = hitInfo.DmgPoison;
        int dmgIce = hitInfo.DmgIce;
        int dmgLighting = hitInfo.DmgLighting;
        // Each component is reduced by its matching armor or defense and clamped at 0 before
        // summing. Example: physical 10 against armor 4 and fire 3 against DefFire 5 give 6 + 0 =
        // 6.
        dmg = Mathf.Max(0, dmg - enemyData.Info.Armor);
        dmgFire= Mathf.Max(0, dmgFire - enemyData.Info.DefFire);
        dmgPoison = Mathf.Max(0, dmgPoison - enemyData.Info.DefPoison);
        dmgIce = Mathf.Max(0, dmgIce - enemyData.Info.DefIce);
        dmgLighting = Mathf.Max(0, dmgLighting - enemyData.Info.DefLighting);
        int hit = dmg + dmgFire + dmgPoison + dmgIce + dmgLighting;
        hit = Mathf.Max(0, hit);

        //check for shield
        if (cell.shieldEffect)
        {
            // A shield cuts the hit by its factor and is used up by this one hit: a factor of 0.5
            // turns 6 into 3.
            hit = Mathf.Max(0,(int)( hit * (1.0f - cell.shieldEffect.GetShieldFactor())));
            cell.shieldEffect.RemoveEffect();
        }

        // Every hit deals at least 1, even when armor or a full shield absorbed all of it.
        if (hit <= 0)
            hit = 1;

        // Online games report the hit as it stands here, before the split or the boss-51 rule
        // below.
        if (GameLogic.Instance.IsOnlineGame())
        {
            GameLogic.Instance.networkGame.AddHit(hit, hitInfo.itemType, hitInfo.itemId);
        }

        // While an orb is alive, boss 51 (if present) loses what this hit actually takes from the
        // orb: with live 4 and hit 10, the boss loses 4. This uses the hit before splitCount is
        // applied.
        if (!IsDeath() && EnemyType == Cell.ENEMYTYPE.E_ORB)
        {
            var golem = EnemyMan.GetBoss(51);
            if (golem)
            {
                int tempLive = Mathf.Max(0, live - hit);
                int realHit = live - tempLive;
                golem.AddHelath(-realHit); //we are deducing the real to the Golem 
            }
        }

        // Divides the hit by splitCount, rounding up: 10 over 3 gives 4.
        if (hitInfo.splitCount > 0)
        {
            hit = Mathf.CeilToInt((float)hit / (float)hitInfo.splitCount);
        }


        if (!IsDeath())
        {
            // Enemy id 51 takes no damage while any orb on the board is alive. The rest of the
            // method, including stats and the damage text, still runs with the full hit.
            if (id == 51)
            {
                //check for orbs
                var orbs = EnemyMan.GetEnemies().FindAll(
                        e => 
                        e.EnemyType == Cell.ENEMYTYPE.E_ORB &&
                        !e.IsDeath());
                
                if (orbs.Count <= 0)
                {
                    live -= hit;
                }
            }
            else
            {
                live -= hit;
            }
        }

        // Any hit ends blindness and lure on this enemy.
        if (this.cell.blindnessEffect != null)
        {
            this.cell.blindnessEffect.RemoveEffect();
        }

        if (this.cell.lureEnemyEffect != null)
        {
            this.cell.lureEnemyEffect.RemoveEffect();
        }

        PersistenceData.Instance.GameStatisticUpdate(GameStatsType.DamageDealt, hit);
        GameLogic.Instance.UpdateDealDamageQuest(hit, this, hitInfo);

        Refresh();
        SndManager.Instance.PlayHitEnemy();
        TextManager.Instance.PlaceText(-hit, transform.position, Color.red);
        if (IsPvP)
        {
            Refresh();
        }

        // Death is handled once. A usable resurrection skill keeps wasKilled false and the enemy
        // is not removed here; otherwise, when useKillMethod is true, the kill is recorded and
        // EnemyMan.KillEnemy removes the enemy. In PvP a death also ends the network game.
        if (IsDeath() && !wasKilled)
        {
            if (ressurection != null && ressurection.CanUseSkill())
            {
                wasKilled = false;      //ressurection
            }
            else
            {
                if (useKillMethod)
                {
                    wasKilled = true;
                    EnemyMan.KillEnemy(this);
                }
                if (IsPvP)
                {
                    //Equals opponent killed
                    Debug.LogError("I KILLED OPPONENT!!!");
                    GameLogic.Instance.networkGame.PrepareOpponentKilled();
                    GameLogic.Instance.networkGame.EndPvPGame(true);
                }  
            }
        }
    }

    /// <summary>
    /// Applies a hit with armor and all defenses set to 0, then restores the saved values; shields
    /// and the minimum of 1 inside DoHurt still apply. The saved values go back in SetArmor's order
    /// of armor, fire, poison, ice, lighting.
    /// </summary>
    public void DoHurtAbsolute(HitInfo hitInfo)
    {
        int oldArm = enemyData.Info.Armor;
        int oldFire = enemyData.Info.DefFire;
        int oldIce = enemyData.Info.DefIce;
        int oldLight= enemyData.Info.DefLighting;
        int oldPoison = enemyData.Info.DefPoison;

        SetArmor(0, 0, 0, 0, 0);
        DoHurt(hitInfo);
        SetArmor(oldArm, oldFire, oldPoison, oldIce, oldLight);
    }

    /// <summary>
    /// Sets the fill width directly; the next Refresh recomputes it from health and overwrites it.
    /// </summary>
    public void SetBar(float f)
    {
        Transform bar = healthBar.transform.GetChild(0);
        Vector3 scale = bar.localScale;
        scale.x = f;
        bar.localScale = scale;
    }

    /// <summary>
    /// Bar width is live / liveMax, clamped at 0 but not at 1, so health above liveMax stretches
    /// the bar, and a liveMax of 0 draws a full bar. The boss bar, if any, receives the raw live
    /// value.
    /// </summary>
    public void Refresh()
    {
        Transform bar = healthBar.transform.GetChild(0);
        Vector3 scale = bar.localScale;

        float val = 1;
        if (liveMax != 0)
        {
            val = (float)live / (float)liveMax;
        }
        scale.x = Mathf.Max(0, val);
        bar.localScale = scale;

        if (bossHealthbar)
        {
            bossHealthbar.SetHealth(live);
        }
    }

    /// <summary>
    /// Any non-positive live counts as dead, including the exact zero left by kamikaze or
    /// AddHelath.
    /// </summary>
    public bool IsDeath()
    {
        return live <= 0;
    }

    /// <summary>
    /// Returns the footprint's origin cell in board coordinates, not a world position.
    /// </summary>
    public Vector2 GetPos()
    {
        return new Vector2(x, y);
    }

    /// <summary>
    /// The int cast truncates any fraction toward zero.
    /// </summary>
    public void SetPos(Vector2 newPos)
    {
        x = (int)newPos.x;
        y = (int)newPos.y;
    }

    public void SetPos(int newX, int newY)
    {
        x = newX;
        y = newY;
    }

    /// <summary>
    /// Starts an animated walk along world-space points by adding a new CellMove component. x and y
    /// keep the old cell until onEndMoveAction copies toX and toY into them; CellMove calls
    /// onMovePointAction at each point and onEndMoveAction at the end.
    /// </summary>
    public void FallowPlayer(List<Vector3> fallowPoints, int toX, int toY)
    {
        Logic = E_LOGIC.FALLOW;
        CellMove cellMove = gameObject.AddComponent<CellMove>();
        cellMove.Init(fallowPoints, Declarations.PLAYER_SPD, GetComponent<Cell>().footSteps.transform);
        cellMove.OnEndMoveAction += onEndMoveAction;
        cellMove.OnMovePointAction += onMovePointAction;

        toFallowX = toX;
        toFallowY = toY;
    }

    [ContextMenu("Check Pos")]
    private void CheckPos()
    {
        Debug.Log(GetPos());
    }

    /// <summary>
    /// Maps each point back to a board cell by removing the footprint offset, clears stone effects
    /// under the footprint there, and asks the chimera manager about the step. A true result kills
    /// a non-boss enemy at once. Points that map to no cell are ignored.
    /// </summary>
    private void onMovePointAction(Vector3 v)
    {
        Vector3 addPos = Helpers.GetAddPos(size);
        Cell currentCell= GameLogic.Instance.GetCellByPosition(v - addPos);
        if (currentCell == null)
        {
            return;
        }
        OnPositionChanged(currentCell.X, currentCell.Y, false);

        bool result = GameLogic.Instance.chimeraManager.CheckStep(currentCell);
        if (result && bossBeh == null)
        {
            // The fatal hit is only recorded in HitInfoArry; KillEnemy removes the enemy without
            // going through DoHurt.
            HitInfo hitInfo = new HitInfo(0, 0, 0, 0, 0, null, Item.TYPE.INVALID, 100000, Cell.SPECIALTYPE.NONE, CellEffectType.None);
            HitInfoArry.Add(hitInfo);
            EnemyMan.KillEnemy(this);
            // Disabling this component stops Update, and destroying CellMove ends the walk.
            this.enabled = false; //IMPORTANT

            CellMove moveComponent = this.gameObject.GetComponent<CellMove>();
            if (moveComponent != null)
            {
                Destroy(moveComponent);
            }
        }
    }

    /// <summary>
    /// Finishes the walk. The logic state returns to NONE, the stored target becomes the position,
    /// and EnemyMan.EndEnemyMove receives the old coordinates. The same chimera check then runs on
    /// the enemy's own cell.
    /// </summary>
    private void onEndMoveAction(Vector3 v, float speed = 1)
    {
        Logic = E_LOGIC.NONE;

        int oldX = x;
        int oldY = y;
        x = toFallowX;
        y = toFallowY;

        EnemyMan.EndEnemyMove(this, oldX, oldY, true);
        
        bool result = GameLogic.Instance.chimeraManager.CheckStep(cell);
        if (result && bossBeh == null)
        {
            HitInfo hitInfo = new HitInfo(0, 0, 0, 0, 0, null, Item.TYPE.INVALID, 100000, Cell.SPECIALTYPE.NONE, CellEffectType.None);
            HitInfoArry.Add(hitInfo);
            EnemyMan.KillEnemy(this);
            this.enabled = false; //IMPORTANT

            CellMove moveComponent = this.gameObject.GetComponent<CellMove>();
            if (moveComponent != null)
            {
                Destroy(moveComponent);
            }
        }
    }

    /// <summary>
    /// Example: distances of 3 and 4 on the two axes give 5.
    /// </summary>
    public void CalcDistToPlayer(int xPly, int yPly)
    {
        Vector2 dist = GetDistanceTo(xPly, yPly);
        DistToPlayer = Mathf.Sqrt(Mathf.Pow(dist.x, 2) + Mathf.Pow(dist.y, 2));
    }

   /// <summary>
   /// Decides the spotted state in priority order: PvP forces it off, a spotting parent turns it
   /// on, and blindness or lure force it off even over the parent. A spotted enemy shows the mark
   /// and uses chase as its sight radius; otherwise it falls back to sight.
   /// </summary>
   public void SpotPlayerAction(bool e)
    {
        if (IsPvP)
        {
            e = false;
        }

        if (!e && parentEnemy)
        {
            if (parentEnemy.SpotPlayer)
                e = true;        //for kamikaze kind of enemies 
        }

        if(cell.blindnessEffect != null)
        {
            e = false;
        }

        if (cell.lureEnemyEffect != null)
        {
            e = false;
        }

        SpotPlayer = e;
        mark.SetActive(e);

        if (e)
        {
            currentSight = chase;
        }
        else
        {
            currentSight = sight;
        }
    }

    /// <summary>
    /// Square range test on the footprint distance: with currentSight 2, distances (2, 1) pass and
    /// (3, 0) fail.
    /// </summary>
    public bool CanSpotPlayer()
    {
        Vector2 dist = GetDistanceToPlayer();
        if ((int)dist.x <= currentSight)
        {
            if ((int)dist.y <= currentSight)
            {
                return true;
            }
        }
        return false;
    }

    public string GetSprName()
    {
        return enemyData.IconName;
    }

    /// <summary>
    /// Plays the lunge set up by the attack methods. lerpTime rises by 5 per second until it passes
    /// 0.5, about 0.1 seconds, so the enemy travels roughly halfway to the player. It then falls
    /// back to 0, and Vector3.Lerp clamps the small overshoot below 0, so the enemy ends at
    /// startPos.
    /// </summary>
    void Update()
    {
        if (attackAnim == true)
        {
            if (back == false)
            {
                lerpTime += 5 * Time.deltaTime;
                if (lerpTime > 0.5)
                {
                    back = true;
                    // At the turning point, active shell armor returns part of the enemy's own
                    // damage. Each element whose shell is active and whose damage is positive
                    // returns 10 percent, at least 1, truncated; the others return 0. Example:
                    // physical 25 with the physical shell gives 2. DoHurt then applies armor and
                    // its minimum of 1, so this can kill the enemy mid-lunge.
                    if(GameLogic.Instance.IsShellArmor())
                    {
                        int modDmg = enemyData.Info.Damage;
                        int modDmgFire = enemyData.Info.DmgFire;
                        int modDmgPoison = enemyData.Info.DmgPoison;
                        int modDmgIce = enemyData.Info.DmgIce;
                        int modDmgLighting = enemyData.Info.DmgLighting;

                        if (GameLogic.Instance.IsShellArmorFire() && modDmgFire > 0)
                        {
                            modDmgFire = (int)Mathf.Max(1, modDmgFire * 0.1f);
                        }
                        else
                        {
                            modDmgFire = 0;
                        }

                        if (GameLogic.Instance.IsShellArmorPoison() && modDmgPoison > 0)
                        {
                            modDmgPoison = (int)Mathf.Max(1, modDmgPoison * 0.1f);
                        }
                        else
                        {
                            modDmgPoison = 0;
                        }

                        if (GameLogic.Instance.IsShellArmorIce() && modDmgIce > 0)
                        {
                            modDmgIce = (int)Mathf.Max(1, modDmgIce * 0.1f);
                        }
                        else
                        {
                            modDmgIce = 0;
                        }

                        if (GameLogic.Instance.IsShellArmorLighting() && modDmgLighting > 0)
                        {
                            modDmgLighting = (int)Mathf.Max(1, modDmgLighting * 0.1f);
                        }
                        else
                        {
                            modDmgLighting = 0;
                        }

                        if (GameLogic.Instance.IsShellArmorPhysic() && modDmg > 0)
                        {
                            modDmg = (int)Mathf.Max(1, modDmg * 0.1f);
                        }
                        else
                        {
                            modDmg = 0;
                        }
                        HitInfo hitInfo = new HitInfo();
                        hitInfo.SetDamage(modDmg, modDmgFire, modDmgIce, modDmgPoison, modDmgLighting);
                        DoHurt(hitInfo, true);
                    }
                }
            }
            else
            {
                lerpTime -= 5 * Time.deltaTime;
                if (lerpTime < 0)
                {
                    attackAnim = false;
                }
            }
            gameObject.transform.position = Vector3.Lerp(startPos, endPos, lerpTime);
        }
    }

    /// <summary>
    /// Ends the round for this enemy: the boss skill logics get OnEndTurn, then the round's hit
    /// history is cleared.
    /// </summary>
    public void OnEndRound()
    {
        if (bossBeh != null)
        {
            for (int i = 0; i < bossBeh.skillsLogics.Count; i++)
            {
                BossLogicBase skill = bossBeh.skillsLogics[i];
                skill.OnEndTurn();
            }
        }
        HitInfoArry.Clear();
    }

    /// <summary>
    /// Removes stone effects from every cell under the footprint at (curX, curY) and, unless
    /// checkGhost is false, from the ghost. onMovePointAction passes false, so the ghost's stone
    /// effect stays during a walk. The footprint must lie inside BoardArr.
    /// </summary>
    public void OnPositionChanged(int curX, int curY, bool checkGhost = true)
    {
        if(ghost != null && checkGhost == true)
        {
            if (ghost.stoneEffect != null)
            {
                ghost.stoneEffect.RemoveEffect();
            }
        }

        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                Cell curCell = GameLogic.Instance.BoardArr[curX + i, curY + j];
                if (curCell != null)
                {
                    if (curCell.stoneEffect != null)
                    {
                        curCell.stoneEffect.RemoveEffect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the jump coroutine, which needs this GameObject to be active.
    /// </summary>
    public void JumpOnCell(Cell destCell, Action onFinish = null)
    {
        StartCoroutine(Do_JumpOnCell(destCell, onFinish));
    }

    /// <summary>
    /// A null target ends at once without calling onFinish. Ghost flags on the footprint are
    /// cleared before leaving, and X and Y are captured before SetEnemyPos, so EndEnemyMove gets
    /// the old origin. onFinish is handed to cell.Jump.
    /// </summary>
    private IEnumerator Do_JumpOnCell(Cell destCell, Action onFinish = null)
    {
        if (destCell == null)
        {
            yield break;
        }

        SetGhosts(false);

        // Offset from the target cell's position to the footprint's middle: (size - 1) / 2 cells,
        // with y negated because board y grows in the opposite direction to world y. A 3x3 enemy
        // is shifted by one cell width in x and minus one in y.
        Vector3 addPos = (size - Vector2.one) * 0.5f * Declarations.WIDTH_CELL;
        addPos.y *= -1.0f;

        Vector3 startPos = transform.position;
        Vector3 endPos = destCell.transform.position + addPos;
        float distSQ = (endPos - startPos).sqrMagnitude;
        float dist = Mathf.Sqrt(distSQ);
        // Duration grows with distance at 10 world units per second, and the arc peaks at a
        // quarter of the distance halfway through: a 5-unit jump takes 0.5 seconds and rises 1.25
        // units.
        float duration = dist / 10.0f; //10 becouse duration have to be shorter when distance is lower
        float t = 0.0f;

        Vector3 newPos = startPos;
        Transform transf = transform;
        int X = (int) this.GetPos().x;
        int Y = (int) this.GetPos().y;
        while (true)
        {
            newPos = Vector3.Lerp(startPos, endPos, t);
            Vector3 addSpin = Vector3.up * Mathf.Sin(t * Mathf.PI) * (dist / 4.0f);
            transf.position = newPos + addSpin;
            t += Time.deltaTime / duration;
            if (t >= 1.0f)
                break;
            yield return null;
        }

        this.cell.SetEnemyPos(destCell.X , destCell.Y );
        GameLogic.Instance.EnemyMan.EndEnemyMove(this, X, Y, false);
        ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Ogre_Jump, transform.position);
        cell.Jump(0.0f, 4f, 25f, onFinish);

        yield break;
    }

    /// <summary>
    /// Hives and enemies whose preset attack type is BLOCKER cannot be lured.
    /// </summary>
    public bool CanBeLure()
    {
        return EnemyType != Cell.ENEMYTYPE.E_Hive_1 && enemyPreset.attackType != E_TYPE.BLOCKER;
    }

    /// <summary>
    /// Attack style, held both in Type from enemyData and in the preset's attackType. DoHurtPlayer
    /// branches on CLOSE, RANGE and BOSS; in this class BLOCKER is checked only in CanBeLure.
    /// </summary>
    public enum E_TYPE
    {
        INVALID,
        CLOSE,
        RANGE,
        BOSS,
        BLOCKER
    }
    /// <summary>
    /// Movement and attack phase; within this class only NONE and FALLOW are ever assigned, by
    /// onEndMoveAction and FallowPlayer.
    /// </summary>
    public enum E_LOGIC
    {
        NONE,
        FALLOW_WAIT,
        FALLOW,
        FALLOW_DONE,
        ATTACK_WAIT,
        ATTACK,
        ATTACK_DONE
    }

    /// <summary>
    /// A serializable copy of an enemy's base stats, filled once in Init, so Unity can show it on
    /// the component.
    /// </summary>
    [Serializable]
    public class Stats
    {
        public int Health;
        public int Damage;
        public int DmgFire;
        public int DmgIce;
        public int DmgPoison;
        public int DmgLighting;
        public int Armor;
        public int DefFire;
        public int DefIce;
        public int DefPoison;
        public int DefLighting;
        public int Exp;
    }
}
