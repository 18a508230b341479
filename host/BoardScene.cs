// The Board scene (a dungeon floor), built in code: the root objects GameLogic and its managers expect, the prefabs
// code instantiates (cells, gems) as small code-built objects, the camera, and `show`'s board view.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
	static T Child<T>(Component parent, string name) where T : Component
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		return g.AddComponent<T>();
	}

	static void BuildBoard()
	{
		var gm = ASingleton<GameManager>.Instance;
		FillFromResources(gm);

		// camera: Main Camera (CamareLogic) under a CameraShake parent
		var shake = Add<CameraShake>("CameraShake");
		var cam = Child<Camera>(shake, "Main Camera");
		cam.tag = "MainCamera";
		cam.orthographic = true;
		cam.orthographicSize = 5f;
		var camLogic = cam.gameObject.AddComponent<CamareLogic>();
		camLogic.size_16x9 = camLogic.size_4x3 = 10f; // about 7 cells across the portrait screen
		camLogic.boingCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)); // a boss entrance's bounce: up and back
		var centerCam = cam.gameObject.AddComponent<CenterCamera>(); // the tutorials move it as Camera.main's

		var logic = Add<GameLogic>("GameLogic");
		logic.gameObject.tag = "TAG_GameLogic";
		logic.gameObject.AddComponent<LevelSpiderA>();
		logic.camShake = shake;
		logic.CenterCam = centerCam;
		logic.enemyPresetManager = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");
		logic.Cover = Add<BoardCover>("BoardCover");
		logic.Cover.SpriteCellTab = new[] { Sprite.Blank("cover") };
		for (int i = 0; i < 16; i++) Child<SpriteRenderer>(logic.Cover, "Cover" + i).gameObject.SetActive(false);
		logic.BoardAnchor = new GameObject("BoardAnchor").transform;
		logic.bonusDmgElem = Child<BonusDmgElem>(logic, "BonusDmgElem"); // over the aimed enemy: one line per bonus damage of the chain
		logic.bonusDmgElem.labels = Enumerable.Range(0, 5).Select(i => Child<TextMesh>(logic.bonusDmgElem, "Label" + i)).ToArray();

		var input = Add<InputController>("InputController");
		input.Game = logic;
		input.canterCamera = centerCam;

		var magic = Add<MagicManager>("MagicManager");
		logic.magicManager = magic;

		var gui = Add<MainGUI>("MainGUI");
		// the full-screen block InputController raises while a popup is open: over the HUD, under the popups (their panels)
		var block = Child<UIWidget>(gui, "blockGameplayFullScreen");
		block.depth = 50;
		block.gameObject.AddComponent<BoxCollider>().size = new Vector3(10000, 10000, 1);
		block.gameObject.SetActive(false);
		input.blockGameplayFullScreen = block.gameObject;
		// MainGUI.BlockInput's blocker (a boss's entrance, a camera tour): over the HUD, under the popups; its collider on only while blocked
		var blocker = Child<UIWidget>(gui, "BoxBlocker");
		blocker.depth = 50;
		gui.BoxBlocker = blocker.gameObject.AddComponent<BoxCollider>();
		gui.BoxBlocker.size = new Vector3(10000, 10000, 1);
		BuildBoardSkills(magic, gui);
		var holder = Add<Holder>("Holder");
		holder.backpackLogic = Backpack(holder);
		logic.backpackLogic = holder.backpackLogic;
		// ids as Declarations.TUTORIAL_ID_* (one save array with the town's 0..6); GAMEPLAY 2 is "first dungeon won", saved by Victory
		holder.tutorials = new TutorialBase[] { Tutorial<Tutorial_GameplayStart>(holder, 11), Tutorial<Tutorial_GameplayPlay>(holder, 12),
			Tutorial<Tutorial_Victory>(holder, 7), Tutorial<Tutorial_Levelup>(holder, 8), Tutorial<Tutorial_LittleMoves>(holder, 10),
			Tutorial<Tutorial_ChestFoundBackpack>(holder, 9) };
		BuildBoardTutorials(holder);
		holder.noLoafsPopup = NoLoafsButtons(Child<NoLoafsPopup>(holder, "noLoafsPopup")); // out of bread mid-floor (B12)
		gui.levelupContainer = LevelUp(gui);
		var fill = Add<FillUpManager>("FillUpManager");
		var particles = Add<ParticleManager>("ParticleManager");
		foreach (var f in typeof(ParticleManager).GetFields().Where(f => f.FieldType == typeof(GameObject)))
		{
			var p = Engine.NewPrefab(f.Name);
			Child<ParticleSystem>(p.transform, "ps");
			f.SetValue(particles, p);
		}
		Sounds();
		Add<CellManager>("CellManager");
		// the scene's singletons (MonoBehaviourSingleton.Instance would make bare ones, without the scene fill)
		Add<TileSpriteTexture>("TileSpriteTexture"); Add<SelectLine>("SelectLine"); Add<PowerIndicator>("PowerIndicator");
		Add<CellEffectManager>("CellEffectManager"); Add<HealthbarManager>("HealthbarManager"); Add<GemSpriteManager>("GemSpriteManager");
		Add<ScoreEffectManager>("ScoreEffectManager"); Add<AStar>("AStar"); Add<TeleportManager>("TeleportManager");
		Add<TorchManager>("TorchManager"); Add<DiabloManager>("DiabloManager"); Add<WeatherManager>("WeatherManager");
		Add<BoardArry>("BoardArry"); Add<Radar>("Radar"); // Radar.prefabRadarItem: the radar markers' scene item (a CellEffectManager prefab, AfterBoardLoaded)
		Add<PlayerLogic>("PlayerLogic");
		var quests = Add<QuestCompleteContainer>("QuestCompleteContainer"); // "quest complete" popups stack in its container
		quests.container = new GameObject("Popups"); quests.container.transform.SetParent(quests.transform, false);

		SceneManager.sceneLoaded -= AfterBoardLoaded;
		SceneManager.sceneLoaded += AfterBoardLoaded;
		// DecorationsSO.secret ("Prefabs/SecretElem"): the secret area's parent that CreateSecret clones (floors with a SECRET)
		Resources.Register("Prefabs/SecretElem", Engine.NewPrefab("SecretElem").AddComponent<SecretElem>());
		BuildBoardObjects(logic);
		BuildBoardEnemies();
		BuildBoardPvp(logic, gui);
		BuildBoardFlow(logic, input, gui, holder);
		// a cell's object's place, or the board grid's place of a cell that holds none (a door's, a hole's)
		Board.CellToScreen = c => (Vector2)Camera.main.WorldToScreenPoint(MonoBehaviourSingleton<GameLogic>.Instance.BoardArr[c.x, c.y]?.transform.position
			?? Helpers.BoardToWorldPos(new Vector2(c.x, c.y)));
		Show.Views.Clear();
		Show.Views.Add(PrintBoard);
	}

	static TutorialBase Tutorial<T>(Component holder, int id) where T : TutorialBase
	{
		var t = Child<T>(holder, typeof(T).Name);
		t.tuturialName = typeof(T).Name;
		t.id = id;
		return t;
	}

	/// A persistent object's ScriptableObject fields left empty get the asset named by their type (as the scene fill does).
	static void FillFromResources(Component c)
	{
		foreach (var f in c.GetType().GetFields().Where(f => typeof(ScriptableObject).IsAssignableFrom(f.FieldType)))
			if (f.GetValue(c) as UnityEngine.Object == null) f.SetValue(c, Resources.Load(f.FieldType.Name, f.FieldType));
	}

	/// The level-up window (B23, T28; the Board's and the town's hero screen's): three drop surfaces with glows, each adding a
	/// point to its stat when the orb is dropped on it; the draggable orb (a copy is dragged); its buttons: a stat's + and -,
	/// accept, the diamond-paid reset, back.
	static LevelUpContainer LevelUp(Component parent)
	{
		var lu = Child<LevelUpContainer>(parent, "LevelUpContainer");
		lu.dragLevelItem = new GameObject("DragLevelItem"); lu.dragLevelItem.transform.SetParent(lu.transform, false);
		lu.dragLevelItem.AddComponent<BoxCollider>();
		lu.dragLevelItem.AddComponent<UIDragDropItem>().cloneOnDrag = true;
		foreach (var (n, add, minus) in new (string, EventDelegate.Callback, EventDelegate.Callback)[] {
			("Attack", lu.OnAddAttack, lu.OnMinusAttack), ("Health", lu.OnAddHealth, lu.OnMinusHealth), ("Mana", lu.OnAddMana, lu.OnMinusMana) })
		{
			var drop = Child<OnDropLevelSurface>(lu, "Drop" + n);
			drop.gameObject.AddComponent<BoxCollider>(); // the orb's drop lands on it
			drop.glow = new GameObject("glow"); drop.glow.transform.SetParent(drop.transform, false);
			drop.levelup = lu;
			drop.onDropAction = new EventDelegate(add);
			typeof(LevelUpContainer).GetField("Drop" + n).SetValue(lu, drop);
			FlowButton(lu, "btnAdd" + n, add);
			FlowButton(lu, "btnMinus" + n, minus);
		}
		FlowButton(lu, "btnAcceptPoints", lu.OnAccept);
		lu.btnReset = FlowButton(lu, "btnReset", lu.OnNoAccept).gameObject;
		lu.resetLabel = Child<UILabel>(lu.btnReset.transform, "resetLabel"); // its diamond price, hidden with it
		lu.btnBack = FlowButton(lu, "btnBack", lu.OnClose).gameObject;
		return lu;
	}

	/// The backpack (the hero's items: slots 0-1 weapons, 2-4 magic, 5-8 potions), as the skill and weapon code reads it.
	public static BackpackLogic Backpack(Component parent)
	{
		var bp = Child<BackpackLogic>(parent, "BackpackLogic");
		var inv = new GameObject("InventoryElementsContainer"); inv.transform.SetParent(bp.transform, false);
		var chests = new GameObject("ChestElementsContainer"); chests.transform.SetParent(bp.transform, false);
		bp.InventorySlotsContainer = inv; bp.ChestSlotsContainer = chests;
		for (int i = 0; i < 9; i++)
		{
			var slot = Child<BackpackDragAndDropContainer>(inv.transform, "InventorySlot" + i);
			slot.slotId = i; slot.ContainerType = BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY;
		}
		for (int i = 0; i < 3; i++)
		{
			var slot = Child<BackpackDragAndDropContainer>(chests.transform, "ChestSlot" + i);
			slot.slotId = i; slot.gameObject.AddComponent<BoxCollider>(); slot.gameObject.AddComponent<Animator>(); slot.ContainerType = BackpackDragAndDropContainer.CONTAINER_TYPE.CHESTS;
		}
		var rows = Child<UIGrid>(bp, "BackpackRows");
		rows.gameObject.AddComponent<UIScrollView>();
		bp.backpackRowsItemsContainer = rows.gameObject;
		bp.BackpackSlotsContainer = rows.gameObject;
		bp.backpackSlotsGrid = rows;
		var slotPrefab = Engine.NewPrefab("FrameItemSlot");
		slotPrefab.AddComponent<BackpackDragAndDropContainer>().ContainerType = BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK;
		bp.prefabFrameItemSlot = slotPrefab;
		var itemPrefab = Engine.NewPrefab("GameItem");
		itemPrefab.AddComponent<UI2DSprite>(); itemPrefab.AddComponent<BoxCollider>();
		itemPrefab.AddComponent<GameItem>(); itemPrefab.AddComponent<BackpackDragAndDropItem>();
		ItemButton(itemPrefab);
		bp.BackpackPrefab = itemPrefab;
		bp.chestSliderPrefab = Engine.NewPrefab("ChestSlider"); bp.chestSliderPrefab.AddComponent<UISlider>();
		bp.chestLabelOpenPrefab = Engine.NewPrefab("ChestLabelOpen").AddComponent<UILabel>();
		return bp;
	}

	// Prefabs are made once the scene is loaded, outside the scene fill (it would give a prefab's empty fields blanks).
	static void AfterBoardLoaded(Scene s, LoadSceneMode m)
	{
		SceneManager.sceneLoaded -= AfterBoardLoaded;
		// popups, windows and screens start closed, as in the scene
		var holder = MonoBehaviourSingleton<Holder>.Instance;
		var gui = MonoBehaviourSingleton<MainGUI>.Instance;
		var popups = new Component[] { holder.openChestPopup, holder.chestRewardWindow, holder.noMoneyPopup, holder.shopDiamondsPopup, holder.popupItemMagic,
			holder.containerPopupNote, holder.containerPopupMsg, holder.buffPopup, holder.noLoafsPopup, holder.enemyStatsContainer, holder.popupHelp, holder.vipPackPopup,
			gui.winGameScreen, gui.gameOverScreen, gui.levelupPopup, gui.levelupContainer, gui.containerLevelSelect, gui.settingsContainer };
		foreach (var c in popups.Concat(new Component[] { holder.blacksmithLogic, holder.blacksmithUpgradeLogic }))
			if (c != null) c.gameObject.SetActive(false);
		// the popups and the tutorials' overlay are drawn in panels above the HUD and its full-screen block
		foreach (var c in popups.Concat(new Component[] { gui.PopupItem, holder.backpackLogic, holder.overlayLayer.transform })
			.Concat(Engine.Components<QuestListContainer>(true)).Concat(Engine.Components<GameStatisticsContainer>(true)))
			if (c != null && c.GetComponent<UIPanel>() == null) c.gameObject.AddComponent<UIPanel>().depth = 1;
		// runtime references (a cell, an enemy, the PvP link) are empty in the scene: drop the blanks the fill gave them
		var runtime = new[] { typeof(Cell), typeof(EnemyBeh), typeof(NetworkGameLogic), typeof(MagicSkill) };
		foreach (var c in Engine.Components<MonoBehaviour>(true).Where(c => c.GetType().Assembly == typeof(GameLogic).Assembly))
			foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Where(f => runtime.Any(t => t.IsAssignableFrom(f.FieldType))))
				if (f.GetValue(c) is Component blank && blank && blank.name == f.Name && blank.transform.parent == c.transform)
				{
					UnityEngine.Object.Destroy(blank.gameObject);
					f.SetValue(c, null);
				}
		// the win screen's three stars; the quest-complete popup item (B24)
		gui.winGameScreen.stars = Enumerable.Range(1, 3).Select(i => { var g = new GameObject("Star" + i); g.transform.SetParent(gui.winGameScreen.transform, false); return g; }).ToArray();
		var questItem = Engine.NewPrefab("QuestPopupItem").AddComponent<QuestCompletePopupItem>();
		questItem.iconQuest = Child<UI2DSprite>(questItem, "Icon"); questItem.iconQuestFrame = Child<UI2DSprite>(questItem, "Frame");
		questItem.labelInfo = Child<UILabel>(questItem, "Info");
		questItem.gameObject.AddComponent<TweenPosition>().onFinished.Add(new EventDelegate(questItem.OnFinishMoveDown)); // down, a wait, back up and gone
		MonoBehaviourSingleton<QuestCompleteContainer>.Instance.prefabQuestPopupItem = questItem.gameObject;
		MonoBehaviourSingleton<CellManager>.Instance.CellPrefab = CellPrefab();
		MonoBehaviourSingleton<FillUpManager>.Instance.Gem = GemPrefab();
		MonoBehaviourSingleton<GameLogic>.Instance.CellBg = CellBgPrefab();
		// the radar markers (RadarEffect) are copies of the Radar's scene item
		MonoBehaviourSingleton<CellEffectManager>.Instance.effectPrefabs.Add(MonoBehaviourSingleton<Radar>.Instance.prefabRadarItem);
		// ParticleManager.Awake switches its template fireBoss1Prefab off; the skills' shot (FireBoss1) needs an active one
		var shot = Engine.NewPrefab("FireBoss1Shot"); shot.AddComponent<ParticleSystem>();
		UnityEngine.Object.FindObjectOfType<ParticleManager>().fireBoss1Prefab = shot;
		var secretBg = Engine.NewPrefab("SecretBg"); secretBg.AddComponent<SpriteRenderer>(); // a secret area's cover tile (B29)
		MonoBehaviourSingleton<GameLogic>.Instance.secretManager.secretPrefab = secretBg;
	}

	static GameObject CellPrefab()
	{
		var go = Engine.NewPrefab("Cell");
		go.layer = GAMELayers.L_CELLS;
		var box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(1f, 1f, 0.2f);
		go.AddComponent<SpriteRenderer>();
		var cell = go.AddComponent<Cell>();
		cell.SpriteRen = go.GetComponent<SpriteRenderer>();
		cell.SpriteRenSelect = Child<SpriteRenderer>(cell, "Select");
		cell.SpriteFrame = Child<SpriteRenderer>(cell, "Frame");
		cell.HealthBar = Child<SpriteRenderer>(cell, "HealthBar").gameObject; // an enemy's bar: border + "bar"
		Child<SpriteRenderer>(cell.HealthBar.transform, "bar");
		cell.Mark = Child<SpriteRenderer>(cell, "Mark").gameObject;
		cell.Level = Child<SpriteRenderer>(cell, "Level").gameObject; // the level badge (sorted above a boss as it lands)
		Child<TextMesh>(cell.Level.transform, "LevelText"); // an enemy's level
		var embers = Child<ParticleSystem>(cell, "Particles"); // the cell's own particles, kept on while a chimera statue's breath is off
		embers.gameObject.AddComponent<ParticleSystemRenderer>(); // (ChimeraBeh.ChangeLayer re-sorts them)
		return go;
	}

	static GameObject GemPrefab()
	{
		var go = Engine.NewPrefab("Gem");
		var gem = go.AddComponent<GemMove>();
		gem.SpriteRen = go.AddComponent<SpriteRenderer>();
		return go;
	}

	static GameObject CellBgPrefab()
	{
		var go = Engine.NewPrefab("CellBg");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<CellPreview>();
		return go;
	}

	// ---- show: the board as a grid of cell types, the hero, enemies with health, effects; the hero's stats ----
	static void PrintBoard(TextWriter o)
	{
		var logic = UnityEngine.Object.FindObjectOfType<GameLogic>();
		if (logic == null || logic.BoardArr == null) return;
		o.WriteLine("state: " + logic.State + "   floor " + (logic.dungeon ? logic.dungeon.curLevelIndex + 1 : 0));
		o.WriteLine("board (x right, y down; . hole  # wall  @ hero  E enemy  r/g/b/y gem  x exp  D door  C chest  o object (listed below)  * special; +effect):");
		for (int y = 0; y < logic.BoardArr.GetLength(1); y++)
		{
			var row = new System.Text.StringBuilder(y.ToString().PadLeft(2) + " ");
			for (int x = 0; x < logic.BoardArr.GetLength(0); x++)
			{
				var c = logic.BoardArr[x, y];
				string t = c == null ? " " : CellChar(c);
				if (c != null && c.specialType != Cell.SPECIALTYPE.NONE) t = "*";
				bool eff = c != null && c.cellEffects.Any(e => e != null && e.effectType != CellEffectType.Power);
				row.Append(t).Append(eff ? "+" : " ");
			}
			o.WriteLine(row.ToString());
		}
		foreach (var e in logic.EnemyMan.GetEnemies())
			o.WriteLine("  enemy " + e.name + " id " + e.id + " at " + e.cell?.X + "," + e.cell?.Y + " hp " + e.live + "/" + e.liveMax + (e.wasKilled ? " (killed)" : "")
				+ (e.skillsInUse.Count > 0 ? "  skills " + string.Join(", ", e.skillsInUse.Select(s => s?.GetType().Name)) : ""));
		foreach (var c in logic.BoardArr)
			if (c != null && CellChar(c) == "o")
				o.WriteLine("  object " + c.Type + " at " + c.X + "," + c.Y + (logic.generatorManager.FindGenerator(c) is GeneratorBeh g ? " charge " + g.lightLevel + "/3" : "")
					+ (logic.torchManager.FindTorch(c) is TorchBeh t ? (t.IsFired() ? " lit" : " unlit") : ""));
		foreach (var gate in logic.gatemanager.GetGateArr())
			o.WriteLine("  gate " + gate.ID + " at " + gate.FilarA?.X + "," + gate.FilarA?.Y + ".." + gate.FilarB?.X + "," + gate.FilarB?.Y + " " + gate.SType);
		var diablo = logic.diabloManager;
		if (diablo.boss != null) // Diablo's arena: the orb that can be collected now, the meteor marks
			o.WriteLine("  arena: active orb " + (diablo.GreenActive ? "green" : diablo.RedActive ? "red" : diablo.BlueActive ? "blue" : diablo.YellowActive ? "yellow" : "none")
				+ ", meteor marks " + Engine.AllObjects.Count(m => m && m.activeInHierarchy && m.name == "Mark(Clone)"));
		if (logic.slime != null && logic.slime.gameObject.activeInHierarchy) // B61 the slime over the board
			o.WriteLine("  slime over the board: " + (logic.slime.IsOpen() ? "open, " + logic.slime.turnsDuration + " more turns" : "closing"));
		foreach (var c in logic.BoardArr)
			if (c != null)
				foreach (var e in c.cellEffects.Where(e => e != null))
					o.WriteLine("  effect " + e.effectType + " at " + c.X + "," + c.Y);
		var h = MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats;
		o.WriteLine("hero: health " + h.StatsHealth + "/" + h.MaxHealth + "  mana " + h.StatsMana + "/" + h.MaxMana + "  attack " + h.StatsAttack + "/" + h.MaxAttack
			+ "  money " + h.StatsMoney + "  exp " + h.StatsExp + "  level " + h.Level + "  bread " + h.StatsBread);
	}

	public static string CellChar(Cell c)
	{
		switch (c.Type)
		{
			case Cell.TYPE.T_HOLE: return ".";
			case Cell.TYPE.T_WALL: return "#";
			case Cell.TYPE.T_PLAYER: return "@";
			case Cell.TYPE.T_ENEMY: return "E";
			case Cell.TYPE.T_ATTACK: return "r";
			case Cell.TYPE.T_HEALTH: return "g";
			case Cell.TYPE.T_MANA: return "b";
			case Cell.TYPE.T_MONEY: return "y";
			case Cell.TYPE.T_EXP: return "x";
			case Cell.TYPE.T_DOOR: return "D";
			case Cell.TYPE.T_CHEST: return "C";
			default: return ((int)c.Type).ToString().Substring(0, 1) == "-" ? "?" : "o";
		}
	}
}

