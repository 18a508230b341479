/*
 * Keeps the hero's stats in the save data, reached through the PlayerStats property, and runs the
 * hero's side of combat and rounds. SetStatsOnStartDungeon fills the stats to their maxima, and
 * SetStatsOnNextDungeonLevel clamps them and clears per-floor state before each floor. An attack
 * checks range, picks and pays for a weapon, and builds a HitInfo, which is applied after
 * attackTime while IsAttackingOver tells callers when it has landed. Hurt reduces each damage type
 * by resistances and shell armour, then applies the modifier and shield. EndRound eats bread and
 * ends the game on death or hunger, and most changes refresh the HUD container found in the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerLogic : MonoBehaviourSingleton<PlayerLogic>
{
	[Header("Settings")]
	public PlayerStatsSO playerStatsSO;
	public float attackTime = 0.3f;
	[Tooltip("Part of an element's damage that a shell armour of that element lets through")]
	public float shellArmorFactor = 0.5f;

	[Header("Prefabs")]
	public GameObject prefabDropItemEffect;
	public GameObject prefabDropItemSmallEffect;

	[HideInInspector]
	public bool HasKey;
	[HideInInspector]
	public bool autoRefillLife;
	/// <summary>
	/// False while an attack is pending and true once FinishAttack has run; callers poll it because
	/// attacks finish in a coroutine.
	/// </summary>
	[HideInInspector]
	public bool IsAttackingOver;
	[HideInInspector]
	public Cell lastStepOnCell;

	[HideInInspector]
	public CellEffectAttackModifier attackModifier;
	[HideInInspector]
	public CellEffectDefenseModifier defenseModifier;
	[HideInInspector]
	public CellEffectHealthModifier healthModifier;

	[HideInInspector]
	public PlayerSkill_Berserk skillBerserk;
	[HideInInspector]
	public PlayerSkill_SpecialDiscount specialDiscount;

	/// <summary>
	/// Cached hero cell; the playerCell getter rebuilds it when needed.
	/// </summary>
	private Cell _playerCell;
	private ContainerPlayer containerPlayer;
	/// <summary>
	/// Item picked in the inventory; GetWeapon prefers it over the equipped slots.
	/// </summary>
	private GameItem gameItemInUse;
	/// <summary>
	/// Usually the selected game item's item, but the two-argument SelectInventoryItem can set it
	/// on its own, and an attack points it at the weapon until the attack ends.
	/// </summary>
	private Item itemInUse;
	private bool isAttacking;
	/// <summary>
	/// Rounds since the last bread was eaten; it resets each floor.
	/// </summary>
	private int movesCount;
	// base stats of playerStatsSO that the saved maxima are built on
	private int baseAttack;
	private int baseHealth;
	private int baseMana;

	public PlayerStats PlayerStats
	{
		get
		{
			// the stats from the save, their bread the save's count (the board's rounds, the town's baker and refill change it)
			PersistenceData data = MonoBehaviourSingleton<PersistenceData>.Instance;
			// Every get writes the bread count in, so each access has this side effect.
			data.SaveData.PlyStats.StatsBread = data.GetBreadCount();
			return data.SaveData.PlyStats;
		}
	}

	public Cell playerCell
	{
		get
		{
			// The cache is dropped when the cell was destroyed or no longer has the player type.
			if (_playerCell == null || _playerCell.Type != Cell.TYPE.T_PLAYER)
			{
				_playerCell = null;
				// Searches the whole scene, only when the cache is invalid; the result stays null
				// when no cell holds the hero.
				Cell[] cells = FindObjectsOfType(typeof(Cell)) as Cell[];
				for (int i = 0; i < cells.Length; i++)
				{
					if (cells[i].Type == Cell.TYPE.T_PLAYER)
					{
						_playerCell = cells[i];
						break;
					}
				}
			}
			return _playerCell;
		}
	}

	void Awake()
	{
		if (playerStatsSO == null)
		{
			playerStatsSO = Resources.Load<PlayerStatsSO>("PlayerStatsSO");
		}
		// Remembers the asset's base values so ReloadPlayerStats can shift the maxima by the
		// difference.
		baseAttack = playerStatsSO.baseAttack;
		baseHealth = playerStatsSO.baseHealth;
		baseMana = playerStatsSO.baseMana;
	}

	#region stats
	public void SetStatsOnStartDungeon()
	{
		PlayerStats stats = PlayerStats;
		// Maxima never fall below the base stats; for example, a saved MaxHealth of 80 with
		// baseHealth 100 becomes 100.
		stats.MaxAttack = Mathf.Max(stats.MaxAttack, playerStatsSO.baseAttack);
		stats.MaxHealth = Mathf.Max(stats.MaxHealth, playerStatsSO.baseHealth);
		stats.MaxMana = Mathf.Max(stats.MaxMana, playerStatsSO.baseMana);
		// Entering a dungeon refills attack, health and mana to their maxima.
		stats.StatsAttack = stats.MaxAttack;
		stats.StatsHealth = stats.MaxHealth;
		stats.StatsMana = stats.MaxMana;
		SetStatsOnNextDungeonLevel();
	}

	public void SetStatsOnNextDungeonLevel()
	{
		PlayerStats stats = PlayerStats;
		// Keeps the current stats within 0 and the maximum, for example after ResetPlayerStats
		// lowered the maxima.
		stats.StatsAttack = Mathf.Clamp(stats.StatsAttack, 0, stats.MaxAttack);
		stats.StatsHealth = Mathf.Clamp(stats.StatsHealth, 0, stats.MaxHealth);
		stats.StatsMana = Mathf.Clamp(stats.StatsMana, 0, stats.MaxMana);

		HasKey = false;
		IsAttackingOver = false;
		isAttacking = false;
		movesCount = 0;
		// Cleared so that playerCell searches the new floor's board.
		_playerCell = null;
		lastStepOnCell = null;
		attackModifier = null;
		defenseModifier = null;
		healthModifier = null;
		skillBerserk = null;
		specialDiscount = null;
		// The selected item is cleared as well.
		UnSelectInventoryItem();
	}

	public void ResetPlayerStats()
	{
		PlayerStats stats = PlayerStats;
		// Spent points are refunded: maxima return to base and all points earned by level become
		// available again. For example, level 5 with 3 points per level gives 15.
		stats.MaxAttack = playerStatsSO.baseAttack;
		stats.MaxHealth = playerStatsSO.baseHealth;
		stats.MaxMana = playerStatsSO.baseMana;
		stats.PointsToSpend = stats.Level * playerStatsSO.PointsPerLevel;
		// Current values only shrink to fit the new maxima; they are not refilled.
		stats.StatsAttack = Mathf.Min(stats.StatsAttack, stats.MaxAttack);
		stats.StatsHealth = Mathf.Min(stats.StatsHealth, stats.MaxHealth);
		stats.StatsMana = Mathf.Min(stats.StatsMana, stats.MaxMana);
		UpdateContainerPlayer();
		// Saves at once rather than on the next frame.
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();
	}

	public void ReloadPlayerStats()
	{
		PlayerStats stats = PlayerStats;
		// Shifts each maximum by the change in the asset's base value and keeps the points spent
		// on top. For example, baseHealth rising from 100 to 120 lifts a MaxHealth of 150 to 170.
		stats.MaxAttack += playerStatsSO.baseAttack - baseAttack;
		stats.MaxHealth += playerStatsSO.baseHealth - baseHealth;
		stats.MaxMana += playerStatsSO.baseMana - baseMana;
		baseAttack = playerStatsSO.baseAttack;
		baseHealth = playerStatsSO.baseHealth;
		baseMana = playerStatsSO.baseMana;
		stats.StatsAttack = Mathf.Min(stats.StatsAttack, stats.MaxAttack);
		stats.StatsHealth = Mathf.Min(stats.StatsHealth, stats.MaxHealth);
		stats.StatsMana = Mathf.Min(stats.StatsMana, stats.MaxMana);
		UpdateContainerPlayer();
	}

	public void AddAttack(float value)
	{
		// The value may be negative; the result stays between 0 and MaxAttack.
		PlayerStats.StatsAttack = Mathf.Clamp(PlayerStats.StatsAttack + value, 0, PlayerStats.MaxAttack);
		UpdateContainerPlayer();
	}

	public void AddHealth(float value)
	{
		PlayerStats.StatsHealth = Mathf.Clamp(PlayerStats.StatsHealth + value, 0, PlayerStats.MaxHealth);
		UpdateContainerPlayer();
	}

	public void AddMana(float value)
	{
		PlayerStats.StatsMana = Mathf.Clamp(PlayerStats.StatsMana + value, 0, PlayerStats.MaxMana);
		UpdateContainerPlayer();
	}

	public void AddMoney(int value)
	{
		// Money never drops below zero and has no upper bound here.
		PlayerStats.StatsMoney = Mathf.Max(0, PlayerStats.StatsMoney + value);
		UpdateContainerPlayer();
	}

	public void AddExp(int value)
	{
		PlayerStats stats = PlayerStats;
		int[] levels = playerStatsSO.Levels;
		// Levels[i] is the experience needed to leave level i, and the last index is the level
		// cap.
		int maxLevel = levels.Length - 1;
		stats.StatsExp += value;

		bool levelUp = false;
		// One gain can raise several levels. For example, with levels {0, 10, 30, 60}, level 1
		// with 5 exp gaining 30 reaches 35: it passes 10 to level 2 and 30 to level 3, the cap,
		// and earns points twice.
		while (stats.Level < maxLevel && stats.StatsExp >= levels[stats.Level])
		{
			stats.Level++;
			stats.PointsToSpend += playerStatsSO.PointsPerLevel;
			levelUp = true;
		}
		// At the cap, experience is held at levels[maxLevel].
		if (stats.Level >= maxLevel)
		{
			stats.Level = maxLevel;
			stats.StatsExp = Mathf.Min(stats.StatsExp, levels[maxLevel]);
		}

		if (levelUp)
		{
			PersistenceData.saveOnNextFrame = true;
			// The particle and popup are used only on the Board scene; elsewhere the level still
			// rises, with no visual feedback.
			if (SceneManager.GetActiveScene().name.Equals("Board"))
			{
				if (playerCell)
				{
					MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.LevelUp, playerCell.transform.position);
				}
				MonoBehaviourSingleton<MainGUI>.Instance.levelupPopup.Open();
			}
		}
		UpdateContainerPlayer();
	}

	public List<DamageTypeInfo> GetResistances()
	{
		ArmorInfo total = new ArmorInfo();
		BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
		// Only these four slots add resistances.
		int[] armorSlots = { Declarations.SLOT_HELMET, Declarations.SLOT_RING, Declarations.SLOT_ARMOR, Declarations.SLOT_BOOTS };
		for (int i = 0; i < armorSlots.Length; i++)
		{
			GameItem gameItem = backpackLogic.GetInventoryItem(armorSlots[i]);
			if (gameItem == null)
				continue;
			// Each item's set bonus is added per item.
			ArmorInfo setBonus = gameItem.GetItemSetBonusArmor();
			total.armor += gameItem.GetArmor() + setBonus.armor;
			total.fireRes += gameItem.GetResFire() + setBonus.fireRes;
			total.iceRes += gameItem.GetResIce() + setBonus.iceRes;
			total.poisonRes += gameItem.GetResPoison() + setBonus.poisonRes;
			total.lightingRes += gameItem.GetResLighting() + setBonus.lightingRes;
		}

		// Skill resistances are read from GameLogic only on the Board scene.
		if (SceneManager.GetActiveScene().name.Equals("Board"))
		{
			List<PlayerSkillBase> skills = MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse;
			for (int i = 0; i < skills.Count; i++)
			{
				DamageTypeInfo skillArmor = skills[i].GetArmor();
				switch (skillArmor.type)
				{
					case DamageType.Ice: total.iceRes += skillArmor.value; break;
					case DamageType.Poison: total.poisonRes += skillArmor.value; break;
					case DamageType.Lighting: total.lightingRes += skillArmor.value; break;
					case DamageType.Fire: total.fireRes += skillArmor.value; break;
					case DamageType.Physical: total.armor += skillArmor.value; break;
				}
			}
		}

		// The list has one entry per damage type in a fixed order, and Hurt looks each one up by
		// type.
		List<DamageTypeInfo> resistances = new List<DamageTypeInfo>();
		resistances.Add(new DamageTypeInfo(DamageType.Physical, total.armor));
		resistances.Add(new DamageTypeInfo(DamageType.Fire, total.fireRes));
		resistances.Add(new DamageTypeInfo(DamageType.Ice, total.iceRes));
		resistances.Add(new DamageTypeInfo(DamageType.Poison, total.poisonRes));
		resistances.Add(new DamageTypeInfo(DamageType.Lighting, total.lightingRes));
		return resistances;
	}
	#endregion

	#region hurt
	public void Hurt(int damage, int fire = 0, int poison = 0, int ice = 0, int lighting = 0)
	{
		PlayerStats stats = PlayerStats;
		// A dead hero takes no more damage.
		if (stats.StatsHealth <= 0)
			return;

		List<DamageTypeInfo> res = GetResistances();
		// Each type is reduced by its flat resistance and floored at zero; for example, 10
		// physical against armour 4 leaves 6.
		damage = Mathf.Max(0, damage - res.Find(r => r.type == DamageType.Physical).value);
		fire = Mathf.Max(0, fire - res.Find(r => r.type == DamageType.Fire).value);
		ice = Mathf.Max(0, ice - res.Find(r => r.type == DamageType.Ice).value);
		poison = Mathf.Max(0, poison - res.Find(r => r.type == DamageType.Poison).value);
		lighting = Mathf.Max(0, lighting - res.Find(r => r.type == DamageType.Lighting).value);

		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		// Shell armour then scales what is left, rounding up; for example, 7 fire with factor 0.5
		// becomes 4.
		if (gameLogic.IsShellArmorPhysic())
			damage = Mathf.CeilToInt(damage * shellArmorFactor);
		if (gameLogic.IsShellArmorFire())
			fire = Mathf.CeilToInt(fire * shellArmorFactor);
		if (gameLogic.IsShellArmorIce())
			ice = Mathf.CeilToInt(ice * shellArmorFactor);
		if (gameLogic.IsShellArmorPoison())
			poison = Mathf.CeilToInt(poison * shellArmorFactor);
		if (gameLogic.IsShellArmorLighting())
			lighting = Mathf.CeilToInt(lighting * shellArmorFactor);

		// The types are summed first, so the modifier and shield act on the total.
		int hit = damage + fire + ice + poison + lighting;

		if (defenseModifier != null)
		{
			hit = defenseModifier.GetDamage(hit);
			// The defence modifier's Use is called once for each hit it changes.
			defenseModifier.Use();
		}

		Cell cell = playerCell;
		if (cell && cell.shieldEffect)
		{
			// The result is truncated; for example, a hit of 9 with factor 0.5 gives 4. The shield
			// is removed after this one hit, whatever its level.
			hit = Mathf.Max(0, (int)(hit * (1.0f - cell.shieldEffect.GetShieldFactor())));
			cell.shieldEffect.RemoveEffect();
		}

		// Every hit costs at least 1, even when resistances and the shield absorbed all of it.
		if (hit <= 0)
			hit = 1;

		stats.StatsHealth = Mathf.Max(0, stats.StatsHealth - hit);
		// With autoRefillLife, a killing hit refills health to the maximum instead.
		if (stats.StatsHealth <= 0 && autoRefillLife)
		{
			stats.StatsHealth = stats.MaxHealth;
		}

		// Sound and floating text play even when autoRefillLife saved the hero.
		MonoBehaviourSingleton<SndManager>.Instance.PlayHurtPlayer();
		if (cell)
		{
			MonoBehaviourSingleton<TextManager>.Instance.PlaceText(-hit, cell.transform.position, Color.red);
		}
		UpdateContainerPlayer();
	}
	#endregion

	#region attack
	public bool AttackEnemy(EnemyBeh enemy)
	{
		if (enemy == null || enemy.IsDeath() || playerCell == null)
			return false;

		Vector2 dist = enemy.GetDistanceToPlayer();
		// Close means at most one step on each axis, so diagonal neighbours count.
		bool isClose = Mathf.Abs(dist.x) <= 1 && Mathf.Abs(dist.y) <= 1;
		GameItem weapon = GetWeapon(isClose);
		// A close attack may go ahead with no weapon; a ranged one needs one.
		if (!isClose && weapon == null)
			return false;
		// Attack and mana costs are paid before the hit lands, and too few points cancels the
		// attack.
		if (!ConsumeWeaponPoints(weapon))
			return false;

		HitInfo hitInfo = new HitInfo();
		hitInfo.hitBy = playerCell;
		// Without a weapon, the hit is reported as a close weapon with id 0, and no damage is set
		// here.
		hitInfo.itemType = weapon ? weapon.item.Type : Item.TYPE.WEAPON_CLOSE;
		hitInfo.itemId = weapon ? weapon.item.Id : 0;
		if (weapon)
		{
			DamageInfo setBonus = weapon.GetItemSetBonusDamage();
			hitInfo.SetDamage(weapon.GetDamage() + setBonus.damage, weapon.GetDamageFire() + setBonus.fireDmg,
				weapon.GetDamageIce() + setBonus.iceDmg, weapon.GetDamagePoison() + setBonus.poisonDmg,
				weapon.GetDamageLighting() + setBonus.lightingDmg);
		}

		List<PlayerSkillBase> skills = MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse;
		// Every skill bonus is computed from the same pre-skill damage, so the bonuses add up
		// instead of compounding.
		int baseDamage = hitInfo.Damage;
		for (int i = 0; i < skills.Count; i++)
		{
			hitInfo.Damage += skills[i].GetSpecialDamage(baseDamage);
		}

		if (attackModifier != null)
		{
			// The attack modifier scales all five damage types and is used once per attack.
			hitInfo.SetDamage(attackModifier.GetDamage(hitInfo.Damage), attackModifier.GetDamage(hitInfo.DmgFire),
				attackModifier.GetDamage(hitInfo.DmgIce), attackModifier.GetDamage(hitInfo.DmgPoison),
				attackModifier.GetDamage(hitInfo.DmgLighting));
			attackModifier.Use();
		}

		itemInUse = weapon ? weapon.item : null;
		isAttacking = true;
		IsAttackingOver = false;
		if (isClose)
		{
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Hit1, enemy.transform.position);
		}
		else
		{
			MonoBehaviourSingleton<SndManager>.Instance.PlayArrow();
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.HitRange1, enemy.transform.position);
		}
		// The hit lands after attackTime; until then IsAttackingOver stays false.
		StartCoroutine(Do_Attack(enemy, hitInfo, isClose, weapon));
		return true;
	}

	IEnumerator Do_Attack(EnemyBeh enemy, HitInfo hitInfo, bool isClose, GameItem weapon)
	{
		yield return new WaitForSeconds(attackTime);

		// The enemy may have been destroyed during the wait, and the attack still finishes.
		if (enemy)
		{
			enemy.DoHurt(hitInfo);
			List<PlayerSkillBase> skills = MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse;
			for (int i = 0; i < skills.Count; i++)
			{
				skills[i].OnAttackEnemy(enemy, isClose);
			}
		}

		// Restores itemInUse to the selected item, since AttackEnemy pointed it at the weapon.
		itemInUse = gameItemInUse ? gameItemInUse.item : null;
		FinishAttack();
	}

	public void AttackTorch(TorchBeh torch)
	{
		AttackTorch(torch, false);
	}

	public bool AttackTorch(TorchBeh torch, bool checkRange)
	{
		if (torch == null || torch.IsFired() || playerCell == null)
			return false;

		Vector3 dist = torch.transform.position - playerCell.transform.position;
		// Unlike enemies, torches are measured in world units, within 1.5 cell widths on each
		// axis.
		float reach = Declarations.WIDTH_CELL * 1.5f;
		bool isClose = Mathf.Abs(dist.x) <= reach && Mathf.Abs(dist.y) <= reach;
		GameItem weapon = GetWeapon(isClose);
		// With checkRange false, as in the one-argument overload, a distant torch can be lit
		// without a weapon.
		if (checkRange && !isClose && weapon == null)
			return false;
		if (!ConsumeWeaponPoints(weapon))
			return false;

		isAttacking = true;
		IsAttackingOver = false;
		// The torch may be lit in the meantime, so it is checked again before firing.
		InvokeAfterTime(attackTime, () =>
		{
			if (torch && !torch.IsFired())
			{
				torch.SetFired(true);
				MonoBehaviourSingleton<GameLogic>.Instance.AddQuestValue(QuestType.Q_FireTorch);
			}
			FinishAttack();
		});
		return true;
	}

	private void FinishAttack()
	{
		isAttacking = false;
		IsAttackingOver = true;
		UpdateContainerPlayer();
	}

	// the weapon in use, or the close weapon from the inventory when the target is next to the hero
	private GameItem GetWeapon(bool isClose)
	{
		// A selected ranged weapon is used at any distance and a selected close weapon only when
		// close; otherwise the equipped slot matching the distance is used.
		if (gameItemInUse && (gameItemInUse.item.Type == Item.TYPE.WEAPON_RANGE || (isClose && gameItemInUse.item.Type == Item.TYPE.WEAPON_CLOSE)))
		{
			return gameItemInUse;
		}
		return MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryItem(isClose ? Declarations.SLOT_WEAPON_CLOSE : Declarations.SLOT_WEAPON_RANGE);
	}

	private bool ConsumeWeaponPoints(GameItem weapon)
	{
		// No weapon means no cost.
		if (weapon == null)
			return true;

		int useAttack = weapon.GetUseAttackPoints();
		int useMana = weapon.GetUseManaPoints();
		// Both costs must be covered, or nothing is paid.
		if (PlayerStats.StatsAttack < useAttack || PlayerStats.StatsMana < useMana)
			return false;

		PlayerStats.StatsAttack -= useAttack;
		PlayerStats.StatsMana -= useMana;
		UpdateContainerPlayer();
		return true;
	}

	public bool IsAttacking()
	{
		return isAttacking;
	}
	#endregion

	#region items and skills
	public void SelectInventoryItem(GameItem gameItem)
	{
		gameItemInUse = gameItem;
		itemInUse = gameItem ? gameItem.item : null;
	}

	/// <summary>
	/// Sets the item and game item separately, so the game item may be null while the item is set.
	/// </summary>
	public void SelectInventoryItem(Item item, GameItem gameItem)
	{
		gameItemInUse = gameItem;
		itemInUse = item;
	}

	public void UnSelectInventoryItem()
	{
		gameItemInUse = null;
		itemInUse = null;
	}

	public void UnSelectInventoryItem(GameItem gameItem)
	{
		// Clears only when the given item is the one selected.
		if (gameItemInUse == gameItem)
		{
			UnSelectInventoryItem();
		}
	}

	public Item GetInUseItem()
	{
		return itemInUse;
	}

	public bool IsSkillInUse()
	{
		// Both magic and skills count here.
		return itemInUse != null && (itemInUse.Type == Item.TYPE.MAGIC || itemInUse.Type == Item.TYPE.SKILL);
	}

	public bool IsMagicInUse()
	{
		return itemInUse != null && itemInUse.Type == Item.TYPE.MAGIC;
	}
	#endregion

	#region round
	public void EndRound()
	{
		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		// A dead hero ends the game at the end of the round: online games through GameOverPvP and
		// others through GameOver.
		if (PlayerStats.StatsHealth <= 0)
		{
			if (gameLogic.IsOnlineGame())
				gameLogic.GameOverPvP(false);
			else
				gameLogic.GameOver(false);
			return;
		}

		if (!gameLogic.IsOnlineGame())
		{
			// Every BREAD_MOVES_COUNT rounds one bread is eaten; online games eat none.
			movesCount++;
			if (movesCount >= Declarations.BREAD_MOVES_COUNT)
			{
				movesCount = 0;
				MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(-1);
				ASingleton<GameManager>.Instance.breadsUsedOnLevel++;
				ASingleton<GameManager>.Instance.breadsUsedInOneSession++;
			}
			PlayerStats.StatsBread = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();
			// Running out of bread ends the game.
			if (PlayerStats.StatsBread <= 0)
			{
				gameLogic.GameOver(false);
			}
		}
		UpdateContainerPlayer();
	}

	public void InvokeAfterTime(float waitTime, Action onFinish)
	{
		StartCoroutine(Do_InvokeAfterTime(waitTime, onFinish));
	}

	private IEnumerator Do_InvokeAfterTime(float waitTime, Action onFinish)
	{
		yield return new WaitForSeconds(waitTime);

		if (onFinish != null)
			onFinish();
	}
	#endregion

	#region HUD
	public ContainerPlayer GetPlayerContainer()
	{
		// The container is searched again when it is missing or inactive.
		if (containerPlayer == null || !containerPlayer.gameObject.activeInHierarchy)
		{
			containerPlayer = FindObjectOfType<ContainerPlayer>();
		}
		return containerPlayer;
	}

	public void UpdateContainerPlayer()
	{
		ContainerPlayer container = GetPlayerContainer();
		// Without a container in the scene, the HUD update is skipped.
		if (container != null)
		{
			container.UpdateContainerPlayer();
		}
	}
	#endregion
}
