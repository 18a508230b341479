/*
 * Singleton that keeps the gem sprite set, loading it from Resources in Awake when the inspector
 * leaves it empty.
 */
using UnityEngine;

public class GemSpriteManager : MonoBehaviourSingleton<GemSpriteManager>
{
	public SprGemsSet sprGemSet;

	private void Awake()
	{
		if (sprGemSet == null)
		{
			sprGemSet = Resources.Load<SprGemsSet>("SpriteSets/Gems/SprGemsSet");
		}
	}
}
