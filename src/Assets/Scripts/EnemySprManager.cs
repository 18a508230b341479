/*
 * Maps an environment type to its enemy sprite set and finds sprites either by enemy type and
 * index or by name, through a case-insensitive name map that is built on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CreateAssetMenu]
public class EnemySprManager : ScriptableObject
{
	public SprEnemySet iceSet;
	public SprEnemySet grassSet;
	public SprEnemySet desertSet;
	public SprEnemySet lavaSet;
	public SprEnemySet rockSet;
	public List<Sprite> customSprSet = new List<Sprite> ();

	Dictionary<string,Sprite> spriteMap = new Dictionary<string, Sprite> (StringComparer.OrdinalIgnoreCase);

	public SprEnemySet GetEnemySet (Cell.ENVIROTYPE enviroType)
	{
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

	public Sprite GetSprite (Cell.ENVIROTYPE enviroType, Cell.ENEMYTYPE enemyType, int id)
	{
		SprEnemySet sprSet = GetEnemySet (enviroType);
		if (sprSet == null) {
			return null;
		}
		return sprSet.GetSprite (enemyType, id);
	}

	public Sprite GetSprite (string spriteName)
	{
		// An empty map triggers a rebuild, so the first name lookup fills it. A map that already
		// has entries is not refreshed here, even after the lists change.
		if (spriteMap.Count <= 0) {
			Remap ();
		}
		Sprite retSprite = null;
		spriteMap.TryGetValue (spriteName, out retSprite);
		if (retSprite == null) {
			Debug.LogError ("No sprite in map: " + spriteName + " - Try add sprite to proper list or remap first.");
			return null;
		}

		return retSprite;
	}

	/// <summary>
	/// A later list overwrites earlier entries that have the same name, so custom sprites win over
	/// rock, rock over desert, and so on back through the call order. All five sets must be
	/// assigned, because UpdateSprEnemySet reads their lists without a null check.
	/// </summary>
	public void Remap ()
	{
		spriteMap.Clear ();
		UpdateSprEnemySet (iceSet);
		UpdateSprEnemySet (lavaSet);
		UpdateSprEnemySet (grassSet);
		UpdateSprEnemySet (desertSet);
		UpdateSprEnemySet (rockSet);
		UpdateSprEnemySetList (customSprSet);
	}

	void UpdateSprEnemySetList (List<Sprite> spritesList)
	{
		
		for (int i = 0; i < spritesList.Count; i++) {
			Sprite s = spritesList [i];
			// Unity's implicit bool skips empty or destroyed sprite slots.
			if (s) {
				spriteMap [s.name] = s;
			}
		}
	}

	void UpdateSprEnemySet (SprEnemySet sprEnemySet)
	{

		UpdateSprEnemySetList (sprEnemySet.enemies_1x1);
		UpdateSprEnemySetList (sprEnemySet.enemies_2x2);
		UpdateSprEnemySetList (sprEnemySet.enemies_3x3);
		UpdateSprEnemySetList (sprEnemySet.enemies_hive_1);
		UpdateSprEnemySetList (sprEnemySet.enemies_5x5);
	}
}
