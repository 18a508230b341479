/*
 * ScriptableObject asset that resolves gem-related sprites. Damage-type frames and healthbar parts
 * are chosen by list index. Cell sprites are looked up by name in a case-insensitive dictionary
 * built from every sprite list. The dictionary is filled lazily on the first name lookup and
 * rebuilt whenever the remap flag is ticked in the inspector. Name lookups and
 * GetSprite(Cell.TYPE) fall back to invalid when nothing is found.
 */
using UnityEngine;
using System.Collections.Generic;

// ScriptableObject holding all sprites related to gem rendering (game content with logic specific mappings)
//------------------------------------------------------------------------------

[CreateAssetMenu]
public class SprGemsSet : ScriptableObject
{
    /// <summary>
    /// Fallback sprite returned by name lookups and by GetSprite(Cell.TYPE) whenever no sprite is
    /// found.
    /// </summary>
    public Sprite invalid;

    [Header("Selects")]
    public Sprite Spr_Gem_Select_Circle;
    public Sprite Spr_Gem_Select_Rect;

    /// <summary>
    /// Works as an inspector button: ticking it makes OnValidate rebuild spriteMap and clear the
    /// flag.
    /// </summary>
    public bool remap = false;

    // Gems : Attack-0 Health-1 Mana-2 Money-3 EXP-4 Player-5 Door-6
    [Header("Gems")]
    public List<Sprite> gems = new List<Sprite>();

    [Header("Damage Type Frames")]
    public List<Sprite> framesBasic = new List<Sprite>();
    public List<Sprite> framesIce = new List<Sprite>();
    public List<Sprite> framesPoison = new List<Sprite>();
    public List<Sprite> framesLighting = new List<Sprite>();
    public List<Sprite> framesFire = new List<Sprite>();

    [Header("Healthbars Fills")]
    public List<Sprite> healthbarsFills = new List<Sprite>();

    [Header("Healthbars Frames")]
    public List<Sprite> healthbarsFrames = new List<Sprite>();
    

    [Header("Others")]
    public List<Sprite> others = new List<Sprite>();

