/*
 * Skill item built from an ItemPreset, carrying a description, attack and mana costs, and a skill
 * kind. Init sets the SKILL type and MANA_BLUE use type, and the info text shows the name, both
 * costs and the description.
 */
using System.Collections.Generic;

public class ItemSkill : Item {
    public enum SKILL_TYPE {
        INVALID = 0
    }

    public SKILL_TYPE skillType = SKILL_TYPE.INVALID;
    public string Description = string.Empty;
    public string InnerType = string.Empty;

    public ItemSkill() {
        Type = Item.TYPE.SKILL;
        UseType = Item.USE_TYPE.MANA_BLUE;
    }
    public void Init(ItemPreset preset) {
        this.Id = preset.id;
        this.Name = preset.name;
        this.IconName = preset.icon ? preset.icon.name : string.Empty;
        this.Description = preset.descriprion;
        // These costs feed the level-scaled GetUseAttackPoints and GetUseManaPoints inherited from
        // Item.
        UseAttackPoints = preset.useAttackPoints;
        UseManaPoints = preset.useManaPoints;

        this.Type = TYPE.SKILL;
        this.UseType = USE_TYPE.MANA_BLUE;

        this.skillType = preset.skillType;

        this.levelReq = preset.levelReq;
        this.setId = preset.setId;
    }
    public override List<string> GetInfoText() {
        List<string> retValues = new List<string>();

        retValues.Add("Name: " + this.Name);
        retValues.Add("Use Attack points: " + this.UseAttackPoints.ToString());
        retValues.Add("Use Mana points: " + this.UseManaPoints.ToString());
        retValues.Add("Description: " + this.Description);

        return retValues;
    }
}
