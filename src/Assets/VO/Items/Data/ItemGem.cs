/// <summary>
/// Gem item whose element and level are set directly through Init rather than from a preset.
/// </summary>
public class ItemGem : Item {
    public enum G_TYPE {
        INVALID = 0,
        FIRE = 1,
        ICE = 2,
        POISON = 3
    }

    public int Level = 0;
    public G_TYPE GType = G_TYPE.INVALID;

    public ItemGem() {
        Type = Item.TYPE.GEM;
    }

    public void Init(G_TYPE t, int l)
    {
        GType = t;
        Level = l;
    }
}
