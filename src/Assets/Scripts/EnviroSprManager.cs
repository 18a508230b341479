/*
 * Picks one of five environment sprite sets by environment type and passes wall and tile lookups
 * on to that set; also holds the sprite, tint and scale for each effect.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class EnviroSprManager : ScriptableObject
{
	public SprEnviroSet iceSet, grassSet, desertSet, lavaSet, rockSet;
	public List<EffectSptire> effectSprites = new List<EffectSptire> ();
	[System.Serializable]
	public class EffectSptire
	{
		public CellEffectType effectType;
		public Sprite sprite;
		public Color col = Color.white;
		public Vector3 scale = Vector3.one;
	}

	public EffectSptire GetEffectSprite (CellEffectType effectType)
	{
		// Returns the first entry whose effect type matches, or null when none does; duplicates
		// after the first are ignored.
		EffectSptire sp = effectSprites.Find (e => {
			return e.effectType == effectType;
		});

		return sp;
	}

	public SprEnviroSet GetEnviroSet (Cell.ENVIROTYPE enviroType)
	{
		// E_NONE and any value without a case give null, which GetWall and GetSprite then return
		// as a null sprite.
		switch (enviroType) {
		case Cell.ENVIROTYPE.E_NONE:
			return null;
		case Cell.ENVIROTYPE.E_ICE:
			return iceSet;
		case Cell.ENVIROTYPE.E_GRASS:
			return grassSet;
		case Cell.ENVIROTYPE.E_DESERT:
			return desertSet;
		case Cell.ENVIROTYPE.E_LAVA:
			return lavaSet;
		case Cell.ENVIROTYPE.E_ROCK:
			return rockSet;
		}
		return null;
	}

	public Sprite GetWall (Cell.ENVIROTYPE enviroType, Cell.WALLTYPE wallType)
	{
		SprEnviroSet sprSet = GetEnviroSet (enviroType);

		if (sprSet == null) {
			return null;
		}

		return sprSet.GetWall (wallType);
	}

	public Sprite GetSprite (Cell.ENVIROTYPE enviroType, Cell.TYPE type)
	{
		SprEnviroSet sprSet = GetEnviroSet (enviroType);
		if (sprSet == null) {
			return null;
		}
		return sprSet.GetSprite (type);
	}
}
