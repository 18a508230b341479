/*
 * Holds one environment's floor, fill and wall sprites and converts in both directions between
 * wall types and those sprites, matching either by sprite name or by enum case. For every wall
 * type but W_NONE, GetWallTypeByName undoes GetWall as long as all fields are assigned and their
 * sprite names differ. GetSprite covers only the plain tile and the fill used for holes.
 */
using UnityEngine;

[CreateAssetMenu]
public class SprEnviroSet : ScriptableObject {
	/// <summary>
	/// Plain floor tile, returned by GetSprite for T_REGULAR.
	/// </summary>
	[Header("Base")]
	public Sprite SP_Tile_1_1x1;
	[Header("Walls")]
	public Sprite SP_Wall_1_3x2;
	public Sprite SP_Wall_2_3x2;
	public Sprite SP_Wall_3_3x2;
	public Sprite SP_Wall_4_3x2;
	public Sprite SP_Wall_5_3x2;
	public Sprite SP_Corner_1_2x2;
	public Sprite SP_Corner_2_2x2;
	public Sprite SP_Wall_1_1x2;
	public Sprite SP_Wall_2_1x2;
	public Sprite SP_Wall_1_2x2;
	public Sprite SP_Wall_2_2x2;
	public Sprite SP_Wall_3_2x2;
	public Sprite SP_Wall_4_2x2;
	public Sprite SP_Wall_5_2x2;
	public Sprite SP_Wall_6_2x2;
	/// <summary>
	/// Also returned by GetSprite for T_HOLE, so holes and W_FILL_1_1x1 walls share this sprite.
	/// </summary>
	public Sprite SP_Fill_1_1x1;
	public Sprite SP_WallHole_1_2x2;

	/// <summary>
	/// These fields have no Header of their own, so the inspector shows them under "Walls".
	/// </summary>
	public Sprite SP_Wall_1_1x1;
	public Sprite SP_Wall_2_1x1;
	public Sprite SP_Wall_3_1x1;
	public Sprite SP_Wall_1_2x1;
	public Sprite SP_Wall_2_2x1;
	public Sprite SP_Wall_6_1x1;
	public Sprite SP_Wall_4_1x1;
	public Sprite SP_Wall_5_1x1;
	public Sprite SP_Wall_15_1x1;
	public Sprite SP_Wall_16_1x1;
	public Sprite SP_Wall_17_1x1;
	public Sprite SP_Wall_7_1x1;
	public Sprite SP_Wall_8_1x1;
	public Sprite SP_Wall_9_1x1;
	public Sprite SP_Wall_10_1x1;
	public Sprite SP_Wall_11_1x1;
	public Sprite SP_Wall_12_1x1;
	public Sprite SP_Wall_13_1x1;
	public Sprite SP_Wall_14_1x1;
	public Sprite SP_WallHole_1_1x1;

