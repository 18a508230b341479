/*
 * Builds and resolves the player's chain of selected cells on the board. RecursiveSelectSpecial
 * grows selectedSpecial from a fired line, blast or mine, and recurses into every newly caught
 * cell that carries its own special, so effects set each other off. connectCondition and
 * conditionType decide whether a touched cell may extend selectedCells, disconnectCondition
 * decides when touching a cell steps the chain back, and movePlayer walks the player along the
 * finished chain. ForceStopMoveTrap cuts that walk short at a cell and drops everything the rest
 * of the chain would have triggered. selectedCells and selectedSpecial are shared by all of these
 * and are checked before any cell is added, which also stops the recursion from revisiting a cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameLogic : MonoBehaviourSingleton<GameLogic>
{
    /// <summary>
    /// Marks every cell reached by one effect and tags it with a SpecialInfo holding the effect and
    /// damage type. Line effects reach up to 5 cells on each side, blasts cover a square, and a
    /// mine on specialCell covers the 3x3 around it. A caught cell is added to selectedSpecial
    /// before the method recurses into it, so the Contains checks end the chain reaction.
    /// forceSpecial NONE with damage None is used for cells that only carry a mine, so only the
    /// mine block runs for them.
    /// </summary>
    private void RecursiveSelectSpecial(Cell specialCell, Cell.SPECIALTYPE forceSpecial, DamageType damageType)
    {
        // LINE_CROSS enters both this horizontal pass and the vertical pass below.
        if (forceSpecial == Cell.SPECIALTYPE.LINE_X || forceSpecial == Cell.SPECIALTYPE.LINE_CROSS)
        {
            int xPos = specialCell.X;
            int yPos = specialCell.Y;

            // power1 counts newly caught cells with a larger x and power2 those with a smaller x,
            // each starting at 1, and they set the length of each half of the lightning line. For
            // example, at x = 2 on an 8-wide board where every cell is regular and unselected,
            // cells 0 and 1 give power2 = 3 and cells 3 to 7 give power1 = 6.
            int power1 = 1;
            int power2 = 1;

            Vector3 particlePos = specialCell.transform.position;

            // The window runs from x - 5 to x + 5 and is clipped to the board, so a line near an
            // edge is shorter on that side.
            for (int i = xPos - 5; i <= xPos + 5; i++)
            {
                if (i >= 0 && i <= BoardArr.GetUpperBound(0))
                {
                    Cell checkCell = BoardArr[i, yPos];
                    // Regular cells, cells with a stone effect and torches are captured here. Any
                    // other content falls through to the enemy check, and empty or destroyed slots
                    // fail the Unity bool test.
                    if (checkCell && (checkCell.IsRegularType() || checkCell.stoneEffect != null || checkCell.Type == Cell.TYPE.T_TORCH))
                    {
                        // A cell that is already selected is skipped completely. It does not clear
                        // its frozen place or add to the power counters.
                        if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                        {
                            RemoveFrozenPlace(i, yPos);
                            if (i > xPos)
                            {
                                power1++;
                            }
                            else if (i < xPos)
                            {
                                power2++;
                            }
                            // The tag records which effect and damage type caught the cell, so
                            // later resolution can tell it apart from a cell the player chained
                            // directly.
                            checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                            selectedSpecial.Add(checkCell);

                            // This is the chain reaction: a caught cell that has its own special
                            // or a mine fires in turn, centred on itself.
                            if (checkCell.GetSpecialType() != Cell.SPECIALTYPE.NONE || checkCell.mineEffect != null)
                            {
                                if (checkCell.powerEffect != null)
                                {
                                    // A LINE_X power caught by a horizontal line fires as LINE_Y,
                                    // so the reaction turns across the row instead of running over
                                    // the same row again. Other special types pass through
                                    // unchanged.
                                    Cell.SPECIALTYPE effectSpecialType = checkCell.powerEffect.specialType;
                                    if (checkCell.powerEffect.specialType == Cell.SPECIALTYPE.LINE_X)
                                    {
                                        effectSpecialType = Cell.SPECIALTYPE.LINE_Y;
                                    }
                                    RecursiveSelectSpecial(checkCell, effectSpecialType, checkCell.powerEffect.damageType);
                                }
                                else
                                {
                                    // With no powerEffect there is no line or blast to fire. The
                                    // NONE call only runs the mine block, and only when this cell
                                    // has a mine.
                                    RecursiveSelectSpecial(checkCell, Cell.SPECIALTYPE.NONE, DamageType.None);
                                }
                            }
                        }
                        // Captured or already-selected cells skip the enemy branch for this slot.
                        continue;
                    }

                    // An enemy slot clears its frozen place and adds to the power counters whether
                    // or not the enemy is already selected.
                    if (checkCell && checkCell.Type == Cell.TYPE.T_ENEMY)
                    {
                        RemoveFrozenPlace(i, yPos);
                        if (i > xPos)
                        {
                            power1++;
                        }
                        else if (i < xPos)
                        {
                            power2++;
                        }

                        // enemyBeh is used first and ghost is the fallback. If neither is set,
                        // nothing is selected but the counters have already moved.
                        EnemyBeh enemy = (checkCell.enemyBeh) ? checkCell.enemyBeh : checkCell.ghost;
                        if (enemy)
                        {
                            // The Cell on the enemy object is what gets selected, so the duplicate
                            // check runs on that Cell and not on the board slot.
                            checkCell = enemy.GetComponent<Cell>();
                            if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                            {
                                Debug.Log("enemy add " + checkCell);
                                checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                                selectedSpecial.Add(checkCell);
                            }
                        }
                    }
                }
            }

            // Angle -90 draws the smaller-x half with length power2. Because both counters start
            // at 1, a half with no new cells still plays at length 1.
            if (power2 >= 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, -90, power2);
                if (IsOnlineGame())
                {
                    // Online games also queue the same animation, with the payload "damage^power".
                    // For example, damage type 2 and power 3 give "2^3".
                    networkGame.AddAnimToSpawn(particlePos, -90, "Line", ((int)damageType) + "^" + power2);
                }
            }
            if (power1 >= 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, 90, power1);
                if (IsOnlineGame())
                {
                    networkGame.AddAnimToSpawn(particlePos, 90, "Line", ((int)damageType) + "^" + power1);
                }
            }

            // The sound plays once per axis, so LINE_CROSS plays it twice.
            playSndSpecialCell(damageType);
        }

        // The vertical pass walks column xPos, clipped with GetUpperBound(1). Its rules match the
        // horizontal pass.
        if (forceSpecial == Cell.SPECIALTYPE.LINE_Y || forceSpecial == Cell.SPECIALTYPE.LINE_CROSS)
        {
            int xPos = specialCell.X;
            int yPos = specialCell.Y;

            // Here power1 counts cells with a larger y and power2 those with a smaller y.
            int power1 = 1;
            int power2 = 1;

            Vector3 particlePos = specialCell.transform.position;

            for (int j = yPos - 5; j <= yPos + 5; j++)
            {
                if (j >= 0 && j <= BoardArr.GetUpperBound(1))
                {
                    Cell checkCell = BoardArr[xPos, j];
                    if (checkCell && (checkCell.IsRegularType() || checkCell.stoneEffect != null || checkCell.Type == Cell.TYPE.T_TORCH))
                    {
                        if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                        {
                            RemoveFrozenPlace(xPos, j);
                            if (j > yPos)
                            {
                                power1++;
                            }
                            else if (j < yPos)
                            {
                                power2++;
                            }
                            checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                            selectedSpecial.Add(checkCell);

                            if (checkCell.GetSpecialType() != Cell.SPECIALTYPE.NONE || checkCell.mineEffect != null)
                            {
                                if (checkCell.powerEffect != null)
                                {
                                    Cell.SPECIALTYPE effectSpecialType = checkCell.powerEffect.specialType;
                                    // This mirrors the horizontal case: a LINE_Y power caught by a
                                    // vertical line fires as LINE_X.
                                    if (checkCell.powerEffect.specialType == Cell.SPECIALTYPE.LINE_Y)
                                    {
                                        effectSpecialType = Cell.SPECIALTYPE.LINE_X;
                                    }
                                    RecursiveSelectSpecial(checkCell, effectSpecialType, checkCell.powerEffect.damageType);
                                }
                                else
                                {
                                    RecursiveSelectSpecial(checkCell, Cell.SPECIALTYPE.NONE, DamageType.None);
                                }
                            }
                        }
                        continue;
                    }

                    if (checkCell && checkCell.Type == Cell.TYPE.T_ENEMY)
                    {
                        RemoveFrozenPlace(xPos, j);
                        if (j > yPos)
                        {
                            power1++;
                        }
                        else if (j < yPos)
                        {
                            power2++;
                        }

                        Debug.Log("size1 " + power1 + " | size2 " + power2);
                        EnemyBeh enemy = (checkCell.enemyBeh) ? checkCell.enemyBeh : checkCell.ghost;
                        if (enemy)
                        {
                            checkCell = enemy.GetComponent<Cell>();
                            if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                            {
                                Debug.Log("enemy add " + checkCell);
                                checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                                selectedSpecial.Add(checkCell);
                            }
                        }
                    }
                }
            }

            // The vertical halves use angle -180 for the smaller-y side and 0 for the larger-y
            // side.
            if (power2 >= 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, -180, power2);
                if (IsOnlineGame())
                {
                    networkGame.AddAnimToSpawn(particlePos, -180, "Line", ((int)damageType) + "^" + power2);
                }
            }
            if (power1 >= 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, 0, power1);
                if (IsOnlineGame())
                {
                    networkGame.AddAnimToSpawn(particlePos, 0, "Line", ((int)damageType) + "^" + power1);
                }
            }

            playSndSpecialCell(damageType);
        }

        // LINE_BLOW_1 clears a square of radius 3 (7x7) and SPECIAL_SKILL_1 a square of radius 5
        // (11x11), each clipped to the board.
        if (forceSpecial == Cell.SPECIALTYPE.LINE_BLOW_1 || forceSpecial == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
        {
            int xPos = specialCell.X;
            int yPos = specialCell.Y;

            Vector3 particlePos = specialCell.transform.position;

            int size = 3;
            if (forceSpecial == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
            {
                size = 5;
            }
            // For example, a radius-3 blast at (1,1) gives rows -2 to 4, clipped to 0 to 4, so 5
            // rows by 5 columns.
            for (int j = yPos - size; j <= yPos + size; j++)
            {
                if (j >= 0 && j <= BoardArr.GetUpperBound(1))
                {
                    for (int i = xPos - size; i <= xPos + size; i++)
                    {
                        if (i >= 0 && i <= BoardArr.GetUpperBound(0))
                        {
                            Cell checkCell = BoardArr[i, j];
                            if (checkCell && (checkCell.IsRegularType() || checkCell.stoneEffect != null || checkCell.Type == Cell.TYPE.T_TORCH))
                            {
                                // Unlike the line passes, the blast clears the frozen place before
                                // the duplicate check, so frozen places under cells that are
                                // already selected are cleared too.
                                RemoveFrozenPlace(i, j);
                                if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                                {
                                    checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                                    selectedSpecial.Add(checkCell);

                                    if (checkCell.GetSpecialType() != Cell.SPECIALTYPE.NONE || checkCell.mineEffect != null)
                                    {
                                        if (checkCell.powerEffect != null)
                                        {
                                            // There is no axis swap here: a line caught by a blast
                                            // fires in its own direction.
                                            RecursiveSelectSpecial(checkCell, checkCell.powerEffect.specialType, checkCell.powerEffect.damageType);
                                        }
                                        else
                                        {
                                            RecursiveSelectSpecial(checkCell, Cell.SPECIALTYPE.NONE, DamageType.None);
                                        }
                                    }
                                }
                                continue;
                            }

                            // Enemies inside the blast are selected but their frozen places are
                            // not cleared.
                            if (checkCell && checkCell.Type == Cell.TYPE.T_ENEMY)
                            {
                                EnemyBeh enemy = (checkCell.enemyBeh) ? checkCell.enemyBeh : checkCell.ghost;
                                if (enemy)
                                {
                                    checkCell = enemy.GetComponent<Cell>();
                                    if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                                    {
                                        Debug.Log("enemy add " + checkCell);
                                        checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                                        selectedSpecial.Add(checkCell);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Eight lines at 45-degree steps, each of length size, draw the blast no matter how
            // much of the square was clipped by the board.
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, -180, size);
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, 0, size);
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, -90, size);
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, 90, size);
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, 45, size);
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, -45, size);
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, 135, size);
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayLightingLine(damageType, particlePos, -1, -135, size);
            if (IsOnlineGame())
            {
                // Online games get a single "LineX" entry at angle 0 instead of eight line
                // entries.
                networkGame.AddAnimToSpawn(particlePos, 0, "LineX", ((int)damageType) + "^" + size);
            }

            playSndSpecialCell(damageType);
        }

        // NONE calls, which come from mine-only cells, skip quest progress and camera shake.
        if (forceSpecial != Cell.SPECIALTYPE.NONE)
        {
            // Quest progress is counted once for each special that fires, including those set off
            // by a chain reaction.
            UpdateQuestDestroySpecial(forceSpecial, damageType, false);

            // Shake strength rises with the effect: 1 for a single line, 2 for a cross, 3 for a
            // blast and 4 for the skill. Other special types do not shake the camera.
            if (forceSpecial == Cell.SPECIALTYPE.LINE_X || forceSpecial == Cell.SPECIALTYPE.LINE_Y)
            {
                camShake.StartShake(1);
            }
            else if (forceSpecial == Cell.SPECIALTYPE.LINE_CROSS)
            {
                camShake.StartShake(2);
            }
            else if (forceSpecial == Cell.SPECIALTYPE.LINE_BLOW_1)
            {
                camShake.StartShake(3);
            }
            else if (forceSpecial == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
            {
                camShake.StartShake(4);
            }
        }

        // This block depends on specialCell carrying a mine, not on forceSpecial, so it runs for
        // every effect type. It covers the 3x3 square around the cell, including the cell itself.
        if (specialCell.mineEffect != null)
        {
            int xPos = specialCell.X;
            int yPos = specialCell.Y;

            for (int j = yPos - 1; j <= yPos + 1; j++)
            {
                if (j >= 0 && j <= BoardArr.GetUpperBound(1))
                {
                    for (int i = xPos - 1; i <= xPos + 1; i++)
                    {
                        if (i >= 0 && i <= BoardArr.GetUpperBound(0))
                        {
                            Cell checkCell = BoardArr[i, j];
                            // A mine captures only regular cells and the player. Stones and
                            // torches are not captured.
                            if (checkCell && checkCell.IsRegularType())
                            {
                                if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                                {
                                    checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                                    selectedSpecial.Add(checkCell);

                                    // Cells destroyed by a mine give no points.
                                    checkCell.canAddPoints = false;

                                    if (checkCell.GetSpecialType() != Cell.SPECIALTYPE.NONE || checkCell.mineEffect != null)
                                    {
                                        if (checkCell.powerEffect != null)
                                        {
                                            RecursiveSelectSpecial(checkCell, checkCell.powerEffect.specialType, checkCell.powerEffect.damageType);
                                        }
                                        else
                                        {
                                            RecursiveSelectSpecial(checkCell, Cell.SPECIALTYPE.NONE, DamageType.None);
                                        }
                                    }
                                }
                            }
                            else if (checkCell && checkCell.Type == Cell.TYPE.T_PLAYER)
                            {
                                // The player takes the mine's damage before the duplicate check,
                                // so the hit applies even when the player cell is already in the
                                // chain.
                                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, specialCell.mineEffect.damage, 0, 0, 0);

                                if (!selectedCells.Contains(checkCell) && !selectedSpecial.Contains(checkCell))
                                {
                                    checkCell.addedBySpecial = new SpecialInfo(forceSpecial, damageType);
                                    selectedSpecial.Add(checkCell);

                                    if (checkCell.GetSpecialType() != Cell.SPECIALTYPE.NONE || checkCell.mineEffect != null)
                                    {
                                        if (checkCell.powerEffect != null)
                                        {
                                            RecursiveSelectSpecial(checkCell, checkCell.powerEffect.specialType, checkCell.powerEffect.damageType);
                                        }
                                        else
                                        {
                                            RecursiveSelectSpecial(checkCell, Cell.SPECIALTYPE.NONE, DamageType.None);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The explosion particle and bomb sound play once for the mine, after its neighbours
            // are gathered.
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Mine_Explode, specialCell.transform.position, -1f);
            MonoBehaviourSingleton<SndManager>.Instance.PlayBomb();
        }
    }

    /// <summary>
    /// Stops the player's movement at stopCell, snaps the player there and keeps only the chain up
    /// to and including that cell. It also clears every pending attack, special and bonus state, so
    /// nothing beyond the trap resolves. A null or destroyed stopCell does nothing.
    /// </summary>
    private void ForceStopMoveTrap(Cell stopCell)
    {
        if (stopCell)
        {
            // This relies on the CellMove component that movePlayer added to the player.
            CellMove cellMove = playerCell.GetComponent<CellMove>();
            cellMove.StopForce();
            playerCell.transform.position = stopCell.transform.position;

            // The follow coordinates become the trap cell, so later logic treats it as the
            // player's position.
            playerFallowX = stopCell.X;
            playerFallowY = stopCell.Y;

            centerCameraAction(playerCell.transform.position, 1f);
 
            //Снимаем выделения со всех клеток до stopCell
            for (int i = selectedCells.Count - 1; i >= 0; i--)
            {
                // The loop walks back from the end of the chain. For example, [P, A, T, C, D]
                // stopped at T becomes [P, A, T], with C and D deselected. If stopCell is not in
                // the chain, the whole chain is cleared.
                Cell c = selectedCells[i];
                if (c == stopCell)
                {
                    break;
                }
                // Null or destroyed entries are still removed but are not deselected.
                if (c)
                {
                    c.Select(false);
                }
                selectedCells.RemoveAt(i);
            }

            // The pending attack target is deselected and then forgotten.
            if (enemyToAttackCell)
            {
                enemyToAttackCell.Select(false);
            }
            enemyToAttackCell = null;
            // Special damage and the special types queued for the end of the move are reset, so
            // the cut chain creates or fires nothing.
            specialDamageType.type = DamageType.None;
            specialDamageType.value = 0;
            specialTypeAtEnd = Cell.SPECIALTYPE.NONE;
            specialTypeToAdd = Cell.SPECIALTYPE.NONE;
            selectedEnemies.Clear();
            selectedSpecial.Clear();
            createSpecialCells.Clear();
            // The player panel is refreshed and the bonus damage display is hidden to match the
            // cleared state.
            MonoBehaviourSingleton<PlayerLogic>.Instance.UpdateContainerPlayer();
            MonoBehaviourSingleton<GameLogic>.Instance.bonusDmgElem.Hide();

            Helpers.Log("ForceStopMoveTrap " + stopCell, Color.red);
        }
    }

    /// <summary>
    /// Sends the player along the chain, from its T_PLAYER entry to the last cell, by adding a
    /// CellMove with those positions as waypoints. An empty chain does nothing.
    /// </summary>
    private void movePlayer()
    {
        if (selectedCells.Count <= 0)
        {
            return;
        }
        // The follow coordinates are set to the destination right away, before the movement plays.
        playerFallowX = selectedCells[selectedCells.Count - 1].X;
        playerFallowY = selectedCells[selectedCells.Count - 1].Y;
        List<Vector3> movementTarget = new List<Vector3>();
        // If no cell in the chain is the player, start stays 0 and the whole chain becomes the
        // path.
        int start = 0;
        for (int i = 0; i < selectedCells.Count; i++)
        {
            if (selectedCells[i].Type == Cell.TYPE.T_PLAYER)
            {
                start = i;
                break;
            }
        }

        for (int i = start; i < selectedCells.Count; i++)
        {
            movementTarget.Add(selectedCells[i].transform.position);
        }
        // A new CellMove is added on each call. ForceStopMoveTrap finds it later with
        // GetComponent.
        CellMove cellMove = playerCell.gameObject.AddComponent<CellMove>();
        cellMove.Init(movementTarget, Declarations.PLAYER_SPD, playerCell.footSteps.transform);
        // Camera centring, and the isPlayerMoving flag, apply only when the centre-camera setting
        // is on. The camera is then centred when the move ends.
        if (MonoBehaviourSingleton<MainGUI>.Instance.settingsContainer.GetCenterCam())
        {
            isPlayerMoving = true;
            cellMove.OnEndMoveAction += centerCameraAction;
        }
        // The first waypoint is the player's own cell, so the step count is waypoints - 1. For
        // example, 4 waypoints record 3 steps, and a single waypoint records nothing.
        if (movementTarget.Count > 1)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.GameStatisticUpdate(GameStatsType.StepsCount, movementTarget.Count - 1, false);
        }
    }

    /// <summary>
    /// A cell may join the chain when it is not already in it, passes conditionType, and lies
    /// within one step of the last chain cell on each axis, diagonals included. Active skills are
    /// notified only when the cell is accepted.
    /// </summary>
    private bool connectCondition(Cell hitCell)
    {
        // With an empty chain both gaps stay 0, so the adjacency test passes.
        int subX = 0;
        int subY = 0;
        if (selectedCells.Count > 0)
        {
            Cell selCell = selectedCells[selectedCells.Count - 1];

            subX = Mathf.Abs(hitCell.X - selCell.X);
            subY = Mathf.Abs(hitCell.Y - selCell.Y);
            if (hitCell.Type == Cell.TYPE.T_ENEMY)
            {
                EnemyBeh enemy = hitCell.enemyBeh;
                if (enemy)
                {
                    // For an enemy, the gap comes from the enemy's GetDistanceTo and not from the
                    // hit cell's coordinates. Casting to int drops any fraction.
                    Vector2 distTo = enemy.GetDistanceTo(selCell.X, selCell.Y);
                    subX = (int)distTo.x;
                    subY = (int)distTo.y;
                }
                if (enemy && selCell.Type == Cell.TYPE.T_ENEMY)
                {
                    // When both cells are enemies and the hit enemy's preset id is 75 or 10, the
                    // gap is taken from enemy.cell and each axis gap above 1 is reduced by one.
                    // For example, a gap of 2 becomes 1 and is accepted, while a gap of 3 becomes
                    // 2 and is rejected.
                    if (enemy.enemyPreset.id == 75 || enemy.enemyPreset.id == 10)
                    {
                        subX = Mathf.Abs(enemy.cell.X - selCell.X);
                        subY = Mathf.Abs(enemy.cell.Y - selCell.Y);
                        if (subX > 1)
                        {
                            subX--;
                        }
                        if (subY > 1)
                        {
                            subY--;
                        }
                    }
                }
            }
        }

        if (!selectedCells.Contains(hitCell) && conditionType(hitCell) && subX <= 1 && subY <= 1)
        {
            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                playerSkillsInUse[i].OnConnectCondition(hitCell);
            }
            return true;
        }
       
        return false;
    }

    /// <summary>
    /// Has two rule sets, chosen by whether the chain's first cell is an extra type. A non-empty
    /// chain is needed because selectedCells[0] is read at once. In the extra mode, the first step
    /// is judged by the hit cell alone. Later steps are refused after a cell that ends a chain,
    /// allowed for special targets, and otherwise must match the type of the first step.
    /// </summary>
    private bool conditionType(Cell hitCell)
    {
        if (selectedCells[0].IsExtraType())
        {
            Cell prevCell = selectedCells[selectedCells.Count - 1];
            int count = selectedCells.Count;

            // Only the start cell is selected, so the hit cell is judged on its own.
            if (count == 1)
            {
                // A door can be entered only while the player holds a key.
                if (hitCell.Type == Cell.TYPE.T_DOOR && MonoBehaviourSingleton<PlayerLogic>.Instance.HasKey)
                {
                    return true;
                }
                else if (hitCell.Type == Cell.TYPE.T_DOOR && !MonoBehaviourSingleton<PlayerLogic>.Instance.HasKey)
                {
                    return false;
                }

                if (hitCell.Type == Cell.TYPE.T_CHEST)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_GENERATOR)
                {
                    return false;
                }
                if (hitCell.Type == Cell.TYPE.T_DIAMOND)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_NOTE)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_STONE_BOMB)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_ENEMY)
                {
                    return true;
                }
                if (hitCell.stoneEffect != null)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_LEVER)
                {
                    // A lever is selectable only while the gate manager reports it open.
                    return gatemanager.IsLeverOpen(hitCell);
                }
                if (hitCell.Type == Cell.TYPE.T_TORCH)
                {
                    // A torch can be chosen only while it is not yet lit.
                    return !torchManager.FindTorch(hitCell).IsFired();
                }
                if (hitCell.webEffect != null)
                {
                    return true;
                }
                if (hitCell.blokEffect != null)
                {
                    return true;
                }
                if (hitCell.wallEffect != null)
                {
                    return false;
                }
                if (hitCell.Type == Cell.TYPE.T_METAL_LOCK)
                {
                    return lockManager.CanSelect();
                }
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_GREEN && diabloManager.GreenActive)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_RED && diabloManager.RedActive)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_BLUE && diabloManager.BlueActive)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_YELLOW && diabloManager.YellowActive)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_DEAD_MAN)
                {
                    return false;
                }
                // Any other cell, including regular ones, is accepted as the first step. That
                // first step then sets the type later steps must match.
                return true;
            }
            else
            {
                // After these cell types the chain cannot go on, so every continuation is refused.
                if (prevCell.Type == Cell.TYPE.T_DOOR)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_CHEST)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_TELEPORT)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_METAL_LOCK)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_GENERATOR)
                {
                    return false;
                }
                if (prevCell.stoneEffect != null)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_LEVER)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_DIAMOND)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_NOTE)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_TORCH)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_STONE_BOMB)
                {
                    return false;
                }
                // After an enemy, only another enemy can follow.
                if (prevCell.Type == Cell.TYPE.T_ENEMY && hitCell.Type == Cell.TYPE.T_ENEMY)
                {
                    return true;
                }
                else if (prevCell.Type == Cell.TYPE.T_ENEMY)
                {
                    return false;
                }
                if (prevCell.webEffect != null)
                {
                    return false;
                }
                if (prevCell.blokEffect != null)
                {
                    return false;
                }
                if (prevCell.wallEffect != null)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_ORB_BROKEN_GREEN)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_ORB_BROKEN_RED)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_ORB_BROKEN_BLUE)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_ORB_BROKEN_YELLOW)
                {
                    return false;
                }
                if (prevCell.Type == Cell.TYPE.T_DEAD_MAN)
                {
                    return false;
                }
                // Active broken orbs are accepted here. Inactive ones fall through and are
                // rejected by the checks after the skill hooks.
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_GREEN && diabloManager.GreenActive)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_RED && diabloManager.RedActive)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_BLUE && diabloManager.BlueActive)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_YELLOW && diabloManager.YellowActive)
                {
                    return true;
                }
                // Unlike the first step, a door without a key is not refused here. It falls
                // through to the type match below.
                if (hitCell.Type == Cell.TYPE.T_DOOR && MonoBehaviourSingleton<PlayerLogic>.Instance.HasKey)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_CHEST)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_GENERATOR)
                {
                    return false;
                }
                if (hitCell.Type == Cell.TYPE.T_DEAD_MAN)
                {
                    return false;
                }
                if (hitCell.Type == Cell.TYPE.T_DIAMOND)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_STONE_BOMB)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_NOTE)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_TORCH)
                {
                    return !torchManager.FindTorch(hitCell).IsFired();
                }

                if (hitCell.Type == Cell.TYPE.T_ENEMY)
                {
                    return true;
                }
                if (hitCell.stoneEffect != null)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_TELEPORT)
                {
                    return true;
                }
                if (hitCell.Type == Cell.TYPE.T_LEVER)
                {
                    return gatemanager.IsLeverOpen(hitCell);
                }
                if (hitCell.Type == Cell.TYPE.T_METAL_LOCK)
                {
                    return lockManager.CanSelect();
                }
                if (hitCell.wallEffect != null)
                {
                    return false;
                }

                // selectedCells[1] is the first step after the start, and every later cell must
                // share its type. For example, a chain start, red, red touching blue gives false
                // unless a skill overrides it.
                bool condition = selectedCells[1].Type == hitCell.Type;

                // Each active skill receives the current result and may change it. Skills run in
                // list order, so the last one has the final word.
                for (int i = 0; i < playerSkillsInUse.Count; i++)
                {
                    condition = playerSkillsInUse[i].OnCheckConnectCondition(hitCell, condition);
                }

                // Even when a skill allows the cell, a broken orb whose colour is inactive is
                // still refused.
                if (condition)
                {
                    if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_GREEN && !diabloManager.GreenActive)
                    {
                        condition = false;
                    }
                    if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_RED && !diabloManager.RedActive)
                    {
                        condition = false;
                    }
                    if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_BLUE && !diabloManager.BlueActive)
                    {
                        condition = false;
                    }
                    if (hitCell.Type == Cell.TYPE.T_ORB_BROKEN_YELLOW && !diabloManager.YellowActive)
                    {
                        condition = false;
                    }
                }

                return condition;
            }
        }
        else // обычный тип
        {
            // In an ordinary chain the player cell can always be connected, and any other cell
            // must match selectedType.
            if (hitCell.Type == Cell.TYPE.T_PLAYER)
            {
                return true;
            }
            return (selectedType == hitCell.Type);
        }
    }

    /// <summary>
    /// Touching the second-to-last cell steps the chain back by one. For example, in [A, B, C]
    /// touching B returns true and touching A returns false. A chain of one cell cannot step back.
    /// Skills are notified before true is returned, while the chain is still unchanged.
    /// </summary>
    private bool disconnectCondition(Cell hitCell)
    {
        if (selectedCells.Count > 1 && selectedCells.Contains(hitCell) && selectedCells[selectedCells.Count - 2] == hitCell)
        {
            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                playerSkillsInUse[i].OnDisconnectCondition(hitCell, selectedCells);
            }
            return true;
        }
        return false;
    }
}
