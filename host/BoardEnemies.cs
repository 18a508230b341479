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
		// rock floors' rain (a ParticleSystem with a splash child) and thunder
		logic.rain = Add<RainEffect>("RainEffect");
		logic.rain.RainPrefab = Engine.NewPrefab("Rain");
		Child<ParticleSystem>(Child<ParticleSystem>(logic.rain.RainPrefab.transform, "RainParticle"), "Splash");
		logic.rain.ThunderPrefab = Engine.NewPrefab("Thunder");
		Child<ParticleSystem>(logic.rain.ThunderPrefab.transform, "ThunderParticle");
	}
}
