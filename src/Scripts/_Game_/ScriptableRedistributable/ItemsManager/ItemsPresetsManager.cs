/*
 * Holds every item preset in five lists by type, plus tables for leveling, item sets, set bonuses
 * and chest upgrade costs. Presets round-trip through a '#'-separated text grid, indexed as
 * grid[column, row], with row 0 as the header and columns 0-26 fixed to the ItemPreset fields.
 * Load and save mirror each other's column order, and save writes the lists in the same order that
 * GetPreset searches them. In the editor, the saveToCsv and loadFromCsv toggles fire through
 * OnValidate. The context-menu helpers rebuild lists from sprite names or randomize prices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

[CreateAssetMenu]
public class ItemsPresetsManager : ScriptableObject
{
	/// <summary>
	/// Source for loading and target for saving; both return early when it is null, including a
	/// load from downloaded data.
	/// </summary>
	public TextAsset itemsCSV = null;
	public List<ItemPreset> weaponPresets = new List<ItemPreset> ();
	public List<ItemPreset> armorPresets = new List<ItemPreset> ();
	public List<ItemPreset> magicPresets = new List<ItemPreset> ();
	public List<ItemPreset> skillsPresets = new List<ItemPreset> ();
	public List<ItemPreset> chestPresets = new List<ItemPreset>();

	[Header("Items count to level up")]
	public List<int> leveling = new List<int>();

	[Header("Sets info")]
	public List<ItemsSetInfo> itemsSetInfos = new List<ItemsSetInfo>();

	[Header("Bonuses for equipped items sets")]
	public List<ItemSetBonusInfo> setBonuses = new List<ItemSetBonusInfo>();

	[Header("Chest upgrade Diamonds cost")]
	public int[] chestUpgradeCosts = new int[] {10,20,30};

	public bool loadFromCsv = false;
	public bool saveToCsv = false;

	/// <summary>
	/// Any leveling list shorter than 10 is replaced by 20 entries, each i + 2, so the list runs
	/// from 2 at index 0 up to 21 at index 19.
	/// </summary>
	void OnEnable(){
		if (leveling == null || leveling.Count < 10){
			leveling = new List<int> ();
			for (int i = 0; i < 20; i++) {
				leveling.Add(i + 2);
			}
		}
	}

	/// <summary>
	/// Returns the first set with that id, or null.
	/// </summary>
	public ItemsSetInfo GetItemSetInfo(int setId){
		return itemsSetInfos.Find(it=>it.setId == setId);
	}

	/// <summary>
	/// Searches weapons, armor, magic, skills, then chests, and returns the first id match. An id
	/// repeated across lists resolves to the earlier list; null means no list holds it.
	/// </summary>
	public ItemPreset GetPreset(int id){
		for (int i = 0; i < weaponPresets.Count; i++) {
			if (weaponPresets[i].id == id)
				return weaponPresets[i];
		}
		for (int i = 0; i < armorPresets.Count; i++) {
			if (armorPresets[i].id == id)
				return armorPresets[i];
		}
		for (int i = 0; i < magicPresets.Count; i++) {
			if (magicPresets[i].id == id)
				return magicPresets[i];
		}
		for (int i = 0; i < skillsPresets.Count; i++) {
			if (skillsPresets[i].id == id)
				return skillsPresets[i];
		}
		for (int i = 0; i < chestPresets.Count; i++) {
			if (chestPresets[i].id == id)
				return chestPresets[i];
		}
		return null;
	}

    /// <summary>
    /// Parses the grid row by row from row 1, skipping the header. The lists are cleared first, so
    /// a malformed cell throws from int.Parse or Enum.Parse and leaves only the rows before it
    /// loaded. Integers parse with the current culture, while findChance uses the invariant
    /// culture, so 0.5 reads the same in any locale. Enum names match case-insensitively.
    /// </summary>
    public void LoadItemsFromCSV(bool fromWWW)
    {
        if (itemsCSV == null)
            return;

        string[,] grid = null;

        if (fromWWW)
            grid = CellLevelEditorHelper.loadCSVText(MonoBehaviourSingleton<WWWLoader>.Instance.ItemsData, "#");
        else
            grid = CellLevelEditorHelper.loadCSV(itemsCSV, "#");

		
		// The second grid dimension is rows, so an upper bound of 12 gives 13 rows: the header
		// plus 12 items.
		int rowCount = grid.GetUpperBound(1) + 1;

		weaponPresets.Clear();
		armorPresets.Clear();
		magicPresets.Clear();
		skillsPresets.Clear();
		chestPresets.Clear();

		// Icons are resolved by name from this sprite set.
		SprItemsSet itemsSet = Resources.Load<SprItemsSet> ("SpriteSets/Items/SprItemsSet");

		for (int i = 1; i < rowCount; i++) {
			ItemPreset itemPrev = new ItemPreset ();
			itemPrev.id = int.Parse (grid[0, i]);
			itemPrev.name = grid [1, i];
			itemPrev.type = (Item.TYPE)Enum.Parse (typeof(Item.TYPE), grid [2, i], true);
			itemPrev.magicType = (ItemMagic.MAGIC_TYPE)Enum.Parse (typeof(ItemMagic.MAGIC_TYPE), grid [3, i], true);
			itemPrev.skillType = (ItemSkill.SKILL_TYPE)Enum.Parse (typeof(ItemSkill.SKILL_TYPE), grid [4, i], true);
			itemPrev.health = int.Parse (grid [5, i]);
			itemPrev.damage = int.Parse (grid [6, i]);
			itemPrev.armor = int.Parse (grid [7, i]);
			itemPrev.fireDmg = int.Parse (grid [8, i]);
			itemPrev.iceDmg = int.Parse (grid [9, i]);
            itemPrev.poisonDmg = int.Parse (grid[10, i]);
            itemPrev.lightingDmg = int.Parse (grid[11, i]);
            itemPrev.fireRes = int.Parse (grid[12, i]);
            itemPrev.iceRes = int.Parse (grid[13, i]);
            itemPrev.poisonRes = int.Parse (grid[14, i]);
            itemPrev.lightingRes = int.Parse (grid[15, i]);
            itemPrev.useAttackPoints = int.Parse (grid[16, i]);
            itemPrev.useManaPoints = int.Parse (grid[17, i]);
            itemPrev.value = int.Parse (grid[18, i]);
            itemPrev.descriprion = grid[19, i];
			// An empty icon cell leaves icon null.
			if (grid [20, i].Length > 0) {
                itemPrev.icon = itemsSet.GetSprite (grid [20, i]);
			}
            itemPrev.groupId = int.Parse (grid[21, i]);
            itemPrev.findChance = float.Parse (grid[22, i], CultureInfo.InvariantCulture);
            itemPrev.price = int.Parse (grid[23, i]);
			itemPrev.levelReq = int.Parse (grid [24, i]);
			itemPrev.setId = int.Parse (grid [25, i]);

			if (grid [26, i].Length > 0) {
				itemPrev.iconLocked = itemsSet.GetSprite(grid[26, i]);
			} else {
				itemPrev.iconLocked = null;
			}


			// GEM rows, and any type not listed, are parsed but kept in no list, so GetPreset
			// cannot find them and a later save does not write them.
			switch (itemPrev.type) {
			case Item.TYPE.WEAPON_CLOSE:
			case Item.TYPE.WEAPON_RANGE: 
				weaponPresets.Add (itemPrev);
				break;
			case Item.TYPE.BOOTS:
			case Item.TYPE.ARMOR: 
			case Item.TYPE.HELMET: 
			case Item.TYPE.RING: 
				armorPresets.Add (itemPrev);
				break;
			case Item.TYPE.MAGIC: 
				// A magic item with no locked icon, or one identical to its icon, gets the sprite
				// named disabled_ plus the icon name; icon fire_orb, for example, gives
				// disabled_fire_orb.
				if (itemPrev.iconLocked == null || itemPrev.iconLocked == itemPrev.icon ) {
					if (itemPrev.icon != null)
						itemPrev.iconLocked = itemsSet.GetSprite ("disabled_" + itemPrev.icon.name);
				}
				magicPresets.Add (itemPrev);
				break;
			case Item.TYPE.GEM: 
				break;
			case Item.TYPE.SKILL: 
				skillsPresets.Add (itemPrev);
				break;
			case Item.TYPE.CHEST:
				chestPresets.Add (itemPrev);
				break;
			}
		}

		Debug.Log ("-------- LOAD COMPLETED :: ITEMS PRESET MANAGER ----------");
    }

	/// <summary>
	/// Builds a 27-column grid with one row per preset plus the header. For example, 3 weapons, 2
	/// armor pieces and no others give 6 rows. The grid is then written through the helper.
	/// </summary>
	private void SaveItemsToCSV()
	{
		if (itemsCSV == null)
			return;

		string[,] grid = new string[ 27,weaponPresets.Count + armorPresets.Count + magicPresets.Count + skillsPresets.Count + chestPresets.Count + 1];

		grid [0, 0] = "ID";
		grid [1, 0] = "NAME";
		grid [2, 0] = "TYPE";
		grid [3, 0] = "MAGIC_TYPE";
		grid [4, 0] = "SKILL_TYPE";
		grid [5, 0] = "HEALTH";
		grid [6, 0] = "DAMAGE";
		grid [7, 0] = "ARMOR";
		grid [8, 0] = "FIRE_DMG";
		grid [9, 0] = "ICE_DMG";
		grid [10, 0] = "POISON_DMG";
		grid [11, 0] = "LIGHTING_DMG";
		grid [12, 0] = "FIRE_RES";
		grid [13, 0] = "ICE_RES";
		grid [14, 0] = "POISON_RES";
		grid [15, 0] = "LIGHTING_RES";
		grid [16, 0] = "USE ATTACK POINTS";
		grid [17, 0] = "USE MANA POINTS";
		grid [18, 0] = "VALUE";
		grid [19, 0] = "DESCRIPTION";
		grid [20, 0] = "ICON_NAME";
		grid [21, 0] = "GROUP_ID";
		grid [22, 0] = "FIND_CHANCE";
		grid [23, 0] = "PRICE";
		grid [24, 0] = "LEVEL_REQ";
		grid [25, 0] = "SET_ID";
		grid [26, 0] = "ICON_LOCKED";

		// csvIndex is passed by ref so that each list continues where the previous one stopped:
		// with 3 weapons, armor starts at row 4.
		int csvIndex = 1;

		FillGrid(ref csvIndex, weaponPresets, ref grid);
		FillGrid(ref csvIndex, armorPresets, ref grid);
		FillGrid(ref csvIndex, magicPresets, ref grid);
		FillGrid(ref csvIndex, skillsPresets, ref grid);
		FillGrid(ref csvIndex, chestPresets, ref grid);

		CellLevelEditorHelper.saveCSV(grid, itemsCSV, "#");
		
		Debug.Log ("-------- SAVE COMPLETED :: ITEMS PRESET MANAGER ----------");
	}

	/// <summary>
	/// Writes one row per preset at csvIndex and advances it. Missing icons become empty strings,
	/// which the load treats as no sprite.
	/// </summary>
	private void FillGrid(ref int csvIndex , List<ItemPreset> presetList , ref string[,] grid  )
	{
		for (int i = 0; i < presetList.Count; i++) {
			grid [0, csvIndex] = presetList[i].id.ToString ();
			grid [1, csvIndex] = presetList[i].name;
			grid [2, csvIndex] = presetList[i].type.ToString ();
			grid [3, csvIndex] = presetList[i].magicType.ToString ();
			grid [4, csvIndex] = presetList[i].skillType.ToString ();
			grid [5, csvIndex] = presetList[i].health.ToString ();
			grid [6, csvIndex] = presetList[i].damage.ToString ();
			grid [7, csvIndex] = presetList[i].armor.ToString ();
			grid [8, csvIndex] = presetList[i].fireDmg.ToString ();
			grid [9, csvIndex] = presetList[i].iceDmg.ToString ();
			grid [10, csvIndex] = presetList[i].poisonDmg.ToString ();
			grid [11, csvIndex] = presetList[i].lightingDmg.ToString ();
			grid [12, csvIndex] = presetList[i].fireRes.ToString ();
			grid [13, csvIndex] = presetList[i].iceRes.ToString ();
			grid [14, csvIndex] = presetList[i].poisonRes.ToString ();
			grid [15, csvIndex] = presetList[i].lightingRes.ToString ();
			grid [16, csvIndex] = presetList[i].useAttackPoints.ToString ();
			grid [17, csvIndex] = presetList[i].useManaPoints.ToString ();
			grid [18, csvIndex] = presetList[i].value.ToString ();
			grid [19, csvIndex] = presetList[i].descriprion;
			grid [20, csvIndex] = presetList[i].icon ? presetList[i].icon.name.ToString () : string.Empty;
			grid [21, csvIndex] = presetList[i].groupId.ToString ();
			// The invariant culture keeps the decimal separator readable by the load's invariant
			// parse.
			grid [22, csvIndex] = presetList[i].findChance.ToString (CultureInfo.InvariantCulture);
			grid [23, csvIndex] = presetList[i].price.ToString ();
			grid [24, csvIndex] = presetList[i].levelReq.ToString ();
			grid [25, csvIndex] = presetList[i].setId.ToString ();

			grid [26, csvIndex] = presetList[i].iconLocked ? presetList [i].iconLocked.name.ToString () : string.Empty;
			csvIndex++;
		}
	}

	/// <summary>
	/// Each flag is cleared before its action so that the next inspector change does not repeat it.
	/// If both are set, the save runs first and the load then re-reads the file just written.
	/// </summary>
	void OnValidate() {
	if ( saveToCsv ) {
			saveToCsv = false;
			SaveItemsToCSV ();
		}
	if ( loadFromCsv ) {
			loadFromCsv = false;
			LoadItemsFromCSV (false);
		}
	}

	/// <summary>
	/// Replaces the weapon, armor and magic lists (not skills or chests) with presets built from
	/// sprite names matched by lowercase substring. Ids start at 10000, 20000 and 30000 plus the
	/// index within each group.
	/// </summary>
	[ContextMenu("HAX Create Items")]
    void HAX_CreateFromSprites()
	{
		SprItemsSet itemsSet = Resources.Load<SprItemsSet> ("SpriteSets/Items/SprItemsSet");
		weaponPresets.Clear ();

		List<Sprite> spriteList = itemsSet.sprites.FindAll (s => 
			s.name.ToLower ().Contains ("axe") ||
			s.name.ToLower ().Contains ("bow") ||
			s.name.ToLower ().Contains ("cudgel") ||
			s.name.ToLower ().Contains ("hammer") ||
			s.name.ToLower ().Contains ("knife") ||
			s.name.ToLower ().Contains ("spear") ||
			s.name.ToLower ().Contains ("sword"));
			
		for (int i = 0; i < spriteList.Count; i++) {
			ItemPreset itemPrev = new ItemPreset ();
			itemPrev.id = 10000 + i;
			itemPrev.name = spriteList[i].name;
			itemPrev.icon = spriteList[i];
			itemPrev.damage = 20;
			itemPrev.useAttackPoints = 2;
			itemPrev.useManaPoints = 0;

			// A name containing bow or spear becomes a ranged weapon; every other matched name
			// becomes close combat.
			if (spriteList[i].name.ToLower().Contains("bow") || spriteList[i].name.ToLower().Contains("spear")) {
				itemPrev.type = Item.TYPE.WEAPON_RANGE;
				weaponPresets.Add (itemPrev);
			} else {
				itemPrev.type = Item.TYPE.WEAPON_CLOSE;
				weaponPresets.Add (itemPrev);
			}
		}

		armorPresets.Clear ();

		List<Sprite> spriteListArmor = itemsSet.sprites.FindAll (s => 
			s.name.ToLower ().Contains ("amulet") ||
			s.name.ToLower ().Contains ("armor") ||
			s.name.ToLower ().Contains ("boots") ||
			s.name.ToLower ().Contains ("helmet") ||
			s.name.ToLower ().Contains ("ring") );

		for (int i = 0; i < spriteListArmor.Count; i++) {
			ItemPreset itemPrev = new ItemPreset ();
			itemPrev.id = 20000 + i;
			itemPrev.name = spriteListArmor[i].name;
			itemPrev.icon = spriteListArmor[i];
			itemPrev.armor = 5;

			// Checks run in order, so a name containing both ring and armor becomes a RING.
			if (spriteListArmor[i].name.ToLower().Contains("amulet") || spriteListArmor[i].name.ToLower().Contains("ring")) {
				itemPrev.type = Item.TYPE.RING;
				armorPresets.Add (itemPrev);
				continue;
			} 
	
			if (spriteListArmor[i].name.ToLower().Contains("armor")) {
				itemPrev.type = Item.TYPE.ARMOR;
				armorPresets.Add (itemPrev);
				continue;
			} 
		
			if (spriteListArmor[i].name.ToLower().Contains("boots")) {
				itemPrev.type = Item.TYPE.BOOTS;
				armorPresets.Add (itemPrev);
				continue;
			} 
		
			if (spriteListArmor[i].name.ToLower().Contains("helmet")) {
				itemPrev.type = Item.TYPE.HELMET;
				armorPresets.Add (itemPrev);
				continue;
			} 

			{
				itemPrev.type = Item.TYPE.ARMOR;
				armorPresets.Add (itemPrev);
			}
		}

		magicPresets.Clear ();

		// Every sprite whose name contains magic becomes a MAGIC preset with value 5.
		List<Sprite> spriteListArmorMagic = itemsSet.sprites.FindAll (s => 
			s.name.ToLower ().Contains ("magic"));

		for (int i = 0; i < spriteListArmorMagic.Count; i++) {
			ItemPreset itemPrev = new ItemPreset ();
			itemPrev.id = 30000 + i;
			itemPrev.name = spriteListArmorMagic[i].name;
			itemPrev.icon = spriteListArmorMagic[i];
			itemPrev.value = 5;

			{
				itemPrev.type = Item.TYPE.MAGIC;
				magicPresets.Add (itemPrev);
				continue;
			} 
		}
	
	}

	[ContextMenu("HAX_SetPrices")]
	public void HAX_SetRndPrice(){
		foreach (ItemPreset pre in weaponPresets) {
			pre.price = UnityEngine.Random.Range (0, 100);
		}
		foreach (ItemPreset pre in armorPresets) {
			pre.price = UnityEngine.Random.Range (0, 100);
		}
		foreach (ItemPreset pre in magicPresets) {
			pre.price = UnityEngine.Random.Range (0, 100);
		}
		foreach (ItemPreset pre in skillsPresets) {
			pre.price = UnityEngine.Random.Range (0, 100);
		}
		foreach (ItemPreset pre in chestPresets) {
			pre.price = UnityEngine.Random.Range (1, 100);
		}

		SaveItemsToCSV ();
	}
}
