/*
 * Chest item built from an ItemPreset, with the preset's value stored as seconds. Its type is
 * CHEST whatever the preset says, and its info text shows only the name.
 */
using System.Collections.Generic;

public class ItemChest : Item {
    public int seconds;

    public ItemChest() {
        Type = Item.TYPE.CHEST;
        UseType = Item.USE_TYPE.INVALID;
    }
    public void Init(ItemPreset preset) {
        this.Id = preset.id;
        this.Name = preset.name;
        this.IconName = preset.icon ? preset.icon.name : string.Empty;

        this.Type = TYPE.CHEST;

        seconds = preset.value;

        this.levelReq = preset.levelReq;
        this.setId = preset.setId;
    }
    public override List<string> GetInfoText() {
        List<string> retValues = new List<string>();
        retValues.Add("Name: " + this.Name);

        return retValues;
    }
}