/// Drives a floor for the start and the tests: a dungeon from level CSVs, entering it, settling turns, reading cells.
public static class Floor
{
	/// A dungeon whose floors are the given level CSVs (CellLevelEditorHelper format, "type[:id]" per cell), in order.
	public static DungeonSO Dungeon(Cell.ENVIROTYPE env, params string[] floorCsvs)
	{
		var d = ScriptableObject.CreateInstance<DungeonSO>();
		d.name = "TestDungeon";
		var game = Resources.Load<DungeonSO>("Dungeons/Dungeon1"); // the game's enemy spawners
		d.spawner_1x1 = game.spawner_1x1; d.spawner_2x2 = game.spawner_2x2; d.spawner_3x3 = game.spawner_3x3; d.spawner_Hive_1 = game.spawner_Hive_1;
		for (int i = 0; i < floorCsvs.Length; i++)
		{
			var info = ScriptableObject.CreateInstance<LevelInfo>();
			info.name = "Floor_" + (i + 1);
			info.environment = env;
			info.levelCSV = new TextAsset(floorCsvs[i]);
			typeof(LevelInfo).GetMethod("LoadBoardFromCSV", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(info, null);
			d.levels.Add(new LevelMapInfo { levelInfo = info, environment = env, difficulty_min = 1, difficulty_max = 1 });
		}
		return d;
	}

	/// Sets the dungeon as current (as LevelSelectContainer does), loads "Board" and runs until the first turn waits for input.
	public static void Enter(DungeonSO dungeon)
	{
		ASingleton<GameManager>.Instance.currentDungeon = dungeon;
		ASingleton<GameManager>.Instance.currentDungeonLevelNumber = Resources.Load<DungeonsManager>("DungeonsManager").dungeons.IndexOf(dungeon);
		dungeon.StartDungeon();
		SceneManager.LoadScene("Board");
		Engine.Step();
		Settle();
	}

	public static GameLogic Logic => MonoBehaviourSingleton<GameLogic>.Instance;
	public static PlayerStats Hero => MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats;
	public static Cell At(int x, int y) => Logic.BoardArr[x, y];

	/// Runs frames until GameLogic waits for input again (ST_DONOTHING) or the scene/state stops (game over); false on timeout.
	public static bool Settle(float maxSeconds = 30f)
	{
		for (int i = 0; i < maxSeconds / Engine.FrameTime; i++)
		{
			var l = UnityEngine.Object.FindObjectOfType<GameLogic>();
			if (l != null && (l.State == GameLogic.STATE.ST_DONOTHING || l.State == GameLogic.STATE.ST_GAMEOVER)) return true;
			Engine.Step();
		}
		return false;
	}
}
