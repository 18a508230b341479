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
		Child(bp.chestStartPrefab.transform, "label").AddComponent<UILabel>();
		bp.diamondPrefab = Engine.NewPrefab("ChestDiamond");
		Child(bp.diamondPrefab.transform, "label").AddComponent<UILabel>();

		ChestWindows(MonoBehaviourSingleton<Holder>.Instance); // the chest question (B26) and its reward window, as in the town

		// the Vessel of the Wicked's three spikes (B39): animated (SpikeBeh.Awake takes its Animator), small, big and corner
		var pylons = new GameObject("PylonManager").AddComponent<PylonManager>();
		pylons.transform.parent = game.transform;
		game.pylonManager = pylons;
		pylons.Spike1 = Spike(pylons, SpikeBeh.STYPE.SMALL); pylons.Spike2 = Spike(pylons, SpikeBeh.STYPE.BIG); pylons.Spike3 = Spike(pylons, SpikeBeh.STYPE.CORNER);
		// level dressing (B44): the decorations DecorationsSO names ("Prefabs/Decor<Enviro><id>"), one sprite each
		foreach (var (env, count) in new[] { (Cell.ENVIROTYPE.E_NONE, 1), (Cell.ENVIROTYPE.E_GRASS, 2) })
			for (int id = 0; id < count; id++)
			{
				var decor = Engine.NewPrefab("Decor" + (env == Cell.ENVIROTYPE.E_NONE ? "Custom" : "Grass") + id);
				decor.AddComponent<SpriteRenderer>();
				var elem = decor.AddComponent<DecorationElem>();
				elem.id = id; elem.enviroType = env;
				Resources.Register("Prefabs/" + decor.name, elem);
			}
		SceneManager.sceneLoaded -= AfterBoardObjectsLoaded;
		SceneManager.sceneLoaded += AfterBoardObjectsLoaded;
	}

	static SpikeBeh Spike(PylonManager pylons, SpikeBeh.STYPE type)
	{
		var go = Child(pylons.transform, "Spike" + type);
		go.AddComponent<Animator>();
		var spike = go.AddComponent<SpikeBeh>();
		spike.SType = type;
		return spike;
	}

	// Prefabs after the scene fill (it would give their empty fields blanks).
	static void AfterBoardObjectsLoaded(Scene s, LoadSceneMode m)
	{
		SceneManager.sceneLoaded -= AfterBoardObjectsLoaded;
		var game = MonoBehaviourSingleton<GameLogic>.Instance;

		// the note popup (B28): laid out by aspect helpers, scrolled by a bar
		var note = MonoBehaviourSingleton<Holder>.Instance.containerPopupNote;
		note.gameObject.AddComponent<AspectPosition>();
		note.gameObject.AddComponent<AspectScale>();
		note.scrollView.verticalScrollBar = Child(note.scrollView.transform, "ScrollBar").AddComponent<UIProgressBar>();
		NoteButtons(note); // its close button and backdrop, shown on the Board

		var gates = game.gatemanager;
		var gate = Engine.NewPrefab("Gate");
		var gateBeh = gate.AddComponent<GateBeh>();
		gateBeh.LeverTop = Child<SpriteRenderer>(gate.transform, "LeverTop");
		gateBeh.GateTopPrefab = Engine.NewPrefab("GateTop");
		gateBeh.GateTopPrefab.AddComponent<SpriteRenderer>();
		gateBeh.AnimCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		gates.GatePrefab = gate;
		gates.GateOccluderPrefab = Engine.NewPrefab("GateOccluder");
		gates.GateOccluderPrefab.AddComponent<SpriteRenderer>();
		Child<SpriteRenderer>(gates.GateOccluderPrefab.transform, "Center");

		// chimera statues' breath (B33; the Iron Giant's floor re-sorts one, B41): a particle system per element
		var chimeras = game.chimeraManager;
		chimeras.Fire = Breath("Fire"); chimeras.Poison = Breath("Poison"); chimeras.Electric = Breath("Electric"); chimeras.Ice = Breath("Ice");
		// the Feral Ogre's stone bomb (B37): a countdown text
		var bomb = Engine.NewPrefab("StoneBomb").AddComponent<StoneBombBeh>();
		bomb.textMesh = Child(bomb.transform, "Countdown").AddComponent<TextMesh>();
		game.stoneBombManager.stoneBombPrefab = bomb.gameObject;
		// the Rock Golem's generators (B38): three charge lights; the zone's lightning
		var generator = Engine.NewPrefab("Generator").AddComponent<GeneratorBeh>();
		generator.light_1 = Child(generator.transform, "Light1"); generator.light_2 = Child(generator.transform, "Light2"); generator.light_3 = Child(generator.transform, "Light3");
		game.generatorManager.generatorPrefab = generator.gameObject;
		game.generatorManager.blowEffectPrefab = Engine.NewPrefab("GeneratorBlow");
		Child<SpriteRenderer>(game.generatorManager.blowEffectPrefab.transform, "Lightning");
		// the Vessel of the Wicked's pylon pairs (B39): normal, active and charging looks
		var pylon = Engine.NewPrefab("Pylon").AddComponent<PylonBeh>();
		pylon.ObjNormal = Child(pylon.transform, "Normal"); pylon.ObjActive = Child(pylon.transform, "Active"); pylon.ObjCharging = Child(pylon.transform, "Charging");
		game.pylonManager.PylonPrefab = pylon.gameObject;
		// the Golden Dragon's burning cells (B40)
		var burn = Engine.NewPrefab("Burn").AddComponent<BurnBeh>();
		burn.SprRen = burn.gameObject.AddComponent<SpriteRenderer>();
		game.incirenateManager.BurnPrefab = burn.gameObject;
		// the Iron Giant's metal-lock lever (B41): flipped when pulled
		game.lockManager.lever.gameObject.AddComponent<SpriteRenderer>();
	}

	static GameObject Breath(string element)
	{
		var breath = Engine.NewPrefab("Chimera" + element);
		var ps = Child(breath.transform, "Breath");
		ps.AddComponent<ParticleSystem>(); ps.AddComponent<ParticleSystemRenderer>();
		return breath;
	}
}
