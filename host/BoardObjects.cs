// The Board scene's board objects (jobs B26–B50): the prefabs their managers instantiate and the values the scene
// sets on them. Called by BuildBoard once GameLogic exists; other manager fields are left to the scene fill.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static void BuildBoardObjects(GameLogic game)
	{
		var gates = new GameObject("GateManager").AddComponent<GateManager>();
		gates.transform.parent = game.transform;
		gates.gameLogic = game;
		gates.ColorArry = new[] { Color.green, Color.red, Color.blue, Color.yellow };
		game.gatemanager = gates;

		// a chest in the backpack: its start button (a widget with a label) and diamond price
		var bp = MonoBehaviourSingleton<Holder>.Instance.backpackLogic; // before the backpack loads its items (Awake)
		bp.chestStartPrefab = Engine.NewPrefab("ChestStart");
		bp.chestStartPrefab.AddComponent<UIWidget>();
		Part(bp.chestStartPrefab, "label").AddComponent<UILabel>();
		bp.diamondPrefab = Engine.NewPrefab("ChestDiamond");
		Part(bp.diamondPrefab, "label").AddComponent<UILabel>();

		ChestWindows(MonoBehaviourSingleton<Holder>.Instance); // the chest question (B26) and its reward window, as in the town

		// the "+N" texts over collected diamonds and hits
		var texts = new GameObject("TextManager").AddComponent<TextManager>();
		Part(texts.gameObject, "Anchor");
		texts.ItemPrefab = Part(texts.gameObject, "TextAnim");
		texts.ItemPrefab.AddComponent<Animator>();
		texts.ItemPrefab.AddComponent<TextAnim>();
		Part(texts.ItemPrefab, "Text").AddComponent<TextMesh>();
		SceneManager.sceneLoaded -= AfterBoardObjectsLoaded;
		SceneManager.sceneLoaded += AfterBoardObjectsLoaded;
	}

	// Prefabs after the scene fill (it would give their empty fields blanks).
	static void AfterBoardObjectsLoaded(Scene s, LoadSceneMode m)
	{
		SceneManager.sceneLoaded -= AfterBoardObjectsLoaded;
		var game = MonoBehaviourSingleton<GameLogic>.Instance;
		// turn state that the scene leaves empty (the fill would give it a blank cell / enemy)
		if (game.CellTeleport) Object.Destroy(game.CellTeleport.gameObject);
		if (game.onEnemy) Object.Destroy(game.onEnemy.gameObject);
		game.CellTeleport = null; game.onEnemy = null;

		// the note popup (B28): laid out by aspect helpers, scrolled by a bar
		var note = MonoBehaviourSingleton<Holder>.Instance.containerPopupNote;
		note.gameObject.AddComponent<AspectPosition>();
		note.gameObject.AddComponent<AspectScale>();
		note.scrollView.verticalScrollBar = Part(note.scrollView.gameObject, "ScrollBar").AddComponent<UIProgressBar>();

		var gates = game.gatemanager;
		var gate = Engine.NewPrefab("Gate");
		var gateBeh = gate.AddComponent<GateBeh>();
		gateBeh.LeverTop = SpriteChild(gate, "LeverTop");
		gateBeh.GateTopPrefab = Engine.NewPrefab("GateTop");
		gateBeh.GateTopPrefab.AddComponent<SpriteRenderer>();
		gateBeh.AnimCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		gates.GatePrefab = gate;
		gates.GateOccluderPrefab = Engine.NewPrefab("GateOccluder");
		gates.GateOccluderPrefab.AddComponent<SpriteRenderer>();
		SpriteChild(gates.GateOccluderPrefab, "Center");
	}

	static GameObject Part(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static SpriteRenderer SpriteChild(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<SpriteRenderer>();
	}
}
