/*
 * Serves item sprites from a SprItemsSet asset, either assigned in the inspector or loaded from
 * Resources. Every getter reloads the set if it is still null, so calls made before Awake still
 * work. Each getter falls back to SprInvalid when the set returns no sprite.
 */
using UnityEngine;

public class SpriteKeeper : MonoBehaviourSingleton<SpriteKeeper> {

	public SprItemsSet	spritesSet;	
	public Sprite SprInvalid;
	
	#region MONO BEHAVIOUR

	void Awake() {
		gameObject.name = "SpriteKeeper";

		if (spritesSet == null) {
            spritesSet = Resources.Load<SprItemsSet>("SpriteSets/Items/SprItemsSet");
		}
	}

	#endregion

	public Sprite GetItemSprite(string name) {
		if (spritesSet == null) {
			spritesSet = Resources.Load<SprItemsSet>("SpriteSets/Items/SprItemsSet");
		}

		Sprite finalSpr = spritesSet.GetSprite(name);
		// Unity's Object bool conversion is false for null or destroyed sprites, which sends those
		// cases to SprInvalid.
		if(finalSpr) {
			return finalSpr;
		}
		return SprInvalid;
	}	

	public Sprite GetItemFrameSprite(Item.TYPE itemType) {
		if (spritesSet == null) {
			spritesSet = Resources.Load<SprItemsSet>("SpriteSets/Items/SprItemsSet");
		}

		Sprite finalSpr = spritesSet.GetSpriteFrame(itemType);
		if(finalSpr) {
			return finalSpr;
		}
		return SprInvalid;
	}

	public Sprite GetItemFrameSpriteByRarity(int rarity) {
		if (spritesSet == null) {
			spritesSet = Resources.Load<SprItemsSet>("SpriteSets/Items/SprItemsSet");
		}

		Sprite finalSpr = spritesSet.GetSpriteFrameByRarity(rarity);
		if (finalSpr) {
			return finalSpr;
		}
		return SprInvalid;
	}

	public Sprite GetItemFrameSprite(string frameName) {
		if (spritesSet == null) {
			spritesSet = Resources.Load<SprItemsSet>("SpriteSets/Items/SprItemsSet");
		}

		Sprite finalSpr = spritesSet.GetSpriteFrame(frameName);
		if(finalSpr) {
			return finalSpr;
		}
		return SprInvalid;
	}
}
