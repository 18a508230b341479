/*
 * Advances progress on the current dungeon's quests as gameplay events arrive, and also holds
 * board-grid helpers and the element and damage calculation for a selected chain. The events are
 * enemy kills, specials created, destroyed or present on the board, player moves onto cells, gems
 * collected, and dungeon or level completion. Each quest updater walks dungeonQuests and skips
 * quests already complete. It tests the type-specific conditions, then calls AddValue and copies
 * q.value into the quests collection under q.id. It shows the completion popup when the quest
 * becomes complete and, only when saveIfAdded is set and something changed, copies quests into the
 * persistent save data. CheckKillEnemyQuests drains EnemyMan's two death lists on each call, so
 * each recorded death is counted once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public partial class GameLogic : MonoBehaviourSingleton<GameLogic>
{
    /// <summary>
    /// Returns true if at least one quest advanced. A quest is considered only if it is incomplete
    /// and its lvlCheck accepts the enemy's level. Most kill types share one hit filter over
    /// enemyKilled.HitInfoArry. A hit passes when the quest's itemType is INVALID or equal to the
    /// hit's, and when the quest's itemId is zero or less, or SPECIAL_DMG_ID with a special hit
    /// item, or a special id equal to the hit's specialType id, or exactly the hit's item id. The
    /// type-specific test runs only after some hit has passed.
    /// </summary>
    public bool UpdateKillEnemyQuest(EnemyBeh enemyKilled, int addValue, bool saveIfAdded = false)
    {
        bool questUpdated = false;
        for (int i = 0; i < dungeonQuests.Count; i++)
        {
			QuestInfo q = dungeonQuests[i];
            if (q.IsComplete())
                continue;
            // The enemy level is tested one-based, so an enemy with level 0 is compared as 1.
            if (!q.lvlCheck.Compare(enemyKilled.level + 1))
                continue;

			switch (q.questType)
			{
			case QuestType.Q_KillEnemy_1x1:
				{
					// Set when any single hit passes every filter. An enemy with an empty
					// HitInfoArry never advances this quest.
					bool hitMatches = false;
					for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
					{
						// An INVALID itemType on the quest acts as a wildcard for the weapon type.
						if (q.itemType != Item.TYPE.INVALID)
						{
							if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
								continue;
						}
						// An itemId of zero or less places no restriction on which item landed the
						// hit.
						if (q.itemId > 0)
						{
							// SPECIAL_DMG_ID accepts a hit from any item that Helpers.IsSpecial
							// recognises, whichever special it was.
							if (q.itemId == Declarations.SPECIAL_DMG_ID)
							{
								if (!Helpers.IsSpecial(enemyKilled.HitInfoArry[j].itemId))
									continue;
							}
							else if (Helpers.IsSpecial(q.itemId))
							{
								// The quest names one specific special, so the hit's specialType
								// is converted to its id before comparing.
								if (q.itemId != Helpers.GetSpecialID(enemyKilled.HitInfoArry[j].specialType))
									continue;
							}
							else if (q.itemId != enemyKilled.HitInfoArry[j].itemId)
								continue;
						}
						hitMatches = true;
					}
					if (hitMatches)
					{
						// The 1x1 quest also counts hive enemies of type E_Hive_1, not only E_1x1.
						if (enemyKilled.EnemyType == Cell.ENEMYTYPE.E_1x1 || enemyKilled.EnemyType == Cell.ENEMYTYPE.E_Hive_1)
						{
							q.AddValue(addValue);
							// Mirrors the quest's value into the shared quests collection so a
							// later save picks it up.
							quests[q.id] = q.value;
							if (q.IsComplete())
							{
								// Completed quests are skipped at the top of the loop, so within
								// these updaters the popup for a quest can appear only on the call
								// that completes it.
								MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
							}
							questUpdated = true;
						}
					}
					break;
				}
			case QuestType.Q_KillEnemy_2x2:
				{
					bool hitMatches = false;
					for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
					{
						if (q.itemType != Item.TYPE.INVALID)
						{
							if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
								continue;
						}
						if (q.itemId > 0)
						{
							if (q.itemId == Declarations.SPECIAL_DMG_ID)
							{
								if (!Helpers.IsSpecial(enemyKilled.HitInfoArry[j].itemId))
									continue;
							}
							else if (Helpers.IsSpecial(q.itemId))
							{
								if (q.itemId != Helpers.GetSpecialID(enemyKilled.HitInfoArry[j].specialType))
									continue;
							}
							else if (q.itemId != enemyKilled.HitInfoArry[j].itemId)
								continue;
						}
						hitMatches = true;
					}

					// Only kills of E_2x2 enemies count here, and the hit filter must also pass.
					if (hitMatches && enemyKilled.EnemyType == Cell.ENEMYTYPE.E_2x2)
					{
						q.AddValue(addValue);
						quests[q.id] = q.value;
						Debug.Log("quest add value to id" + q.id);
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
					}
					break;
				}
			case QuestType.Q_KillEnemy_3x3:
				{
					bool hitMatches = false;
					for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
					{
						if (q.itemType != Item.TYPE.INVALID)
						{
							if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
								continue;
						}
						if (q.itemId > 0)
						{
							if (q.itemId == Declarations.SPECIAL_DMG_ID)
							{
								if (!Helpers.IsSpecial(enemyKilled.HitInfoArry[j].itemId))
									continue;
							}
							else if (Helpers.IsSpecial(q.itemId))
							{
								if (q.itemId != Helpers.GetSpecialID(enemyKilled.HitInfoArry[j].specialType))
									continue;
							}
							else if (q.itemId != enemyKilled.HitInfoArry[j].itemId)
								continue;
						}
						hitMatches = true;
					}

					// Only kills of E_3x3 enemies count here, and the hit filter must also pass.
					if (hitMatches && enemyKilled.EnemyType == Cell.ENEMYTYPE.E_3x3)
					{
						q.AddValue(addValue);
						quests[q.id] = q.value;
						Debug.Log("quest add value to id" + q.id);
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
					}
					break;
				}
			case QuestType.Q_KillEnemy_Any:
				{
					bool hitMatches = false;
					for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
					{
						if (q.itemType != Item.TYPE.INVALID)
						{
							if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
								continue;
						}
						if (q.itemId > 0)
						{
							if (q.itemId == Declarations.SPECIAL_DMG_ID)
							{
								if (!Helpers.IsSpecial(enemyKilled.HitInfoArry[j].itemId))
									continue;
							}
							else if (Helpers.IsSpecial(q.itemId))
							{
								if (q.itemId != Helpers.GetSpecialID(enemyKilled.HitInfoArry[j].specialType))
									continue;
							}
							else if (q.itemId != enemyKilled.HitInfoArry[j].itemId)
								continue;
						}
						hitMatches = true;
					}
					// Any enemy type counts, as long as one of its hits passes the filter.
					if (hitMatches)
					{
						q.AddValue(addValue);
						quests[q.id] = q.value;
						Debug.Log("quest add value to id" + q.id);
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
					}
					break;
				}
			case QuestType.Q_KillEnemy_All:
				{
					bool hitMatches = false;
					for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
					{
						if (q.itemType != Item.TYPE.INVALID)
						{
							if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
								continue;
						}
						if (q.itemId > 0)
						{
							if (q.itemId == Declarations.SPECIAL_DMG_ID)
							{
								if (!Helpers.IsSpecial(enemyKilled.HitInfoArry[j].itemId))
									continue;
							}
							else if (Helpers.IsSpecial(q.itemId))
							{
								if (q.itemId != Helpers.GetSpecialID(enemyKilled.HitInfoArry[j].specialType))
									continue;
							}
							else if (q.itemId != enemyKilled.HitInfoArry[j].itemId)
								continue;
						}
						hitMatches = true;
					}

					// Counts enemies still alive, ignoring null entries. Progress is made only
					// when none remain, so the killed enemy must already report IsDeath for this
					// kill to complete the room.
					int remainingCount = EnemyMan.GetEnemies().FindAll(e => { return e != null && !e.IsDeath(); }).Count;
					if (hitMatches && remainingCount <= 0)
					{
						q.AddValue(addValue);
						quests[q.id] = q.value;
						Debug.Log("quest add value to id" + q.id);
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
					}
					break;
				}
			case QuestType.Q_KillEnemy_ID:
				{
					bool hitMatches = false;
					for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
					{
						if (q.itemType != Item.TYPE.INVALID)
						{
							if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
								continue;
						}
						if (q.itemId > 0)
						{
							if (q.itemId == Declarations.SPECIAL_DMG_ID)
							{
								if (!Helpers.IsSpecial(enemyKilled.HitInfoArry[j].itemId))
									continue;
							}
							else if (Helpers.IsSpecial(q.itemId))
							{
								if (q.itemId != Helpers.GetSpecialID(enemyKilled.HitInfoArry[j].specialType))
									continue;
							}
							else if (q.itemId != enemyKilled.HitInfoArry[j].itemId)
								continue;
						}
						hitMatches = true;
					}

					// customId holds the required enemy id. For example, a quest with customId 7
					// advances only when the killed enemy's id is 7.
					if (hitMatches && q.customId == enemyKilled.id)
					{
						q.AddValue(addValue);
						quests[q.id] = q.value;
						Debug.Log("quest add value to id" + q.id);
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
					}
					break;
				}
			case QuestType.Q_KillEnemy_DamageType:
				// This type skips the shared item filter and the hitMatches flag. It checks the
				// element damage of each hit directly and advances inside the loop.
				for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
				{
					if (q.itemType != Item.TYPE.INVALID)
					{
						if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
							continue;
					}
					if (q.itemId > 0)
					{
						// For this quest type itemId stores a DamageType value rather than an item
						// id.
						DamageType type = (DamageType)q.itemId;

						bool isDamageTypeOk = false;
						// A hit qualifies when it dealt more than zero damage of the requested
						// element. For example, a Fire quest needs DmgFire > 0 on some hit.
						if (type == DamageType.Fire && enemyKilled.HitInfoArry[j].DmgFire > 0)
							isDamageTypeOk = true;
						else if (type == DamageType.Ice && enemyKilled.HitInfoArry[j].DmgIce > 0)
							isDamageTypeOk = true;
						else if (type == DamageType.Poison && enemyKilled.HitInfoArry[j].DmgPoison > 0)
							isDamageTypeOk = true;
						else if (type == DamageType.Lighting && enemyKilled.HitInfoArry[j].DmgLighting > 0)
							isDamageTypeOk = true;


						if (!isDamageTypeOk)
							continue;

						// A negative customId accepts any enemy. Zero or above requires that exact
						// enemy id.
						if (q.customId >= 0)
						{
							if (q.customId != enemyKilled.id)
								continue;
						}

						q.AddValue(addValue);
						quests[q.id] = q.value;
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
						// Leaves the hit loop after the first qualifying hit, so one kill adds
						// addValue to this quest at most once.
						break;
					}
				}
                break;
			case QuestType.Q_KillEnemy_Resitance:
				{
					bool hitMatches = false;
					for (int j = 0; j < enemyKilled.HitInfoArry.Count; j++)
					{
						if (q.itemType != Item.TYPE.INVALID)
						{
							if (q.itemType != enemyKilled.HitInfoArry[j].itemType)
								continue;
						}
						if (q.itemId > 0)
						{
							if (q.itemId == Declarations.SPECIAL_DMG_ID)
							{
								if (!Helpers.IsSpecial(enemyKilled.HitInfoArry[j].itemId))
									continue;
							}
							else if (Helpers.IsSpecial(q.itemId))
							{
								if (q.itemId != Helpers.GetSpecialID(enemyKilled.HitInfoArry[j].specialType))
									continue;
							}
							else if (q.itemId != enemyKilled.HitInfoArry[j].itemId)
								continue;
						}
						hitMatches = true;
					}
					// For resistance quests, customId stores the DamageType the killed enemy must
					// resist.
					DamageType type = (DamageType)q.customId;
					if (hitMatches && enemyKilled.HasResistance(type))
					{
						q.AddValue(addValue);
						quests[q.id] = q.value;
						Debug.Log("quest add value to id" + q.id);
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
					}
					break;
				}
			case QuestType.Q_KillEnemy_OrbsAll:
				// Orb quests ignore hit info entirely. They react only when the killed enemy is
				// itself an orb.
				if (enemyKilled.EnemyType == Cell.ENEMYTYPE.E_ORB)
				{
					// Progress is made only when this orb was the last living orb in EnemyMan's
					// list.
					int remainingCount = EnemyMan.GetEnemies().FindAll(e => { return e.EnemyType == Cell.ENEMYTYPE.E_ORB && !e.IsDeath(); }).Count;
					if (remainingCount <= 0)
					{
						q.AddValue(addValue);
						quests[q.id] = q.value;
						Debug.Log("quest add value to id" + q.id);
						if (q.IsComplete())
						{
							MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
						}
						questUpdated = true;
					}
				}
				break;

			}

        }
        // Persists only when asked. Callers that pass false rely on a later save to write the
        // quests collection.
        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Generic counter for quest types that have no special matching rule. Every incomplete quest
    /// of questType whose customId exactly equals the given customId gains addValue. With the
    /// defaults, a call adds 1 to quests whose customId is 0.
    /// </summary>
    public bool AddQuestValue(QuestType questType, int customId = 0, int addValue = 1, bool saveIfAdded = false)
    {
        bool questUpdated = false;

        // This local list shadows the quests field, which is why the writes below go through
        // this.quests.
        List<QuestInfo> quests = dungeonQuests.FindAll(qe => { return qe.questType == questType; });

        for (int i = 0; i < quests.Count; i++)
        {
            QuestInfo q = quests[i];
            if (q.IsComplete())
                continue;

            // Exact match only: unlike the gem and move quests, customId 0 is not a wildcard here.
            if (q.customId == customId)
            {
                q.AddValue(addValue);
                this.quests[q.id] = q.value;
                Debug.Log("quest add value to id" + q.id);
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }
                questUpdated = true;
            }
        }
        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = this.quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Processes deaths that EnemyMan has collected since the last call. LastDeathEnemy is handed
    /// over as one group, while enemyDieingList is scored one enemy at a time with a value of 1.
    /// </summary>
    public void CheckKillEnemyQuests()
    {
        if (EnemyMan.LastDeathEnemy.Count > 0)
        {
            Debug.Log("enemiesKilled :" + EnemyMan.LastDeathEnemy.Count);

            UpdateKillEnemyGroupQuest(EnemyMan.LastDeathEnemy, false);
            // Clearing after processing stops the same deaths from being counted again on the next
            // call.
            EnemyMan.LastDeathEnemy.Clear();
        }

        if (EnemyMan.enemyDieingList.Count > 0)
        {
            bool killQuestUpdated = false;
            for (int i = 0; i < EnemyMan.enemyDieingList.Count; i++)
            {
                // Each enemy is scored with saving disabled, and one deferred save is requested
                // below instead of one per enemy.
                if (UpdateKillEnemyQuest(EnemyMan.enemyDieingList[i], 1))
                {
                    if (!killQuestUpdated)
                        killQuestUpdated = true;
                }
            }

            if (killQuestUpdated)
            {
                // Any quest change in this batch asks PersistenceData to save on the next frame.
                PersistenceData.saveOnNextFrame = true;
            }
            // Cleared whether or not a quest changed, so unmatched deaths are also dropped.
            EnemyMan.enemyDieingList.Clear();
        }
    }

    /// <summary>
    /// Ranks the created special so lvlCheck can compare it: LINE_X and LINE_Y rank 1, LINE_CROSS
    /// 2, LINE_BLOW_1 3, SPECIAL_SKILL_1 4, and any other type 0. A quest with customId above zero
    /// also requires damageType cast to int to equal customId. For example, creating a LINE_CROSS
    /// tests rank 2, and each matching quest gains 1.
    /// </summary>
    public bool UpdateQuestCreateSpecial(Cell.SPECIALTYPE specialType, DamageType damageType, bool saveIfAdded = false)
    {
        bool questUpdated = false;

        // A local list of Q_CreateSpecial quests that shadows the field, so the writes use
        // this.quests.
        List<QuestInfo> quests = dungeonQuests.FindAll(qe => { return qe.questType == QuestType.Q_CreateSpecial; });

        int specialReqValue = 0;
        if (specialType == Cell.SPECIALTYPE.LINE_X || specialType == Cell.SPECIALTYPE.LINE_Y)
        {
            specialReqValue = 1;
        }
        else if (specialType == Cell.SPECIALTYPE.LINE_CROSS)
        {
            specialReqValue = 2;
        }
        else if (specialType == Cell.SPECIALTYPE.LINE_BLOW_1)
        {
            specialReqValue = 3;
        }
        else if (specialType == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
        {
            specialReqValue = 4;
        }

        for (int i = 0; i < quests.Count; i++)
        {
            QuestInfo q = quests[i];
            if (q.IsComplete())
                continue;
            if (q.lvlCheck.Compare(specialReqValue))
            {
                // A positive customId restricts the quest to one element. Zero or less accepts any
                // element.
                if (q.customId > 0)
                {
                    if (q.customId == (int)damageType)
                    {
                        q.AddValue(1);
                        this.quests[q.id] = q.value;

                        Debug.Log("quest add value to id" + q.id);
                        if (q.IsComplete())
                        {
                            MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                        }
                        questUpdated = true;
                    }
                }
                else
                {
                    q.AddValue(1);
                    this.quests[q.id] = q.value;
                    Debug.Log("quest add value to id" + q.id);
                    if (q.IsComplete())
                    {
                        MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                    }
                    questUpdated = true;
                }
            }
        }
        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = this.quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Unlike the other updaters, this sets each quest's value to an absolute count of qualifying
    /// specials now on the board rather than adding to it, so progress can go down. A special
    /// qualifies when lvlCheck accepts its rank and, for a positive customId, its damageType
    /// matches. Returns true only for quests whose count reached reqValue.
    /// </summary>
    public bool UpdateQuestsCheckAllSpecials(bool saveIfAdded = false)
    {
        bool questUpdated = false;

        List<QuestInfo> quests = dungeonQuests.FindAll(qe => { return qe.questType == QuestType.Q_CheckAllSpecials; });

        // Returns early so the board is not scanned when no quest of this type exists.
        if (quests.Count <= 0)
            return false;
        
        // Only board cells that carry a power effect can count as specials.
        List<Cell> gems = GetAllGemsOnBoardByCondition((Cell c) => { return c != null && c.powerEffect != null; });

        for (int i = 0; i < quests.Count; i++)
        {
            QuestInfo q = quests[i];
            if (q.IsComplete())
                continue;
            int reqValue = q.reqValue;
            int addValue = 0;

            CellEffectPower cep = null;
            for (int j = 0; j < gems.Count; j++)
            {
                cep = gems[j].powerEffect;

                if (cep == null)
                    continue;

                // Same rank mapping as UpdateQuestCreateSpecial, applied to each special on the
                // board.
                int specialReqValue = 0;
                if (cep.specialType == Cell.SPECIALTYPE.LINE_X || cep.specialType == Cell.SPECIALTYPE.LINE_Y)
                {
                    specialReqValue = 1;
                }
                else if (cep.specialType == Cell.SPECIALTYPE.LINE_CROSS)
                {
                    specialReqValue = 2;
                }
                else if (cep.specialType == Cell.SPECIALTYPE.LINE_BLOW_1)
                {
                    specialReqValue = 3;
                }
                else if (cep.specialType == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
                {
                    specialReqValue = 4;
                }

                if (q.lvlCheck.Compare(specialReqValue))
                {
                    if (q.customId > 0)
                    {
                        if (q.customId == (int)cep.damageType)
                        {
                            addValue++;
                        }
                    }
                    else
                    {
                        addValue++;
                    }
                }
            }
            // For example, with reqValue 3 and two qualifying specials, the value becomes 2 and
            // the else branch runs without a popup. With four, the value becomes 4 and the quest
            // counts as updated.
            if (addValue >= reqValue)
            {
                q.value = addValue;
                this.quests[q.id] = q.value;
                Debug.Log("quest add value to id" + q.id);
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }
                questUpdated = true;
            }
            else
            {
                // The lower count is still written to the quests collection, but it reaches the
                // save data only if another quest in this call met its requirement.
                q.value = addValue;
                this.quests[q.id] = q.value;
            }
        }

        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = this.quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Mirrors UpdateQuestCreateSpecial for Q_DestroySpecial quests. It uses the same rank mapping
    /// (LINE_X/LINE_Y 1, LINE_CROSS 2, LINE_BLOW_1 3, SPECIAL_SKILL_1 4, otherwise 0) and the same
    /// optional element match on customId.
    /// </summary>
    public bool UpdateQuestDestroySpecial(Cell.SPECIALTYPE specialType, DamageType damageType, bool saveIfAdded = false)
    {
        bool questUpdated = false;

        List<QuestInfo> quests = dungeonQuests.FindAll(qe => { return qe.questType == QuestType.Q_DestroySpecial; });

        int specialReqValue = 0;
        if (specialType == Cell.SPECIALTYPE.LINE_X || specialType == Cell.SPECIALTYPE.LINE_Y)
        {
            specialReqValue = 1;
        }
        else if (specialType == Cell.SPECIALTYPE.LINE_CROSS)
        {
            specialReqValue = 2;
        }
        else if (specialType == Cell.SPECIALTYPE.LINE_BLOW_1)
        {
            specialReqValue = 3;
        }
        else if (specialType == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
        {
            specialReqValue = 4;
        }

        for (int i = 0; i < quests.Count; i++)
        {
            QuestInfo q = quests[i];
            if (q.IsComplete())
                continue;
            // The destroyed special's rank must satisfy the quest's lvlCheck range before any
            // other test runs.
            if (q.lvlCheck.Compare(specialReqValue))
            {
                if (q.customId > 0)
                {
                    if (q.customId == (int)damageType)
                    {
                        q.AddValue(1);
                        this.quests[q.id] = q.value;

                        Debug.Log("quest add value to id" + q.id);
                        if (q.IsComplete())
                        {
                            MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                        }
                        questUpdated = true;
                    }
                }
                else
                {
                    q.AddValue(1);
                    this.quests[q.id] = q.value;
                    Debug.Log("quest add value to id" + q.id);
                    if (q.IsComplete())
                    {
                        MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                    }
                    questUpdated = true;
                }
            }
        }
        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = this.quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Advances Q_MovedPlayerCheck quests for the cell the player moved onto. A null cell changes
    /// nothing and returns false.
    /// </summary>
    public bool UpdateQuestMovePlayer(Cell c, int addValue = 1, bool saveIfAdded = false)
    {
        if (c == null)
            return false;

        int type = (int)c.Type;

        bool questUpdated = false;

        for (int i = 0; i < dungeonQuests.Count; i++)
        {
            QuestInfo q = dungeonQuests[i];
            if (q.questType != QuestType.Q_MovedPlayerCheck)
                continue;

            if (q.IsComplete())
                continue;

            // customId 0 accepts any regular cell type. Otherwise customId must equal the cell's
            // type as an int. A non-regular cell with customId 0 can still match the else branch,
            // but only if its type value is 0.
            if (q.customId == 0 && Cell.IsRegularType(type))
            {
                // A positive itemId also requires the cell to carry an effect whose effectType, as
                // an int, equals itemId.
                if (q.itemId > 0 && c.cellEffects.Find(e => { return (int)e.effectType == q.itemId; }) == null)
                    continue;

                q.AddValue(addValue);
                quests[q.id] = q.value;
                Debug.Log("quest add value to id" + q.id);
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }

                questUpdated = true;
            }
            else if (q.customId == type)
            {
                if (q.itemId > 0 && c.cellEffects.Find(e => { return (int)e.effectType == q.itemId; }) == null)
                    continue;

                q.AddValue(addValue);
                quests[q.id] = q.value;
                Debug.Log("quest add value to id" + q.id);
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }
                questUpdated = true;
            }
        }
        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// customId is the collected gem's cell type as an int. A quest with customId 0 counts every
    /// regular gem type, and any other quest needs an exact type match.
    /// </summary>
    public bool AddCollectGemQuestValue(int customId, int addValue = 1, bool saveIfAdded = false)
    {
        bool questUpdated = false;
        for (int i = 0; i < dungeonQuests.Count; i++)
        {
            QuestInfo q = dungeonQuests[i];
            if (q.questType != QuestType.Q_CollectGem)
                continue;

            if (q.IsComplete())
                continue;

            if (q.customId == 0 && Cell.IsRegularType(customId))
            {
                q.AddValue(addValue);
                quests[q.id] = q.value;
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }

                questUpdated = true;
            }
            else if (q.customId == customId)
            {
                q.AddValue(addValue);
                quests[q.id] = q.value;
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }
                questUpdated = true;
            }
        }
        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Advances Q_CompleteDungeon quests when a dungeon is finished. For example, a quest with
    /// customId 5 counts completion of dungeon 3 (5 &gt;= 3) but not of dungeon 6. A customId of
    /// zero or less counts any dungeon.
    /// </summary>
    public bool AddCompleteDungeonQuestValue(int customId, int addValue, bool saveIfAdded = false)
    {
        bool questUpdated = false;
        for (int i = 0; i < dungeonQuests.Count; i++)
        {
            QuestInfo q = dungeonQuests[i];
            if (q.questType != QuestType.Q_CompleteDungeon)
                continue;

            if (q.IsComplete())
                continue;

            // A set itemType works as a restriction: the quest is skipped if playerAttacks
            // contains any attack of that item type.
            if (q.itemType != Item.TYPE.INVALID)
            {
                if (playerAttacks.Find(at => at.itemType == q.itemType) != null)
                    continue;
            }

            if (q.customId <= 0)
            {
                q.AddValue(addValue);
                quests[q.id] = q.value;
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }
                questUpdated = true;
            }
            else if (q.customId >= customId)
            {
                q.AddValue(addValue);
                quests[q.id] = q.value;
                if (q.IsComplete())
                {
                    MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                }
                questUpdated = true;
            }
        }
        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Same rules as AddCompleteDungeonQuestValue, plus lvlCheck must accept levelIndex. Unlike the
    /// other updaters, each advancing quest also copies quests into the save data immediately,
    /// whatever saveIfAdded says.
    /// </summary>
    public bool AddCompleteLevelQuestValue(int customId, int levelIndex, int addValue, bool saveIfAdded = false)
    {
        bool questUpdated = false;
        for (int i = 0; i < dungeonQuests.Count; i++)
        {
            QuestInfo q = dungeonQuests[i];
            if (q.questType != QuestType.Q_CompleteLevel)
                continue;

            if (q.IsComplete())
                continue;

            if (q.itemType != Item.TYPE.INVALID)
            {
                if (playerAttacks.Find(at => at.itemType == q.itemType) != null)
                    continue;
            }

            // customId of zero or less counts any dungeon. Otherwise the quest counts only while
            // the given customId is at most the quest's customId.
            if (q.customId <= 0)
            {
                if (q.lvlCheck.Compare(levelIndex))
                {
                    q.AddValue(addValue);
                    quests[q.id] = q.value;
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
                    if (q.IsComplete())
                    {
                        MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                    }
                    questUpdated = true;
                }
            }
            else if (q.customId >= customId)
            {
                if (q.lvlCheck.Compare(levelIndex))
                {
                    q.AddValue(addValue);
                    quests[q.id] = q.value;
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
                    if (q.IsComplete())
                    {
                        MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                    }
                    questUpdated = true;
                }
            }
        }

        if (questUpdated && saveIfAdded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
        }
        return questUpdated;
    }

    /// <summary>
    /// Replaces whatever occupies slot (X, Y) with a fresh cell taken from CellManager. T_INVALID
    /// and regular types get regular initialisation, and extra types get InitExtraType with
    /// customId. X and Y must be inside the board, because BoardArr is indexed directly even though
    /// getCell tolerates out-of-range values.
    /// </summary>
    public Cell AddCell(int X, int Y, Cell.TYPE cellType, int customId = -1)
    {
        Cell c = getCell(X, Y);
        // The previous occupant is removed with DestroySilentlyCell before the slot is
        // overwritten.
        if (c != null)
            DestroySilentlyCell(c);

        c = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
        BoardArr[X, Y] = c;
        if (cellType == Cell.TYPE.T_INVALID || Cell.IsRegularType(cellType))
        {
            c.InitRegular(X, Y, false, cellType);
        }
        else if (Cell.IsExtraType(cellType))
        {
            c.InitExtraType(X, Y, cellType, customId);
            // On a boss level, a door starts invisible: both sprites are off, the select sprite is
            // scaled to zero and the smoke is hidden.
            if (cellType == Cell.TYPE.T_DOOR && isLevelBoss())
            {
                c.SpriteRen.enabled = false;
                c.SpriteRenSelect.enabled = false;
                c.SpriteRenSelect.transform.localScale = Vector3.zero;
                c.smoke.SetActive(false);
                // After 2 seconds the door shows its smoke and plays the DoorToTown particle at
                // its position.
                InvokeAfterTime(2f, () =>
                {
                    // Unity's overloaded bool check skips the reveal if the cell was destroyed
                    // during the delay.
                    if (c)
                    {
                        c.smoke.SetActive(true);
                        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.DoorToTown, c.transform.position, -1f);
                    }
                });
            }
        }
        return c;
    }

    /// <summary>
    /// Returns null both for coordinates outside width by height and for an empty slot, so callers
    /// cannot tell the two apart.
    /// </summary>
    public Cell getCell(int x, int y)
    {
        if (x < 0 || x >= width)
            return null;
        if (y < 0 || y >= height)
            return null;

        return BoardArr[x, y];
    }

    /// <summary>
    /// True only for an in-bounds slot that holds no cell.
    /// </summary>
    private bool isFieldAvailable(int x, int y)
    {
        if (x < 0 || x >= width)
            return false;
        if (y < 0 || y >= height)
            return false;

        Cell c = BoardArr[x, y];
        return c == null;
    }

    /// <summary>
    /// True only for an in-bounds, occupied slot whose cell is an extra type.
    /// </summary>
    private bool isFieldExtra(int x, int y)
    {
        if (x < 0 || x >= width)
            return false;
        if (y < 0 || y >= height)
            return false;

        Cell c = BoardArr[x, y];
        if (c == null)
            return false;

        return c.IsExtraType();
    }

    /// <summary>
    /// Searches column x from row y toward higher indices for the first empty slot and reports it
    /// through newY. A T_HOLE cell blocks the search. For example, if row 2 is occupied and row 3
    /// is empty, the result is true with newY = 3. If row 2 is a hole, the result is false and newY
    /// stays -1.
    /// </summary>
    private bool getFieldAvailable(int x, int y, ref int newY)
    {
        newY = -1;
        if (x < 0 || x >= width)
            return false;
        if (y < 0 || y >= height)
            return false;

        for (int i = y; i < height; i++)
        {
            Cell c = BoardArr[x, i];
            if (c == null)
            {
                newY = i;
                return true;
            }
            if (c.Type == Cell.TYPE.T_HOLE)
                return false;
        }
        return false;
    }

    /// <summary>
    /// Redraws the selection line through the selected cells in order. With fewer than two cells
    /// the line is left empty.
    /// </summary>
    private void refreshLine()
    {
        selectLine.SetVertexCount(0);
        if (selectedCells.Count <= 1)
            return;

        selectLine.SetVertexCount(selectedCells.Count);
        for (int i = 0; i < selectedCells.Count; i++)
        {
            Vector3 pos = selectedCells[i].transform.position;
            // Every point is set to z = -1 so the line sits off the plane of the cell positions.
            pos.z = -1f;
            selectLine.SetPosition(i, pos);
        }
        // The texture repeats 10 times per segment. For example, 3 selected cells give 2 segments
        // and a scale of 20.
        selectLine.material.mainTextureScale = new Vector2((selectedCells.Count - 1) * 10, 1f);
    }

    private void clearLine()
    {
        selectLine.SetVertexCount(0);
    }

    public void CheckCellMovement()
    {
        // Only raises checkAllCell. The cell check itself runs wherever that flag is read.
        checkAllCell = true;
    }

    public void CameraFinishedMove()
    {
    }

    /// <summary>
    /// Derives the element of a chain from its last regular cell: T_ATTACK gives Fire, T_HEALTH
    /// Poison, T_MANA Ice, T_MONEY Lighting, and anything else Fire. A null or empty list returns a
    /// default DamageTypeInfo. The amount is (int)(5 * specScale + (level + 1) / 2) with integer
    /// division in the level term.
    /// </summary>
    public static DamageTypeInfo GetDamageTypeFromCells(List<Cell> cells)
    {
        if (cells == null || cells.Count <= 0)
        {
            return new DamageTypeInfo();
        }

        DamageType type = DamageType.Fire;
        // If the last cell is not regular, the loop walks back toward the start for the nearest
        // regular cell. If none is found, the type stays Fire.
        if (!cells[cells.Count - 1].IsRegularType())
        {
            for (int i = cells.Count - 1; i >= 0; i--)
            {
                Cell c = cells[i];
                // The Unity bool check also skips destroyed or missing entries.
                if (c && c.IsRegularType())
                {
                    switch (c.RealType)
                    {
                        case Cell.TYPE.T_ATTACK:
                            type = DamageType.Fire;
                            break;
                        case Cell.TYPE.T_HEALTH:
                            type = DamageType.Poison;
                            break;
                        case Cell.TYPE.T_MANA:
                            type = DamageType.Ice;
                            break;
                        case Cell.TYPE.T_MONEY:
                            type = DamageType.Lighting;
                            break;
                        default:
                            type = DamageType.Fire;
                            break;
                    }
                    // This break exits the for loop, so only the nearest regular cell from the end
                    // decides the type.
                    break;
                }
            }
        }
        else
        {
            switch (cells[cells.Count - 1].RealType)
            {
                case Cell.TYPE.T_ATTACK:
                    type = DamageType.Fire;
                    break;
                case Cell.TYPE.T_HEALTH:
                    type = (DamageType.Poison);
                    break;
                case Cell.TYPE.T_MANA:
                    type = (DamageType.Ice);
                    break;
                case Cell.TYPE.T_MONEY:
                    type = (DamageType.Lighting);
                    break;
                default:
                    type = DamageType.Fire;
                    break;
            }
        }
        DamageTypeInfo ret = new DamageTypeInfo(type, 1);
        int lvl = MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.Level;
        // The scale comes from the special type found stacked in the chain, which makes specials
        // hit harder than plain chains.
        Cell.SPECIALTYPE st = GetExistingStackedSpecialTypeFromCellList(cells);
        float specScale = GetSpecialDmgScale(st);
        // Every element uses the same formula. For example, at level 4 with specScale 1.5 the
        // value is 7.5 + 2 = 9.5, truncated to 9.
        switch (ret.type)
        {
            case DamageType.Ice:
                ret.value = (int)((5f * specScale) + ((lvl + 1) / 2));
                break;
            case DamageType.Poison:
                ret.value = (int)((5f * specScale) + ((lvl + 1) / 2));
                break;
            case DamageType.Lighting:
                ret.value = (int)((5f * specScale) + ((lvl + 1) / 2));
                break;
            case DamageType.Fire:
                ret.value = (int)((5f * specScale) + ((lvl + 1) / 2));
                break;
        }
        return ret;
    }

   
}
