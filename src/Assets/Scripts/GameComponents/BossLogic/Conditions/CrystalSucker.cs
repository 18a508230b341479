/*
 * Runs a boss skill that pulls regular cells of one colour from within suckRange of the boss into
 * it, then applies an effect chosen by that colour. OnEnterLogic decides which colours are
 * allowed, FindCellsToSuck chooses the colour and gathers the cells, and OnUpdateLogic animates
 * them inward frame by frame while stepping through a state machine held in result. Power effects
 * carried by absorbed cells are stored in powersHits and hurt the boss through DealDamage before
 * the colour effect runs. The isRedActive, isBlueActive and isYellowActive flags stay set until
 * the effect they started ends, and while set they can stop that colour from being picked again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
public class CrystalSucker : BossLogicBase
{
	public int suckRange = 3;
	public int bombDamage = 10;
	public int bombRange = 1;

    /// <summary>
    /// Cells currently flying toward the boss; OnUpdateLogic removes each one as it arrives, and an
    /// empty list moves the state machine on.
    /// </summary>
    List<Cell> cellsToSuck = new List<Cell>();
	/// <summary>
	/// Colour and board position of every cell chosen in the last search; its count sets the heal
	/// amount for green, and an empty list skips the colour effect.
	/// </summary>
	List<SuckedCellInfo> suckedPoses = new List<SuckedCellInfo>();
	/// <summary>
	/// Gold bomb created by this skill; OnExitLogic hands it to the enemy manager's special attack
	/// list and clears this reference.
	/// </summary>
	BossBombAttack bombAttack = null;
	Cell.TYPE colorPicked = Cell.TYPE.T_INVALID;
	/// <summary>
	/// Colour choices, rebuilt in Initialize; isActive on each entry is recomputed on every
	/// OnEnterLogic and may be switched off again by FindCellsToSuck.
	/// </summary>
	SpawnLogic[] colorsToPick = null;
	[NonSerialized]
	public bool isRedActive = false;
	[NonSerialized]
	public bool isBlueActive = false;
	[NonSerialized]
	public bool isYellowActive = false;
    [NonSerialized]
    public bool isGreenActive = false;

    [NonSerialized]
    public int realAttackRange = 0;

	/// <summary>
	/// Skill state: 0 nothing to do, 1 pulling cells, 400 gold bomb in flight, 2 wait waitTime then
	/// refill the board, 3 short wait, 4 done; 99 waits for a delayed callback to set 2, and 1000
	/// means absorbed power effects killed the boss.
	/// </summary>
	int result = 0;
	float waitTime = 1f;

	/// <summary>
	/// Regular cells in range that carry a power effect, recomputed on each OnEnterLogic and pruned
	/// by FindCellsToSuck.
	/// </summary>
	List<Cell> specCells = new List<Cell>();
	bool isPath = false;

	/// <summary>
	/// Each entry packs a damage type in x and a special type in y as floats, cast back to the
	/// enums in DealDamage.
	/// </summary>
	List<Vector2> powersHits = new List<Vector2>();

	/// <summary>
	/// Colour and board position of one pulled cell, captured when it is selected.
	/// </summary>
	public struct SuckedCellInfo
	{
		public Cell.TYPE type;
		public Vector2 pos;

		public SuckedCellInfo(Cell.TYPE type, Vector2 pos)
		{
			this.type = type;
			this.pos = pos;
		}
	}


	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
	{
		base.Initialize(enemyBeh, bossBeh);

		// Four colours with equal weight 0.5, used for the random fallback pick in
		// FindCellsToSuck.
		colorsToPick = new SpawnLogic[] {
			new SpawnLogic((int)Cell.TYPE.T_ATTACK, true, 0.5f, "red"),
			new SpawnLogic((int)Cell.TYPE.T_HEALTH, true, 0.5f, "green"),
			new SpawnLogic((int)Cell.TYPE.T_MANA, true, 0.5f, "blue"),
			new SpawnLogic((int)Cell.TYPE.T_MONEY, true, 0.5f, "gold"),
		};

        realAttackRange = enemyBeh.attackRange;
        bombAttack = null;
    }

	public override void CopyStats(BossLogicBase preset)
	{
		base.CopyStats(preset);

		suckRange = (preset as CrystalSucker).suckRange;
		bombDamage = (preset as CrystalSucker).bombDamage;
		bombRange = (preset as CrystalSucker).bombRange;
	}

	public override void OnEnterLogic()
	{
		result = 1;
		bossBeh.curState = BossState.UsingSkill;

        waitTime = 1f;
        forcePick = false;
    
        powersHits.Clear();


        isPath = gameLogic.EnemyMan.IsPathBetweenPlayer(enemyBeh);

        // Powered regular cells around the boss, searched over its footprint; a powered cell of a
        // colour keeps that colour available below even when its effect flag is set.
        specCells = gameLogic.GetCellsAroundEnemy((int)enemyBeh.GetPos().x, (int)enemyBeh.GetPos().y, suckRange, (int)enemyBeh.size.x, (c) => {
			if (c && c.IsRegularType() && c.powerEffect != null)
				return true;

			return false;
		});

		// checking which colors can be picked

		int activedColorsToPick = 0;

		// The else-if chain stops at the first match: with no powered cell of its colour nearby,
		// health is dropped at full life, and red and gold are dropped while their last effect is
		// still running; red is also dropped whenever there is no path to the player, and blue
		// when there is no path and its effect is still running.
		for (int i = 0; i < colorsToPick.Length; i++)
		{
			bool hasCell = specCells.Find((c) => { return c.Type == (Cell.TYPE)colorsToPick[i].idToSpawn; }) != null;

			if (!hasCell && colorsToPick[i].idToSpawn == (int)Cell.TYPE.T_HEALTH && enemyBeh.live >= enemyBeh.liveMax)
			{
				colorsToPick[i].isActive = false;
			}
			else if (!hasCell && colorsToPick[i].idToSpawn == (int)Cell.TYPE.T_ATTACK && isRedActive)
			{
				colorsToPick[i].isActive = false;
			}
			else if (!hasCell && colorsToPick[i].idToSpawn == (int)Cell.TYPE.T_MONEY && isYellowActive)
			{
				colorsToPick[i].isActive = false;
			}
			else if (colorsToPick[i].idToSpawn == (int)Cell.TYPE.T_ATTACK && !isPath)
			{
				colorsToPick[i].isActive = false;
			}
            else if (colorsToPick[i].idToSpawn == (int)Cell.TYPE.T_MANA && !isPath && isBlueActive)
            {
                colorsToPick[i].isActive = false;
            }
			else
			{
				colorsToPick[i].isActive = true;
				activedColorsToPick++;
			}
		}

		if (activedColorsToPick > 0)
		{
			FindCellsToSuck();

			MonoBehaviourSingleton<SndManager>.Instance.PlayBossAbsord();

			// Pulled cells go to the SL_LINE sorting layer so they draw above the board while
			// flying; OnUpdateLogic sets SL_CELL back on arrival.
			for (int i = 0; i < cellsToSuck.Count; i++)
			{
				if (cellsToSuck[i])
				{
					cellsToSuck[i].SpriteRen.sortingLayerName = "SL_LINE";
				}
			}

			if (cellsToSuck.Count > 0)
			{
				// Input stays off until state 4, the death branch or OnExitLogic turns it back on.
				MonoBehaviourSingleton<InputController>.Instance.enabled = false;
				MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2.0f, () => { });
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Absorb, enemyBeh.transform.position);
			}
			else
			{
				// nothing to suck or nothing to do for crystal sucker
				bossBeh.curState = BossState.Attacking;
				// Clearing both skill slots and leaving result at 0 makes OnUpdateLogic do nothing
				// for this activation.
				bossBeh.currentSkillLogic = null;
				bossBeh.previousSkillLogic = null;

				result = 0;
			}
		}
		else
		{
			// nothing to suck or nothing to do for crystal sucker
			bossBeh.curState = BossState.Attacking;
			bossBeh.currentSkillLogic = null;
			bossBeh.previousSkillLogic = null;

			result = 0;
		}


	}

	void FindCellsToSuck()
	{
		// Powered red cells cannot decide the colour when there is no path to the player.
		if (isPath == false)
		{
			specCells.RemoveAll((c) => c.Type == Cell.TYPE.T_ATTACK);
		}

		// A random powered cell decides the colour, so colours with more powered cells nearby are
		// likelier; with none, a weighted random pick from colorsToPick is used instead.
		if (specCells.Count > 0)
		{
			colorPicked = specCells[UnityEngine.Random.Range(0, specCells.Count)].Type;
		}
		else
		{
			colorPicked = (Cell.TYPE)SpawnLogic.GetRandomSpawn(colorsToPick).idToSpawn;
		}




		// Cleared here because the filter below appends to it; after a retry only the final
		// search's cells remain.
		suckedPoses.Clear();

		Vector2 enemPos = enemyBeh.GetPos();

		cellsToSuck = gameLogic.GetCellsAroundEnemy((int)enemPos.x, (int)enemPos.y, suckRange, (int)enemyBeh.size.x, (c) =>
		{
			// Ghost-locked cells and cells holding an enemy are never pulled.
			if (c && c.IsRegularType() && c.Type == colorPicked && !c.isGhostLock && c.enemyBeh == null)
			{
				suckedPoses.Add(new SuckedCellInfo(c.Type, c.GetPos()));
				return true;
			}


			return false;
		});

		int activeTypes = 0;
		for (int i = 0; i < colorsToPick.Length; i++)
		{
			if (colorsToPick[i].isActive)
			{
				activeTypes++;
			}
		}

		// With no powered cells, fewer than two cells of the picked colour and more than one
		// colour active, the picked colour is switched off and the search repeats; e.g. one green
		// cell found while red and gold are also active switches green off and searches again.
		if (specCells.Count <= 0 && cellsToSuck.Count < 2 && activeTypes > 1)
		{
			for (int i = 0; i < colorsToPick.Length; i++)
			{
				if (colorsToPick[i].idToSpawn == (int)colorPicked)
				{
					colorsToPick[i].isActive = false;
				}
			}

			FindCellsToSuck();
		}

	}

	void DealDamage()
	{
		// Armor and every defence value are saved and set to zero for the duration of the stored
		// hits, then set back.
		if (powersHits.Count > 0)
		{
			int tmpArmor = enemyBeh.enemyData.Info.Armor;
			int tmpDirt = enemyBeh.enemyData.Info.DefFire;
			int tmpIce = enemyBeh.enemyData.Info.DefIce;
			int tmpLighting = enemyBeh.enemyData.Info.DefLighting;
			int tmpPoison = enemyBeh.enemyData.Info.DefPoison;

			enemyBeh.SetArmor(0, 0, 0, 0, 0);

			// apply power effects
			for (int i = 0; i < powersHits.Count; i++)
			{
				DamageType dmgType = (DamageType)powersHits[i].x;
				Cell.SPECIALTYPE specType = (Cell.SPECIALTYPE)powersHits[i].y;
				enemyBeh.DoHurdSpecial(dmgType, specType);
				// One quest progress step per absorbed special.
				gameLogic.AddQuestValue(QuestType.Q_SuckSpecials);
			}

			enemyBeh.SetArmor(tmpArmor, tmpDirt, tmpPoison, tmpIce, tmpLighting);

			powersHits.Clear();
		}
	}


	public override void OnUpdateLogic()
	{
		if (result == 1)
		{
			if (cellsToSuck.Count > 0)
			{
				// Half the boss's width in world units; cells closer than this start shrinking.
				// E.g. size.x 2 gives one WIDTH_CELL.
				float distMagicStop = enemyBeh.size.x * Declarations.WIDTH_CELL * 0.5f;

				for (int i = 0; i < cellsToSuck.Count; i++)
				{
					Cell cell = cellsToSuck[i];

					Vector3 dirVec = enemyBeh.transform.position - cell.transform.position;
					dirVec.z = 0;

					// Squared distance, so the 0.05 arrival threshold is about 0.22 world units
					// and the shrink test compares against distMagicStop squared.
					float dist = dirVec.sqrMagnitude;

					if (dist > 0.05f)
					{
						// Moves the cell 10 units per second toward the boss.
						cell.transform.position += dirVec.normalized * 10f * Time.deltaTime;
						if (dist < distMagicStop * distMagicStop)
						{
							// Scale drops by 2 per second until x is no longer positive.
							if (cell.transform.localScale.x > 0)
							{
								cell.transform.localScale -= Vector3.one * 2f * Time.deltaTime;
							}
						}
					}
					else
					{
						// On arrival the power effect is recorded for DealDamage, and scale and
						// sorting layer are restored before DestroySilentlyCell removes the cell.
						if (cell.powerEffect != null)
						{
							powersHits.Add(new Vector2((int)cell.powerEffect.damageType, (int)cell.powerEffect.specialType));
						}
						cell.transform.localScale = Vector3.one;
						cell.SpriteRen.sortingLayerName = "SL_CELL";

						gameLogic.DestroySilentlyCell(cell);

						// RemoveAt shifts later cells down, so i steps back to visit the cell now
						// at this index.
						cellsToSuck.RemoveAt(i);

						i--;
					}
				}



			}
			else
			{

				// 99 stops this branch from running again while a delayed callback is pending.
				result = 99;


				// DEAL DAMAGE HERE
				DealDamage();

				// If absorbed power effects killed the boss, the board is refilled and the skill
				// ends at once without a colour effect.
				if (enemyBeh.IsDeath())
				{
					result = 1000;
					gameLogic.FillEmptyBoardSpots();

					MonoBehaviourSingleton<InputController>.Instance.enabled = true;
					bossBeh.curState = BossState.UsingSkillDone;

					return;
				}




				// Act depended on color        

				if (suckedPoses.Count > 0)
				{
					switch (colorPicked)
					{
						case Cell.TYPE.T_ATTACK:
							isRedActive = true;

							// An existing berserk effect is removed first; a new one is applied
							// only if removal cleared the reference, otherwise the skill moves on
							// with red switched off.
							if (enemyBeh.cell.berserkEffect)
							{
								enemyBeh.cell.berserkEffect.RemoveEffect();
							}

							if (enemyBeh.cell.berserkEffect == null)
							{
								GameObject berserk =
									MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Berserk, enemyBeh.transform.position);
								berserk.transform.localScale *= enemyBeh.size.x;

								MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Berserk, enemyBeh.cell);
								enemyBeh.cell.berserkEffect.CustomApplyEffect(2, 1.5f);

								// isRedActive stays set until this berserk effect is removed.
								enemyBeh.cell.berserkEffect.onRemove = () =>
								{
									isRedActive = false;
								};


								gameLogic.InvokeAfterTime(0.5f, () =>
								{
									result = 2;
								});

								MonoBehaviourSingleton<SndManager>.Instance.PlayBerseker();
							}
							else
							{
								result = 2;
								isRedActive = false;
							}


							break;
						case Cell.TYPE.T_HEALTH:
							isGreenActive = true;

							MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Absorb_Green, enemyBeh.transform.position);

							// Heals one point per absorbed cell, e.g. five green cells heal 5.
							enemyBeh.AddHelath(suckedPoses.Count);

							MonoBehaviourSingleton<SndManager>.Instance.PlayHeal();

							gameLogic.InvokeAfterTime(1f, () =>
							{
								isGreenActive = false;
								result = 2;
							});

							break;

						case Cell.TYPE.T_MANA:
							isBlueActive = true;

							MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Absorb_Blue, enemyBeh.transform.position);

							// Same pattern as red: an existing tranquilize on the player is
							// removed, and a new one is fired only if the slot is then empty.
							if (playerLogic.playerCell.tranqulizeEffect != null)
							{
								playerLogic.playerCell.tranqulizeEffect.RemoveEffect();
							}

							if (playerLogic.playerCell.tranqulizeEffect == null)
							{
								gameLogic.InvokeAfterTime(1.0f, () =>
								{
									MonoBehaviourSingleton<InputController>.Instance.enabled = false;
									MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerLogic.playerCell.transform.position, 1.0f, () => { });
								});

								// The tranquilize effect is applied, and the state moves to 2,
								// only when this projectile's callback runs.
								MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, playerLogic.playerCell.transform.position, Color.blue, 0, () =>
								{
									MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Tranquilize, playerLogic.playerCell);
									playerLogic.playerCell.tranqulizeEffect.startCheckNextTurn = true;
									playerLogic.playerCell.tranqulizeEffect.Setup(2);

									playerLogic.playerCell.tranqulizeEffect.onRemove = () =>
									{
										isBlueActive = false;
									};


									result = 2;

								});

								MonoBehaviourSingleton<SndManager>.Instance.PlayCellDeactive();
							}
							else
							{
								result = 2;
							}
							break;

						case Cell.TYPE.T_MONEY:

							isYellowActive = true;

							// Gold fires a poison bomb at the player using bombDamage and
							// bombRange; isYellowActive clears when the bomb exits.
							result = 400;
							bombAttack = gameLogic.AddBombBossAttack(bossBeh.gameObject, bossBeh.transform.position, playerLogic.playerCell.transform.position, bombRange, GetDamage(), DamageType.Poison, 0.5f, 1f);

							bombAttack.onExit = () =>
							{
								isYellowActive = false;
							};

							MonoBehaviourSingleton<InputController>.Instance.enabled = false;
							MonoBehaviourSingleton<SndManager>.Instance.PlayCellPoison();
							break;

					}
				}
				else
				{
					result = 2;
				}




			}
		}
		else if (result == 400)
		{
			// Input is forced off every frame while the bomb is in flight.
			if (MonoBehaviourSingleton<InputController>.Instance.enabled)
			{
				MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			}

			// The bomb is driven from here while Working; on FinishedStep, zeroing waitTime skips
			// the wait in state 2.
			if (bombAttack.curState == SpecialAttackState.Working)
			{
				bombAttack.OnUpdateLogic();
			}
			else if (bombAttack.curState == SpecialAttackState.FinishedStep)
			{
				waitTime = 0f;
				result = 2;
			}
		}
		// after skill
		else if (result == 2)
		{
			// waitTime is 1 second from OnEnterLogic unless the gold bomb zeroed it.
			if (waitTime > 0)
			{
				waitTime -= Time.deltaTime;
			}
			else
			{
				// fill all cells
				gameLogic.FillEmptyBoardSpots();

				result = 3;

				waitTime = 0.2f;
			}
		}
		else if (result == 3)
		{
			if (waitTime > 0)
			{
				waitTime -= Time.deltaTime;
			}
			else
			{
				result = 4;
			}
		}
		else if (result == 4)
		{
			// State 4 sets these every frame; nothing in this method leaves it.
			MonoBehaviourSingleton<InputController>.Instance.enabled = true;
			bossBeh.curState = BossState.UsingSkillDone;
		}
	}

	public override void OnExitLogic()
	{
		// Input is turned on right away and again when the camera reaches the player.
		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerLogic.playerCell.transform.position, 1.0f, () =>
		{
			MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		});

		MonoBehaviourSingleton<InputController>.Instance.enabled = true;

        // Handing the bomb to the enemy manager keeps it in the special attack list after this
        // skill ends; nulling it prevents adding it twice.
        if (bombAttack != null)
        {
            gameLogic.EnemyMan.specialAttacksList.Add(bombAttack);
            bombAttack = null;
        }
	}


	public override float PickChance()
	{
		isPath = gameLogic.EnemyMan.IsPathBetweenPlayer(enemyBeh);

		Vector2 vecs = enemyBeh.GetDistanceToPlayer();
		// The magnitude is truncated to int, so only a distance of 2 or more returns 0.7 to 1.
		if (isPath == false && (int)vecs.magnitude > 1)
		{ 
			return UnityEngine.Random.Range(0.7f, 1f);
		}


		List<Cell> cellsSearch = gameLogic.GetCellsAroundEnemy((int)enemyBeh.GetPos().x, (int)enemyBeh.GetPos().y, suckRange, (int)enemyBeh.size.x, (c) => {
			if (c && c.IsRegularType() && c.powerEffect != null)
				return true;

			return false;
		});

		float addChance = 0;

		// Powered cells add a bonus by special type, e.g. one LINE_CROSS and one SPECIAL_SKILL_1
		// add 0.5.
		if (cellsSearch.Count > 0)
		{
			for (int i = 0; i < cellsSearch.Count; i++)
			{
				Cell cell = cellsSearch[i];

				if (cell.specialType == Cell.SPECIALTYPE.LINE_CROSS)
				{
					addChance += 0.1f;
				}
				else if (cell.specialType == Cell.SPECIALTYPE.LINE_BLOW_1)
				{
					addChance += 0.2f;
				}
				else if (cell.specialType == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
				{
					addChance += 0.4f;
				}
			}

		}

        // While the boss is berserk only the bonus counts, so with no powered cells nearby the
        // chance is 0.
        if (enemyBeh.cell.berserkEffect)
        {
            return addChance;
        }

        // Repeat use draws 0 to 0.1, use after another skill 0.1 to 0.25, and with no previous
        // skill 0.25 to 1, each plus the bonus.
        if (bossBeh.previousSkillLogic == this)
            return UnityEngine.Random.Range(0, 0.1f) + addChance;

        if (bossBeh.previousSkillLogic != null)
            return UnityEngine.Random.Range(0.1f, 0.25f) + addChance;

        return UnityEngine.Random.Range(0.25f, 1)+ addChance;
    }

	/// <summary>
	/// Damage of the gold bomb.
	/// </summary>
	public override int GetDamage()
	{
		return bombDamage;
	}


}
