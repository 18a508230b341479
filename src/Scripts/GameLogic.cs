/*
 * Builds the board's background tiles and decorations, and turns touch input on board cells into a
 * selection chain that ends in a move, an attack or a queued special cell. Input is expected in
 * the order InputCellsBegan, InputCellsMoved (repeated), InputCellsEnded, which then calls
 * InputCellsEnded2. These share state through fields such as State, selectedCells, onEnemy,
 * torchBehHit, specialTypeToAdd, specialDamageType and playerCell. A chain only starts from the
 * player's cell and moves State from ST_DONOTHING to ST_SELECTING. A tap that does not start a
 * chain can still attack an enemy or torch when input ends.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GameLogic : MonoBehaviourSingleton<GameLogic> {
    void CreateDecorations()
    {
        // DecorationsSO is loaded from Resources once and kept in the field, so later calls reuse
        // it.
        if (decorationsSO == null)
        {
            decorationsSO = Resources.Load<DecorationsSO>("DecorationsSO");
        }

        List<DecorationInfo> decors = levelInfo.decorationInfos;
        for (int i = 0; i < decors.Count; i++)
        {
            DecorationInfo decorInfo = decors[i];
            // A decoration whose enviroType is E_NONE passes E_NONE itself; any other value is
            // replaced by mainEnvironment. A null prefab result skips that decoration.
            DecorationElem prefab = decorationsSO.GetDecorPrefab(decorInfo.id, (decorInfo.enviroType == Cell.ENVIROTYPE.E_NONE ? decorInfo.enviroType : mainEnvironment));
            if (prefab != null)
            {
                // Parenting to BoardAnchor comes first, so the scale and position set below are
                // relative to the board.
                DecorationElem elem = Instantiate(prefab) as DecorationElem;
                elem.transform.parent = BoardAnchor;
                elem.Initialize(decorInfo);
                // Runs after Initialize and rescales whatever scale is present then; for example,
                // a local scale of 1 becomes about 1.54.
                elem.transform.localScale = elem.transform.localScale / 0.65f;
                // The current localPosition is read as a board-unit offset: it is multiplied by
                // WIDTH_CELL and added to the world position of board cell (0,0).
                elem.transform.localPosition = Helpers.BoardToWorldPos(new Vector2(0, 0)) + elem.transform.localPosition * Declarations.WIDTH_CELL;
                elem.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Walls and holes get no background; every other cell gets one background tile using the main
    /// environment's regular-cell sprite.
    /// </summary>
    void createBoard() {
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				if (BoardArr[x,y].Type == Cell.TYPE.T_WALL || BoardArr[x,y].Type == Cell.TYPE.T_HOLE)
					continue;
				GameObject BackPuf = (GameObject) Instantiate(CellBg);
                Sprite sprite = enviroSprManager.GetSprite(mainEnvironment, Cell.TYPE.T_REGULAR);
                BackPuf.GetComponent<SpriteRenderer>().sprite = sprite;
				BackPuf.name = x.ToString()+y.ToString();
                BackPuf.transform.parent = BoardAnchor;
				// x runs right and y runs down, so cell (2,3) is placed at FIELD_ANCHOR +
				// (2·WIDTH_CELL, −3·WIDTH_CELL, 0).
				BackPuf.transform.position = FIELD_ANCHOR + new Vector3(x * Declarations.WIDTH_CELL, -y * Declarations.WIDTH_CELL, 0);
				BoardPreviewArr[x,y] = BackPuf.GetComponent<CellPreview>();
				BoardPreviewArr[x,y].Clear();
                // BoardTailArr is only appended to here, one renderer per tile created.
                BoardTailArr.Add(BackPuf.GetComponent<SpriteRenderer>());
			}
		}
		// The tiled texture is centred on the midpoint between the first and last corner cells,
		// with a fixed size of 200×200.
		Vector3 centerPos = (getCell(0, 0).transform.position + getCell(width - 1, height - 1).transform.position) / 2f;
		TileSpriteTexture.Instance.SetParams(centerPos, new Vector3(200, 200, 1), mainEnvironment);
	}

	/// <summary>
	/// Starts a touch. It does nothing in preview mode, or in an online game when it is not this
	/// player's turn.
	/// </summary>
	public void InputCellsBegan(GameObject HitCell) {
		if (InPreviewMode)
			return;
		if (IsOnlineGame() && !IsMyTurn())
			return;
		
		MonoBehaviourSingleton<PowerIndicator>.Instance.HidePower();

		bool canSelectRegular = false;
		// Tap targets from an earlier touch are cleared before the enemy-stats check below, so
		// they are reset even when that panel swallows the input.
		onEnemyTimer = 0f;
		onEnemy = null;
        torchBehHit = null;
        stoneBombBehSelected = null;

        if (MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.IsOpen()) {
			return;
		}

        // Every skill whose result is 1 is told about the hit. If any of them is not passive, the
        // touch is consumed and nothing else happens.
        bool passiveSkillsIgnoreAllElements = false;
        for (int i = 0; i < playerSkillsInUse.Count; i++)
        {
            if (playerSkillsInUse[i].result == 1)
            {
                if (!playerSkillsInUse[i].isPassive)
                    passiveSkillsIgnoreAllElements = true;
                playerSkillsInUse[i].OnHitCell(HitCell.GetComponent<Cell>());
            }
        }

        if (passiveSkillsIgnoreAllElements)
            return;

        // onEnemy and cellMetal are recorded here so that InputCellsEnded can tell a tap on an
        // enemy, torch or metal lock apart.
        onHitCell = HitCell;
        if (HitCell != null)
        {
            onEnemy = HitCell.GetComponent<EnemyBeh>();
            Cell hitCell = HitCell.GetComponent<Cell>();
            if (hitCell != null && hitCell.Type == Cell.TYPE.T_METAL_LOCK)
            {
                cellMetal = hitCell;
            }
        }

		// When idle, only a touch on the player's cell starts a chain. Any other touch returns
		// with State unchanged, leaving onEnemy and torchBehHit set for a possible tap attack in
		// InputCellsEnded.
		if (State == STATE.ST_DONOTHING) {
			Cell cell = HitCell.GetComponent<Cell>();
			torchBehHit = torchManager.FindTorch(cell);
            selectedCells.Clear();
            selectedEnemies.Clear();
            selectedSpecial.Clear();

            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                playerSkillsInUse[i].OnInputBegin(cell);
            }

			if (cell != null && cell.Type == Cell.TYPE.T_PLAYER) {
				canSelectRegular = true;
			}

            if (canSelectRegular)
                State = STATE.ST_SELECTING;
            else
                return;

			if (cell != null)
            {
				// The player's cell is always the first entry in selectedCells. Later code relies
				// on this when it removes trailing target cells.
				selectedType = cell.Type;

                cell.Select(true);
                selectedCells.Add(cell);
                MonoBehaviourSingleton<SelectLine>.Instance.StartSelect(cell.transform.position);
			}
		} else if (State == STATE.ST_MAGIC_WORKING)
        {
            if (currentMagicSkill && currentMagicSkill.isActive && currentMagicSkill.IsWorking())
            {
                currentMagicSkill.OnHitCell(HitCell.GetComponent<Cell>());
            }

            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                playerSkillsInUse[i].OnHitCell(HitCell.GetComponent<Cell>());
            }
        }
	}

    
    /// <summary>
    /// Only grows or shrinks a chain while State is ST_SELECTING. Non-cell objects and holes are
    /// ignored.
    /// </summary>
    public void InputCellsMoved(GameObject HitCell)
    {
		if (InPreviewMode)
			return;
		if (State == STATE.ST_SELECTING)
        {
			Cell cell = HitCell.GetComponent<Cell>();
            if (cell == null || cell.Type == Cell.TYPE.T_HOLE)
                return;

			// connectCondition is tried first. On a disconnect, the last chain cell is removed
			// (not necessarily the touched one), which lets the player backtrack one step at a
			// time.
			if (connectCondition(cell))
            {
				cell.Select(true);
				selectedCells.Add(cell);
                MonoBehaviourSingleton<SelectLine>.Instance.Refresh(true, selectedCells);

                InputCellsMoved_SpecialProcess(cell);
            } else if (disconnectCondition(cell))
            {
                Cell hitCell = selectedCells[selectedCells.Count - 1];
                hitCell.Select(false);
                selectedCells.RemoveAt(selectedCells.Count - 1);
                MonoBehaviourSingleton<SelectLine>.Instance.Refresh(false, selectedCells);

                InputCellsMoved_SpecialProcess(cell);
            }
        }
    }

    /// <summary>
    /// Recomputes the special-cell preview after each change to the chain and shares the result
    /// through specialTypeToAdd and specialDamageType.
    /// </summary>
    void InputCellsMoved_SpecialProcess(Cell hitCell)
    {
        // Only regular cells without freeze or stone effects count. If any of them has a negative
        // effect, the whole list is emptied, so no special type or damage is shown.
        List<Cell> selectedRegularCells = selectedCells.FindAll(c => c.IsRegularType() && c.freezeEffect == null && c.stoneEffect == null);
        if (selectedRegularCells.Count > 0)
        {
            if (selectedRegularCells.Find(c => c.negativeEffect != null) != null)
            {
                selectedRegularCells.Clear();
            }
        }

        Cell.SPECIALTYPE currentSpecialType = GetNewSpecialTypeFromCellsCount(selectedRegularCells);
        if (currentSpecialType != Cell.SPECIALTYPE.NONE)
        {
            DamageTypeInfo newDamageType = GetDamageTypeFromCells(selectedRegularCells);
            specialDamageType = newDamageType;
            // Uses index Count − 2, so it relies on a non-NONE special type implying at least two
            // counted cells. The indicator sits on the second-to-last counted cell.
            MonoBehaviourSingleton<PowerIndicator>.Instance.ShowPower(currentSpecialType, newDamageType.type, selectedRegularCells[selectedRegularCells.Count - 2].transform.position);
        }
        else
        {
            // The damage info is reset field by field when the chain no longer earns a special
            // cell.
            specialDamageType.type = DamageType.None;
            specialDamageType.value = 0;
            MonoBehaviourSingleton<PowerIndicator>.Instance.HidePower();
        }

        // specialTypeToAdd is what InputCellsEnded2 later packs into createSpecialCells.
        specialTypeToAdd = currentSpecialType;
        specialDmgTypeToAdd = GetDamageTypeFromCells(selectedRegularCells).type;

        // Collects the chain's own special damage plus each skill's selected damages. Skills get
        // OnConnectSuccess on both the connect and disconnect paths.
        List<DamageTypeInfo> bonusDamagesToShow = new List<DamageTypeInfo>();
        DamageTypeInfo primaryDmg = GetSpecialDamageTypeFromCells(selectedRegularCells);
        if (primaryDmg.type != DamageType.None)
        {
            bonusDamagesToShow.Add(primaryDmg);
        }

        for (int i = 0; i < playerSkillsInUse.Count; i++)
        {
            playerSkillsInUse[i].OnConnectSuccess(hitCell, selectedCells);
            List<DamageTypeInfo> bonusSelected = playerSkillsInUse[i].GetSelectedDamages();
            if (bonusSelected != null)
            {
                for (int j = 0; j < bonusSelected.Count; j++)
                {
                    bonusDamagesToShow.Add(bonusSelected[j]);
                }
            }
        }

        for (int i = 0; i < magicManager.skillButtons.Count; i++)
            magicManager.skillButtons[i].UpdateWeaponSkill();


        // The bonus-damage popup appears only when the touched cell is an enemy and there is
        // something to list. Its width comes from the enemy's size.x.
        if (hitCell.Type == Cell.TYPE.T_ENEMY && bonusDamagesToShow.Count > 0)
        {
            EnemyBeh enemyBeh = hitCell.enemyBeh;
            MonoBehaviourSingleton<GameLogic>.Instance.bonusDmgElem.Show(bonusDamagesToShow, hitCell.transform.position, (int)enemyBeh.size.x);
        } else
        {
            MonoBehaviourSingleton<GameLogic>.Instance.bonusDmgElem.Hide();
        }
    }

	/// <summary>
	/// Ends a touch. It first resolves a tap on an enemy or torch, then finishes any chain. Nothing
	/// happens in preview mode or after an online turn has timed out.
	/// </summary>
	public void InputCellsEnded()
    {
		if (InPreviewMode)
			return;
		if (IsOnlineGame() && networkGame.IsTimesUp())
			return;
		
		onHitCell = null;
		MonoBehaviourSingleton<PowerIndicator>.Instance.HidePower();
		onEnemyTimer = 0f;
		if (!MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.IsOpen())
        {
            // A tap attack needs: an enemy under the finger, no chain started, no skill used, and
            // a squared touch movement of at most 50. In an online game, the turn is started
            // before the attack.
            if (onEnemy != null && State == STATE.ST_DONOTHING && !wasSkillUsed && MonoBehaviourSingleton<InputController>.Instance.GetDeltaSqrTouch() <= 50) {
                if (!MonoBehaviourSingleton<PlayerLogic>.Instance.IsMagicInUse() && !onEnemy.IsDeath()) {
                    if (IsOnlineGame()) {
                        networkGame.StartTurn();
                    }
                    bool canProcess = MonoBehaviourSingleton<PlayerLogic>.Instance.AttackEnemy(onEnemy);
                    if (canProcess) {
                        // After a successful attack, State becomes ST_BLOWING if the attack has
                        // already finished, otherwise ST_PLAYER_ATTACKING. A refused attack plays
                        // the error sound.
                        if (MonoBehaviourSingleton<PlayerLogic>.Instance.IsAttackingOver)
                            State = STATE.ST_BLOWING;
                        else
                            State = STATE.ST_PLAYER_ATTACKING;
                    } else {
                        MonoBehaviourSingleton<SndManager>.Instance.PlayError();
                    }
                }
            } else if (!cellMetal && torchBehHit && State == STATE.ST_DONOTHING && !wasSkillUsed && MonoBehaviourSingleton<InputController>.Instance.GetDeltaSqrTouch() <= 50) {
                torchBehSelected = null;
                if (!torchBehHit.IsFired()) {
                    bool canProcess = MonoBehaviourSingleton<PlayerLogic>.Instance.AttackTorch(torchBehHit, true);
                    if (canProcess) {
                        if (MonoBehaviourSingleton<PlayerLogic>.Instance.IsAttackingOver)
                            State = STATE.ST_BLOWING;
                        else
                            State = STATE.ST_PLAYER_ATTACKING;
                    } else {
                        MonoBehaviourSingleton<SndManager>.Instance.PlayError();
                    }
                }
            }
        }
		

		// These tap fields are cleared on every path, so the next touch starts fresh.
		torchBehHit = null;
		onEnemy = null;
		wasSkillUsed = false;
        onEnemyTimer = 0f;

        // Outside a chain, playerCell is filled from PlayerLogic. Inside a chain, it is cleared
        // below and set again by InputCellsEnded2.
        if (playerCell == null)
            playerCell = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;

        if (State != STATE.ST_SELECTING)
			return;
        for (int i = 0; i < playerSkillsInUse.Count; i++)
        {
            playerSkillsInUse[i].OnSelectingEnded(selectedCells);
        }

        enemyToAttackCell = null;
        playerCell = null;
        bool showOpenChestPopup = true;
        // Handles a chain ending on a chest. A negative slot id means the backpack has no free
        // chest slot.
        if (selectedCells.Count >= 2 && selectedCells[selectedCells.Count-1].Type == Cell.TYPE.T_CHEST) {
			chestQuestion = -1;
			chestId = selectedCells[selectedCells.Count-1].customId;
			chestPlace.x = selectedCells[selectedCells.Count-1].X;
			chestPlace.y = selectedCells[selectedCells.Count-1].Y;
            int freeSlot = backpackLogic.GetBackbackFreeSlotId_Chest();
            // If there is no free slot and the chain has three or more cells, the chest is dropped
            // and the move goes to the cell before it. With only player plus chest, the board
            // popup opens and canMove is false, so InputCellsEnded2 cancels the chain.
            if (selectedCells.Count >= 3) {
				if (freeSlot <= -1) {
					chestQuestion = 0;
					selectedCells.RemoveAt(selectedCells.Count-1);
				}
			} else {
				if (freeSlot <= -1) {
					chestQuestion = 0;

					MonoBehaviourSingleton<Holder>.Instance.openChestPopup.wasOpenedFromBoard = true;
					MonoBehaviourSingleton<Holder>.Instance.openChestPopup.OpenPupupBoard(chestId);
					showOpenChestPopup = false;
				}
			}
		}
		InputCellsEnded2(showOpenChestPopup);
	}

	/// <summary>
	/// Either commits the chain (two or more cells, canMove true, and not vetoed by
	/// customCheckInputEnded) and sets State to ST_BLOWING, or cancels it. Both paths clear the
	/// select line and call movePlayer.
	/// </summary>
	public void InputCellsEnded2(bool canMove) {
		if (selectedCells.Count >= 2 && canMove) {
            if (customCheckInputEnded == null || customCheckInputEnded())
            {
                int discount = 0;
                if (MonoBehaviourSingleton<PlayerLogic>.Instance.specialDiscount != null)
                {
                    discount += MonoBehaviourSingleton<PlayerLogic>.Instance.specialDiscount.GetDiscount();
                }

                // The length needed for a special cell drops with the discount. With no discount,
                // a chain needs 6 or more cells; with a discount of 1, it needs 5 or more.
                if (selectedCells.Count > 5 - discount)
                {
                    // The block below runs only when no selected cell has a negative effect.
                    if (selectedCells.Find(c => c.negativeEffect) == false)
                    {
                        // Scans back to the last regular cell; if none is found, pos ends at 0.
                        // The special cell goes one step before that cell, or two steps if pos
                        // ended on an unusable cell. For example, in the chain P,R1…R6, pos goes 6
                        // to 5, so R5 is chosen.
                        int pos = selectedCells.Count - 1;
                        for (int i = (selectedCells.Count - 1); i >= 0; i--)
                        {
                            pos = i;
                            if (selectedCells[pos].IsRegularType())
                                break;
                        }
                        if (!selectedCells[pos].IsRegularType() || selectedCells[pos].freezeEffect != null || selectedCells[pos].stoneEffect != null)
                        {
                            pos -= 2;
                        }
                        else
                        {
                            pos--;
                        }
                        Cell toRemoveCell = null;
                        // pos can go negative after stepping back, so it is bounds-checked before
                        // use.
                        if (pos >= 0 && pos < selectedCells.Count)
                        {
                            toRemoveCell = selectedCells[pos];
                            // If the chosen cell is unusable, an earlier regular cell that passes
                            // the check below replaces it.
                            if (!toRemoveCell.IsRegularType() || toRemoveCell.freezeEffect != null || toRemoveCell.negativeEffect != null || toRemoveCell.stoneEffect != null)
                            {
                                for (int i = pos - 1; i >= 0; i--)
                                {
                                    if (selectedCells[i].IsRegularType())
                                    {
                                        if (selectedCells[i].freezeEffect == null || toRemoveCell.negativeEffect == null || toRemoveCell.freezeEffect == null)
                                        {
                                            toRemoveCell = selectedCells[i];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Every effect is checked again here, so an unsuitable pick queues
                        // nothing. The queued Vector3 packs X and Y with the special type cast
                        // into z.
                        if (toRemoveCell != null && toRemoveCell.IsRegularType() && toRemoveCell.freezeEffect == null && toRemoveCell.negativeEffect == null && toRemoveCell.stoneEffect == null)
                        {
                            Vector3 newCreateSpecialCell = new Vector3(toRemoveCell.X, toRemoveCell.Y, (int)specialTypeToAdd);
                            createSpecialCells.Add(newCreateSpecialCell);
                        }
                        specialDamageType = GetDamageTypeFromCells(selectedCells.FindAll(c => c.freezeEffect == null && c.negativeEffect == null && c.stoneEffect == null));
                    }
                }


                // Scans the whole chain backward and removes every enemy cell, not only trailing
                // ones. enemyToAttackCell ends up as the earliest enemy, and selectedEnemies lists
                // the enemies last to first.
                selectedEnemies.Clear();
                if (selectedCells[selectedCells.Count - 1].Type == Cell.TYPE.T_ENEMY)
                {
                    for (int i = selectedCells.Count - 1; i >= 0; i--)
                    {
                        if (selectedCells[i].Type == Cell.TYPE.T_ENEMY)
                        {
                            enemyToAttackCell = selectedCells[i];
                            selectedCells.RemoveAt(i);
                            enemyToAttackCell.Select(false);
                            Debug.Log("enemyToAttackCell " + enemyToAttackCell);

                            selectedEnemies.Add(enemyToAttackCell.enemyBeh);
                        }
                    }
                }

                // Only the chain's new last cell is checked. At most one lever, lock, torch,
                // stone-effect cell or stone bomb is taken off and handed to its manager. The
                // player's cell at index 0 keeps the list non-empty.
                if (selectedCells[selectedCells.Count - 1].Type == Cell.TYPE.T_LEVER)
                {
                    gatemanager.LeverToOpen = selectedCells[selectedCells.Count - 1]; // for GateManager
                    selectedCells[selectedCells.Count - 1].Select(false);
                    selectedCells.RemoveAt(selectedCells.Count - 1);
                }
                else if (selectedCells[selectedCells.Count - 1].Type == Cell.TYPE.T_METAL_LOCK)
                {
                    lockManager.SelectedCell(selectedCells[selectedCells.Count - 1]); // for LockManager
                    selectedCells[selectedCells.Count - 1].Select(false);
                    selectedCells.RemoveAt(selectedCells.Count - 1);
                }
                else if (selectedCells[selectedCells.Count - 1].Type == Cell.TYPE.T_TORCH)
                {
                    Cell torchCell = selectedCells[selectedCells.Count - 1];
                    selectedCells[selectedCells.Count - 1].Select(false);
                    selectedCells.RemoveAt(selectedCells.Count - 1);

                    torchBehSelected = torchManager.FindTorch(torchCell);
                }
                else if (selectedCells[selectedCells.Count - 1].stoneEffect != null)
                {
                    Cell toRemoveCell = selectedCells[selectedCells.Count - 1];
                    stoneEffectSelected = toRemoveCell.stoneEffect;
                    selectedCells[selectedCells.Count - 1].Select(false);
                    selectedCells.RemoveAt(selectedCells.Count - 1);
                }
                else if (selectedCells[selectedCells.Count - 1].Type == Cell.TYPE.T_STONE_BOMB)
                {
                    Cell toRemoveCell = selectedCells[selectedCells.Count - 1];
                    stoneBombBehSelected = stoneBombManager.FindStoneBombBeh(toRemoveCell);
                    selectedCells[selectedCells.Count - 1].Select(false);
                    selectedCells.RemoveAt(selectedCells.Count - 1);
                }

                blowCnt = 0;
                State = STATE.ST_BLOWING;
                // The stacked special type and damage type are taken from the chain after all
                // target cells have been removed.
                Cell.SPECIALTYPE specialLastType = GetExistingStackedSpecialTypeFromCellList(selectedCells);

                specialTypeAtEnd = specialLastType;
                specialDamageType = GetDamageTypeFromCells(selectedCells);

                // The player's cell is taken from the chain if it is still there, otherwise from
                // PlayerLogic, and is deselected in both cases.
                for (int i = 0; i < selectedCells.Count; i++)
                {
                    if (selectedCells[i].Type == Cell.TYPE.T_PLAYER)
                    {
                        playerCell = selectedCells[i];
                        playerCell.Select(false);
                    }
                }
                if (playerCell == null)
                {
                    playerCell = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;
                    playerCell.Select(false);
                }
            } else
            {
                // Vetoed by customCheckInputEnded: every cell is deselected, the chain is dropped,
                // and skills are told the selection failed.
                for (int i = 0; i < selectedCells.Count; i++)
                {
                    selectedCells[i].Select(false);
                }
                selectedCells.Clear();
                State = STATE.ST_DONOTHING;
                for (int i = 0; i < playerSkillsInUse.Count; i++)
                {
                    playerSkillsInUse[i].OnSelectingEndedFail();
                }
            }
		} else
        {
			// Chain too short, or cancelled by the chest check: the same reset as the veto path.
			for (int i = 0; i < selectedCells.Count; i++)
            {
				selectedCells[i].Select(false);
			}
			selectedCells.Clear();
			State = STATE.ST_DONOTHING;
            for (int i = 0; i < playerSkillsInUse.Count; i++)
            {
                playerSkillsInUse[i].OnSelectingEndedFail();
            }
        }
		MonoBehaviourSingleton<SelectLine>.Instance.Clear();

		// movePlayer runs on every path, including cancellation.
		movePlayer();

		// Online, the turn starts, and the path is sent only when more than one cell remains. The
		// path is built after target cells were removed, so it holds only the cells stepped
		// through.
		if (IsOnlineGame())
        {
			networkGame.StartTurn();
			List<Vector2> path = new List<Vector2>();
			for (int i = 0; i < selectedCells.Count; i++)
            {
				path.Add(new Vector2(selectedCells[i].X, selectedCells[i].Y));
			}
			if (path.Count > 1) {
				networkGame.SetPathData( path );
			}
		}
	}

	/// <summary>
	/// Plays the cell sound for fire, lightning, poison or ice. Any other damage type plays
	/// nothing.
	/// </summary>
	void playSndSpecialCell(DamageType damageType)
    {
        if (damageType == DamageType.Fire)
        {
            MonoBehaviourSingleton<SndManager>.Instance.PlayCellFire();
        }
        else if (damageType == DamageType.Lighting)
        {
            MonoBehaviourSingleton<SndManager>.Instance.PlayCellElectric();
        }
        else if (damageType == DamageType.Poison)
        {
            MonoBehaviourSingleton<SndManager>.Instance.PlayCellPoison();
        }
        else if (damageType == DamageType.Ice)
        {
            MonoBehaviourSingleton<SndManager>.Instance.PlayCellIce();
        }
    }
}
