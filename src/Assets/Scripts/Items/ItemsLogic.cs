/*
 * Singleton that turns the preset lists of an ItemsPresetsManager asset into item objects, one
 * list per category, and answers lookups by id and random picks over them. Building happens once,
 * guarded by wasInit, either in Awake or on the first query, so queries also work when called
 * before Awake. Because of ExecuteInEditMode, this also runs in the editor. Weapon, armor, magic,
 * skill and chest lists are filled, but the gem list is never filled or searched here.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ItemsLogic : MonoBehaviourSingleton<ItemsLogic>
{
	public ItemsPresetsManager itemsPresetsManager;
    public bool LoadWWW;
    /// <summary>
    /// This is set before parsing so that Awake and the query methods build the lists only once.
    /// Parsing appends, so a second run would duplicate every item.
    /// </summary>
    bool wasInit;

	public string WWWData = string.Empty;

    
	public List<ItemWeapon>	ArryWeapon		= new List<ItemWeapon>();
	public List<ItemArmor>	ArryArmor		= new List<ItemArmor>();
	public List<ItemMagic>	ArryMagic		= new List<ItemMagic>();
	public List<ItemSkill>	ArrySkill		= new List<ItemSkill>();
	public List<ItemGem>	ArryGem			= new List<ItemGem>();
	public List<ItemChest>	ArryChest		= new List<ItemChest>();

    void Awake()
    {
        if(!wasInit)
            Initialize();
    }

    void Initialize()
    {
        wasInit = true;
        parseCSVData();
    }

    /// <summary>
    /// returns weaponId, armorId or magicId -1 if nothing found
    /// </summary>
    public int GetRandomItem()
	{
        if (!wasInit)
            Initialize();

        // Integer Range excludes its upper bound, so the category is 0, 1 or 2 with equal odds,
        // and then an entry from that list is picked uniformly.
        int id = UnityEngine.Random.Range(0,3);
		if(id==0){
			return ArryWeapon[UnityEngine.Random.Range(0, ArryWeapon.Count)].Id;
		}else if(id==1)
			return ArryArmor[UnityEngine.Random.Range(0, ArryArmor.Count)].Id;
		else if(id==2)
			return ArryMagic[UnityEngine.Random.Range(0, ArryMagic.Count)].Id;

		return -1;
	}

    /// <summary>
    /// returns weaponId or armorId, -1 if nothing found
    /// </summary>
    public int GetRandomArmorWeapon()
    {
        if (!wasInit)
            Initialize();

        // Range(0, 2) yields 0 or 1, which splits picks evenly between weapons and armor.
        int id = UnityEngine.Random.Range(0, 2);
        if (id == 0)
        {
            return ArryWeapon[UnityEngine.Random.Range(0, ArryWeapon.Count)].Id;
        }
        else if (id == 1)
            return ArryArmor[UnityEngine.Random.Range(0, ArryArmor.Count)].Id;

        return -1;
    }

    /// <summary>
    /// returns chest, -1 if nothing found
    /// </summary>
    public int GetRandomChestItem()
    {
        if (!wasInit)
            Initialize();

        if (ArryChest.Count > 0)
        {
            return ArryChest[UnityEngine.Random.Range(0, ArryChest.Count)].Id;
        }
        
        return -1;
    }

    /// <summary>
    /// Searches the weapon, armor, magic, skill and chest lists in that order and returns the first
    /// id match, so a duplicate id resolves to the earlier category. When nothing matches, it
    /// returns a new empty Item rather than null.
    /// </summary>
    public Item GetItem(int id)
	{
        if (!wasInit)
            Initialize();

        int i=0;
		while(i<ArryWeapon.Count){if(ArryWeapon[i].Id == id) return ArryWeapon[i]; i++;}
		i=0;
		while(i<ArryArmor.Count) { if(ArryArmor[i].Id == id) return ArryArmor[i]; i++; }
		i=0;
		while(i<ArryMagic.Count) { if(ArryMagic[i].Id == id) return ArryMagic[i]; i++; }
        i = 0;
        while (i < ArrySkill.Count) { if (ArrySkill[i].Id == id) return ArrySkill[i]; i++; }
        i = 0;
        while (i < ArryChest.Count) { if (ArryChest[i].Id == id) return ArryChest[i]; i++; }

        return new Item();
	}

    void parseCSVData()
    {
        if (itemsPresetsManager == null)
        {
            // Falls back to the asset named ItemsPresetsManager in a Resources folder when none is
            // assigned in the inspector.
            itemsPresetsManager = Resources.Load<ItemsPresetsManager>("ItemsPresetsManager");
        }

        List<ItemPreset> weaponPresets = itemsPresetsManager.weaponPresets;
        List<ItemPreset> armorPresets = itemsPresetsManager.armorPresets;
        List<ItemPreset> magicPresets = itemsPresetsManager.magicPresets;
        List<ItemPreset> skillsPresets = itemsPresetsManager.skillsPresets;
        List<ItemPreset> chestPresets = itemsPresetsManager.chestPresets;

        foreach (ItemPreset preset in weaponPresets)
        {
            ItemWeapon obj = new ItemWeapon();
            obj.Init(preset);
            ArryWeapon.Add(obj);
        }

        foreach (ItemPreset preset in armorPresets)
        {
            ItemArmor obj = new ItemArmor();
            obj.Init(preset);
            ArryArmor.Add(obj);
        }


        foreach (ItemPreset preset in magicPresets)
        {
            ItemMagic obj = new ItemMagic();
            obj.Init(preset);
            ArryMagic.Add(obj);
        }
        foreach (ItemPreset preset in skillsPresets)
        {
            ItemSkill obj = new ItemSkill();
            obj.Init(preset);
            ArrySkill.Add(obj);
        }

        foreach (ItemPreset preset in chestPresets)
        {
            ItemChest obj = new ItemChest();
            obj.Init(preset);
            ArryChest.Add(obj);
        }

    }

    /// <summary>
    /// Coroutine that waits for the request to finish, stores its text in WWWData, then disposes of
    /// the request.
    /// </summary>
    IEnumerator	loadConfig()
    {
       
            WWW www = new WWW("https://games.example/tennis/init.xml");
            yield return www;
            WWWData = www.text;

            if (www.error != null)
            {
            }

            www.Dispose();
            www = null;

    }


}