	/// <summary>
	/// Compares the name with each field's sprite name in a fixed order and returns the first
	/// match. The comparison is ordinal and case-sensitive, unlike the case-insensitive maps in the
	/// sprite managers.
	/// </summary>
	public Cell.WALLTYPE GetWallTypeByName (string name)
	{
		// The caller gets W_NONE back when no field's sprite has this name.
		Cell.WALLTYPE ret = Cell.WALLTYPE.W_NONE;

		// Each field up to the matching one is read, so an unassigned sprite before the match
		// throws instead of being skipped; a null name throws at once.
		if (name.Equals (SP_Wall_1_3x2.name)) {
			return Cell.WALLTYPE.W_1_3x2;
		} else if (name.Equals (SP_Wall_2_3x2.name)) {
			return Cell.WALLTYPE.W_2_3x2;
		} else if (name.Equals (SP_Wall_3_3x2.name)) {
			return Cell.WALLTYPE.W_3_3x2;
		} else if (name.Equals (SP_Wall_4_3x2.name)) {
			return Cell.WALLTYPE.W_4_3x2;
		} else if (name.Equals (SP_Wall_5_3x2.name)) {
			return Cell.WALLTYPE.W_5_3x2;
		} else if (name.Equals (SP_Corner_1_2x2.name)) {
			return Cell.WALLTYPE.W_CORNER_1_2x2;
		} else if (name.Equals (SP_Corner_2_2x2.name)) {
			return Cell.WALLTYPE.W_CORNER_2_2x2;
		} else if (name.Equals (SP_Wall_1_1x2.name)) {
			return Cell.WALLTYPE.W_1_1x2;
		} else if (name.Equals (SP_Wall_2_1x2.name)) {
			return Cell.WALLTYPE.W_2_1x2;
		} else if (name.Equals (SP_Wall_1_2x2.name)) {
			return Cell.WALLTYPE.W_1_2x2;
		} else if (name.Equals (SP_Wall_2_2x2.name)) {
			return Cell.WALLTYPE.W_2_2x2;
		} else if (name.Equals (SP_Wall_3_2x2.name)) {
			return Cell.WALLTYPE.W_3_2x2;
		} else if (name.Equals (SP_Wall_4_2x2.name)) {
			return Cell.WALLTYPE.W_4_2x2;
		} else if (name.Equals (SP_Wall_5_2x2.name)) {
			return Cell.WALLTYPE.W_5_2x2;
		} else if (name.Equals (SP_Wall_6_2x2.name)) {
			return Cell.WALLTYPE.W_6_2x2;
		} else if (name.Equals (SP_Fill_1_1x1.name)) {
			return Cell.WALLTYPE.W_FILL_1_1x1;
		} else if (name.Equals (SP_WallHole_1_2x2.name)) {
			return Cell.WALLTYPE.W_Hole_1_2x2;
		} else if (name.Equals (SP_Wall_1_1x1.name)) {
			return Cell.WALLTYPE.W_1_1x1;
		} else if (name.Equals (SP_Wall_2_1x1.name)) {
			return Cell.WALLTYPE.W_2_1x1;
		} else if (name.Equals (SP_Wall_3_1x1.name)) {
			return Cell.WALLTYPE.W_3_1x1;
		} else if (name.Equals (SP_Wall_1_2x1.name)) {
			return Cell.WALLTYPE.W_1_2x1;
		} else if (name.Equals (SP_Wall_2_2x1.name)) {
			return Cell.WALLTYPE.W_2_2x1;
		} else if (name.Equals (SP_Wall_6_1x1.name)) {
			return Cell.WALLTYPE.W_6_1x1;
		} else if (name.Equals (SP_Wall_4_1x1.name)) {
			return Cell.WALLTYPE.W_4_1x1;
		} else if (name.Equals (SP_Wall_5_1x1.name)) {
			return Cell.WALLTYPE.W_5_1x1;
		} else if (name.Equals (SP_Wall_15_1x1.name)) {
			return Cell.WALLTYPE.W_15_1x1;
		} else if (name.Equals (SP_Wall_16_1x1.name)) {
			return Cell.WALLTYPE.W_16_1x1;
		} else if (name.Equals (SP_Wall_17_1x1.name)) {
			return Cell.WALLTYPE.W_17_1x1;
		} else if (name.Equals (SP_Wall_7_1x1.name)) {
			return Cell.WALLTYPE.W_7_1x1;
		} else if (name.Equals (SP_Wall_8_1x1.name)) {
			return Cell.WALLTYPE.W_8_1x1;
		} else if (name.Equals (SP_Wall_9_1x1.name)) {
			return Cell.WALLTYPE.W_9_1x1;
		} else if (name.Equals (SP_Wall_10_1x1.name)) {
			return Cell.WALLTYPE.W_10_1x1;
		} else if (name.Equals (SP_Wall_11_1x1.name)) {
			return Cell.WALLTYPE.W_11_1x1;
		} else if (name.Equals (SP_Wall_12_1x1.name)) {
			return Cell.WALLTYPE.W_12_1x1;
		} else if (name.Equals (SP_Wall_13_1x1.name)) {
			return Cell.WALLTYPE.W_13_1x1;
		} else if (name.Equals (SP_Wall_14_1x1.name)) {
			return Cell.WALLTYPE.W_14_1x1;
		} else if (name.Equals (SP_WallHole_1_1x1.name)) {
			return Cell.WALLTYPE.W_Hole_1_1x1;
		}

		return ret;
	}

