// The Board scene's objects for enemy skills and bosses (jobs B51–B90): the floating damage text the hurt code places
// (TextManager: an "Anchor" and a text item with a TextMesh child and an Animator), the skills' shot prefabs. Called by BuildBoard.
using UnityEngine;

public static partial class Scenes
{
	static void BuildBoardEnemies()
	{
		// the "+N" texts over hits and collected diamonds
		var text = Add<TextManager>("TextManager");
		new GameObject("Anchor").transform.SetParent(text.transform, false);
		var item = new GameObject("TextItem");
		item.AddComponent<Animator>();
		Child<TextMesh>(item.transform, "Text");
		item.AddComponent<TextAnim>();
		text.ItemPrefab = item;
		// the flying shots that skills fire (FireSprite sets its SpriteRenderer; FireBoss1's shot is made in AfterBoardLoaded)
		var particles = Object.FindObjectOfType<ParticleManager>();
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
		// B61 the slime over the hero (ESkill_Slime): closed until Open; its close clip's event (CloseEvent) hides it
		logic.slime = Add<Slime>("Slime");
		logic.slime.anim = logic.slime.gameObject.AddComponent<Animator>();
		var closed = logic.slime.gameObject.AddComponent<ClipEvent>(); closed.state = "Anim_SlimeClose"; closed.method = "CloseEvent";
		logic.slime.gameObject.SetActive(false);
		// rock floors' rain (a ParticleSystem with a splash child) and thunder
		logic.rain = Add<RainEffect>("RainEffect");
		logic.rain.RainPrefab = Engine.NewPrefab("Rain");
		Child<ParticleSystem>(Child<ParticleSystem>(logic.rain.RainPrefab.transform, "RainParticle"), "Splash");
		logic.rain.ThunderPrefab = Engine.NewPrefab("Thunder");
		Child<ParticleSystem>(logic.rain.ThunderPrefab.transform, "ThunderParticle");
		// the Vessel's telekinesis spikes (BuildBoardObjects): their "Attack" clip's event calls AnimOver
		foreach (var spike in new[] { logic.pylonManager.Spike1, logic.pylonManager.Spike2, logic.pylonManager.Spike3 })
		{
			var ev = spike.gameObject.AddComponent<ClipEvent>(); ev.state = "Attack"; ev.method = "AnimOver";
		}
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
