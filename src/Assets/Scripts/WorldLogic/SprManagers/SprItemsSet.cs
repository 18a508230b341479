/*
 * ScriptableObject asset that resolves item sprites by name through two case-insensitive maps. One
 * map covers the sprites, money and diamond icon lists, and the other covers itemFrames. The frame
 * helpers turn an item type or rarity into a frame name and look it up. Remap builds both maps
 * lazily on the first lookup, or when the remap flag is ticked, and a missing name returns
 * invalid.
 */
using UnityEngine;
using System.Collections.Generic;

// ScriptableObject holding all sprites related to item rendering (game content with logic specific mappings)
//------------------------------------------------------------------------------

[CreateAssetMenu]
public class SprItemsSet : ScriptableObject
{
    public Sprite invalid;

    public bool remap = false;

    public List<Sprite> sprites = new List<Sprite>();
    public List<Sprite> itemFrames = new List<Sprite>();
    public List<Sprite> moneyIcons = new List<Sprite>();
    public List<Sprite> diamondIcons = new List<Sprite>();

    Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);
    Dictionary<string, Sprite> spriteItemFramesMap = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);

    public Sprite GetSprite(string spriteName)
    {
        Sprite spr = null;
        // An empty map means Remap has not run for this loaded instance, since Unity does not
        // serialize dictionaries.
        if (spriteMap.Count <= 0)
        {
            Remap();
        }
        spr = null;
        spriteMap.TryGetValue(spriteName, out spr);
        if (spr == null)
        {
            Debug.LogError("No sprite in map: " + spriteName + " - Try add sprite to proper list or remap first.");
            return invalid;
        }
        return spr;
    }

    public Sprite GetSpriteFrame(string spriteName)
    {
        Sprite spr = null;
        if (spriteItemFramesMap.Count <= 0)
        {
            // Remap rebuilds both maps, so an empty frame map also refreshes spriteMap.
            Remap();
        }
        spr = null;
        spriteItemFramesMap.TryGetValue(spriteName, out spr);
        if (spr == null)
        {
            Debug.LogError("No sprite in map: " + spriteName + " - Try add sprite to proper list or remap first.");
            return invalid;
        }
        return spr;
    }

    public Sprite GetSpriteFrame(Item.TYPE itemType)
    {
        string name = "item_grey_blank";

        // Types not listed keep the grey blank frame name; a name with no frame sprite still ends
        // as invalid through GetSpriteFrame.
        switch (itemType)
        {
            case Item.TYPE.WEAPON_CLOSE:
            case Item.TYPE.WEAPON_RANGE:
                name = "item_red"; break;
            case Item.TYPE.HELMET:
            case Item.TYPE.RING:
            case Item.TYPE.ARMOR:
            case Item.TYPE.BOOTS:
                name = "item_green"; break;
            case Item.TYPE.MAGIC:
            case Item.TYPE.SKILL:
                name = "item_blue"; break;
        }

        return GetSpriteFrame(name);
    }

    public Sprite GetSpriteFrameByRarity(int rarity)
    {
        string name = "item_grey_blank";

        // Rarity 0 and any value other than 1 or 2, such as 5 or -1, give the grey blank frame.
        if (rarity == 0)
        {
            name = "item_grey_blank";
        }
        else if (rarity == 1)
        {
            name = "item_gold";
        }
        else if (rarity == 2)
        {
            name = "item_green";
        }

        return GetSpriteFrame(name);
    }

    public void Remap()
    {
        // Unlike SprGemsSet, null entries are removed from the serialized lists themselves; i--
        // checks again the index that the next entry moved into.
        spriteMap.Clear();
        Sprite spr = null;
        for (int i = 0; i < sprites.Count; i++)
        {
            spr = sprites[i];
            if (spr) { spriteMap[spr.name] = spr; }
            else {
                sprites.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < moneyIcons.Count; i++)
        {
            spr = moneyIcons[i];
            if (spr) { spriteMap[spr.name] = spr; }
            else
            {
                moneyIcons.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < diamondIcons.Count; i++)
        {
            spr = diamondIcons[i];
            if (spr) { spriteMap[spr.name] = spr; }
            else
            {
                diamondIcons.RemoveAt(i);
                i--;
            }
        }

        spriteItemFramesMap.Clear();
        spr = null;
        // Frames live in their own map, so a frame may share a name with a sprite or icon without
        // replacing it.
        for (int i = 0; i < itemFrames.Count; i++)
        {
            spr = itemFrames[i];
            if (spr)
            {
                spriteItemFramesMap[spr.name] = spr;
            }
            else
            {
                itemFrames.RemoveAt(i);
                i--;
            }
        }
    }

    void OnValidate()
    {
        // Ticking remap in the inspector rebuilds both maps once and drops null list entries.
        if (remap)
        {
            remap = false;
            Remap();
        }
    }
}
