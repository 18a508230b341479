/*
 * Resolves hero sprites by building their names and looking them up in a case-insensitive map,
 * falling back to the invalid sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CreateAssetMenu]
public class PlayerProfileSet : ScriptableObject {
	public Sprite invalid;
	public List<Sprite> sprites=new List<Sprite>();
	Dictionary<string,Sprite> spriteMap = new Dictionary<string, Sprite> (StringComparer.OrdinalIgnoreCase);
	public bool remap;
	public Sprite GetSpriteId(int playerId,int size=1){
		string id="hero";
		// Names are one-based: player 0 with size 2 gives "hero_1_big", with size 0 gives
		// "hero_frame_1", and with any other size gives "hero_1".
		int temp = playerId + 1;

		switch (size) {
		case 2:
			id += "_" + temp + "_big";
			break;
		case 0:
			id += "_frame_" + temp;
			break;
		default:
			id += "_" + temp;
			break;
		}
		return GetSprite (id);
	}

	public Sprite GetSprite (string spriteName)
	{
		Sprite retSprite = null;

		if (spriteMap.Count <= 0) {
			Remap ();
		}

		retSprite = null;
		spriteMap.TryGetValue (spriteName, out retSprite);
		if (retSprite == null) {
			Debug.LogError ("No sprite in map: "+spriteName+" - Try add sprite to proper list or remap first.");
			return invalid;
		}

		return retSprite;
	}

	public void Remap ()
	{
		spriteMap.Clear ();
		Sprite s = null;
		for (int i = 0; i < sprites.Count; i++) {
			s = sprites [i];
			if(s){
				spriteMap [s.name] = s;
			}else{
				// Null slots are removed from the list itself, and i-- stops the entry that shifts
				// into this slot from being skipped.
				sprites.RemoveAt (i);
				i--;
			}
		}
	}

	void OnValidate ()
	{
		// The remap flag works as an inspector toggle: ticking it rebuilds the map and clears the
		// flag again.
		if (remap) {
			remap = false;
			Remap ();
		}
	}

}
