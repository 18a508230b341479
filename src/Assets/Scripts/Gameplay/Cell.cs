/*
 * Each grid tile on the game board is one pooled Unity object that is re-initialised as a gem,
 * hole, wall, enemy or special item and then cleaned for reuse. The board controller injected
 * through Init moves cells with ChangePos or ReplacePosition; Update animates the move and reports
 * back through CheckCellMovement when it arrives. Grid coordinates map to world space as
 * FIELD_ANCHOR plus (X, -Y) times the cell width, so Y grows downward. Type is the live kind and
 * RealType the kind set at init, which SetGhost and Clean restore from. Attached cell effects live
 * in cellEffects and are added, removed and cleared through the effect methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cell : MonoBehaviour
{
	/// <summary>
	/// Values without an explicit number continue from the previous one, so T_WALL is -1, T_REGULAR
	/// 0 and T_ATTACK through T_EXP are 1 to 5. drawRandom and the range test in IsBrokenOrb rely
	/// on these numbers staying contiguous.
	/// </summary>
	public enum TYPE
	{
		T_INVALID = -10,
		T_HOLE = -2,
		T_WALL,
		T_REGULAR,
		T_ATTACK,
		T_HEALTH,
		T_MANA,
		T_MONEY,
		T_EXP,
		T_PLAYER = 10,
		T_ENEMY = 20,
		T_TELEPORT = 60,
		T_CHIMERA = 70,
		T_BLOCKER,
		T_GATE = 80,
		T_LEVER,
		T_DOOR = 90,
		T_CHEST,
		T_DIAMOND,
		T_NOTE,
		T_TORCH,
		T_STONE_BOMB,
		T_GENERATOR,
		T_PYLON = 110,
		T_METAL = 130,
		T_METAL_LOCK,
		T_ORB_RED = 150,
		T_ORB_GREEN,
		T_ORB_BLUE,
		T_ORB_YELLOW,
		T_ORB_BROKEN_RED = 201,
		T_ORB_BROKEN_GREEN,
		T_ORB_BROKEN_BLUE,
		T_ORB_BROKEN_YELLOW,
		T_DEAD_MAN = 300,
		T_OPPONENT = 400,
		T_DOOR_TO_TOWN = 401
	}

	public enum ENEMYTYPE
	{
		E_NONE,
		E_1x1,
		E_2x2,
		E_3x3,
		E_Hive_1,
		E_5x5,
		E_ORB
	}

	public enum SPECIALTYPE
	{
		NONE,
		LINE_X,
		LINE_Y,
		LINE_CROSS,
		LINE_BLOW_1,
		SPECIAL_SKILL_1
	}

	public enum ENVIROTYPE
	{
		E_NONE,
		E_ICE,
		E_GRASS,
		E_DESERT,
		E_LAVA,
		E_ROCK
	}

	public enum WALLTYPE
	{
		W_NONE,
		W_1_3x2,
		W_2_3x2,
		W_3_3x2,
		W_4_3x2,
		W_5_3x2,
		W_1_2x2,
		W_1_1x2,
		W_Hole_1_2x2,
		W_CORNER_1_2x2,
		W_CORNER_2_2x2,
		W_FILL_1_1x1,
		W_1_1x1,
		W_2_1x1,
		W_3_1x1,
		W_4_1x1,
		W_5_1x1,
		W_6_1x1,
		W_7_1x1,
		W_8_1x1,
		W_9_1x1,
		W_10_1x1,
		W_11_1x1,
		W_12_1x1,
		W_13_1x1,
		W_14_1x1,
		W_Hole_1_1x1,
		W_15_1x1,
		W_16_1x1,
		W_17_1x1,
		W_2_1x2,
		W_1_2x1,
		W_2_2x1,
		W_2_2x2,
		W_3_2x2,
		W_4_2x2,
		W_5_2x2,
		W_6_2x2,
		W_COUNT
	}

	public CellEffectWeb webEffect;

	public CellEffectTesserakt tesseraktEffect;

	public CellEffectBlock blokEffect;

	public CellEffectFreeze freezeEffect;

	public CellEffectNegative negativeEffect;

	public CellEffectShield shieldEffect;

	public CellEffectTrap trapEffect;

	public CellEffectStone stoneEffect;

	public CellEffectFireBurn fireBurnEffect;

	public CellEffectBerserk berserkEffect;

	public CellEffectLifeDrain lifeDrainEffect;

	public CellEffectBlindness blindnessEffect;

	public CellEffectLureEnemy lureEnemyEffect;

	public CellEffectLureTarget lureTargetEffect;

	public CellEffectDoom doomEffect;

	public CellEffectTranqulize tranqulizeEffect;

	public RadarEffect radarEffect;

	public CellEffectArmorUp armorUpEffect;

	public CellEffectArmorElemental armorElementalEffect;

	public CellEffectMine mineEffect;

	public CellEffectWall wallEffect;

	public CellEffectPower powerEffect;

	public CellEffectTelekinesisHero telekinesisHeroEffect;

	public CellEffectEarthCageHero earthCageHeroEffect;

	public CellEffectDoomHero doomHeroEffect;

	public CellEffectTranquilizeHero tranquilizeHeroEffect;

	public CellEffectLureHero lureHeroEffect;

	public CellEffectSmoke smokeEffect;

	public CellEffectFireball fireballEffect;

	public CellEffectElectricShock electricShockEffect;

	public CellEffectPoisonBomb poisonBombEffect;

	public CellEffectIceRay iceRayEffect;

	public CellEffectPhilosopherStone philosopherStoneEffect;

	/// <summary>
	/// Not read here; Clean resets it to null.
	/// </summary>
	public SpecialInfo addedBySpecial;

	/// <summary>
	/// Every effect currently applied to the cell. The typed fields above are not kept in sync by
	/// this class; only this list is touched by AddEffect and RemoveEffect.
	/// </summary>
	public List<CellEffect> cellEffects = new List<CellEffect>();

	private Collider _collider;

	/// <summary>
	/// True when the current move is close to vertical, meaning the horizontal part of the unit
	/// direction lies within plus or minus 0.1. Update uses it to choose between base speed and
	/// diagonal speed.
	/// </summary>
	private bool moveVer = true;

	private Vector3 dirMove = Vector3.zero;

	/// <summary>
	/// Approximation of the square root of two, used to speed up diagonal moves.
	/// </summary>
	private float Sqrt2 = 1.41421f;

	private GameLogic gamelogic;

	public bool InUse;

	public bool UpdateFall;

	public CellGameItem.SECRETTYPE Secret;

	/// <summary>
	/// Live kind of the cell, which SetGhost can temporarily override with T_ENEMY.
	/// </summary>
	public TYPE Type = TYPE.T_INVALID;

	/// <summary>
	/// Kind fixed by the last Init call. SetGhost(false) copies it back into Type, so it must be
	/// set at the end of every init path.
	/// </summary>
	public TYPE RealType = TYPE.T_INVALID;

	public int customId = -1;

	public int X = -1;

	public int Y = -1;

	private bool fadeIn;

	private float timeFadeCnt;

	public bool Move;

	/// <summary>
	/// World units still to travel in the current move; Update counts it down to zero or below.
	/// </summary>
	private float distance;

	public SpriteRenderer SpriteRen;

	public SpriteRenderer SpriteRenSelect;

	public SpriteRenderer SpriteFrame;

	public GameObject HealthBar;

	public GameObject Mark;

	public GameObject Level;

	public GameObject blingbling;

	public GameObject smoke;

	public SPECIALTYPE specialType = SPECIALTYPE.NONE;

	[NonSerialized]
	public EnemyBeh enemyBeh;

	public bool isGhostLock;

	private bool _chimeraBurn;

	public GameObject footSteps;

	[NonSerialized]
	public bool canAddPoints;

	public EnemyBeh ghost;

	public Collider col
	{
		// Looks the collider up once and caches it, so later reads skip GetComponent.
		get
		{
			if (_collider == null)
			{
				_collider = GetComponent<Collider>();
			}
			return _collider;
		}
		set
		{
			_collider = value;
		}
	}

	public bool chimeraBurn
	{
		get
		{
			return _chimeraBurn;
		}
		set
		{
			_chimeraBurn = value;
		}
	}

	public Vector2 GetPos()
	{
		return new Vector2(X, Y);
	}

	public bool IsBrokenOrb()
	{
		if (Type >= TYPE.T_ORB_BROKEN_RED && Type <= TYPE.T_ORB_BROKEN_YELLOW)
		{
			return true;
		}
		return false;
	}

	public bool HasEffect(CellEffectType effectType)
	{
		// Linear search by effect kind, so it is true if at least one effect of that kind is
		// attached.
		return cellEffects.Find((CellEffect e) => e.effectType == effectType) != null;
	}

	/// <summary>
	/// The list never gets the same instance twice, but Init is still called on every call, so
	/// adding an already attached effect re-initialises it.
	/// </summary>
	public void AddEffect(CellEffect cellEffect)
	{
		if (!cellEffects.Contains(cellEffect))
		{
			cellEffects.Add(cellEffect);
		}
		cellEffect.Init(this);
	}

	public void RemoveEffect(CellEffect cellEffect)
	{
		// The entry leaves the list first. Remove is then called only if the Unity object still
		// exists, because a destroyed component tests false.
		cellEffects.Remove(cellEffect);
		if (cellEffect)
		{
			cellEffect.Remove();
		}
	}

	public void RemoveAllEffectsByType(CellEffectType cellEffectType)
	{
		// Walks backward because RemoveEffect shrinks the list, and a forward index would skip the
		// element that slides into the removed slot.
		for (int num = cellEffects.Count - 1; num >= 0; num--)
		{
			if (cellEffects[num] && cellEffects[num].effectType == cellEffectType)
			{
				RemoveEffect(cellEffects[num]);
			}
		}
	}

	public void RemoveAllEffects()
	{
		for (int num = cellEffects.Count - 1; num >= 0; num--)
		{
			RemoveEffect(cellEffects[num]);
		}
		// The particle objects parented by InitExtraType and InitEnemy are destroyed immediately
		// rather than at frame end, so they are gone before the pooled cell is reused in the same
		// frame.
		if (smoke)
		{
			DestroyImmediate(smoke);
		}
		if (blingbling)
		{
			DestroyImmediate(blingbling);
		}
		if (footSteps)
		{
			DestroyImmediate(footSteps);
		}
	}

	/// <summary>
	/// Common reset for every Init path: places the cell at its grid slot, restores scale, clears
	/// the selection and special state, and marks the cell in use. Callers then set Type, the
	/// sprite and sorting order.
	/// </summary>
	private void basicInit(int x, int y)
	{
		X = x;
		Y = y;
		specialType = SPECIALTYPE.NONE;
		SpriteFrame.gameObject.SetActive(false);
		SpriteRen.sortingOrder = 0;
		SpriteRenSelect.sortingOrder = -1;
		Move = false;
		base.enabled = true;
		UpdateFall = false;
		InUse = true;
		SpriteRenSelect.enabled = false;
		base.name = "Cell_" + X + Y;
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		// Grid to world mapping, for example X 2, Y 3 lands at FIELD_ANCHOR plus (2W, -3W), where
		// W is WIDTH_CELL.
		base.transform.position = GameLogic.FIELD_ANCHOR + new Vector3((float)X * Declarations.WIDTH_CELL, (float)(-Y) * Declarations.WIDTH_CELL, 0f);
		Collider component = GetComponent<Collider>();
		if (component)
		{
			component.enabled = true;
		}
		canAddPoints = true;
	}

	public void InitRegular(int x, int y, bool fromTop = false, TYPE cellType = TYPE.T_INVALID)
	{
		basicInit(x, y);
		SpriteRen.enabled = true;
		if (fromTop)
		{
			// Starts the gem one cell above its slot. Its logical X and Y are already the target
			// slot.
			base.transform.position += new Vector3(0f, Declarations.WIDTH_CELL, 0f);
		}
		if (cellType == TYPE.T_INVALID)
		{
			drawRandom();
		}
		else
		{
			drawCell(cellType);
		}
		// Recorded after drawing so the random kind chosen by drawRandom is the one
		// SetGhost(false) restores.
		RealType = Type;
		SpriteRen.sortingOrder = 1;
		canAddPoints = true;
	}

	/// <summary>
	/// Locking makes the cell read as an enemy and turns its collider off; unlocking turns the
	/// collider back on and restores RealType. The ghost reference is overwritten on every call, so
	/// unlocking with the default clears it.
	/// </summary>
	public void SetGhost(bool value, EnemyBeh ghost = null)
	{
		if (value)
		{
			isGhostLock = true;
			Collider component = GetComponent<Collider>();
			if (component)
			{
				component.enabled = false;
			}
			Type = TYPE.T_ENEMY;
		}
		else
		{
			isGhostLock = false;
			Collider component2 = GetComponent<Collider>();
			if (component2)
			{
				component2.enabled = true;
			}
			Type = RealType;
		}
		this.ghost = ghost;
	}

	/// <summary>
	/// An empty slot with nothing drawn and no collider. IsMoveAble reports it as fixed.
	/// </summary>
	public void InitHole(int x, int y)
	{
		basicInit(x, y);
		SpriteRen.enabled = false;
		Type = TYPE.T_HOLE;
		RealType = Type;
		Collider component = GetComponent<Collider>();
		if (component)
		{
			component.enabled = false;
		}
	}

	/// <summary>
	/// Walls are typed as T_HOLE, so board logic treats them like holes and they are never moved or
	/// matched. Only the sprite and its placement differ.
	/// </summary>
	public void InitWall(int x, int y, WALLTYPE wallType, ENVIROTYPE enviroType, float rotation)
	{
		basicInit(x, y);
		Sprite sprite = gamelogic.enviroSprManager.GetWall(enviroType, wallType);
		SpriteRen.sprite = sprite;
		base.transform.localRotation = Quaternion.Euler(0f, 0f, rotation);
		if (sprite)
		{
			SpriteRen.enabled = true;
			// Large wall sprites are anchored at their top-left grid cell and shifted to sit
			// centred over the cells they cover. For a 3 by 2 wall the shift is (1W, -0.5W),
			// because each axis moves (size - 1) / 2 cells, right for X and down for Y.
			Vector2 wallSize = Helpers.GetWallSize(wallType, rotation);
			Vector3 b = (wallSize - Vector2.one) * 0.5f * Declarations.WIDTH_CELL;
			b.y *= -1f;
			base.transform.localPosition += b;
			// Sorting order -2 draws walls behind gems, which use 1 and above.
			SpriteRen.sortingOrder = -2;
		}
		else
		{
			SpriteRen.enabled = false;
		}
		Type = TYPE.T_HOLE;
		RealType = Type;
		Collider component = GetComponent<Collider>();
		if (component)
		{
			component.enabled = false;
		}
	}

	/// <summary>
	/// Derives the size in cells from the sprite texture's pixel size divided by 40. For example, a
	/// 120 by 80 texture gives (3, 2). Without rounding, an 100 pixel width gives 2.5.
	/// </summary>
	public Vector2 GetTileSize(bool roundToNearestInt = true)
	{
		if (SpriteRen == null)
		{
			SpriteRen = GetComponent<SpriteRenderer>();
		}
		if (SpriteRen == null)
		{
			return Vector2.zero;
		}
		Vector2 result=new Vector2((float)SpriteRen.sprite.texture.width / 40f, (float)SpriteRen.sprite.texture.height / 40f);
		if (roundToNearestInt)
		{
			result.x = Mathf.Abs(Mathf.RoundToInt(result.x));
			result.y = Mathf.Abs(Mathf.RoundToInt(result.y));
		}
		else
		{
			result.x = Mathf.Abs(result.x);
			result.y = Mathf.Abs(result.y);
		}
		return result;
	}

	/// <summary>
	/// Sets up non-gem board objects. Each kind picks its sprite from the shared gem set by
	/// customId and may add a parented particle effect. The default sorting order 10 is overridden
	/// per kind, for example 20 for the player so it draws above everything else on the board.
	/// </summary>
	public void InitExtraType(int x, int y, TYPE type, int customId = -1)
	{
		basicInit(x, y);
		SpriteRen.enabled = true;
		SpriteRen.sortingOrder = 10;
		Type = type;
		this.customId = customId;
		if (Type == TYPE.T_PLAYER)
		{
			PlayerProfileSet playerProfileSet = Resources.Load("SpriteSets/PlayerProfileSet") as PlayerProfileSet;
			SpriteRen.sprite = playerProfileSet.GetSpriteId(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId);
			// The footsteps effect is created stopped and parented to the cell so it travels with
			// the player. It stays idle until other code starts it.
			footSteps = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Footsteps_Hero, base.transform.position);
			footSteps.GetComponentInChildren<ParticleSystem>().Stop(true);
			footSteps.transform.parent = base.transform;
			SpriteRen.sortingOrder = 20;
		}
		else if (Type == TYPE.T_ENEMY)
		{
			Debug.LogError ("Nie powinno tu wejsc");
		}
		else if (Type == TYPE.T_DOOR)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_DOOR, 0);
			smoke = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.SmokeDoor, Vector3.zero);
			smoke.transform.parent = base.transform;
			smoke.transform.localPosition = new Vector3(0f, -0.45f, 0f);
		}
		else if (Type == TYPE.T_CHEST)
		{
			// An id that fails the chest check is logged and replaced by a fixed fallback id
			// before the sprite lookup.
			if (!Helpers.IsChest(customId))
			{
				Debug.LogError("!Helpers.IsChest(customId): " + customId);
				customId = 70000;
			}
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_CHEST, customId);
			blingbling = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BlingBling, Vector3.zero);
			blingbling.transform.parent = base.transform;
			blingbling.transform.localPosition = Vector3.zero;
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
		}
		else if (Type == TYPE.T_DIAMOND)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_DIAMOND, customId);
			blingbling= MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BlingBling, Vector3.zero);
			blingbling.transform.parent = base.transform;
			blingbling.transform.localPosition = Vector3.zero;
			SpriteRen.sortingOrder = 9;
		}
		else if (Type == TYPE.T_NOTE)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_NOTE, customId);
			blingbling = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BlingBling, Vector3.zero);
			blingbling.transform.parent = base.transform;
			blingbling.transform.localPosition = Vector3.zero;
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
		}
		else if (Type == TYPE.T_TORCH)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_TORCH, customId);
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
			SpriteRen.sortingOrder = 3;
		}
		else if (Type == TYPE.T_DEAD_MAN)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_DEAD_MAN, customId);
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
			SpriteRen.sortingOrder = 3;
		}
		else if (Type == TYPE.T_GENERATOR)
		{
			// The generator gets its sprite but the renderer is left disabled, so it is invisible
			// until something enables it. The pylon branch below does the same.
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_GENERATOR, customId);
			SpriteRen.enabled = false;
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
		}
		else if (Type == TYPE.T_STONE_BOMB)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_STONE_BOMB, customId);
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
			SpriteRen.sortingOrder = 3;
		}
		else if (Type == TYPE.T_GATE)
		{
			SpriteRen.sortingOrder = 14;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_GATE, customId);
		}
		else if (Type == TYPE.T_LEVER)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_LEVER, customId);
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
		}
		else if (Type == TYPE.T_CHIMERA)
		{
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_CHIMERA, customId);
		}
		else if (Type == TYPE.T_TELEPORT)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_TELEPORT, customId);
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
		}
		else if (Type == TYPE.T_PYLON)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_PYLON, customId);
			SpriteRen.enabled = false;
			SpriteRenSelect.sprite = null;
		}
		else if (Type == TYPE.T_METAL)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_METAL, customId);
		}
		else if (Type == TYPE.T_METAL_LOCK)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRenSelect.enabled = false;
			SpriteRenSelect.sprite = null;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_METAL_LOCK, customId);
		}
		else if (Type == TYPE.T_ORB_BROKEN_BLUE)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRenSelect.enabled = false;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_ORB_BROKEN_BLUE, customId);
		}
		else if (Type == TYPE.T_ORB_BROKEN_GREEN)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRenSelect.enabled = false;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_ORB_BROKEN_GREEN, customId);
		}
		else if (Type == TYPE.T_ORB_BROKEN_RED)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRenSelect.enabled = false;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_ORB_BROKEN_RED, customId);
		}
		else if (Type == TYPE.T_ORB_BROKEN_YELLOW)
		{
			SpriteRen.sortingOrder = 8;
			SpriteRenSelect.enabled = false;
			SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(TYPE.T_ORB_BROKEN_YELLOW, customId);
		}
		else if (Type == TYPE.T_OPPONENT)
		{
			SpriteRen.sortingOrder = 8;
			PlayerProfileSet playerProfileSet2 = Resources.Load("SpriteSets/PlayerProfileSet") as PlayerProfileSet;
			SpriteRen.sprite = playerProfileSet2.GetSpriteId(1);
			SpriteRenSelect.enabled = false;
		}
		// Every extra kind, including T_ENEMY reached here by mistake, records its kind as
		// RealType.
		RealType = Type;
	}

	/// <summary>
	/// Repositions an enemy that already has enemyBeh set by InitEnemy. It applies the same
	/// centring offset as InitEnemy using the enemy's size, then tells the behaviour its new
	/// top-left cell.
	/// </summary>
	public void SetEnemyPos(int x, int y)
	{
		X = x;
		Y = y;
		base.name = "Cell_" + X + Y;
		base.transform.position = GameLogic.FIELD_ANCHOR + new Vector3((float)X * Declarations.WIDTH_CELL, (float)(-Y) * Declarations.WIDTH_CELL, 0f);
		Vector3 b = (enemyBeh.size - Vector2.one) * 0.5f * Declarations.WIDTH_CELL;
		b.y *= -1f;
		base.transform.localPosition += b;
		enemyBeh.SetPos(X, Y);
	}

	/// <summary>
	/// The cell stands for the enemy's top-left grid slot, and the sprite is shifted to centre over
	/// its full footprint. For a 2 by 2 enemy the offset is (0.5W, -0.5W).
	/// </summary>
	public void InitEnemy(int x, int y, EnemyPreset enemyPreset)
	{
		basicInit(x, y);
		SpriteRen.sprite = enemyPreset.icon;
		SpriteRen.enabled = true;
		SpriteRen.sortingOrder = 11;
		Type=TYPE.T_ENEMY;
		SpriteFrame.gameObject.SetActive(true);
		EnemyBeh component = GetComponent<EnemyBeh>();
		Vector2 enemySize = Helpers.GetEnemySize(enemyPreset.enemyType);
		Vector3 b = (enemySize - Vector2.one) * 0.5f * Declarations.WIDTH_CELL;
		b.y *= -1f;
		base.transform.localPosition += b;
		// Larger enemies get a bigger box collider and a scaled selection square so clicks and
		// highlighting cover their whole footprint. E_NONE leaves the selection sprite as it was,
		// and 1 by 1 sizes only switch to the square sprite. Clean resets these sizes for reuse.
		BoxCollider component2 = GetComponent<BoxCollider>();
		if (component2)
		{
			switch (enemyPreset.enemyType)
			{
				case ENEMYTYPE.E_NONE:
					break;
				case ENEMYTYPE.E_1x1:
				case ENEMYTYPE.E_Hive_1:
				case ENEMYTYPE.E_ORB:
					SpriteRenSelect.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.Spr_Gem_Select_Rect;
					break;
				case ENEMYTYPE.E_2x2:
					SpriteRenSelect.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.Spr_Gem_Select_Rect;
					component2.size = new Vector3(2.7f, 2.7f, 0.2f);
					SpriteRenSelect.transform.localScale = new Vector3(2.25f, 2.25f, 1f);
					break;
				case ENEMYTYPE.E_3x3:
					SpriteRenSelect.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.Spr_Gem_Select_Rect;
					component2.size = new Vector3(4.2f, 4.2f, 0.2f);
					SpriteRenSelect.transform.localScale = new Vector3(3.6f, 3.6f, 1f);
					break;
				case ENEMYTYPE.E_5x5:
					SpriteRenSelect.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.Spr_Gem_Select_Rect;
					component2.size = new Vector3(8f, 8f, 0.2f);
					SpriteRenSelect.transform.localScale = new Vector3(5.05f, 5.05f, 1f);
					break;
			}
		}
		// The enemy footsteps effect is created, cleared of any particles, stopped and deactivated
		// before parenting, so nothing shows until it is switched on elsewhere.
		footSteps = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Footsteps_Enemy, base.transform.position);
		footSteps.GetComponentInChildren<ParticleSystem>(true).Clear(true);
		footSteps.GetComponentInChildren<ParticleSystem>(true).Stop(true);
		footSteps.SetActive(false);
		footSteps.transform.parent = base.transform;
		enemyBeh = component;
		RealType = Type;
	}

	private void drawRandom()
	{
		// Random.Range with int bounds excludes the upper bound, so this yields 1 to 4. That is
		// T_ATTACK, T_HEALTH, T_MANA or T_MONEY; T_EXP (5) is never drawn here.
		Type = (TYPE)UnityEngine.Random.Range(1, 5);
		SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(Type);
		SpriteRenSelect.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.Spr_Gem_Select_Circle;
	}

	private void drawCell(TYPE cellType)
	{
		Type = cellType;
		SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(Type);
		SpriteRenSelect.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.Spr_Gem_Select_Circle;
	}

	/// <summary>
	/// Starts an animated move. The logical slot and name change at once, while Update slides the
	/// transform toward the new slot.
	/// </summary>
	public void ChangePos(int x, int y)
	{
		X = x;
		Y = y;
		Move = true;
		Vector3 vector = GameLogic.FIELD_ANCHOR + new Vector3((float)X * Declarations.WIDTH_CELL, (float)(-Y) * Declarations.WIDTH_CELL, 0f);
		// z is zeroed so the distance and speed come only from the board plane.
		dirMove = vector - base.transform.position;
		dirMove.z = 0f;
		distance = dirMove.magnitude;
		dirMove.Normalize();
		// A diagonal step of one cell, (W, -W), normalises to about (0.707, -0.707), so moveVer is
		// false. Its distance is W times 1.414, and Update's faster diagonal speed makes it take
		// the same time as a straight one-cell move.
		moveVer = (-0.1f <= dirMove.x && dirMove.x <= 0.1f);
		base.name = "Cell_" + X + Y;
	}

	/// <summary>
	/// Changes only the logical slot; the transform stays where it is until UpdatePosition or
	/// EndMove snaps it.
	/// </summary>
	public void ReplacePosition(int x, int y)
	{
		X = x;
		Y = y;
		base.name = "Cell_" + X + Y;
	}

	public void EndMove()
	{
		Move = false;
		// Flags the cell for the board's fall handling after snapping it exactly onto its slot.
		UpdateFall = true;
		base.transform.position = GameLogic.FIELD_ANCHOR + new Vector3((float)X * Declarations.WIDTH_CELL, (float)(-Y) * Declarations.WIDTH_CELL, 0f);
	}

	public void UpdatePosition()
	{
		base.transform.position = GameLogic.FIELD_ANCHOR + new Vector3((float)X * Declarations.WIDTH_CELL, (float)(-Y) * Declarations.WIDTH_CELL, 0f);
	}

	public void Select(bool enable)
	{
		if (enable)
		{
			base.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			// A 5 by 5 enemy scaled to 1.1 would grow by half a cell across its width, so it gets
			// only a 1 percent bump.
			if (enemyBeh != null && enemyBeh.enemyPreset.enemyType == ENEMYTYPE.E_5x5)
			{
				base.transform.localScale = new Vector3(1.01f, 1.01f, 1.01f);
			}
		}
		else
		{
			base.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		SpriteRenSelect.enabled = enable;
	}

	/// <summary>
	/// Returns the cell to the pool state. RemoveSpecial runs while specialType still holds the
	/// current special, so the matching power effect is found and removed.
	/// </summary>
	public void Clean()
	{
		base.name = "Cell_Free";
		chimeraBurn = false;
		X = -1;
		Y = -1;
		addedBySpecial = null;
		RemoveSpecial();
		InUse = false;
		Move = false;
		Collider component = GetComponent<Collider>();
		if (component)
		{
			component.enabled = true;
		}
		// Enemies resized the collider and selection sprite in InitEnemy; these lines restore the
		// 1 by 1 gem defaults before the cell is reused.
		if (RealType == TYPE.T_ENEMY)
		{
			SpriteRenSelect.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.Spr_Gem_Select_Circle;
			SpriteRenSelect.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
			(component as BoxCollider).size = new Vector3(1.25f, 1.25f, 0.2f);
		}
		if (enemyBeh)
		{
			UnityEngine.Object.Destroy(enemyBeh);
		}
		Type = TYPE.T_INVALID;
		SpriteRen.enabled = false;
		SpriteRenSelect.enabled = false;
		base.enabled = false;
		distance = 0f;
		Mark.SetActive(false);
		Level.SetActive(false);
		HealthBar.SetActive(false);
		// RealType becomes T_INVALID before the ghost unlock below, so SetGhost(false) restores
		// T_INVALID and not the old kind.
		RealType = Type;
		if (isGhostLock)
		{
			SetGhost(false, null);
		}
		RemoveAllEffects();
		customId = -1;
	}

	/// <summary>
	/// Removes the power effect only when it matches the special currently on the cell. It always
	/// clears specialType and reports whether an effect was removed.
	/// </summary>
	public bool RemoveSpecial()
	{
		bool result = false;
		if (powerEffect && powerEffect.specialType == specialType)
		{
			result = true;
			RemoveEffect(powerEffect);
		}
		specialType = SPECIALTYPE.NONE;
		return result;
	}

	/// <summary>
	/// Removes any power effect regardless of kind but leaves specialType unchanged.
	/// </summary>
	public void RemoveSpecialForce()
	{
		if (powerEffect)
		{
			RemoveEffect(powerEffect);
		}
	}

	/// <summary>
	/// A power effect whose kind or damage type differs from the request is removed first. NONE
	/// removes any remaining effect; otherwise the effect manager is asked to add one for this
	/// cell.
	/// </summary>
	public void SetSpecial(SPECIALTYPE specialT, DamageType damageType)
	{
		specialType = specialT;
		if (powerEffect != null && (powerEffect.specialType != specialT || powerEffect.damageType != damageType))
		{
			RemoveEffect(powerEffect);
		}
		if (specialT == SPECIALTYPE.NONE)
		{
			if (powerEffect)
			{
				RemoveEffect(powerEffect);
			}
		}
		else
		{
			MonoBehaviourSingleton<CellEffectManager>.Instance.AddPowerEffect(specialT, damageType, this);
		}
	}

	public SPECIALTYPE GetSpecialType()
	{
		return specialType;
	}

	private void Update()
	{
		// Moves at CELL_SPEED per second, times about 1.414 for diagonals. The last frame can
		// overshoot, so when the remaining distance reaches zero the cell is snapped onto its
		// slot. Move is cleared before CheckCellMovement so the board sees this cell as stopped.
		if (Move)
		{
			float num = Time.deltaTime * Declarations.CELL_SPEED;
			if (!moveVer)
			{
				num = Time.deltaTime * Declarations.CELL_SPEED * Sqrt2;
			}
			base.transform.position += dirMove * num;
			distance -= num;
			if (distance <= 0f)
			{
				Move = false;
				gamelogic.CheckCellMovement();
				base.transform.position = GameLogic.FIELD_ANCHOR + new Vector3((float)X * Declarations.WIDTH_CELL, (float)(-Y) * Declarations.WIDTH_CELL, 0f);
			}
		}
		// Fade-in takes one second. Alpha and scale rise together from 0 to 1 after StartFadeIn
		// zeroes them, and the fade ends at full size.
		if (fadeIn)
		{
			timeFadeCnt += Time.deltaTime * 1f;
			if (timeFadeCnt > 1f)
			{
				timeFadeCnt = 1f;
			}
			Color color = SpriteRen.color;
			color.a = Mathf.Lerp(0f, 1f, timeFadeCnt);
			SpriteRen.color = color;
			base.transform.localScale = new Vector3(timeFadeCnt, timeFadeCnt, 1f);
			if (timeFadeCnt >= 1f)
			{
				fadeIn = false;
			}
		}
	}

	public override string ToString()
	{
		return base.name + "   " + X + " " + Y + "   " + Type;
	}

	/// <summary>
	/// True only when the logical slot matches and the transform is within 0.5 world units of that
	/// slot's position. A cell still sliding after ChangePos can therefore fail even with the right
	/// X and Y.
	/// </summary>
	public bool CheckCorrectness(int x, int y)
	{
		if (X != x || Y != y)
		{
			return false;
		}
		Vector3 a = GameLogic.FIELD_ANCHOR + new Vector3((float)x * Declarations.WIDTH_CELL, (float)(-y) * Declarations.WIDTH_CELL, 0f);
		Vector3 b = base.transform.position;
		if (Vector3.Distance(a, b) > 0.5f)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only the hole kind is fixed, and that includes walls because InitWall types them as holes.
	/// Every other kind, including T_INVALID, counts as movable.
	/// </summary>
	public bool IsMoveAble()
	{
		if (Type == TYPE.T_HOLE)
		{
			return false;
		}
		return true;
	}

	public bool IsNotMove()
	{
		return Type == TYPE.T_HOLE;
	}

	/// <summary>
	/// The five collectable gem kinds. T_REGULAR itself (0) is not included.
	/// </summary>
	public bool IsRegularType()
	{
		if (Type == TYPE.T_ATTACK || Type == TYPE.T_HEALTH || Type == TYPE.T_MANA || Type == TYPE.T_MONEY || Type == TYPE.T_EXP)
		{
			return true;
		}
		return false;
	}

	public bool IsRegularPlayerType()
	{
		if (Type == TYPE.T_ATTACK || Type == TYPE.T_HEALTH || Type == TYPE.T_MANA || Type == TYPE.T_MONEY || Type == TYPE.T_EXP || Type == TYPE.T_PLAYER)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Anything that is neither one of the five gem kinds nor a hole, so T_INVALID, T_WALL and
	/// T_REGULAR also count as extra.
	/// </summary>
	public bool IsExtraType()
	{
		if (Type == TYPE.T_ATTACK || Type == TYPE.T_HEALTH || Type == TYPE.T_MANA || Type == TYPE.T_MONEY || Type == TYPE.T_EXP || Type == TYPE.T_HOLE)
		{
			return false;
		}
		return true;
	}

	public static bool IsExtraType(TYPE Type)
	{
		if (Type == TYPE.T_ATTACK || Type == TYPE.T_HEALTH || Type == TYPE.T_MANA || Type == TYPE.T_MONEY || Type == TYPE.T_EXP || Type == TYPE.T_HOLE)
		{
			return false;
		}
		return true;
	}

	public void Init(GameLogic logic)
	{
		gamelogic = logic;
	}

	/// <summary>
	/// Marks the cell by tinting it red and shrinking it to a tenth. basicInit restores the scale,
	/// but nothing in this class resets the colour.
	/// </summary>
	public void AStartActive()
	{
		SpriteRen.color = Color.red;
		base.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
	}

	public static bool IsRegularType(int idType)
	{
		TYPE tYPE = (TYPE)idType;
		return tYPE == TYPE.T_ATTACK || tYPE == TYPE.T_HEALTH || tYPE == TYPE.T_MANA || tYPE == TYPE.T_MONEY || tYPE == TYPE.T_EXP;
	}

	public static bool IsRegularType(TYPE type)
	{
		return type == TYPE.T_ATTACK || type == TYPE.T_HEALTH || type == TYPE.T_MANA || type == TYPE.T_MONEY || type == TYPE.T_EXP;
	}

	public void StartFadeIn()
	{
		fadeIn = true;
		Color color = SpriteRen.color;
		color.a = 0f;
		SpriteRen.color = color;
		base.transform.localScale = Vector3.zero;
	}

	public void Jump(float wait, float upSpeed, float downSpeed, Action onFinishJump)
	{
		StartCoroutine(Do_Jump(wait, upSpeed, downSpeed, onFinishJump));
	}

	/// <summary>
	/// Simple ballistic hop. upSpeed drops by downSpeed every second, and the hop ends once the
	/// cell is back at or below its start height. With upSpeed 4 and downSpeed 8, it rises for 0.5
	/// s to a peak of 1 unit and lands after about 1 s. A non-positive upSpeed ends it on the first
	/// frame.
	/// </summary>
	private IEnumerator Do_Jump(float wait, float upSpeed, float downSpeed, Action onFinishJump)
	{
		if (wait > 0f)
		{
			yield return new WaitForSeconds(wait);
		}
		Transform transf = transform;
		// Captured after the wait so the landing spot is where the cell was when the hop began.
		Vector3 startPos = transf.position;
		while (true)
		{
			upSpeed -= downSpeed * Time.deltaTime;
			transf.position += Vector3.up * upSpeed * Time.deltaTime;
			if (transf.position.y <= startPos.y)
			{
				break;
			}
			yield return null;
		}
		transf.position = startPos;
		if (onFinishJump != null)
		{
			onFinishJump();
		}
	}

	/// <summary>
	/// Inclusive on all four edges. The corners are truncated to int, so a corner of (1.9, 0) acts
	/// as (1, 0).
	/// </summary>
	public bool IsWithinZone(Vector2 topLeft, Vector2 bottomRight)
	{
		if (X >= (int)topLeft.x && X <= (int)bottomRight.x && Y >= (int)topLeft.y && Y <= (int)bottomRight.y)
		{
			return true;
		}
		return false;
	}
}
