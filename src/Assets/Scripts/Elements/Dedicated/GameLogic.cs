/*
 * Runs the board's turn loop once per frame and feeds dungeon quests from damage and group kills.
 * LateUpdate first checks for a long press on a board cell. It then runs the branch for the
 * current State: blowing through the selected path, falling, refilling, creating specials, enemy
 * phases and end of round. Last, it animates the preview camera. The blowing branch consumes
 * selectedCells one at a time, then settles the player at playerFallowX/playerFallowY and resolves
 * selectedSpecial. Both quest methods update dungeonQuests together with the quests collection and
 * can copy that collection into save data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class GameLogic : MonoBehaviourSingleton<GameLogic>
{
    /// <summary>
    /// Each frame runs the long-press check, then at most one State branch, then the preview camera
    /// step. Branches that return early skip the camera step for that frame.
    /// </summary>
    private void LateUpdate()
    {
        // fire enemy info
        if (MonoBehaviourSingleton<InputController>.Instance.enabled && MonoBehaviourSingleton<InputController>.Instance.GetDeltaSqrTouch() <= 300f && State != STATE.ST_GAMEOVER && onHitCell != null)
        {
            // ---------------------------------
            // - WHEN PRESS ON ENEMY - START -
            // ---------------------------------
            if (onEnemyTimer < 1)
            {
                // The timer grows only while it is below 1, so it stops just past one second. The
                // outer condition allows a squared touch movement of at most 300, about 17.3 units
                // of travel, before the press is dropped.
                onEnemyTimer += Time.deltaTime;
            }
            // 3D touch ?
            bool press = false;
            // On a device with touch pressure and 3D touch ready, a hold of 0.25 s counts as a
            // press. At 60 fps that is about 15 frames. A device without pressure support needs a
            // 1 s hold, about 60 frames. If pressure is supported but not ready, neither branch
            // sets press, so nothing fires.
            if (Input.touchPressureSupported && MonoBehaviourSingleton<InputController>.Instance.Is3DTouchReady())
            {
                if (onEnemyTimer >= 0.25f)
                {
                    press = true;
                }
            }
            else if (!Input.touchPressureSupported)
            {
                if (onEnemyTimer >= 1)
                {
                    press = true;
                }
            }

            if (press)
            {
                // The pressed cell's type picks the action. An enemy opens its stats panel. The
                // player cell toggles the backpack. Any other cell opens the help popup.
                Cell c = onHitCell.GetComponent<Cell>();
                if (c)
                {
                    if (c.Type == Cell.TYPE.T_ENEMY)
                    {
                        EnemyBeh enemy = onHitCell.GetComponent<EnemyBeh>();
                        if (enemy)
                        {
                            MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.FillOpen(enemy);
                        }
                    }
                    else if (c.Type == Cell.TYPE.T_PLAYER)
                    {
                        // When the named gameplay tutorial exists and is working, the backpack
                        // stays shut. When it is absent, the backpack toggles as usual.
                        TutorialBase t = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_GameplayPlay");
                        if (t != null)
                        {
                            if (!t.IsWorking())
                            {
                                backpackLogic.ToggleBackpack(false);
                            }
                        }
                        else
                        {
                            backpackLogic.ToggleBackpack(false);
                        }
                    }
                    else
                    {
                        // The help popup is blocked while any tutorial is working and not yet
                        // completed. Null entries in the array are skipped.
                        bool hasTutorial = false;
                        TutorialBase[] tutorials = MonoBehaviourSingleton<Holder>.Instance.tutorials;
                        for (int i = 0; i < tutorials.Length; i++)
                        {
                            if (tutorials[i])
                            {
                                if (tutorials[i].IsWorking())
                                {
                                    if (!tutorials[i].IsCompleted())
                                    {
                                        hasTutorial = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!hasTutorial)
                        {
                            MonoBehaviourSingleton<Holder>.Instance.popupHelp.OpenHelpPopup(c);
                        }
                    }
                }
                // Clearing the target and the timer makes the press fire only once, until
                // onHitCell is set again.
                onHitCell = null;
                onEnemyTimer = 0;
                onEnemy = null;
            }
        }
        else
        {
            // Any frame that fails the press condition drops the target and restarts the timer, so
            // the hold must be unbroken.
            onHitCell = null;
            onEnemyTimer = 0;
        }
        // ---------------------------------
        // - WHEN PRESS ON ENEMY - END -
        // ---------------------------------

        if (checkAllCell)
        {
            checkAllCell = false;
        }

        // Blowing consumes the head of selectedCells each time blowCnt reaches BLOW_BREAK. The
        // interval is subtracted rather than zeroed, so leftover time carries over. Still, only
        // one cell is taken per frame.
        if (State == STATE.ST_BLOWING)
        {
            blowCnt += Time.deltaTime;
            if (blowCnt >= Declarations.BLOW_BREAK && selectedCells.Count > 0)
            {
                blowCnt -= Declarations.BLOW_BREAK;
                Cell c = selectedCells[0];
                if (c)
                {
                    // The player's own cell in the path is skipped but still removed from the list
                    // below.
                    if (c.Type != Cell.TYPE.T_PLAYER)
                    {
                        // A trap hurts the player once and is then removed from the cell. If that
                        // drops health to zero or below, ForceStopMoveTrap halts the movement at
                        // this cell.
                        if (c.trapEffect)
                        {
                            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(c.trapEffect.damage);
                            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Trap_Damage, c.transform.position);
                            c.RemoveAllEffectsByType(CellEffectType.Trap);
                            if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0)
                            {
                                ForceStopMoveTrap(c);
                            }
                        }
                        // Burn damage goes in as the second argument to Hurt. wasHitByBurnedCell
                        // records the hit, and the burn effect is removed so it cannot hit again.
                        if (c.fireBurnEffect)
                        {
                            wasHitByBurnedCell = true;
                            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, (int)c.fireBurnEffect.Damage);
                            c.fireBurnEffect.RemoveEffect();
                        }

                        UpdateQuestMovePlayer(c);
                        secretManager.CheckOpen(c);
                        checkHitByChimera(c);
                        // A frozen cell survives being walked through and is only deselected.
                        // Every other cell on the path is destroyed.
                        if (!c.freezeEffect)
                        {
                            destroyCell(c);
                        }
                        else
                        {
                            c.Select(false);
                        }
                    }
                }
                // Removing the head moves the queue on, one cell per interval. The count is
                // checked again because the calls above run other game code first.
                if (selectedCells.Count > 0)
                {
                    selectedCells.RemoveAt(0);
                }
            }

            // While a skill is in use and path cells remain, this frame does nothing more.
            // Otherwise the settle step below runs once the path is empty and the player's mover
            // is gone or disabled.
            if (MonoBehaviourSingleton<PlayerLogic>.Instance.IsSkillInUse() && selectedCells.Count > 0)
            {
                // wait till cells are destroy
            }
            else if (playerCell != null)
            {
                // wait till player is stop move
                CellMove m = playerCell.gameObject.GetComponent<CellMove>();
                if (selectedCells.Count == 0)
                {
                    // With Unity's overloaded bool, m && !m.enabled is true for a live but
                    // disabled mover. The settle step runs on the first frame that holds.
                    if (m == null || m && !m.enabled)
                    {
                        gatemanager.EndRound();
                        // The player's old slot is emptied first. The cell the player stood on
                        // before can then be put back or removed.
                        BoardArr[playerCell.X, playerCell.Y] = null;
                        Cell lastEnterCell = MonoBehaviourSingleton<PlayerLogic>.Instance.lastStepOnCell;
                        if (lastEnterCell != null)
                        {
                            lastEnterCell.col.enabled = true;
                            // If the player did not move, the cell it stood on goes back into the
                            // same slot. If it moved, the old cell is silently destroyed unless it
                            // is the player cell.
                            if (lastEnterCell.X == playerCell.X && lastEnterCell.Y == playerCell.Y)
                            {
                                BoardArr[playerCell.X, playerCell.Y] = lastEnterCell;
                            }
                            else
                            {
                                if (lastEnterCell.Type != Cell.TYPE.T_PLAYER)
                                {
                                    DestroySilentlyCell(lastEnterCell);
                                }
                            }
                        }

                        // The destination slot is read before the player is written into it, so
                        // lastStepOnCell becomes the cell now under the player. Its collider is
                        // then disabled, and a mine on it sets off a spread from there.
                        MonoBehaviourSingleton<PlayerLogic>.Instance.lastStepOnCell = BoardArr[playerFallowX, playerFallowY];
                        lastEnterCell = MonoBehaviourSingleton<PlayerLogic>.Instance.lastStepOnCell;
                        if (lastEnterCell != null)
                        {
                            lastEnterCell.Select(false);
                            lastEnterCell.col.enabled = false;
                            if (lastEnterCell.mineEffect)
                            {
                                RecursiveSelectSpecial(lastEnterCell, Cell.SPECIALTYPE.NONE, DamageType.None);
                            }
                        }

                        // A pending teleport takes the destination from teleportManager and enters
                        // ST_TELEPORTING. In this branch the player is not written into BoardArr.
                        if (CellTeleport != null)
                        {
                            Vector2 teleportPos = teleportManager.TeleportPlayer(this, CellTeleport);
                            playerFallowX = (int)teleportPos.x;
                            playerFallowY = (int)teleportPos.y;
                            State = STATE.ST_TELEPORTING;
                        }
                        else
                        {
                            // Without a teleport, the player cell fills the destination slot and
                            // its own coordinates are updated to match.
                            BoardArr[playerFallowX, playerFallowY] = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;
                            playerCell.ReplacePosition(playerFallowX, playerFallowY);
                        }
                        EnemyMan.CheckSpotPlayer();
                        // Clearing playerCell ends the settle step. Later frames fall through to
                        // the else branch, which waits for the blow interval before leaving
                        // ST_BLOWING.
                        playerCell = null;

                        // A selected torch is attacked only if it is not yet lit. Both torch
                        // references are cleared either way.
                        if (torchBehSelected)
                        {
                            if (!torchBehSelected.IsFired())
                            {
                                MonoBehaviourSingleton<PlayerLogic>.Instance.AttackTorch(torchBehSelected);
                            }
                            torchBehSelected = null;
                            torchBehHit = null;
                        }

                        if (stoneEffectSelected != null)
                        {
                            stoneEffectSelected.RemoveEffect();
                        }

                        // With the stones boss present, the bomb is thrown at its own column and a
                        // row from Random.Range(2, 4). For ints the upper bound is excluded, so
                        // the row is 2 or 3. Otherwise the bomb is removed silently.
                        if (stoneBombBehSelected != null)
                        {
                            if (EnemyMan.GetBoss((int)GOOD_MOD_ID.ID_STONES) != null)
                            {
                                Vector2 randomPos = new Vector2(stoneBombBehSelected.bombCell.X, Random.Range(2, 4));
                                stoneBombBehSelected.ThrowAtPos(randomPos);
                            }
                            else
                            {
                                stoneBombManager.DestroySilently(stoneBombBehSelected);
                            }
                        }

                        // The enemy at the end of the path takes a normal attack. If a special was
                        // carried, the enemy is also hit by it, the quest is updated, and
                        // specialTypeAtEnd is reset so the spread below does not run.
                        if (enemyToAttackCell != null)
                        {
                            EnemyBeh enemyBeh = enemyToAttackCell.GetComponent<EnemyBeh>();
                            MonoBehaviourSingleton<PlayerLogic>.Instance.AttackEnemy(enemyBeh);
                            if (specialTypeAtEnd != Cell.SPECIALTYPE.NONE)
                            {
                                enemyBeh.DoHurdSpecial(specialDamageType.type, specialTypeAtEnd);
                                if (IsOnlineGame())
                                {
                                    // The animation payload is the damage type's integer value
                                    // followed by "^0". It is queued only in an online game.
                                    networkGame.AddAnimToSpawn(enemyBeh.transform.position, 0, "Mine", ((int)specialDamageType.type).ToString() + "^0");
                                }
                                UpdateQuestDestroySpecial(specialTypeAtEnd, specialDamageType.type);
                                specialTypeAtEnd = Cell.SPECIALTYPE.NONE;
                            }
                            enemyToAttackCell = null;
                        }

                        //SPECIAL
                        if (specialTypeAtEnd != Cell.SPECIALTYPE.NONE)
                        {
                            // The carried special spreads recursively from the destination. If the
                            // destination holds the player, the freeze check uses the cell under
                            // the player, and that freeze is removed and counted for the quest.
                            RecursiveSelectSpecial(BoardArr[playerFallowX, playerFallowY], specialTypeAtEnd, specialDamageType.type);
                            Cell lastCell = getCell(playerFallowX, playerFallowY);
                            if (lastCell.Type == Cell.TYPE.T_PLAYER)
                            {
                                if (MonoBehaviourSingleton<PlayerLogic>.Instance.lastStepOnCell)
                                {
                                    lastCell = MonoBehaviourSingleton<PlayerLogic>.Instance.lastStepOnCell;
                                }
                            }
                            if (lastCell.freezeEffect)
                            {
                                RemoveFrozenPlace(lastCell.X, lastCell.Y);
                                AddQuestValue(QuestType.Q_RemoveEffect, (int)lastCell.freezeEffect.effectType);
                                lastCell.freezeEffect.RemoveEffect();
                            }
                        }

                        // Mines whose timer has ended stop giving points on their cell. If that
                        // cell is not already in selectedSpecial, it is triggered, using its power
                        // effect's type and damage when it has one and NONE otherwise.
                        for (int i = 0; i < mines.Count; i++)
                        {
                            CellEffectMine mine = mines[i];
                            if (mine.IsTimeEnd())
                            {
                                mine.addedOnCell.canAddPoints = false;
                                if (!selectedSpecial.Contains(mine.addedOnCell))
                                {
                                    if (mine.addedOnCell.powerEffect != null)
                                    {
                                        RecursiveSelectSpecial(mine.addedOnCell, mine.addedOnCell.powerEffect.specialType, mine.addedOnCell.powerEffect.damageType);
                                    }
                                    else RecursiveSelectSpecial(mine.addedOnCell, Cell.SPECIALTYPE.NONE, DamageType.None);
                                }
                            }

                        }

                        if (IsOnlineGame())
                        {
                            // Online spawn data is prepared after every spread and mine has filled
                            // selectedSpecial, but before any damage is applied.
                            networkGame.PrepareAnimToSpawn();
                        }

                        // Each cell collected by the spreads is resolved by what it holds. Enemies
                        // take elemental damage. Torches may light. Stone effects are removed.
                        // Player, lever and metal cells only drop their addedBySpecial marker.
                        // Other cells lose a freeze or are destroyed.
                        for (int i = 0; i < selectedSpecial.Count; i++)
                        {
                            Cell cell = selectedSpecial[i];
                            if (cell.powerEffect != null)
                            {
                                // A frozen power cell loses its frozen-place record here. The cell
                                // itself is handled by the type checks below.
                                if (cell.freezeEffect)
                                {
                                    RemoveFrozenPlace(cell.X, cell.Y);
                                }
                            }
                            if (cell.Type == Cell.TYPE.T_ENEMY)
                            {
                                int playerLevel = MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.Level;
                                // Damage is (int)(5 * scale + (level + 1) / 2), and the level term
                                // uses integer division. With scale 1.5 and level 4 that gives 7.5
                                // + 2 = 9.5, which truncates to 9.
                                float scale = GetSpecialDmgScale(cell.addedBySpecial.type);

                                // The damage type picks which SetDamage slot gets the value. Fire
                                // uses the second slot, Ice the third, Poison the fourth and
                                // Lighting the fifth. Any other type deals nothing, but the marker
                                // is still cleared.
                                switch (cell.addedBySpecial.dmgType)
                                {
                                    case DamageType.Ice:
                                        {
                                            HitInfo hitInfoSpecial = new HitInfo();
                                            hitInfoSpecial.specialType = cell.addedBySpecial.type;
                                            hitInfoSpecial.SetDamage(0, 0, (int)(5 * scale + (playerLevel + 1) / 2), 0, 0);
                                            hitInfoSpecial.itemId = (int)HitItemType.Special;
                                            cell.enemyBeh.DoHurt(hitInfoSpecial);
                                            break;
                                        }
                                    case DamageType.Poison:
                                        {
                                            HitInfo hitInfoSpecial = new HitInfo();
                                            hitInfoSpecial.specialType = cell.addedBySpecial.type;
                                            hitInfoSpecial.SetDamage(0, 0, 0, (int)(5 * scale + (playerLevel + 1) / 2), 0);
                                            hitInfoSpecial.itemId = (int)HitItemType.Special;
                                            cell.enemyBeh.DoHurt(hitInfoSpecial);
                                            break;
                                        }
                                    case DamageType.Lighting:
                                        {
                                            HitInfo hitInfoSpecial = new HitInfo();
                                            hitInfoSpecial.specialType = cell.addedBySpecial.type;
                                            hitInfoSpecial.SetDamage(0, 0, 0, 0, (int)(5 * scale + (playerLevel + 1) / 2));
                                            hitInfoSpecial.itemId = (int)HitItemType.Special;
                                            cell.enemyBeh.DoHurt(hitInfoSpecial);
                                            break;
                                        }
                                    case DamageType.Fire:
                                        {
                                            HitInfo hitInfoSpecial = new HitInfo();
                                            hitInfoSpecial.specialType = cell.addedBySpecial.type;
                                            hitInfoSpecial.SetDamage(0, (int)(5 * scale + (playerLevel + 1) / 2), 0, 0, 0);
                                            hitInfoSpecial.itemId = (int)HitItemType.Special;
                                            cell.enemyBeh.DoHurt(hitInfoSpecial);
                                            break;
                                        }
                                }
                                cell.addedBySpecial = null;
                            }
                            else if (cell.Type == Cell.TYPE.T_TORCH)
                            {
                                // Only a fire special lights a torch. The quest counts only a
                                // torch that was unlit before.
                                if (cell.addedBySpecial.dmgType == DamageType.Fire)
                                {
                                    TorchBeh torch = torchManager.FindTorch(cell);
                                    if (torch)
                                    {
                                        if (!torch.IsFired())
                                        {
                                            torch.SetFired(true);
                                            AddQuestValue(QuestType.Q_FireTorch);
                                        }
                                    }
                                }
                                cell.addedBySpecial = null;
                            }
                            else if (cell.Type == Cell.TYPE.T_PLAYER)
                            {
                                cell.addedBySpecial = null;
                            }
                            else if (cell.stoneEffect != null)
                            {
                                cell.stoneEffect.RemoveEffect();
                                cell.addedBySpecial = null;
                            }
                            else if (cell.Type == Cell.TYPE.T_LEVER)
                            {
                                cell.addedBySpecial = null;
                            }
                            else if (cell.Type == Cell.TYPE.T_METAL)
                            {
                                cell.addedBySpecial = null;
                            }
                            else
                            {
                                // Freeze absorbs the special: the effect is removed and counted
                                // for the quest, and the cell survives. An unfrozen cell is
                                // destroyed. The Unity bool check then skips the marker reset if
                                // the object is already gone.
                                if (cell.freezeEffect)
                                {
                                    AddQuestValue(QuestType.Q_RemoveEffect, (int)(cell.freezeEffect.effectType));
                                    cell.freezeEffect.RemoveEffect();
                                }
                                else
                                {
                                    destroyCell(cell);
                                }
                                if (cell)
                                {
                                    cell.addedBySpecial = null;
                                }
                            }
                        }

                        if (specialTypeAtEnd != Cell.SPECIALTYPE.NONE)
                        {
                            // blowCnt must climb back from -0.6 to BLOW_BREAK before the else
                            // branch lets the state move on. This gives a special spread at least
                            // 0.6 s of extra time. It does not apply when the special already hit
                            // an enemy, because specialTypeAtEnd was reset there.
                            blowCnt = -0.6f;
                        }
                        selectedSpecial.Clear();
                        specialTypeAtEnd = Cell.SPECIALTYPE.NONE;
                    }
                }
            }
            else
            {
                // While a stone bomb is still selected, the state stays in blowing.
                if (stoneBombBehSelected)
                {
                    return;
                }
                if (blowCnt < Declarations.BLOW_BREAK)
                {
                    return;
                }
                // fallingCells is emptied before lockManager.EndBlowing. ST_FALLING is chosen only
                // if that call leaves entries in the list.
                fallingCells.Clear();

                lockManager.EndBlowing();

                if (State != STATE.ST_TELEPORTING)
                {
                    // CHECK ONLY AFTER PLAYER STEP
                    if (fallingCells.Count == 0)
                    {
                        State = STATE.ST_ADDING;

                        // A chestQuestion of zero replaces ST_ADDING with ST_CHEST_QUESTION and
                        // opens the chest popup from the board. This method does nothing while in
                        // that state.
                        if (chestQuestion == 0)
                        {
                            State = STATE.ST_CHEST_QUESTION;
                            MonoBehaviourSingleton<Holder>.Instance.openChestPopup.wasOpenedFromBoard = true;
                            MonoBehaviourSingleton<Holder>.Instance.openChestPopup.OpenPupupBoard(chestId);
                        }
                    }
                    else
                    {
                        State = STATE.ST_FALLING;
                    }
                }
            }
        }
        else if (State == STATE.ST_PLAYER_ATTACKING)
        {
            // The attack-finished flag is consumed and reset, so one finished attack returns to
            // blowing once.
            if (MonoBehaviourSingleton<PlayerLogic>.Instance.IsAttackingOver)
            {
                MonoBehaviourSingleton<PlayerLogic>.Instance.IsAttackingOver = false;
                State = STATE.ST_BLOWING;
            }
        }
        else if (State == STATE.ST_FALLING)
        {
            // Falling waits until no cell in the list is still moving. Then updateFallingCells
            // runs. If that leaves cells in the list, the state stays falling for another pass.
            bool done = true;
            for (int i = 0; i < fallingCells.Count; i++)
            {
                if (fallingCells[i].Move)
                {
                    done = false;
                    break;
                }
            }
            if (done)
            {
                updateFallingCells();
                //wait till all cells are update
                if (fallingCells.Count == 0)
                {
                    State = STATE.ST_ADDING;
                    if (chestQuestion == 0)
                    {
                        State = STATE.ST_CHEST_QUESTION;
                        MonoBehaviourSingleton<Holder>.Instance.openChestPopup.wasOpenedFromBoard = true;
                        MonoBehaviourSingleton<Holder>.Instance.openChestPopup.OpenPupupBoard(chestId);
                    }
                }
                else
                {
                    State = STATE.ST_FALLING;
                }
            }
        }
        else if (State == STATE.ST_CHEST_QUESTION)
        {
        }
        else if (State == STATE.ST_ADDING)
        {
            // Adding runs in a single frame: teleport round end, refilling empty spots, refreshing
            // burn cells, then special creation.
            teleportManager.OnEndRound();
            FillEmptyBoardSpots();
            chimeraManager.RefreshBurnCells();
            State = STATE.ST_CREATE_SPECIAL;
        }
        else if (State == STATE.ST_CREATE_SPECIAL)
        {
            // Each entry's x and y are board indices and z is the special type. Empty slots are
            // skipped. A regular cell first becomes the type tied to the damage type: Fire to
            // T_ATTACK, Ice to T_MANA, Lighting to T_MONEY, Poison to T_HEALTH.
            for (int i = 0; i < createSpecialCells.Count; i++)
            {
                Vector3 pos = createSpecialCells[i];
                Cell addSpecialCell;
                addSpecialCell = BoardArr[(int)pos.x, (int)pos.y];
                if (addSpecialCell == null)
                    continue;

                if (addSpecialCell.IsRegularType())
                {
                    if (specialDmgTypeToAdd == DamageType.Fire)
                    {
                        if (addSpecialCell.Type != Cell.TYPE.T_ATTACK)
                            addSpecialCell.InitRegular((int)pos.x, (int)pos.y, false, Cell.TYPE.T_ATTACK);
                    }
                    else if (specialDmgTypeToAdd == DamageType.Ice)
                    {
                        if (addSpecialCell.Type != Cell.TYPE.T_MANA)
                            addSpecialCell.InitRegular((int)pos.x, (int)pos.y, false, Cell.TYPE.T_MANA);
                    }
                    else if (specialDmgTypeToAdd == DamageType.Lighting)
                    {
                        if (addSpecialCell.Type != Cell.TYPE.T_MONEY)
                            addSpecialCell.InitRegular((int)pos.x, (int)pos.y, false, Cell.TYPE.T_MONEY);
                    }
                    else if (specialDmgTypeToAdd == DamageType.Poison)
                    {
                        if (addSpecialCell.Type != Cell.TYPE.T_HEALTH)
                            addSpecialCell.InitRegular((int)pos.x, (int)pos.y, false, Cell.TYPE.T_HEALTH);
                    }
                }

                // Remove freeze if cell to be set as special
                if (addSpecialCell.freezeEffect)
                {
                    addSpecialCell.freezeEffect.RemoveEffect();
                    RemoveFrozenPlace(addSpecialCell.X, addSpecialCell.Y);
                }
                // Any freeze is removed before the special is set, so a new special never sits
                // frozen. The quest counts each created special once.
                BoardArr[(int)pos.x, (int)pos.y].SetSpecial((Cell.SPECIALTYPE)pos.z, specialDmgTypeToAdd);
                if (IsOnlineGame())
                {
                    networkGame.UpdateSpecialToSpawnData(addSpecialCell);
                }

                UpdateQuestCreateSpecial((Cell.SPECIALTYPE)pos.z, specialDmgTypeToAdd);
            }
            createSpecialCells.Clear();

            // A dead player skips the enemy phases and goes straight to end of round. The list
            // above is cleared first in either case.
            if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0)
            {
                State = STATE.ST_ENDROUND;
            }
            else
            {
                if (State != STATE.ST_TELEPORTING)
                {
                    State = STATE.ST_ENEMY_LOGIC;
                    // wasEnemyLogicStarted is reset to false in ST_ENDROUND. This check keeps
                    // StartEnemyLogic from being called again while enemy logic runs.
                    if (!wasEnemyLogicStarted)
                    {
                        EnemyMan.StartEnemyLogic();
                    }
                }
            }
        }
        else if (State == STATE.ST_ENEMY_LOGIC)
        {
            // enemies positions logic and attack here
            if (MonoBehaviourSingleton<Holder>.Instance.noLoafsPopup.gameObject.activeSelf)
            {
                return;
            }
            if (MonoBehaviourSingleton<PlayerLogic>.Instance.IsAttacking()) // combo something
            {
                return;
            }

            if (!wasEnemyLogicStarted)
            {
                EnemyMan.StartEnemyLogic();
            }

            // ************ SPECIAL ATTACKS ************
            int specialRes = EnemyMan.DoSpecialAttacksLogic();
            if (specialRes == 1)
            {
                return;
            }

            // ******** BOSSES ATTACKS *********
            specialRes = EnemyMan.DoWorkEnemyLogicBoss();
            if (specialRes == 1)
            {
                return;
            }

            // ******** SKILL ATTACKS *********
            specialRes = EnemyMan.DoWorkEnemyLogicSkill();
            if (specialRes == 1)
            {
                return;
            }

            // ********** CLOSE ATTACKS **********
            specialRes = EnemyMan.DoWorkEnemyLogicClose();
            if (specialRes == 1)
            {
                return;
            }

            // ********** RANGE ATTACKS **********
            specialRes = EnemyMan.DoWorkEnemyLogicRange();
            if (specialRes == 1)
            {
                return;
            }

            // Living enemies get their move budget back. A movement modifier derives the moves
            // from maxMoves and is used once per round. Without one, the budget is maxMoves.
            List<EnemyBeh> enemies = EnemyMan.GetEnemies();
            for (int i = 0; i < enemies.Count; i++)
            {
                EnemyBeh enemy = enemies[i];
                if (enemy)
                {
                    if (!enemy.IsDeath())
                    {
                        if (enemy.movementModifier != null)
                        {
                            enemy.currentMoves = enemy.movementModifier.GetMovement(enemy.maxMoves);
                            enemy.movementModifier.Use();
                        }
                        else enemy.currentMoves = enemy.maxMoves;
                    }
                }
            }

            State = STATE.ST_ENDROUND;

            // CancelInvoke drops every pending Invoke on this component before saveProgress is
            // scheduled. If rounds end less than 0.85 s apart, only the last save call remains.
            CancelInvoke();
            Invoke("saveProgress", 0.85f);
        }
        else if (State == STATE.ST_MAGIC_WORKING)
        {
            // Skills whose result is 1, and the current magic skill while it works, tick every
            // frame. This branch never changes State.
            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                if (playerSkillsInUse[i].result == 1)
                {
                    playerSkillsInUse[i].OnWorking();
                }
            }

            if (currentMagicSkill != null && currentMagicSkill.IsWorking())
            {
                currentMagicSkill.OnWorking();
            }
        }
        else if (State == STATE.ST_DONOTHING)
        {
            // not in use
        }
        else if (State == STATE.ST_ENDROUND)
        {
            // While a generator is blowing, the branch returns and runs again next frame, calling
            // OnEndTurn each time until IsBlowing is false.
            if (generatorManager.generators.Count > 0)
            {
                generatorManager.OnEndTurn();
                if (generatorManager.IsBlowing())
                {
                    return;
                }
            }

            updateBoardPreview();

            UpdateEffectsOnEndTurn();
            UpdateQuestsCheckAllSpecials(false);

            // ---------------------------
            wasEnemyLogicStarted = false;
            // ---------------------------
            // decrease lifetime to all skills 
            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                playerSkillsInUse[i].OnTurnEnd();
                playerSkillsInUse[i].OnTurnEndHideButton();
            }

            stoneBombManager.OnEndTurn();
            slime.OnEndTurn();

            // If any skill reports a death, the rest of end of round is skipped. State is still
            // ST_ENDROUND, so the whole branch, including the skills' OnTurnEnd calls above, runs
            // again next frame.
            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                if (playerSkillsInUse[i].OnDie())
                {
                    return;
                }
            }

            // ---------------------------
            // BEFORE CHANGE ENEMY POSITION
            EnemyMan.DoWorkAfterGems();
            // ---------------------------
            CheckKillEnemyQuests();
            // ---------------------------
            State = STATE.ST_DONOTHING;
            // State is set to ST_DONOTHING before the round-end calls. The check below then knows
            // whether any of those calls picked another state.
            if (networkGame != null)
            {
                networkGame.EndTurn();
            }
            // ---------------------------
            EnemyMan.EndRound();
            gatemanager.EndRound();
            MonoBehaviourSingleton<PlayerLogic>.Instance.EndRound();
            if (networkGame != null)
            {
                networkGame.EndRound();
            }
            // ---------------------------
            // check alive, if die after effect 
            ++dungeon.moves;
            dungeon.GetCurLevelMapInfo().moves++;

            EnemyMan.CheckSpotPlayer();

            // Buttons with no player skill are marked not in use. Every button refreshes its
            // weapon skill.
            for (int i = 0; i < magicManager.skillButtons.Count; i++)
            {
                if (magicManager.skillButtons[i].playerSkill == null)
                {
                    magicManager.skillButtons[i].SetInUse(false);
                }
                magicManager.skillButtons[i].UpdateWeaponSkill();
            }

            // A health modifier heals by its addValue once per round and then spends one use.
            if (MonoBehaviourSingleton<PlayerLogic>.Instance.healthModifier)
            {
                MonoBehaviourSingleton<PlayerLogic>.Instance.AddHealth(MonoBehaviourSingleton<PlayerLogic>.Instance.healthModifier.addValue);
                MonoBehaviourSingleton<PlayerLogic>.Instance.healthModifier.Use();
            }

            if (State == STATE.ST_DONOTHING)
            {
                // An environment break starts only if no other state was chosen and the player is
                // alive. Otherwise rain runs its round-end step.
                if (weather.IsEnviroBreak(mainEnvironment) && MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth > 0) // make survive from others traps
                {
                    State = STATE.ST_LAND_BREAK;
                    weather.DoBreak(mainEnvironment);
                }
                else
                {
                    rain.OnEndRound();
                }
            }

            // These managers end their round after the weather step. The player's cell is then
            // checked for a chimera hit.
            diabloManager.EndRound();
            pylonManager.EndRound();
            chimeraManager.OnEndRound();
            lockManager.EndRound();
            checkHitByChimera(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell);
        }
        else if (State == STATE.ST_LAND_BREAK)
        {

        }

        if (previewDir == 1 || previewDir == -1)
        {
            // previewTimeCnt advances at five times real time. If the curve reaches 1 by an input
            // of 1, the animation takes 0.2 s. Direction 1 only zooms. Direction -1 also moves the
            // camera.
            previewTimeCnt += Time.deltaTime * 5;
            float t = previewTimeCurve.Evaluate(previewTimeCnt);
            if (previewDir == -1)
            {
                Camera.main.transform.position = Vector3.Lerp(previewCamPosB, previewCamPosE, t);
            }
            Camera.main.orthographicSize = Mathf.Lerp(previewOrthoSizeB, previewOrthoSizeE, t);
            // When the curve output reaches 1, the camera size is snapped to its end value.
            // Leaving preview reactivates every board cell that has a preview entry and clears
            // that entry. It then turns the blank camera back on and snaps the camera into place.
            // previewDir 0 stops the animation.
            if (t >= 1)
            {
                Camera.main.orthographicSize = previewOrthoSizeE;
                if (previewDir == -1)
                {
                    for (int i = 0; i < width; i++)
                    {
                        for (int j = 0; j < height; j++)
                        {
                            if (BoardArr[i, j] == null)
                                continue;
                            if (BoardPreviewArr[i, j] == null)
                                continue;
                            BoardArr[i, j].gameObject.SetActive(true);
                            BoardPreviewArr[i, j].Clear();
                        }
                    }
                    InPreviewMode = false;
                    CameraBlank.enabled = true;
                    Camera.main.transform.position = previewCamPosE;
                    SnapCameraDragRelease();
                }
                previewDir = 0;

                MonoBehaviourSingleton<InputController>.Instance.CalcCameraSize();
            }
        }
    }

    /// <summary>
    /// For each incomplete Q_DealDamage quest, the hit must first pass the quest's item type, item
    /// id and enemy id filters. The special item id accepts a hit from any special. A specific
    /// special id must match the hit's special type. Any other id must equal the hit's item id
    /// exactly. The method returns true if any quest gained value.
    /// </summary>
    public bool UpdateDealDamageQuest(int addValue, EnemyBeh enemy, HitInfo hitInfo, bool saveIfAdded = false)
    {
        bool res = false;
        for (int i = 0; i < dungeonQuests.Count; i++)
        {
            QuestInfo q = dungeonQuests[i];
            if (q.IsComplete())
                continue;

            if (q.questType == QuestType.Q_DealDamage)
            {
                if (q.itemType != Item.TYPE.INVALID)
                {
                    if (q.itemType != hitInfo.itemType)
                    {
                        continue;
                    }
                }
                if (q.itemId > 0)
                {
                    if (q.itemId == (int)HitItemType.Special)
                    {
                        if (!Helpers.IsSpecial(hitInfo.itemId))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (Helpers.IsSpecial(q.itemId))
                        {
                            if (q.itemId != Helpers.GetSpecialID(hitInfo.specialType))
                            {
                                continue;
                            }
                        }
                        else if (q.itemId != hitInfo.itemId)
                        {
                            continue;
                        }
                    }
                }

                // lvlCheck.value is compared with the enemy's id here, not its level. A value of
                // zero or less disables the filter.
                if (q.lvlCheck.value > 0)
                {
                    if (enemy.id != q.lvlCheck.value)
                    {
                        continue;
                    }
                }
                // A positive customId is read as a DamageType, and only that element's damage from
                // the hit is added. For example, Fire with DmgFire 12 and DmgIce 5 adds 12. If
                // that damage is zero, or the type is not one of the four elements, the quest is
                // left unchanged.
                if (q.customId > 0)
                {
                    DamageType type = (DamageType)q.customId;
                    if (type == DamageType.Fire && hitInfo.DmgFire > 0)
                    {
                        q.AddValue(hitInfo.DmgFire);
                        quests[q.id] = q.value;
                        Debug.Log("quest add value to id" + q.id);
                        if (q.IsComplete())
                        {
                            MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                        }
                        res = true;
                    }
                    else if (type == DamageType.Ice && hitInfo.DmgIce > 0)
                    {
                        q.AddValue(hitInfo.DmgIce);
                        quests[q.id] = q.value;
                        Debug.Log("quest add value to id" + q.id);
                        if (q.IsComplete())
                        {
                            MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                        }
                        res = true;
                    }
                    else if (type == DamageType.Poison && hitInfo.DmgPoison > 0)
                    {
                        q.AddValue(hitInfo.DmgPoison);
                        quests[q.id] = q.value;
                        Debug.Log("quest add value to id" + q.id);
                        if (q.IsComplete())
                        {
                            MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                        }
                        res = true;
                    }
                    else if (type == DamageType.Lighting && hitInfo.DmgLighting > 0)
                    {
                        q.AddValue(hitInfo.DmgLighting);
                        quests[q.id] = q.value;
                        Debug.Log("quest add value to id" + q.id);
                        if (q.IsComplete())
                        {
                            MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                        }
                        res = true;
                    }
                }
                else
                {
                    // Without an element filter, the caller's addValue is added. The popup opens
                    // when this addition completes the quest.
                    q.AddValue(addValue);
                    quests[q.id] = q.value;
                    Debug.Log("quest add value to id" + q.id);
                    if (q.IsComplete())
                    {
                        MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                    }
                    res = true;
                }
            }
        }
        // The quests collection is written to save data only when asked and only when some quest
        // changed.
        if (res && saveIfAdded)
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;

        return res;
    }

    /// <summary>
    /// Counts, for each incomplete Q_KillEnemy_Group quest, the enemies in one kill group that pass
    /// its filters. A single kill or a null list never counts as a group.
    /// </summary>
    public bool UpdateKillEnemyGroupQuest(List<EnemyBeh> enemiesKilled, bool saveIfAdded = false)
    {
        bool res = false;
        if (enemiesKilled == null || enemiesKilled.Count <= 1)
        {
            return false;
        }
        for (int i = 0; i < dungeonQuests.Count; i++)
        {
            QuestInfo q = dungeonQuests[i];
            if (q.IsComplete())
                continue;

            if (q.questType == QuestType.Q_KillEnemy_Group)
            {
                int killed = 0;
                EnemyBeh e = null;
                for (int j = 0; j < enemiesKilled.Count; j++)
                {
                    e = enemiesKilled[j];

                    // The level filter compares the enemy's zero-based level plus one.
                    if (!q.lvlCheck.Compare(e.level + 1))
                    {
                        continue;
                    }

                    // An enemy matches if any one of its recorded hits passes the item type and
                    // item id filters. The id rules are the same as in UpdateDealDamageQuest.
                    bool matched = false;
                    for (int k = 0; k < e.HitInfoArry.Count; k++)
                    {
                        if (q.itemType != Item.TYPE.INVALID)
                        {
                            if (q.itemType != e.HitInfoArry[k].itemType)
                            {
                                continue;
                            }
                        }
                        if (q.itemId > 0)
                        {
                            if (q.itemId == (int)HitItemType.Special)
                            {
                                if (!Helpers.IsSpecial(e.HitInfoArry[k].itemId))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (Helpers.IsSpecial(q.itemId))
                                {
                                    if (q.itemId != Helpers.GetSpecialID(e.HitInfoArry[k].specialType))
                                    {
                                        continue;
                                    }
                                }
                                else if (q.itemId != e.HitInfoArry[k].itemId)
                                {
                                    continue;
                                }
                            }
                        }
                        matched = true;
                        break;
                    }
                    if (matched)
                    {
                        killed++;
                    }
                    else if (e.HitInfoArry.Count == 0 && q.itemType == Item.TYPE.INVALID)
                    {
                        killed++;
                    }
                }

                // With no kill target (customId 0 or less), any group of two or more adds 1, even
                // if no enemy passed the filters. With a target, the group must contain at least
                // that many matches. For example, customId 3 with 3 of 4 kills matching adds 1.
                if (q.customId <= 0)
                {
                    q.AddValue(1);
                    quests[q.id] = q.value;
                    Debug.Log("quest add value to id" + q.id);
                    if (q.IsComplete())
                    {
                        MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                    }
                    res = true;
                }
                else
                {
                    if (killed >= q.customId)
                    {
                        q.AddValue(1);
                        quests[q.id] = q.value;
                        Debug.Log("quest add value to id" + q.id);
                        if (q.IsComplete())
                        {
                            MonoBehaviourSingleton<QuestCompleteContainer>.Instance.ShowPupupQuest(q.id);
                        }
                        res = true;
                    }
                }
                // The save runs inside the loop, so it can happen once for each matching quest
                // after the first one that adds value.
                if (res && saveIfAdded)
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
            }
        }

        return res;
    }
}