	/// <summary>
	/// Maps each wall type back to the same field that GetWallTypeByName matches for it. The cases
	/// run in a different order, but the pairs agree: W_CORNER_2_2x2 returns SP_Corner_2_2x2, whose
	/// name GetWallTypeByName turns back into W_CORNER_2_2x2.
	/// </summary>
	public Sprite GetWall (Cell.WALLTYPE wallType)
	{
		switch (wallType) {

		case Cell.WALLTYPE.W_NONE:
			// W_NONE has no sprite; an unassigned field also comes back as null.
			return null;
		case Cell.WALLTYPE.W_1_3x2:
			return this.SP_Wall_1_3x2;
		case Cell.WALLTYPE.W_2_3x2:
			return this.SP_Wall_2_3x2;
		case Cell.WALLTYPE.W_3_3x2:
			return this.SP_Wall_3_3x2;
		case Cell.WALLTYPE.W_4_3x2:
			return this.SP_Wall_4_3x2;
		case Cell.WALLTYPE.W_5_3x2:
			return this.SP_Wall_5_3x2;
		case Cell.WALLTYPE.W_1_2x2:
			return this.SP_Wall_1_2x2;
		case Cell.WALLTYPE.W_2_2x2:
			return this.SP_Wall_2_2x2;
		case Cell.WALLTYPE.W_3_2x2:
			return this.SP_Wall_3_2x2;
		case Cell.WALLTYPE.W_4_2x2:
			return this.SP_Wall_4_2x2;
		case Cell.WALLTYPE.W_5_2x2:
			return this.SP_Wall_5_2x2;
		case Cell.WALLTYPE.W_6_2x2:
			return this.SP_Wall_6_2x2;
		case Cell.WALLTYPE.W_1_1x2:
			return this.SP_Wall_1_1x2;
		case Cell.WALLTYPE.W_Hole_1_2x2:
			return this.SP_WallHole_1_2x2;
		case Cell.WALLTYPE.W_CORNER_1_2x2:
			return this.SP_Corner_1_2x2;
		case Cell.WALLTYPE.W_CORNER_2_2x2:
			return this.SP_Corner_2_2x2;
		case Cell.WALLTYPE.W_FILL_1_1x1:
			return this.SP_Fill_1_1x1;
		case Cell.WALLTYPE.W_1_1x1:
			return this.SP_Wall_1_1x1;
		case Cell.WALLTYPE.W_2_1x1:
			return this.SP_Wall_2_1x1;
		case Cell.WALLTYPE.W_3_1x1:
			return this.SP_Wall_3_1x1;
		case Cell.WALLTYPE.W_4_1x1:
			return this.SP_Wall_4_1x1;
		case Cell.WALLTYPE.W_5_1x1:
			return this.SP_Wall_5_1x1;
		case Cell.WALLTYPE.W_6_1x1:
			return this.SP_Wall_6_1x1;
		case Cell.WALLTYPE.W_7_1x1:
			return this.SP_Wall_7_1x1;
		case Cell.WALLTYPE.W_8_1x1:
			return this.SP_Wall_8_1x1;
		case Cell.WALLTYPE.W_9_1x1:
			return this.SP_Wall_9_1x1;
		case Cell.WALLTYPE.W_10_1x1:
			return this.SP_Wall_10_1x1;
		case Cell.WALLTYPE.W_11_1x1:
			return this.SP_Wall_11_1x1;
		case Cell.WALLTYPE.W_12_1x1:
			return this.SP_Wall_12_1x1;
		case Cell.WALLTYPE.W_13_1x1:
			return this.SP_Wall_13_1x1;
		case Cell.WALLTYPE.W_14_1x1:
			return this.SP_Wall_14_1x1;
		case Cell.WALLTYPE.W_15_1x1:
			return this.SP_Wall_15_1x1;
		case Cell.WALLTYPE.W_16_1x1:
			return this.SP_Wall_16_1x1;
		case Cell.WALLTYPE.W_17_1x1:
			return this.SP_Wall_17_1x1;
		case Cell.WALLTYPE.W_2_1x2:
			return this.SP_Wall_2_1x2;
		case Cell.WALLTYPE.W_1_2x1:
			return this.SP_Wall_1_2x1;
		case Cell.WALLTYPE.W_2_2x1:
			return this.SP_Wall_2_2x1;
		case Cell.WALLTYPE.W_Hole_1_1x1:
			return this.SP_WallHole_1_1x1;
		}
		// Any wall type without a case, such as an int cast outside the enum, gives null.
		return null;
	}

	/// <summary>
	/// Only T_HOLE and T_REGULAR have floor sprites here; every other cell type breaks out of the
	/// switch and returns null.
	/// </summary>
	public Sprite GetSprite (Cell.TYPE type)
	{
		switch (type) {
		case Cell.TYPE.T_INVALID:
			break;
		case Cell.TYPE.T_HOLE:
			return this.SP_Fill_1_1x1;
		case Cell.TYPE.T_WALL:
			break;
		case Cell.TYPE.T_REGULAR:
			return this.SP_Tile_1_1x1;
		case Cell.TYPE.T_ATTACK:
			break;
		case Cell.TYPE.T_HEALTH:
			break;
		case Cell.TYPE.T_MANA:
			break;
		case Cell.TYPE.T_MONEY:
			break;
		case Cell.TYPE.T_EXP:
			break;
		case Cell.TYPE.T_PLAYER:
			break;
		case Cell.TYPE.T_ENEMY:
			break;
		case Cell.TYPE.T_DOOR:
			break;
		case Cell.TYPE.T_CHEST:
			break;
		}
		// Shared fallback for each cell type that broke out of the switch.
		return null;
	}
}
