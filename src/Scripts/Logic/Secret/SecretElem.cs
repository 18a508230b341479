/*
 * Holds a secret area's border settings and board indices and serializes them into one
 * '#'-separated string, with static helpers that write and read vectors as '|'-separated numbers.
 * SecretInfo.Init reads this layout back after LevelInfo splits it on '#'.
 */
using UnityEngine;
using System.Globalization;

public class SecretElem : MonoBehaviour
{
    public enum DECO_BORDER
    {
        DB_NONE,
        DB_LEFT,
        DB_RIGHT,
        DB_UP,
        DB_DOWN,
    };

    public DECO_BORDER Bordertype = DECO_BORDER.DB_NONE;


    public int BorderDecoSize = 0;


    [HideInInspector]
    public Vector2 CellGameIndex = Vector2.zero;
    public Vector2 CellEditorIndex = Vector3.zero;

    [HideInInspector]
    public Vector2 BorderGameIndex = Vector2.zero;
    public Vector2 BorderEditorIndex = Vector3.zero;

    /// <summary>
    /// Field order is size, border type as an int, then cell game, cell editor, border game and
    /// border editor indices: size 3, DB_RIGHT and cell game index (4,5) begin as 3#2#4.00|5.00.
    /// </summary>
    public string GetStringInfo()
    {
        return BorderDecoSize
        + "#" + ((int)Bordertype)
        + "#" + GetVector2Data(CellGameIndex)
        + "#" + GetVector2Data(CellEditorIndex)
        + "#" + GetVector2Data(BorderGameIndex)
        + "#" + GetVector2Data(BorderEditorIndex);
    }
    public static string GetVectorData(Vector3 vec)
    {
        // Components are rounded to two decimals with the invariant culture, so every locale
        // writes a dot and the parse helpers read it back.
        string data = vec.x.ToString("0.00", CultureInfo.InvariantCulture) + "|" + vec.y.ToString("0.00", CultureInfo.InvariantCulture) + "|" + vec.z.ToString("0.00", CultureInfo.InvariantCulture);
        return data;
    }
    public static string GetVector2Data(Vector2 vec)
    {
        string data = vec.x.ToString("0.00", CultureInfo.InvariantCulture) + "|" + vec.y.ToString("0.00", CultureInfo.InvariantCulture);
        return data;
    }
    public static Vector3 ParseVectorData(string s)
    {
        string[] data_split = s.Split('|');
        Vector3 vec = new Vector3((float)(System.Convert.ToDouble(data_split[0], CultureInfo.InvariantCulture)), (float)(System.Convert.ToDouble(data_split[1], CultureInfo.InvariantCulture)), (float)(System.Convert.ToDouble(data_split[2], CultureInfo.InvariantCulture)));
        return vec;
    }
    public static Vector2 ParseVector2Data(string s)
    {
        string[] data_split = s.Split('|');
        Vector2 vec = new Vector2((float)(System.Convert.ToDouble(data_split[0], CultureInfo.InvariantCulture)), (float)(System.Convert.ToDouble(data_split[1], CultureInfo.InvariantCulture)));
        return vec;
    }
}