    /// <summary>
    /// Unity does not serialize dictionaries, so this map starts empty for each loaded instance and
    /// is filled only by Remap.
    /// </summary>
    Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);

    //Frames: Normal -0 Ice-1 Poison-2 Lighting-3 Fire-4
    public Sprite GetFrame(DamageType damageType, int sizeIndex)
    {
        // Sizes 4 and up map to index 3, so each frame list needs at least four entries; a
        // negative index is logged and clamped to 0.
        if (sizeIndex >= 4)
            sizeIndex = 3;

        if (sizeIndex < 0 || sizeIndex > 4)
        {
            Debug.LogError("Wrong frame sizeIndex: " + sizeIndex + "allowed sizeIndexes: 0,1,2");
            sizeIndex = Mathf.Clamp(sizeIndex, 0, 2);
        }


        Sprite spr = null;
        // A damage type not listed here returns null rather than invalid.
        switch (damageType)
        {
            case DamageType.Ice: spr = framesIce[sizeIndex]; break;
            case DamageType.Poison: spr = framesPoison[sizeIndex]; break;
            case DamageType.Lighting: spr = framesLighting[sizeIndex]; break;
            case DamageType.Fire: spr = framesFire[sizeIndex]; break;
            case DamageType.None: spr = framesBasic[sizeIndex]; break;
        }

        return spr;
    }

    //Healthbars: Fills - 0 Frames-1
    public Sprite GetHealthbar(int fillOrFrameId, int sizeIndex)
    {
        // Size 4 maps to index 2; a size of 3 or a negative size is logged and clamped into 0 to
        // 2, so 3 becomes 2 and -1 becomes 0.
        if (sizeIndex == 4)//big
            sizeIndex = 2;

        if (sizeIndex < 0 || sizeIndex > 2)
        {
            Debug.LogError("Wrong frame sizeIndex: " + sizeIndex + "allowed sizeIndexes: 0,1,2");
            sizeIndex = Mathf.Clamp(sizeIndex, 0, 2);
        }

        Sprite spr = null;
        // Zero or negative ids pick the fill and any positive id picks the frame; each of the two
        // lists needs entries for indexes 0 to 2.
        if (fillOrFrameId <= 0)
        {
            spr = healthbarsFills[sizeIndex];
        }
        else
        {
            spr = healthbarsFrames[sizeIndex];
        }

        return spr;
    }

    public Sprite GetSprite(Cell.TYPE cellType, int customId = -1)
    {
        Sprite spr = null;
        // Each cell type maps to a sprite name in spriteMap; a type left unmatched, such as
        // T_ENEMY, leaves spr null and ends as invalid below.
        switch (cellType)
        {
            case Cell.TYPE.T_ATTACK: spr = GetSprite("gem_attack"); break;
            case Cell.TYPE.T_HEALTH: spr = GetSprite("gem_health"); break;
            case Cell.TYPE.T_MANA: spr = GetSprite("gem_mana"); break;
            case Cell.TYPE.T_MONEY: spr = GetSprite("gem_coin"); break;
            case Cell.TYPE.T_EXP: spr = GetSprite("gem_experience"); break;
            case Cell.TYPE.T_PLAYER: spr = GetSprite("hero_sample_small"); break;
            case Cell.TYPE.T_ENEMY: break; // sprite per class 
            case Cell.TYPE.T_DOOR:
                {
                    // Any positive customId shows the open door, and zero or a negative id shows
                    // the closed one.
                    if (customId > 0)
                    {
                        spr = GetSprite("gem_doorOpen");
                    }
                    else
                    {
                        spr = GetSprite("gem_doorClose");
                    }
                    break;
                }
            case Cell.TYPE.T_DIAMOND: spr = GetSprite("crystal_ingame"); break;
            case Cell.TYPE.T_NOTE: spr = GetSprite("letter"); break;
            case Cell.TYPE.T_TORCH: spr = GetSprite("torch"); break;

            case Cell.TYPE.T_DEAD_MAN: spr = GetSprite("dead_man"); break;
            case Cell.TYPE.T_STONE_BOMB: spr = GetSprite("stone_bomb"); break;
            case Cell.TYPE.T_LEVER: spr = GetSprite("lever_closed"); break;
            case Cell.TYPE.T_GATE: spr = GetSprite("gate_filar"); break;
            case Cell.TYPE.T_CHIMERA: spr = GetSprite("chimera"); break;
            case Cell.TYPE.T_TELEPORT: spr = GetSprite("teleport"); break;
            case Cell.TYPE.T_CHEST:
                {
                    // Only the listed chest ids get a level sprite; any other id gets the generic
                    // chest.
                    if (customId == 70000)
                        spr = GetSprite("gem_chest_lvl_1");
                    else if (customId == 70001)
                        spr = GetSprite("gem_chest_lvl_2");
                    else if (customId == 70002)
                        spr = GetSprite("gem_chest_lvl_3");
                    else if (customId == 70003)
                        spr = GetSprite("gem_chest_lvl_4");
                    else if (customId == 70006)
                        spr = GetSprite("gem_chest_lvl_5");
                    else
                        spr = GetSprite("gem_chest");
                    break;
                }

            case Cell.TYPE.T_METAL:
                {
                    // Metal ids outside 1 to 3 leave spr null and end as invalid.
                    if (customId == 1)
                        spr = GetSprite("gem_metal_1");
                    else if (customId == 2)
                        spr = GetSprite("gem_metal_2");
                    else if (customId == 3)
                        spr = GetSprite("gem_metal_3");

                    break;
                }
            case Cell.TYPE.T_METAL_LOCK:  spr = GetSprite("gem_metal_lever"); break;
            case Cell.TYPE.T_ORB_BROKEN_BLUE:   spr = GetSprite("orb_blue_broken");   break;
            case Cell.TYPE.T_ORB_BROKEN_RED:    spr = GetSprite("orb_red_broken");    break;
            case Cell.TYPE.T_ORB_BROKEN_GREEN:  spr = GetSprite("orb_green_broken");  break;
            case Cell.TYPE.T_ORB_BROKEN_YELLOW: spr = GetSprite("orb_yellow_broken"); break;
            case Cell.TYPE.T_PYLON: spr = GetSprite("pylon_normal_0"); break;
            case Cell.TYPE.T_GENERATOR: spr = GetSprite("generator_anim_0"); break;
            case Cell.TYPE.T_DOOR_TO_TOWN: spr = GetSprite("teleport_portal_boss_out_animation_0");break;
        }

        if(spr == null)
            return invalid;

        return spr;
    }

    public Sprite GetSprite(string spriteName)
    {
        Sprite spr = null;
        // An empty map triggers a lazy Remap, so an asset whose lists hold no sprites remaps again
        // on every lookup.
        if (spriteMap.Count <= 0)
        {
            Remap();
        }
        spr = null;
        // Matching ignores case through the OrdinalIgnoreCase comparer; a missing name is logged
        // and returns invalid.
        spriteMap.TryGetValue(spriteName, out spr);
        if (spr == null)
        {
            Debug.LogError("No sprite in map: " + spriteName + " - Try add sprite to proper list or remap first.");
            return invalid;
        }
        return spr;
    }
    
    public void Remap () {
        // Lists are added in a fixed order and later entries overwrite earlier ones with the same
        // name, so a healthbar frame sharing a gem's name would replace it; null entries are
        // skipped.
        spriteMap.Clear();
        Sprite spr = null;
        for (int i = 0; i < gems.Count; i++) {
            spr = gems[i];
            if (spr) {
                spriteMap[spr.name] = spr;
            }
        }
        for (int i = 0; i < framesIce.Count; i++) {
            spr = framesIce[i];
            if (spr) {
                spriteMap[spr.name] = spr;
            }
        }
        for (int i = 0; i < framesPoison.Count; i++) {
            spr = framesPoison[i];
            if (spr) {
                spriteMap[spr.name] = spr;
            }
        }
        for (int i = 0; i < framesLighting.Count; i++) {
            spr = framesLighting[i];
            if (spr) {
                spriteMap[spr.name] = spr;
            }
        }
        for (int i = 0; i < framesFire.Count; i++) {
            spr = framesFire[i];
            if (spr) {
                spriteMap[spr.name] = spr;
            }
        }
        for (int i = 0; i < framesBasic.Count; i++) {
            spr = framesBasic[i];
            if (spr) {
                spriteMap[spr.name] = spr;
            }
        }
        for (int i = 0; i < others.Count; i++) {
            spr = others[i];
            if (spr) {
                spriteMap[spr.name] = spr;
            }
        }
        for(int i = 0; i < healthbarsFills.Count; i++)
        {
            spr = healthbarsFills[i];
            if (spr)
            {
                spriteMap[spr.name] = spr;
            }
        }
        for (int i = 0; i < healthbarsFrames.Count; i++)
        {
            spr = healthbarsFrames[i];
            if (spr)
            {
                spriteMap[spr.name] = spr;
            }
        }
    }
    
    
    /// <summary>
    /// Editor callback after inspector changes; the flag is cleared before Remap so each tick
    /// rebuilds the map once.
    /// </summary>
    void OnValidate () {
        if (remap) {
            remap = false;
            Remap();
        }
    }
}
