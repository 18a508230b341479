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
	}
}
