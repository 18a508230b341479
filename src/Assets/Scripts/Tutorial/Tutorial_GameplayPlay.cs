/*
 * Scripts a guided tutorial level in two phases. Initialize rebuilds the board around the player
 * with fixed cell types and replaces or retunes each map enemy by its grid position. It also
 * resets experience, quests and backpack contents to a known set and locks most GUI and input.
 * Do_TutorialLogic then runs as a coroutine after the base dialog and steps through scripted
 * stages: feather-demonstrated chain selections, tapping enemies, equipping an item, holding on an
 * enemy to read its stats, a drag gesture and a chain to a chest. Between stages it waits for
 * gameLogic.State to reach ST_DONOTHING and for camera moves to finish, and toggles input,
 * colliders and buttons around each prompt. The coroutine reads the gameLogic field that
 * Initialize sets, so Initialize must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// Tutorial step that derives from TutorialBase; it overrides Initialize for board setup and
/// Do_TutorialLogic for the interactive sequence.
/// </summary>
public class Tutorial_GameplayPlay : TutorialBase
{
	/// <summary>
	/// Backpack-related buttons wired in the inspector; the coroutine disables them while the
	/// backpack is open and re-enables all but btnQuests afterwards.
	/// </summary>
	public GameObject btnBackpack;
	public GameObject btnCloseBackpack;
	public GameObject btnQuests;
	public GameObject btnStatistics;
	public GameObject btnLevelUp;

	/// <summary>
	/// Containers whose colliders are switched off while the equip step runs, so only the targeted
	/// slot reacts; each is null-checked before use.
	/// </summary>
	public GameObject inventoryContainer;
	public GameObject packContainer;
	public GameObject chestContainer;

	/// <summary>
	/// Optional objects hidden by Initialize when assigned.
	/// </summary>
	public GameObject hack_exp;
	public GameObject hack_chest;

	/// <summary>
	/// Prefab instantiated under the overlay layer as the crystals window after the health step.
	/// </summary>
	public GameObject prefabCrustalsWindow;

	/// <summary>
	/// Cached in Initialize and shared with the coroutine.
	/// </summary>
	GameLogic gameLogic;


	/// <summary>
	/// Must run before Do_TutorialLogic; every board coordinate below is absolute and assumes the
	/// fixed tutorial map layout that the enemy-position checks rely on.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize ();

		// Automatic camera centering stays off for the whole tutorial and is turned back on only
		// at the end of the coroutine.
		MonoBehaviourSingleton<InputController>.Instance.settingsContainer.SetCenterCam(false);

		// Keeps the enemy stats panel from opening until the hold-on-enemy step clears this flag.
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.blockOpen = true;

		MonoBehaviourSingleton<MainGUI>.Instance.btnSettings.gameObject.SetActive(false);

		// Places the blocker over the player HUD so HUD clicks are swallowed until a step
		// deliberately hides it.
		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(true);
		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.transform.localPosition = new Vector3(47f, -2f, 0f);
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<InputController>.Instance.canDrag = false;
		gameLogic = GameLogic.Instance;

		var playerLogic = PlayerLogic.Instance;
		// GetPos returns the player's board position as a Vector2; it is truncated to ints for the
		// absolute-offset cell writes below.
		var playerCell = gameLogic.FindPlayer();
		Vector2 playerPos = playerCell.GetPos();
		int playerCellX = (int)playerPos.x;
		int playerCellY = (int)playerPos.y;

		Cell cell = null;
		// Forces the three cells right of the player (x+1 to x+3) to money, for example cells
		// (6,7), (7,7) and (8,7) for a player at (5,7). A cell is replaced only if it is a regular
		// type or a chest and not already money, so other special cells are left alone.
		for (int j = 0; j < 3; j++)
		{
			Vector2 posCell = playerPos + new Vector2(j + 1, 0);
			cell = gameLogic.getCell((int)posCell.x, (int)posCell.y);
			if (cell != null && cell.Type != Cell.TYPE.T_MONEY && (cell.IsRegularType() || cell.Type == Cell.TYPE.T_CHEST))
			{
				// The old cell is removed silently, a pooled cell takes its slot in BoardArr, and
				// InitRegular then gives it its position and type.
				gameLogic.DestroySilentlyCell(cell);
				cell = CellManager.Instance.GetCell();
				gameLogic.BoardArr[(int)posCell.x, (int)posCell.y] = cell;
				cell.InitRegular((int)posCell.x,(int)posCell.y, false, Cell.TYPE.T_MONEY);
			}
		}

		// Same replacement for the next four cells (x+4 to x+7), this time forcing attack cells;
		// the first chain step spans the player plus the three money cells.
		for (int i = 3; i < 7; i++)
		{
			Vector2 posCell = playerPos + new Vector2(i + 1, 0);
			cell = gameLogic.getCell((int)posCell.x, (int)posCell.y);
			if (cell != null && cell.Type != Cell.TYPE.T_ATTACK && (cell.IsRegularType() || cell.Type == Cell.TYPE.T_CHEST))
			{
				gameLogic.DestroySilentlyCell(cell);
				cell = CellManager.Instance.GetCell();
				gameLogic.BoardArr[(int)posCell.x, (int)posCell.y] = cell;
				cell.InitRegular((int)posCell.x,(int)posCell.y, false, Cell.TYPE.T_ATTACK);
			}
		}

		// Resets level, experience and unspent points so the level-up and stats parts of the
		// tutorial start from zero.
		playerLogic.PlayerStats.StatsExp = 0;
		playerLogic.PlayerStats.PointsToSpend = 0;
		playerLogic.PlayerStats.Level = 0;

		// Rows y-1 and y+1 beside the player's path get a fixed mix of health, mana and money
		// cells so the chain prompts meet predictable neighbours.
		gameLogic.AddCell(playerCellX + 1, playerCellY - 1, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(playerCellX + 2, playerCellY - 1, Cell.TYPE.T_MANA);

		gameLogic.AddCell(playerCellX + 3, playerCellY - 1, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(playerCellX + 4, playerCellY - 1, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(playerCellX + 5, playerCellY - 1, Cell.TYPE.T_MANA);
		gameLogic.AddCell(playerCellX + 6, playerCellY - 1, Cell.TYPE.T_HEALTH);

		gameLogic.AddCell(playerCellX + 1, playerCellY + 1, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(playerCellX + 2, playerCellY + 1, Cell.TYPE.T_MANA);

		gameLogic.AddCell(playerCellX + 3, playerCellY + 1, Cell.TYPE.T_MANA);
		gameLogic.AddCell(playerCellX + 4, playerCellY + 1, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(playerCellX + 5, playerCellY + 1, Cell.TYPE.T_MONEY);
		gameLogic.AddCell(playerCellX + 6, playerCellY + 1, Cell.TYPE.T_HEALTH);

		// Hand-placed cells around the enemy positions handled below; later calls at the same
		// coordinates come after earlier ones.
		gameLogic.AddCell(9, 7, Cell.TYPE.T_ATTACK);
		gameLogic.AddCell(9, 8, Cell.TYPE.T_MANA);
		gameLogic.AddCell(8, 7, Cell.TYPE.T_HEALTH);

		gameLogic.AddCell(10, 7, Cell.TYPE.T_ATTACK);
		gameLogic.AddCell(10, 6, Cell.TYPE.T_MANA);
		gameLogic.AddCell(10, 8, Cell.TYPE.T_MONEY);

		gameLogic.AddCell(11, 7, Cell.TYPE.T_ATTACK);
		gameLogic.AddCell(11, 6, Cell.TYPE.T_MANA);
		gameLogic.AddCell(11, 8, Cell.TYPE.T_HEALTH);

		gameLogic.AddCell(11, 8, Cell.TYPE.T_ATTACK);
		gameLogic.AddCell(12, 6, Cell.TYPE.T_MANA);
		gameLogic.AddCell(12, 8, Cell.TYPE.T_ATTACK);

		gameLogic.AddCell(12, 7, Cell.TYPE.T_MONEY);
		gameLogic.AddCell(12, 9, Cell.TYPE.T_MANA);

		gameLogic.AddCell(13, 7, Cell.TYPE.T_MONEY);
		gameLogic.AddCell(13, 9, Cell.TYPE.T_MONEY);

		// Cells right of the enemy at (13,8): x 14 to 17 on row 8, then (18,7).
		int posEnemyRighInitX = 13;
		int posEnemyRightInitY = 8;
		gameLogic.AddCell(posEnemyRighInitX + 1, posEnemyRightInitY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(posEnemyRighInitX + 2, posEnemyRightInitY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(posEnemyRighInitX + 3, posEnemyRightInitY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(posEnemyRighInitX + 4, posEnemyRightInitY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell(posEnemyRighInitX + 5, posEnemyRightInitY - 1, Cell.TYPE.T_HEALTH);

		gameLogic.AddCell(12, 9, Cell.TYPE.T_MANA);
		gameLogic.AddCell(13, 9, Cell.TYPE.T_MANA);
		gameLogic.AddCell(14, 9, Cell.TYPE.T_MANA);
		gameLogic.AddCell(15, 9, Cell.TYPE.T_MANA);
		gameLogic.AddCell(16, 9, Cell.TYPE.T_MANA);

		gameLogic.AddCell(18, 8, Cell.TYPE.T_MANA);
		gameLogic.AddCell(19, 7, Cell.TYPE.T_MANA);

		gameLogic.AddCell(12, 7, Cell.TYPE.T_MANA);
		gameLogic.AddCell(14, 7, Cell.TYPE.T_MONEY);
		gameLogic.AddCell(15, 7, Cell.TYPE.T_MANA);
		gameLogic.AddCell(16, 7, Cell.TYPE.T_ATTACK);
		gameLogic.AddCell(17, 7, Cell.TYPE.T_MANA);


		// For each enemy in the level's map info, finds the live EnemyBeh on the same integer cell
		// and rebuilds or retunes it by position. The enemies at (9,6), (13,3) and (13,8) are the
		// ones the coroutine later looks up by those coordinates.
		var enemies = gameLogic.EnemyMan.GetEnemies();
		var enemyPresetManager = gameLogic.enemyPresetManager;
		var enemiesInstances = gameLogic.dungeon.GetCurLevelMapInfo().enemies;
		for (int i = 0; i < enemiesInstances.Count; i++) {
			EnemyInstance enemyInst = enemiesInstances[i];
			EnemyBeh enemy = enemies.Find(e => {
				Vector2 ePos = e.GetPos();
				if ((int)ePos.x == enemyInst.X && (int)ePos.y == enemyInst.Y)
					return true;

				return false;
			});
			// (9,6) becomes a preset-19 enemy on a mana cell with damage 1, zero armor and zero
			// sight. Its max health is set to 9 only when liveMax exceeds 1.
			if (enemyInst.X == 9 && enemyInst.Y == 6) {
				gameLogic.EnemyMan.KillSilently(enemy, -1f);
				gameLogic.AddCell(9, 6, Cell.TYPE.T_MANA);
				enemy = gameLogic.SpawnEnemy(enemyPresetManager.GetPreset(19), enemyInst.X, enemyInst.Y);

				if (enemy.liveMax > 1) {
					enemy.SetMaxHelath(9);
				}
				enemy.SetDamage(1, 0, 0, 0, 0);
				enemy.SetArmor(0, 0, 0, 0, 0);
				enemy.SetSight(0);
			}
			else if (enemyInst.X == 13 && enemyInst.Y == 3) {
				// enemy.id is compared with the preset number, so an enemy already built from
				// preset 19 is kept and only its stats are overwritten.
				if (enemy.id != 19) {
					gameLogic.EnemyMan.KillSilently(enemy, -1f);
					enemy = gameLogic.SpawnEnemy(enemyPresetManager.GetPreset(19), enemyInst.X, enemyInst.Y);
				}
				enemy.SetMaxHelath(1);
				enemy.SetDamage(1, 0, 0, 0, 0);
				enemy.SetArmor(0, 0, 0, 0, 0);
			} 
			else if (enemyInst.X == 13 && enemyInst.Y == 8) {
				gameLogic.EnemyMan.KillSilently(enemy, -1f);
				gameLogic.AddCell(13, 8, Cell.TYPE.T_HEALTH);
				enemy = gameLogic.SpawnEnemy(enemyPresetManager.GetPreset(14), enemyInst.X, enemyInst.Y);
				enemy.SetMaxHelath(5);
			}
			else if (enemyInst.X == 19 && enemyInst.Y == 6) {
				gameLogic.EnemyMan.KillSilently(enemy, -1f);
			}
			else {
				if (enemy.id != 20) {
					gameLogic.EnemyMan.KillSilently(enemy, -1f);
					enemy = gameLogic.SpawnEnemy(enemyPresetManager.GetPreset(20), enemyInst.X, enemyInst.Y);
				}
				enemy.SetMaxHelath(1);
				enemy.SetDamage(1, 0, 0, 0, 0);
				enemy.SetArmor(0, 0, 0, 0, 0);
			}
		}

		// Chest placed on the freed (19,6) cell, with 70000 passed as the extra argument; the
		// final chain step must end on this cell.
		gameLogic.AddCell(19, 6, Cell.TYPE.T_CHEST, 70000);

		// The list is fetched again because the kills and spawns above changed it. Every enemy
		// then loses its active skills and its experience reward.
		enemies = gameLogic.EnemyMan.GetEnemies();
		for (int i = 0; i < enemies.Count; i++) {
			enemies[i].skillsInUse.Clear();
			enemies[i].exp = 0;
		}

		// Quest progress is reset before quests are reloaded, so the reload starts from a clean
		// state.
		gameLogic.dungeon.ResetQuestsProgress();
		gameLogic.LoadQuests();

		// The map button is hidden and disabled until the tutorial's final cleanup.
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.SetActive(false);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.isEnabled = false;
		BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
		// Empties inventory slots 0 and 1, backpack slots 0 and 1 and any copies of items 10047
		// and 10009, each only if present. Both items are then re-added, so the backpack always
		// starts with the same two items.
		if(backpackLogic.GetInventoryItem(0) != null)
			backpackLogic.GetInventoryItem(0).RemoveItem();

		if(backpackLogic.GetBackpackItemById(10047) != null)
			backpackLogic.GetBackpackItemById(10047).RemoveItem();

		if(backpackLogic.GetInventoryItem(1) != null)
			backpackLogic.GetInventoryItem(1).RemoveItem();

		if(backpackLogic.GetBackpackItemById(10009) != null)
			backpackLogic.GetBackpackItemById(10009).RemoveItem();

		if(backpackLogic.GetBackpackItem(0) != null)
			backpackLogic.GetBackpackItem(0).RemoveItem();

		if(backpackLogic.GetBackpackItem(1) != null)
			backpackLogic.GetBackpackItem(1).RemoveItem();
		
		// The last argument is true for 10047 and false for 10009; the equip step later finds
		// 10009 with GetBackpackItemById and expects it to sit in a backpack slot.
		backpackLogic.AddItemPrefab(10047, 0, 0, true);
		backpackLogic.AddItemPrefab(10009, 0, 0, false);
		// Skill buttons 0 and 1 refresh after the item changes.
		MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[0].UpdateSlot();
		MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[1].UpdateSlot();
		
		// Every chest item is removed so the later chest tutorial starts with none in the bag.
		List<GameItem> chests = backpackLogic.GetChestsGameItems();
		for (int i = 0; i < chests.Count; i++) {
			chests[i].RemoveItem();
		}

		// Persists the rebuilt backpack.
		Holder.Instance.backpackLogic.SaveBackpack(true);

		if (hack_chest)
			hack_chest.SetActive(false);

		if (hack_exp)
			hack_exp.SetActive(false);

		// Level and experience are zeroed again after the backpack changes, and the HUD is
		// refreshed from the new stats.
		playerLogic.PlayerStats.StatsExp = 0;
		playerLogic.PlayerStats.Level = 0;
		playerLogic.UpdateContainerPlayer();

		// The quests button is also disabled in the backpack step, and this file never re-enables
		// it.
		btnQuests.GetComponent<UIButton>().isEnabled = false;
	}

	/// <summary>
	/// Runs after the base dialog closes. Each stage places a hint frame and pointer, narrows what
	/// input can reach, waits on a condition, then cleans up. Waits on ST_DONOTHING keep a stage
	/// from starting while the board is still resolving the previous move.
	/// </summary>
	public override IEnumerator Do_TutorialLogic ()
	{
		// Wait until dialog is closed
		yield return base.Do_TutorialLogic();

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		ContainerPlayer containerPlayer = MonoBehaviourSingleton<MainGUI>.Instance.playerHUD.GetComponent<ContainerPlayer>();
		BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

		FrameInfoText frameTextInfo = null;

		GameObject pointer = null;

		// Blocks until the board is idle; this polling pattern recurs before every stage.
		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		MonoBehaviourSingleton<MainGUI>.Instance.btnSettings.gameObject.SetActive(false);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.SetActive(false);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.isEnabled = false;

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		PlayerLogic playerLogic = PlayerLogic.Instance;
		Cell playerCell = playerLogic.playerCell;
		Vector2 playerPos = playerCell.GetPos();

		bool camIsCentered = true;
		while (!camIsCentered) {
			yield return null;
		}

		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(true);
		MonoBehaviourSingleton<InputController>.Instance.canDrag = false;

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_5a"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-100f, 90f, 0f), 180, 100);
		frameTextInfo.SetOnClickBG(true, null);

		// Shared list passed to each feather combo.
		List<Cell> goodCells = new List<Cell>();

		// Setup hand pointer tap animation ending event
		GameObject pointerTap = Holder.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, playerPos + new Vector2(3, 0), 0f);
		pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTapFade", 0, 0f);
		pointerTap.SetActive(false);
		// Input for this chain ends once 4 cells are selected: the player plus the three money
		// cells of the path below.
		gameLogic.customCheckInputEnded = () => {
			return gameLogic.GetSelectedCells().Count >= 4;
		};

		// Feather animation settings for the demonstrated path; each later chain sets them again
		// before it starts.
		lineDrawer.speed = 4;
		lineDrawer.fadeSpeed = 2f;
		lineDrawer.repeatTime = 1;

		lineDrawer.AddOnApproachedEvent(() => {
			Debug.Log("AddOnApproachedEvent");
			pointerTap.SetActive(true);
			pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTapFade", 0, 0f);
		});


		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		// Input is switched on just before the combo. The tutorial continues only after the
		// Do_SelectionFeatherCombo coroutine returns for this path of board coordinates.
		yield return StartCoroutine(Do_SelectionFeatherCombo(
			new Vector2[]{
					playerPos,
					playerPos + new Vector2(1, 0),
					playerPos + new Vector2(2, 0),
					playerPos + new Vector2(3, 0)
			},
			goodCells
		));
		// The custom end check and approach handlers are cleared so they do not leak into later
		// steps.
		gameLogic.customCheckInputEnded = null;
		lineDrawer.onApproarched.Clear();

		Destroy(pointerTap);
		Destroy(frameTextInfo.gameObject);

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<InputController>.Instance.canDrag = false;

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		// Finds the preset-19 enemy placed at (9,6) in Initialize.
		EnemyBeh enemy = gameLogic.EnemyMan.GetEnemies().Find(e => {
			Vector2 ePos = e.GetPos();
			return (int)ePos.x == 9 && (int)ePos.y == 6;
		});

		Vector2 enemyPos = enemy.transform.position;
		// Moves the camera to the midpoint between enemy and player.
		Vector3 centerPos = Vector3.Lerp(enemyPos, playerCell.transform.position, 0.5f);
		playerPos = playerCell.GetPos();

		// camIsCentered is cleared before CustomMove, and the completion callback sets it again,
		// so the wait loop ends only when the camera move finishes.
		camIsCentered = false;

		Camera.main.GetComponent<CenterCamera>().CustomMove(centerPos, 2f, () => {
			camIsCentered = true;
		});

		while (!camIsCentered) {
			yield return null;
		}

		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(true);
		MonoBehaviourSingleton<InputController>.Instance.canDrag = false; 

		// Converts the world position to screen space with the game camera, then back to world
		// space with the NGUI camera, so overlay pointers line up with the enemy.
		enemyPos = (Vector2)Camera.main.WorldToScreenPoint(enemyPos);
		enemyPos = (Vector2)UICamera.mainCamera.ScreenToWorldPoint(enemyPos);
				
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_5"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-100f, 90f, 0f), 180, 100);
		frameTextInfo.SetOnClickBG(true, null);

		goodCells = new List<Cell>();
		// Second chain: 5 selected cells end input, matching the player plus four cells in the
		// path.
		gameLogic.customCheckInputEnded = () => {
			return gameLogic.GetSelectedCells().Count >= 5;
		};

		lineDrawer.speed = 4;
		lineDrawer.fadeSpeed = 2f;
		lineDrawer.repeatTime = 1f;

		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		yield return StartCoroutine(Do_SelectionFeatherCombo(
			new Vector2[]{
				playerPos,
				playerPos + new Vector2(1, 0),
				playerPos + new Vector2(2, 0),
				playerPos + new Vector2(3, 0),
				playerPos + new Vector2(4, 0)
			},
			goodCells
		));
		gameLogic.customCheckInputEnded = null;
		lineDrawer.onApproarched.Clear();
		
		Destroy(pointerTap);
		Destroy(frameTextInfo.gameObject);
		
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<InputController>.Instance.canDrag = false;

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		// The same enemy is looked up again after the board has resolved the chain.
		enemy = gameLogic.EnemyMan.GetEnemies().Find(e => {
			Vector2 ePos = e.GetPos();
			return (int)ePos.x == 9 && (int)ePos.y == 6;
		});

		enemyPos = enemy.transform.position;
		centerPos = Vector3.Lerp(enemyPos, playerCell.transform.position, 0.5f);
		playerPos = playerCell.GetPos();

		camIsCentered = false;
		Camera.main.GetComponent<CenterCamera>().CustomMove(centerPos, 2f, () => {
			camIsCentered = true;
		});

		while (!camIsCentered) {
			yield return null;
		}

		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(true);
		MonoBehaviourSingleton<InputController>.Instance.canDrag = false; 

		playerPos = playerCell.GetPos();
		enemyPos = (Vector2)Camera.main.WorldToScreenPoint(enemyPos);
		enemyPos = (Vector2)UICamera.mainCamera.ScreenToWorldPoint(enemyPos);
		
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_5b"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-100f, 90f, 0f), 180, 92);
		
		// Disables the collider of every cell within range 10 except the player's and this
		// enemy's, so a tap can only reach the enemy.
		List<Cell> cells = gameLogic.GetCellsInRange(playerCell.X, playerCell.Y, 10);
		
		// Arrow pointing at the HUD attack sprite, nudged 0.13 units right.
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, containerPlayer.SprAttack.transform.position + Vector3.right*0.13f, 180);
		for (int i = 0; i < cells.Count; i++) {	
			if (cells[i]	&&	cells[i].Type != Cell.TYPE.T_PLAYER && cells[i].enemyBeh != enemy) 
			{
				cells[i].col.enabled = false;
			}
		}
		

		enemyPos = (Vector2)Camera.main.WorldToScreenPoint(enemy.transform.position);
		enemyPos = (Vector2)UICamera.mainCamera.ScreenToWorldPoint(enemyPos);
		pointerTap = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, enemyPos, 0f);
		pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTap", 0, 0f);
		// Snapshot of the enemy's health; the loop breaks as soon as it drops, for example from 9
		// to 8 on the first hit.
		int enemyHealth = enemy.live;
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;

		for (;;) {
			if (enemyHealth > enemy.live) 
				break;
			yield return null;
		}

		if (pointer)
			Destroy(pointer);
		if (pointerTap)
			Destroy(pointerTap);
		
		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		// Re-enables the colliders disabled above but skips ghost-locked cells, so those stay
		// unclickable.
		for (int i = 0; i < cells.Count; i++) {	
			if (cells[i]	&&	cells[i].Type != Cell.TYPE.T_PLAYER
				&& cells[i].enemyBeh != enemy && !cells[i].isGhostLock) 
			{
				cells[i].col.enabled = true;
			}
		}
		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		camIsCentered = false;
		// Camera moves to the player plus (4,4,0) before the backpack prompt.
		Camera.main.GetComponent<CenterCamera>().CustomMove(playerCell.transform.position + new Vector3(4, 4, 0), 2, () => {
			camIsCentered = true;
		});
		while (!camIsCentered) {
			yield return null;
		}

		// The HUD blocker turns on during the wait and is hidden again below, so the player sprite
		// becomes tappable once the hint is shown.
		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(true);

		yield return new WaitForSeconds(0.5f);
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_6"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0f, 0f, 0f), 180, 92);

		pointerTap = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, containerPlayer.SprPlayer.transform.position, 0f);
		pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTap", 0, 0f);
		pointerTap.SetActive(true);
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(false);
		// Proceeds once the player opens the backpack from the HUD.
		while (!backpackLogic.gameObject.activeSelf) {
			yield return null;
		}
		
		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);
		if (pointerTap)
			Destroy(pointerTap);

		// Locks every backpack control and container collider so only the slot enabled next can
		// respond.
		btnCloseBackpack.GetComponent<UIButton>().isEnabled = false;
		btnLevelUp.GetComponent<UIButton>().isEnabled = false;
		btnLevelUp.SetActive(false);

		btnQuests.GetComponent<UIButton>().isEnabled = false;
		btnStatistics.GetComponent<UIButton>().isEnabled = false;

		if (inventoryContainer) {
			Helpers.SetAllColliders(inventoryContainer, false);
		}
		if (packContainer) {
			Helpers.SetAllColliders(packContainer, false);
		}
		if (chestContainer) {
			Helpers.SetAllColliders(chestContainer, false);
		}
		yield return new WaitForSeconds(0.5f);
		
		// The slot holding item 10009 in the backpack, and inventory slot 1 where it ends up once
		// equipped.
		GameItem gameItem_bow = backpackLogic.GetBackpackItemById(10009);
		BackpackDragAndDropContainer slotPack_bow = gameItem_bow.transform.parent.GetComponent<BackpackDragAndDropContainer>();
		BackpackDragAndDropContainer slotInv_bow = backpackLogic.GetInventorySlot(1);
		
		//1. Equip another item (to inventory);
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_7"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-150f, 50f, 0f), 180, 92);
		pointerTap = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, slotPack_bow.transform.position, 0f);
		pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTap", 0, 0f);
		pointerTap.SetActive(true);
		// Only this slot's colliders come back, so tapping it opens the item popup.
		Helpers.SetAllColliders(slotPack_bow.gameObject, true);
		
		while (!MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gameObject.activeSelf) {
			yield return null;
		}
		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);
		if (pointerTap)
			Destroy(pointerTap);
		// Every popup control except the equip button is disabled, including the background click,
		// sell and rank, so equipping is the only way forward.
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gridButtons.gameObject, false);
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[0], false);
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[1], false);
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnCloseGo, false);
		MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.blackBg.GetComponent<OnClickNGUI>().isEnabled = false;
		MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnSell.GetComponent<UIButton>().isEnabled = false;
		MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnRank.GetComponent<UIButton>().isEnabled = false;
		yield return new WaitForSeconds(0.5f);
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnEquip, true);
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_8"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-150f, 50f, 0f), 180, 92);
		pointerTap = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnEquip.transform.position, 0f);
		pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTap", 0, 0f);
		pointerTap.SetActive(true);
		
		// Clicking equip removes the hint right away. Destroyed Unity objects test false, so the
		// guarded Destroy calls after the wait do nothing if this action already ran.
		Helpers.AddActionToButton(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnEquip.GetComponent<UIButton>(), () => {
			if (frameTextInfo)
				Destroy(frameTextInfo.gameObject);
			if (pointerTap)
				Destroy(pointerTap);
		});
		// Waits until the popup closes after equipping.
		while (MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gameObject.activeSelf) {
			yield return null;
		}
		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);
		if (pointerTap)
			Destroy(pointerTap);
		// Inventory slot 1 is locked again so the equipped item cannot be reopened during this
		// step.
		Helpers.SetAllColliders(slotInv_bow.gameObject, false);
		yield return new WaitForSeconds(0.5f);
		
		//3. Hint to close backpack
		btnCloseBackpack.GetComponent<UIButton>().isEnabled = true;
		pointerTap = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, btnCloseBackpack.transform.position, 0f);
		pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTap", 0, 0f);
		
		while (backpackLogic.gameObject.activeSelf) {
			yield return null;
		}
		
		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);
		if (pointerTap)
			Destroy(pointerTap);
		
		// Restores the container colliders, backpack buttons and popup controls locked above.
		if (inventoryContainer) {
			Helpers.SetAllColliders(inventoryContainer, true);
		}
		if (packContainer) {
			Helpers.SetAllColliders(packContainer, true);
		}
		if (chestContainer) {
			Helpers.SetAllColliders(chestContainer, true);
		}

		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(true);
		btnCloseBackpack.GetComponent<UIButton>().isEnabled = true;
		btnLevelUp.GetComponent<UIButton>().isEnabled = true;
		btnLevelUp.SetActive(true);
		btnStatistics.GetComponent<UIButton>().isEnabled = true;

		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gridButtons.gameObject, true);
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[0], true);
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[1], true);
		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnCloseGo, true);
		MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.blackBg.GetComponent<OnClickNGUI>().isEnabled = true;
		MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnSell.GetComponent<UIButton>().isEnabled = true;
		MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnRank.GetComponent<UIButton>().isEnabled = true;

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_9"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-100f, 20f, 0f), 180, 92);

		// Same isolation pattern for the 1-health enemy at (13,3): only it and the player keep
		// colliders.
		cells.Clear();
		cells = gameLogic.GetCellsInRange(playerCell.X, playerCell.Y, 10);
		enemy = gameLogic.EnemyMan.GetEnemies().Find(e => {
			Vector2 ePos = e.GetPos();
			return (int)ePos.x == 13 && (int)ePos.y == 3;
		});
		for (int i = 0; i < cells.Count; ++i) {
			if (cells[i]	&&	cells[i].Type != Cell.TYPE.T_PLAYER && cells[i].enemyBeh != enemy) {
				cells[i].col.enabled = false;
			}
		}
		enemyPos = (Vector2)Camera.main.WorldToScreenPoint(enemy.transform.position);
		enemyPos = (Vector2)UICamera.mainCamera.ScreenToWorldPoint(enemyPos);
		pointerTap = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, enemyPos, 0f);
		pointerTap.GetComponent<Animator>().Play("Anim_PointerHandTap", 0, 0f);
		// Health snapshot taken before tapping; the first drop ends the loop.
		enemyHealth = enemy.live;
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;

		for (;;) {
			if (enemyHealth > enemy.live) 
				break;
			yield return null;
		}
		if (pointerTap)
			Destroy(pointerTap);
		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		yield return new WaitForSeconds(0.5f);
		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		// If the hit did not kill the enemy, a frame using the "KILL, KILL, KILL" localization key
		// is shown and input stays on until IsDeath reports true.
		if ( !enemy.IsDeath() )
			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("KILL, KILL, KILL"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-100f, 80f, 0f), 162, 92);
		
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		for (;;) {
			if (enemy.IsDeath()) 
				break;
			yield return null;
		}

		// Restores the colliders, skipping ghost-locked cells as before.
		for (int i = 0; i < cells.Count; ++i) {
			if (cells[i] && cells[i].Type != Cell.TYPE.T_PLAYER && cells[i].enemyBeh != enemy && !cells[i].isGhostLock) {
				cells[i].col.enabled = true;
			}
		}
		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<InputController>.Instance.canDrag = false; 

		// Finds the preset-14 enemy with max health 5 at (13,8) for the stats step.
		enemy = gameLogic.EnemyMan.GetEnemies().Find(e => {
			Vector2 ePos = e.GetPos();
			return (int)ePos.x == 13 && (int)ePos.y == 8;
		});

		// Midpoint between player and enemy, computed as their averaged positions.
		centerPos = (playerCell.transform.position + enemy.transform.position) * 0.5f;

		camIsCentered = false;
		Camera.main.GetComponent<CenterCamera>().CustomMove(centerPos, 2f, () => {
			camIsCentered = true;
		});
		while (!camIsCentered) {
			yield return null;
		}


		playerPos = playerCell.GetPos();
		// Puts a money cell at the player's y+1 to start the diagonal path.
		gameLogic.AddCell((int)playerPos.x, (int)playerPos.y + 1, Cell.TYPE.T_MONEY);

		// Seven-cell path with two row changes. From (x,y) it runs to (x+1,y+1), (x+2,y+1),
		// (x+3,y+1), (x+3,y+2), (x+4,y+2) and (x+5,y+2); input ends at 7 selections.
		gameLogic.customCheckInputEnded = () => {
			return gameLogic.GetSelectedCells().Count >= 7;
		};

		lineDrawer.speed = 4;
		lineDrawer.fadeSpeed = 2f;
		lineDrawer.repeatTime = 0f;

		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		yield return StartCoroutine(Do_SelectionFeatherCombo(
			new Vector2[]{ 
				playerPos, 
				playerPos + new Vector2(1, 1),
				playerPos + new Vector2(2, 1),
				playerPos + new Vector2(3, 1),
				playerPos + new Vector2(3, 2),
				playerPos + new Vector2(4, 2),
				playerPos + new Vector2(5, 2),
			},
			goodCells
		));
		gameLogic.customCheckInputEnded = null;
		
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		camIsCentered = false;
		Camera.main.GetComponent<CenterCamera>().CustomMove(enemy.transform.position, 2f, () => {
			camIsCentered = true;
		});
		while (!camIsCentered) {
			yield return null;
		}

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_10"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-100f, 80f, 0f), 162, 92);
		frameTextInfo.SetOnClickBG(true, null);

		enemyPos = (Vector2)Camera.main.WorldToScreenPoint(enemy.transform.position);
		enemyPos = (Vector2)UICamera.mainCamera.ScreenToWorldPoint(enemyPos);
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, enemyPos, 0f);
		pointer.GetComponent<Animator>().Play("Anim_PointerHand_hold", 0, 0f);
		// Hold detection. While Fire1 is down and a raycast of up to 100 units from the pointer
		// hits this enemy's collider, time accumulates. Once it passes 0.25 s the loop ends,
		// roughly on the 16th frame at 60 fps. Releasing the button resets the timer, but holding
		// off the enemy does not.
		float timer = 0f;
		while (true) {
			if (UnityEngine.Input.GetButton("Fire1")) {
				Ray ray = Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, 100f)
					&& hit.collider.GetComponent<EnemyBeh>() == enemy) {

					timer += Time.deltaTime;
					if (timer > 0.25f)
						break;
				}
			}
			else {
				timer = 0f;
			}
			yield return null;
		}

		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);

		// Stats opening is unblocked, and the panel is opened for this enemy with onEnemyTimer
		// zeroed. Scrolling and the slider are disabled so the pointed-at labels stay in place.
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.blockOpen = false;
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.FillOpen(enemy, false);
		gameLogic.onEnemyTimer = 0;
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.scrollView.enabled = false;
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.enemySlider.enabled = false;

		Transform iconArmor = MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.labelArmorValue.transform;
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, iconArmor.position, 180);
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_11"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-150f, 80f, 0f), 152, 92);
		// The first accept replaces the frame and arrow with a second explanation. Because the
		// lambda reassigns the captured frameTextInfo, the wait loop below keeps running until the
		// second frame's accept destroys it.
		frameTextInfo.SetOnClickAcceptBtn(true, () => {
			Destroy(pointer);
			Destroy(frameTextInfo.gameObject);
			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_12"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-150f, 80f, 0f), 152, 92);
			pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.labelFDefValue.transform.position, 180);
			frameTextInfo.SetOnClickAcceptBtn(true, () => {
				Destroy(frameTextInfo.gameObject);
				Destroy(pointer);
			});

		});

		// Reopens the stats panel whenever it closes while the explanations are still on screen.
		while (frameTextInfo) {
			if (!MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.IsOpen()) {
				MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.FillOpen(enemy, false);
				gameLogic.onEnemyTimer = 0;
			}
			yield return null;
		}

		// Closes the panel and gives back the scroll view and slider.
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.Close();
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.scrollView.enabled = true;
		MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.enemySlider.enabled = true;


		// ------- Рассказываем откуда берётся хп. 
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_13"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0f, 70f, 0f), 172, 92);
		Cell cell = gameLogic.getCell(playerCell.X - 1, playerCell.Y);
		Vector3 cellPos = Camera.main.WorldToScreenPoint(cell.transform.position);
		cellPos = UICamera.mainCamera.ScreenToWorldPoint(cellPos);

		// Two-cell chain from the player to the cell on its left; input ends at 2 selections.
		gameLogic.customCheckInputEnded = () => {
			return gameLogic.GetSelectedCells().Count >= 2;
		};
		lineDrawer.speed = 4.0f;
		lineDrawer.fadeSpeed = 2f;
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		playerPos = playerCell.GetPos();
		yield return StartCoroutine(
			Do_SelectionFeatherCombo(
				new Vector2[]{
						playerPos, 
						playerPos + new Vector2(-1, 0.0f)
				},
				goodCells
			)
		);
		gameLogic.customCheckInputEnded = null;

		// Waits until the enemy's health falls below the value read after the chain.
		enemyHealth = enemy.live;
		for (;;) {
			if (enemyHealth > enemy.live) 
				break;
			yield return null;
		}
		

		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		// Fills the player's row x+1 to x+6 with health cells and adds one at (x+7,y-1).
		int cX = playerCell.X;
		int cY = playerCell.Y;
		gameLogic.AddCell((int)cX + 1, (int)cY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell((int)cX + 2, (int)cY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell((int)cX + 3, (int)cY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell((int)cX + 4, (int)cY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell((int)cX + 5, (int)cY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell((int)cX + 6, (int)cY, Cell.TYPE.T_HEALTH);
		gameLogic.AddCell((int)cX + 7, (int)cY - 1, Cell.TYPE.T_HEALTH);

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		yield return new WaitForSeconds(0.5f);
		// Crystals window is created under the overlay layer, and an arrow points at the HUD
		// health sprite.
		GameObject crystalsWindow = NGUITools.AddChild(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, prefabCrustalsWindow);
		crystalsWindow.SetActive(true);

		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, containerPlayer.SprHealth.transform.position, -90);

		// The window's close button is found at the child path "frame/btnClose". Its action
		// destroys the window and arrow, which ends the wait below because destroyed objects test
		// false.
		Helpers.AddActionToButton(crystalsWindow.transform.Find("frame/btnClose").GetComponent<UIButton>(),() => {
			Destroy(crystalsWindow);
			if (pointer) 
				Destroy(pointer);
		});

		// WAIT for Closing
		while (crystalsWindow) {
			yield return null;
		}

		// WAIT for frameTextInfo
		while (frameTextInfo) {
			yield return null;
		}

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		// Showing 
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_17"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-100f, 80f, 0f), 132, 92);

		// Drag demo. The feather loops between points three and one diagonal steps from the player
		// with its trail hidden. Player and enemy colliders are disabled so a press starts a
		// camera drag instead of a selection.
		List<Vector3> posses = new List<Vector3>(){ playerCell.transform.position + ((Vector3.right + Vector3.up) * 3), playerCell.transform.position + (Vector3.right + Vector3.up)};
		lineDrawer.StartMove(posses); 
		lineDrawer.trail.enabled = false;
		bool isFeatherMoving = true;

		Vector3 dragStartPos = Vector3.zero;
		Vector3 dragEndPos = Vector3.zero;
		MonoBehaviourSingleton<InputController>.Instance.canDrag = true;
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		playerCell.col.enabled = false;
		foreach (EnemyBeh enemyInCell in gameLogic.EnemyMan.GetEnemies()) {
			enemyInCell.GetComponent<Collider>().enabled = false;
		}
		// On press the feather stops and the start viewport point is recorded. On release the
		// squared viewport distance is checked: a drag of 0.2 screen gives 0.04 and ends the step,
		// while one of 0.05 gives 0.0025 and restarts the feather for another try.
		while (true) {

			if (UnityEngine.Input.GetButton("Fire1")) {
				if (isFeatherMoving) {
					isFeatherMoving = false;
					lineDrawer.StopMoveFade();
					dragStartPos = Camera.main.ScreenToViewportPoint(UnityEngine.Input.mousePosition);
					dragEndPos = dragStartPos;
				}
			}
			else {
				if (!isFeatherMoving) {
					isFeatherMoving = true;
					lineDrawer.StartMove(posses);
					dragEndPos = Camera.main.ScreenToViewportPoint(UnityEngine.Input.mousePosition);
					float dragDist = (dragEndPos - dragStartPos).sqrMagnitude;
					Debug.Log(dragDist);
					if (dragDist > 0.010000001f) {
						isFeatherMoving = false;
						lineDrawer.StopMoveFade();
						break;
					}
				}
			}
			yield return null;
		}


		Destroy(frameTextInfo.gameObject);

		// Waits for the button to be released so the held press does not carry into the next step.
		while (UnityEngine.Input.GetButton("Fire1")) {
			yield return null;
		}

		MonoBehaviourSingleton<InputController>.Instance.canDrag = false;
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		playerCell.col.enabled = true;

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		Cell chest = gameLogic.getCell(19,6);
		// The summed position is scaled by 0.45 rather than averaged, giving 0.9 times the
		// midpoint measured from the world origin.
		centerPos = (playerCell.transform.position + chest.transform.position) * 0.45f;
		
		camIsCentered = false;
		Camera.main.GetComponent<CenterCamera>().CustomMove(centerPos, 2f, () => {
			camIsCentered = true;
		});
		
		while (!camIsCentered) {
			yield return null;
		}

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_37"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0f, 70f, 0f), 172, 92);
		Vector3 chestPos = Camera.main.WorldToScreenPoint(chest.transform.position);
		chestPos = UICamera.mainCamera.ScreenToWorldPoint(chestPos);
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, chestPos, -90);

		// Input ends only when at least 2 cells are selected and the last one is the chest; the
		// nine-point path reaches (x+8,y-2).
		gameLogic.customCheckInputEnded = () => {
			return gameLogic.GetSelectedCells().Count >= 2 && gameLogic.GetSelectedCells()[gameLogic.GetSelectedCells().Count - 1].Type == Cell.TYPE.T_CHEST;
		};
		lineDrawer.speed = 6.0f;
		lineDrawer.fadeSpeed = 2f;
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		playerPos = playerCell.GetPos();
		yield return StartCoroutine(
			Do_SelectionFeatherCombo(
				new Vector2[]{
					playerPos, 
					playerPos + new Vector2(1, 0),
					playerPos + new Vector2(2, 0),
					playerPos + new Vector2(3, 0),
					playerPos + new Vector2(4, 0),
					playerPos + new Vector2(5, 0),
					playerPos + new Vector2(6, 0),
					playerPos + new Vector2(7, -1),
					playerPos + new Vector2(8, -2),
				},
				goodCells
			)
		);
		gameLogic.customCheckInputEnded = null;

		if (frameTextInfo)
			Destroy(frameTextInfo.gameObject);
		if (pointer)
			Destroy(pointer);

		// Marks the chest-found backpack tutorial as not done so it runs again, then waits until
		// it saves itself as done.
		int chestTutId = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_ChestFoundBackpack").id;

		// HACK сбрасываем сразу туториал открывающий сумку
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(chestTutId, false);

		// Ждать открытия рюкзака пользователем
		while (!MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(chestTutId)) {
			yield return null;
		}

		// Выход из цикла по окончанию туториала открывающего рюкзак

		yield return null;

		// Закрываем рюкзак и чтоб не мешался
		Helpers.SetAllColliders(backpackLogic.ChestSlotsContainer, false);

		yield return new WaitForSeconds(1f);
		if (backpackLogic.gameObject.activeSelf)
			backpackLogic.ToggleBackpack(false);

		yield return null;

		// Sign about
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_18"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0f, 0f, 0f), 162, 92);
		// Accepting the last frame destroys it and moves the camera to the player plus 2 on x; the
		// loop waits for that destruction.
		frameTextInfo.SetOnClickAcceptBtn(true, ()=>{
			Destroy(frameTextInfo.gameObject);
			Camera.main.GetComponent<CenterCamera>().CustomMove(playerCell.transform.position + new Vector3(2f, 0f, 0f), 2f, null);
		});

		while (frameTextInfo) {
			yield return null;
		}

		// Re-enables the enemy colliders switched off for the drag step.
		foreach (EnemyBeh enemyInCell in gameLogic.EnemyMan.GetEnemies()) {
			enemyInCell.GetComponent<Collider>().enabled = true;
		}

		// Completion is saved here, before the final idle wait and GUI restore.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(this.id, true);

		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING) {
			yield return null;
		}

		// Restores camera centering, input, dragging, the HUD and the map button for normal play.
		if (inventoryContainer) {
			Helpers.SetAllColliders(inventoryContainer, true);
		}
		if (packContainer) {
			Helpers.SetAllColliders(packContainer, true);
		}
		if (chestContainer) {
			Helpers.SetAllColliders(chestContainer, true);
		}

		MonoBehaviourSingleton<InputController>.Instance.settingsContainer.SetCenterCam(true);
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;

		MonoBehaviourSingleton<InputController>.Instance.canDrag = true;
		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(false);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.SetActive(true);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.isEnabled = true;
	}

	/// <summary>
	/// Completion is decided by TutorialBase alone.
	/// </summary>
	public override bool IsCompleted ()
	{
		return base.IsCompleted ();
	}

}
