/*
 * One item's data row, filled from the item CSV by ItemsPresetsManager and sorted into a list by
 * type. The localized name and description use keys built from the id; for example, id 42 looks up
 * item_name_42 and item_desc_42.
 */
using UnityEngine;

[System.Serializable]
public class ItemPreset {
    public string name;
    public int id;
    public Item.TYPE type;
    public ItemMagic.MAGIC_TYPE magicType;
    public ItemSkill.SKILL_TYPE skillType;
    public int health;
    public int damage;
    public int armor;
	public int fireDmg;
	public int iceDmg;
	public int poisonDmg;
	public int lightingDmg;
	public int fireRes;
	public int iceRes;
	public int poisonRes;
	public int lightingRes;
    public int useAttackPoints;
    public int useManaPoints;
    public int value;

	public string descriprion;
	public Sprite icon;
    public Sprite iconLocked;

	public int groupId;
	public float findChance;

	public int price;

	public int levelReq;
	public int setId;

	public string GetLocalizeName(){
		return Localization.Get ("item_name_" + id);
	}

	public string GetLocalizeDesc(){
		return Localization.Get ("item_desc_" + id);
	}

}
