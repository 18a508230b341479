// The Board scene's objects for enemy skills and bosses (jobs B51–B90): the floating damage text the hurt code places
// (TextManager: an "Anchor" and a text item with a TextMesh child and an Animator), the skills' shot prefabs. Called by BuildBoard.
using UnityEngine;

public static partial class Scenes
{
	static void BuildBoardEnemies()
	{
		var text = Add<TextManager>("TextManager");
		new GameObject("Anchor").transform.SetParent(text.transform, false);
		var item = new GameObject("TextItem");
		item.AddComponent<Animator>();
		Child<TextMesh>(item.transform, "Text");
		item.AddComponent<TextAnim>();
		text.ItemPrefab = item;
		// the flying shots that skills fire (FireBoss1 colours its ParticleSystem, FireSprite sets its SpriteRenderer)
		var particles = Object.FindObjectOfType<ParticleManager>();
		particles.fireBoss1Prefab.AddComponent<ParticleSystem>();
		// ParticleManager.Awake deactivates the shot template, yet FireBoss1 reads the clone's ParticleSystem before activating it:
		// the template is made active again once the scene has woken
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += ShotTemplateActive;
		particles.prefabEmptySr.AddComponent<SpriteRenderer>();
		// the bosses' HUD health bars (HealthbarManager.AddBossHealthBar): a grid in a panel, a bar prefab with its slider and labels
		var bars = Object.FindObjectOfType<HealthbarManager>();
		bars.panel = Child<UIPanel>(bars, "BossBars");
		bars.grid = Child<UIGrid>(bars.panel, "Grid");
		var bar = Engine.NewPrefab("Healthbar");
		var hb = bar.AddComponent<HealthbarItem>();
		hb.slider = Child<UISlider>(bar.transform, "Slider"); hb.labelName = Child<UILabel>(bar.transform, "Name"); hb.labelHealth = Child<UILabel>(bar.transform, "Health");
		bars.prefabHealthbar = bar;
		// a boss floor's entry: the hero arrives through the portal (an Animator child with the portrait's renderer)
		var logic = Object.FindObjectOfType<GameLogic>();
		logic.PortalSequence = new GameObject("PortalSequence");
		var portal = Child<Animator>(logic.PortalSequence.transform, "Portal");
		Child<SpriteRenderer>(portal, "Portrait");
		logic.PortalSequence.SetActive(false);
		// Diablo's Armageddon: marks on the aimed cells and the meteors that fall on them
		var diablo = Object.FindObjectOfType<DiabloManager>();
		logic.diabloManager = diablo; diablo.gameLogic = logic;
		diablo.prefabMeteor = Engine.NewPrefab("Meteor"); diablo.prefabMeteor.AddComponent<MeteorBeh>();
		diablo.prefabMark = Engine.NewPrefab("Mark"); diablo.prefabMark.AddComponent<SpriteRenderer>();
		// rock floors' rain (a ParticleSystem with a splash child) and thunder
		logic.rain = Add<RainEffect>("RainEffect");
		logic.rain.RainPrefab = Engine.NewPrefab("Rain");
		Child<ParticleSystem>(Child<ParticleSystem>(logic.rain.RainPrefab.transform, "RainParticle"), "Splash");
		logic.rain.ThunderPrefab = Engine.NewPrefab("Thunder");
		Child<ParticleSystem>(logic.rain.ThunderPrefab.transform, "ThunderParticle");
		// the Feral Ogre's countdown stone bombs (a TextMesh shows the turns left) and the Vessel's pylon pairs (normal/active/charging looks)
		logic.stoneBombManager = Add<StoneBombManager>("StoneBombManager");
		var bomb = Engine.NewPrefab("StoneBomb");
		bomb.AddComponent<StoneBombBeh>().textMesh = Child<TextMesh>(bomb.transform, "Turns");
		logic.stoneBombManager.stoneBombPrefab = bomb;
		logic.pylonManager = Add<PylonManager>("PylonManager");
		logic.pylonManager.gameLogic = logic;
		var pylon = Engine.NewPrefab("Pylon");
		var pb = pylon.AddComponent<PylonBeh>();
		pb.ObjNormal = Child(pylon.transform, "Normal");
		pb.ObjActive = Child(pylon.transform, "Active");
		pb.ObjCharging = Child(pylon.transform, "Charging");
		logic.pylonManager.PylonPrefab = pylon;
		// the Vessel's telekinesis spikes (small, big, corner): the "Attack" clip's event calls AnimOver
		logic.pylonManager.Spike1 = Spike(logic.pylonManager, SpikeBeh.STYPE.SMALL);
		logic.pylonManager.Spike2 = Spike(logic.pylonManager, SpikeBeh.STYPE.BIG);
		logic.pylonManager.Spike3 = Spike(logic.pylonManager, SpikeBeh.STYPE.CORNER);
		// the Golden Dragon's incineration: the dragon flying over the board and the burning-cell marks
		logic.incirenateManager = Add<IncirenateManager>("IncirenateManager");
		logic.incirenateManager.gameLogic = logic;
		logic.incirenateManager.Dragon = Child(logic.incirenateManager.transform, "Dragon");
		var burn = Engine.NewPrefab("Burn");
		burn.AddComponent<BurnBeh>().SprRen = burn.AddComponent<SpriteRenderer>();
		logic.incirenateManager.BurnPrefab = burn;
	}

	static SpikeBeh Spike(PylonManager pylons, SpikeBeh.STYPE type)
	{
		var go = Child(pylons.transform, "Spike" + type);
		go.AddComponent<Animator>();
		var ev = go.AddComponent<ClipEvent>(); ev.state = "Attack"; ev.method = "AnimOver";
		var spike = go.AddComponent<SpikeBeh>();
		spike.SType = type;
		return spike;
	}

	static void ShotTemplateActive(UnityEngine.SceneManagement.Scene s, UnityEngine.SceneManagement.LoadSceneMode m)
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= ShotTemplateActive;
		Object.FindObjectOfType<ParticleManager>().fireBoss1Prefab.SetActive(true);
	}
}

/// An animation clip's event (Unity calls a method of the object at a time of the clip): once the object's Animator has
/// played `state` for `time` seconds, `method` is sent to the object.
public class ClipEvent : MonoBehaviour
{
	public string state, method;
	public float time = 0.9f;
	float last = float.MaxValue;

	void Update()
	{
		var info = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		float t = info.IsName(state) ? info.normalizedTime : -1f;
		if (t >= time && last < time) SendMessage(method);
		last = t;
	}
}
