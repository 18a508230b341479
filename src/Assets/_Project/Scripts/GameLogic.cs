/*
 * Removes cells from the match board and applies what collecting each kind of cell gives.
 * destroyCell branches on the cell type: enemy, teleport and metal-lock cells return early without
 * clearing their board slot, while other types open doors, add backpack items, break orbs, grant
 * diamonds, open notes or spawn a flying gem. It then decides whether the cell may award stats
 * through addPoints and notifies active skills, spreads mine effects, and clears lures, webs and
 * frozen places. Finally it nulls the BoardArr slot and hands the cell to CellManager, which is
 * the only step DestroySilentlyCell performs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameLogic : MonoBehaviourSingleton<GameLogic>
{
    public void destroyCell(Cell cellToDestroy)
    {
        if (cellToDestroy == null)
        {
            return;
        }

        // Enemy cells return here, so they stay in BoardArr and CellManager.CleanCell is not
        // called for them.
        if (cellToDestroy.Type == Cell.TYPE.T_ENEMY)
        {
            Debug.Log("destroy enemy?");            
            return;
        }

        // The door event fires only when it has subscribers; processing then continues, so the
        // door cell is still removed from the board.
        if (cellToDestroy.Type == Cell.TYPE.T_DOOR)
        {
            if (OnDoorEnter != null)
            {
                OnDoorEnter();
            }
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_CHEST)
        {
            // A chest's customId is used as the item id, added at the player's current level; the
            // quest step, backpack opening and tutorial happen only when AddItemToBackpack reports
            // success.
            int itemId = cellToDestroy.customId;
            int lvl = PlayerLogic.Instance.PlayerStats.Level;
            if (backpackLogic.AddItemToBackpack(itemId, lvl))
            {                
                AddQuestValue(QuestType.Q_CollectGem, (int)cellToDestroy.Type);

                if (!Holder.Instance.backpackLogic.gameObject.activeSelf)
                {
                    Holder.Instance.backpackLogic.ToggleBackpack(true);
                }

                TutorialBase tutorialFindBackpackChest = Holder.Instance.GetTutororial("Tutorial_ChestFoundBackpack");
                // The tutorial starts only if it exists, tutorials are not disabled, and it is
                // neither completed nor already running.
                if (tutorialFindBackpackChest != null && !GameManager.Instance.disableTutorials && !tutorialFindBackpackChest.IsCompleted() && !tutorialFindBackpackChest.IsWorking())
                {
                    tutorialFindBackpackChest.StartTutorial();
                }
            }


           // The chest entry is removed from the current level's map info whether or not the item
           // fit in the backpack, but only when the stored board data has type 91.
           BData chestData = BoardArry.Instance.BOARD[cellToDestroy.X,cellToDestroy.Y];           
           if (chestData.Type == 91)
           {
               dungeon.GetCurLevelMapInfo().chests.Remove(chestData);
           }
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_TELEPORT)
        {
            // The teleport cell is kept in CellTeleport and left on the board; nothing after this
            // branch runs for it.
            CellTeleport = cellToDestroy;
            return;
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_METAL_LOCK)
        {
            return;
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_ORB_BROKEN_GREEN)
        {
            // The four broken-orb colours share the same handling: DestroyOrb, then one step on
            // the broken-orb quest.
            diabloManager.DestroyOrb(cellToDestroy);
            AddQuestValue(QuestType.Q_CollectBrokenOrb, 0, 1, false);
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_ORB_BROKEN_RED)
        {
            diabloManager.DestroyOrb(cellToDestroy);
            AddQuestValue(QuestType.Q_CollectBrokenOrb, 0, 1, false);
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_ORB_BROKEN_YELLOW)
        {
            diabloManager.DestroyOrb(cellToDestroy);
            AddQuestValue(QuestType.Q_CollectBrokenOrb, 0, 1, false);
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_ORB_BROKEN_BLUE)
        {
            diabloManager.DestroyOrb(cellToDestroy);
            AddQuestValue(QuestType.Q_CollectBrokenOrb, 0, 1, false);
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_DIAMOND)
        {
            Debug.Log("DIAMOND COLLECT");
            // Random.Range with ints excludes the upper bound, so 2 to 5 diamonds are granted; for
            // a roll of 4, both diamond totals rise by 4, a "4" text appears and 4 diamond gems
            // fly from the cell.
            if (cellToDestroy.customId > 0)
            {
                int diamonds = UnityEngine.Random.Range(2, 6);
                PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds += diamonds;
                PersistenceData.Instance.SaveData.PlyStats.DiamondsGetTotal += diamonds;
                FlurryLogic.Instance.LogDiamondsGet(DiamondsGetPlaceType.OnLevelChest, diamonds, PersistenceData.Instance.SaveData.PlyStats.DiamondsGetTotal);
                TextManager.Instance.PlaceText(diamonds, cellToDestroy.transform.position, Color.white);
                for (int d = 0; d < diamonds; d++)
                {
                    GemMove diamondGem = FillUpManager.Instance.GetGem();
                    diamondGem.Init(SprDiamondChest, cellToDestroy.transform.position, removeCellType);
                }
            }
            AddCollectGemQuestValue((int)cellToDestroy.Type);

            SndManager.Instance.PlayChestDiamond();
        }
        else if (cellToDestroy.Type == Cell.TYPE.T_NOTE)
        {
            Debug.Log("LETTER COLLECT");
            GemMove _gemMove2 = FillUpManager.Instance.GetGem();
            _gemMove2.Init(cellToDestroy.Type, cellToDestroy.transform.position, removeCellType);

            AddCollectGemQuestValue((int)cellToDestroy.Type);

            int id = cellToDestroy.customId;

            Holder.Instance.containerPopupNote.OpenPupupNote(id);
            // The achievement check runs on every note collected, so it triggers again on each
            // note once 15 or more are unlocked.
            if (MonoBehaviourSingleton<PersistenceData>.Instance.GetNotesUnlockedCount() >= 15)
                AchievementsManager.TriggerAchievement(AchivementType.CollectAllNotes);
            SndManager.Instance.PlayMapSlide();
        }
        else
        {
            // In the default branch only cells that can add points count toward the collect quest,
            // but every such cell spawns a flying gem and plays the collect sound.
            if (cellToDestroy.canAddPoints)
            {
                AddCollectGemQuestValue((int)cellToDestroy.Type);
            }                  

            GemMove _gemMove = FillUpManager.Instance.GetGem();
            _gemMove.Init(cellToDestroy.Type, cellToDestroy.transform.position, removeCellType);

            SndManager.Instance.PlayCollectCell();
        }

        // canUseCell becomes false if any active skill rejects the cell, the cell is frozen or has
        // a negative effect, or the player's health is zero or below; the loop does not break, so
        // CanAddPoints is called on every skill.
        bool canUseCell = true;
        for (int i = 0; i < playerSkillsInUse.Count; i++)
        {
            if (!playerSkillsInUse[i].CanAddPoints(cellToDestroy))
            {
                canUseCell = false;
            }
        }

        if (cellToDestroy.freezeEffect != null)
        {
            canUseCell = false;
        }
        if (cellToDestroy.negativeEffect != null)
        {
            canUseCell = false;
        }

        if (canUseCell)
        {
            if (PlayerLogic.Instance.PlayerStats.StatsHealth <= 0)
            {
                canUseCell = false;
            }
        }

        // Stats and skill OnCollectCell callbacks need both the cell's canAddPoints flag and
        // canUseCell; the score effect is shown only for regular types.
        if (cellToDestroy.canAddPoints)
        {
            if (canUseCell)
            {
                if (cellToDestroy.IsRegularType())
                {
                    ScoreEffectManager.Instance.PlayScore(cellToDestroy.Type, cellToDestroy.transform.position);
                }
                addPoints(cellToDestroy);

                for (int i = 0; i < playerSkillsInUse.Count; i++)
                {
                    playerSkillsInUse[i].OnCollectCell(cellToDestroy);
                }
            }
        }

        // A mine cell not already in selectedSpecial starts a recursive special selection, using
        // its power effect's special and damage types when present and NONE/None otherwise.
        if (cellToDestroy.mineEffect != null)
        {
            if (!selectedSpecial.Contains(cellToDestroy))
            {
                if (cellToDestroy.powerEffect != null)
                {
                    RecursiveSelectSpecial(cellToDestroy, cellToDestroy.powerEffect.specialType, cellToDestroy.powerEffect.damageType);
                }
                else
                {
                    RecursiveSelectSpecial(cellToDestroy, Cell.SPECIALTYPE.NONE, DamageType.None);
                }
            }
        }

        // Destroying the lure target clears the lure on the active LureEnemy skill, if that skill
        // is in use.
        if (cellToDestroy.lureTargetEffect)
        {
            PlayerSkill_LureEnemy lureEnemySkill = playerSkillsInUse.Find(s => s is PlayerSkill_LureEnemy) as PlayerSkill_LureEnemy;
            if (lureEnemySkill != null)
            {
                lureEnemySkill.ClearLure();
            }         
        }

        // A cell without a web strips webs from its neighbours, counting each for the quest; a
        // webbed cell counts only its own web.
        if (cellToDestroy.webEffect == null)
        {
            List<Cell> neighbors = GetNeighbours(cellToDestroy.X,cellToDestroy.Y);
            for (int i = 0; i < neighbors.Count; i++)
            {
                Cell curCell = neighbors[i];
                if (curCell.webEffect)
                {
                    AddQuestValue(QuestType.Q_RemoveEffect, (int)curCell.webEffect.effectType);
                    curCell.webEffect.RemoveEffect();
                }
            }
        }
        else
        {
            AddQuestValue(QuestType.Q_RemoveEffect, (int)cellToDestroy.webEffect.effectType);
        }

        if (cellToDestroy.freezeEffect != null)
        {
            // The frozen-place record is dropped only when canBeRemoved is set; otherwise
            // keepFrozenEffects keeps it at these coordinates.
            KeepEffectPlace _find = keepFrozenEffects.Find(p => p.X == cellToDestroy.X && p.Y == cellToDestroy.Y);
            if (_find != null && _find.canBeRemoved)
            {
                keepFrozenEffects.Remove(_find);
            }

            AddQuestValue(QuestType.Q_RemoveEffect, (int)cellToDestroy.freezeEffect.effectType);
        }

        // The board slot is nulled before the cell is handed to CellManager.
        BoardArr[cellToDestroy.X, cellToDestroy.Y] = null;
        CellManager.Instance.CleanCell(cellToDestroy);
    }

    public void RemoveFrozenPlace(int x, int y)
    {
        // Only the first record at these coordinates is removed, and unlike destroyCell this
        // ignores canBeRemoved.
        KeepEffectPlace _find = keepFrozenEffects.Find(p => p.X == x && p.Y == y);
        if (_find != null)
        {
            keepFrozenEffects.Remove(_find);
        }
    }

    public KeepEffectPlace GetFrozenPlace(int x, int y)
    {
        // Returns null when no frozen place is stored at these coordinates.
        return keepFrozenEffects.Find(p => p.X == x && p.Y == y);
    }

    /// <summary>
    /// Clears a cell with no rewards, quests, sounds or effects; teleport cells are skipped and
    /// stay on the board.
    /// </summary>
    public void DestroySilentlyCell(Cell cellToDestroy)
    {
        if (cellToDestroy == null)
            return;

        if (cellToDestroy.Type == Cell.TYPE.T_TELEPORT)
            return;

        BoardArr[cellToDestroy.X, cellToDestroy.Y] = null;
        CellManager.Instance.CleanCell(cellToDestroy);
    }

    /// <summary>
    /// Attack, health and mana grant Declarations.CELL_VALUE times the matching maximum stat unless
    /// customPoints is positive, in which case customPoints replaces it.
    /// </summary>
    public void addPoints(Cell cell, int value = 1, int customPoints = 0)
    {
        if (cell.Type == Cell.TYPE.T_ATTACK)
        {
            float bonusAtack = PlayerLogic.Instance.PlayerStats.MaxAttack * Declarations.CELL_VALUE;
            if (customPoints > 0)
            {
                bonusAtack = customPoints;
            }
            PlayerLogic.Instance.AddAttack(bonusAtack);
        }
        else if (cell.Type == Cell.TYPE.T_HEALTH)
        {
            float bonusHeal = PlayerLogic.Instance.PlayerStats.MaxHealth * Declarations.CELL_VALUE;
            if (customPoints > 0)
            {
                bonusHeal = customPoints;
            }
            PlayerLogic.Instance.AddHealth(bonusHeal);
        }
        else if (cell.Type == Cell.TYPE.T_MANA)
        {
            float bonusMana = PlayerLogic.Instance.PlayerStats.MaxMana * Declarations.CELL_VALUE;
            if (customPoints > 0)
            {
                bonusMana = customPoints;
            }
            PlayerLogic.Instance.AddMana(bonusMana);
        }
        else if (cell.Type == Cell.TYPE.T_MONEY)
        {
            // Money is value plus the level divided by ten, truncated: at level 27 with value 1
            // that gives 1 + 2 = 3, and a positive customPoints overrides it.
            int bonusMoney = (int)(PlayerLogic.Instance.PlayerStats.Level / 10f);
            int money = value + bonusMoney;

            if (customPoints > 0)
            {       
                money = customPoints;
            }

            PlayerLogic.Instance.AddMoney(money);
            PersistenceData.Instance.GameStatisticUpdate(GameStatsType.GoldCollected, money);
        }
        else if (cell.Type == Cell.TYPE.T_EXP)
        {
            PlayerLogic.Instance.AddExp(value);
        }

        // Regular cell types also grant one experience point, but only outside online games.
        if (cell.IsRegularType())
        {
            if (IsOnlineGame())
            {
            }
            else
            {
                PlayerLogic.Instance.AddExp(1);
            }
        }
    }
}
