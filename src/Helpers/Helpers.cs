/*
 * Static helpers shared across the game: footprint sizes of walls and enemies by type, conversion
 * between board cells and world positions, interpolation of values by screen aspect ratio, item id
 * range checks and price formulas, NGUI widget and button utilities, coloured logging, and
 * separator-joined string encoding of bool and int arrays. None of them keep state; the board
 * conversions read GameLogic.FIELD_ANCHOR and Declarations.WIDTH_CELL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Helpers 
{
	public static Vector2 GetWallSize (Cell.WALLTYPE wallType, float rotation = 0f)
	{
		Vector2 result = Vector2.one;

		switch (wallType) 
		{
		case Cell.WALLTYPE.W_1_3x2:
		case Cell.WALLTYPE.W_2_3x2:
		case Cell.WALLTYPE.W_3_3x2:
		case Cell.WALLTYPE.W_4_3x2:
		case Cell.WALLTYPE.W_5_3x2:
		{
			result = new Vector2 (3, 2);
		}
			break;
		case Cell.WALLTYPE.W_1_2x2:
		case Cell.WALLTYPE.W_Hole_1_2x2:
		case Cell.WALLTYPE.W_CORNER_1_2x2:
		case Cell.WALLTYPE.W_CORNER_2_2x2:
		case Cell.WALLTYPE.W_2_2x2:
		case Cell.WALLTYPE.W_3_2x2:
		case Cell.WALLTYPE.W_4_2x2:
		case Cell.WALLTYPE.W_5_2x2:
		case Cell.WALLTYPE.W_6_2x2:
		{
			result = new Vector2 (2, 2);
		}
			break;
		case Cell.WALLTYPE.W_1_1x2:
		case Cell.WALLTYPE.W_2_1x2:
		{
			result = new Vector2 (1, 2);
		}
			break;
		case Cell.WALLTYPE.W_1_2x1:
		case Cell.WALLTYPE.W_2_2x1:
		{
			result = new Vector2 (2, 1);
		}
			break;
		case Cell.WALLTYPE.W_FILL_1_1x1:
			result = new Vector2 (1, 1);
			break;
		}

		// Rotating swaps the axes for 90 or 270 degrees, and Abs undoes the sign flip: a 3x2 wall
		// at 90 degrees gives about (2, 3), not exactly, because of float rounding.
		if (rotation != 0) 
		{
			result = Quaternion.Euler (0, 0, rotation) * result;
			result.x = Mathf.Abs ((result.x));
			result.y = Mathf.Abs ((result.y));
		}

		return result;
	}

	public static Vector2 GetEnemySize (Cell.ENEMYTYPE enemyType, float rotation = 0f)
	{
		Vector2 result = (Vector2.one);
		switch (enemyType)
		{
		case Cell.ENEMYTYPE.E_1x1:
		case Cell.ENEMYTYPE.E_Hive_1:
		case Cell.ENEMYTYPE.E_ORB:
		{
			result = new Vector2 (1, 1);
		}
			break;
		case Cell.ENEMYTYPE.E_2x2:
		{
			result = new Vector2 (2, 2);
		}
			break;
		case Cell.ENEMYTYPE.E_3x3:
		{
			result = new Vector2 (3, 3);
		}
			break;
		case Cell.ENEMYTYPE.E_5x5:
		{
			result = new Vector2 (5, 5);
		}
			break;
		}
		if (rotation != 0) 
		{
			result = Quaternion.Euler (0, 0, rotation) * result;
			result.x = Mathf.Abs ((result.x));
			result.y = Mathf.Abs ((result.y));
		}
		return result;
	}

	public static Vector2 GetBoardDistance (int startX, int startY, int endX, int endY)
	{
		int deltaX = Mathf.Abs (endX - startX);
		int deltaY = Mathf.Abs (endY - startY);
		return new Vector2 (deltaX, deltaY);
	}

	public static Vector2 GetBoardDistance (Vector2 start, Vector2 end)
	{
		// Casting each delta to int truncates, so a distance of 2.7 becomes 2.
		int deltaX = (int) Mathf.Abs (end.x - start.x);
		int deltaY = (int) Mathf.Abs (end.y - start.y);
		return new Vector2 (deltaX, deltaY);
	}

	public static void SetAllColliders (GameObject go, bool value)
	{
		Collider[] colliders = go.GetComponentsInChildren <Collider>(true);
		for (int i = 0; i < colliders.Length; i++) 
		{
			colliders [i].enabled = value;
		}
	}

	public static void SetDepths (GameObject go, int baseDepth, bool includeInactives = true)
	{
		UIWidget[] widgets = go.GetComponentsInChildren <UIWidget>(includeInactives);
		// With no widgets min stays at int.MaxValue and the second loop does nothing.
		int min = int.MaxValue;
		for (int i = 0; i < widgets.Length; i++)
		{
			UIWidget item = widgets[i];
			if (item.depth < min)
			{
				min = item.depth;
			}
		}

		for (int i = 0; i < widgets.Length; i++) 
		{
			UIWidget item = widgets [i];
			// Shifts depths so the lowest becomes baseDepth while keeping the gaps: depths 5 and 7
			// with baseDepth 100 become 100 and 102.
			item.depth = baseDepth + (item.depth - min);
		}
	}

	public static Vector2 WorldToBoardPos (Vector3 worldPos)
	{
		// Inverse of BoardToWorldPos shifted by half a cell toward the top-left, so a cell's
		// centre maps to (x + 0.5, y + 0.5) and flooring gives its index; z is dropped.
		Vector2 result = (worldPos - (GameLogic.FIELD_ANCHOR - (new Vector3(1, -1, 0)) * Declarations.WIDTH_CELL * 0.5f)) /
			Declarations.WIDTH_CELL;
		// reverse y
		result.y *= -1;
		return result;
	}

	public static Vector3 BoardToWorldPos (Vector2 boardPos)
	{
		Vector3 result = GameLogic.FIELD_ANCHOR + new Vector3 (boardPos.x * Declarations.WIDTH_CELL, -boardPos.y * Declarations.WIDTH_CELL, 0);
		return result;
	}

	public static Vector3 GetAddPos (Vector2 size)
	{
		// Offset from an object's first cell to the middle of its footprint: a 3x3 size gives one
		// cell width right and one down.
		Vector3 result = ((Vector3) (size - Vector2.one)) * 0.5f  * Declarations.WIDTH_CELL;
		result.y *= -1;
		return result;
	}

	public static Vector2 GetWalkableWallPos (Cell.WALLTYPE wallType, float rotation = 0f)
	{
		int _rotation = (int) Mathf.RoundToInt(rotation);
		if (wallType == Cell.WALLTYPE.W_CORNER_2_2x2) 
		{
			if (_rotation == 0) 
			{
				return new Vector2 (1, 1);
			} 
			else if (_rotation == 90) 
			{
				return new Vector2 (1, 0);
			} 
			else if (_rotation == 180) 
			{
				return new Vector2 (0, 0);
			} 
			else if (_rotation == 270) 
			{
				return new Vector2 (0, 1);
			}
		}
		// Sentinel for types or rotations without a walkable cell; only the corner wall at 0, 90,
		// 180 or 270 degrees gets a real position.
		return new Vector2 (-1000, -1000);
	}

	// aspects
	public static float LerpValuesByAspects (float val16x9, float val4x3)
	{
		float _16x9 = 16f/9f;
		float _4x3 = 4f/3f;					
		
		float screenAspect = (float)Screen.width / (float)Screen.height; 
		// t = (16/9 - aspect) / (16/9 - 4/3) is 0 at 16:9 and 1 at 4:3; an aspect of 1.5 gives
		// 0.625, and aspects outside that range extrapolate since nothing clamps. The inner
		// LerpUnclamped(0, 1, t) simply returns t.
		return Mathf.LerpUnclamped (val16x9, val4x3, Mathf.LerpUnclamped (0f, 1f, (_16x9-screenAspect)/(_16x9-_4x3)));
	}

	public static float LerpValuesByAspects_4_3 (float val4x3)
	{

		float _4x3 = 4f / 3f;
		float currentAspect = (float)Screen.width / (float)Screen.height; 

		float _4x3Height = Screen.width / _4x3;
		float currHeight = Screen.width / currentAspect;

		// The two heights reduce to (4/3) / aspect, so at 16:9 the result is 0.75 times val4x3 and
		// at 4:3 it is unchanged.
		return val4x3 * (currHeight / _4x3Height);
	}

	public static Vector3 LerpVectorByAspects (Vector3 val16x9, Vector3 val4x3)
	{
		float _16x9 = 16f/9f;
		float _4x3 = 4f/3f;					

		float screenAspect = (float)Screen.width / (float)Screen.height; 
		return Vector3.LerpUnclamped (val16x9, val4x3, Mathf.LerpUnclamped (0f, 1f, (_16x9-screenAspect)/(_16x9-_4x3)));
	}


	public static bool IsChest (int itemId)
	{
		return itemId >= 70000 && itemId < 80000;
	}

	public static bool IsMagic (int itemId)
	{
		return itemId >= 30000 && itemId < 40000;
	}

	public static void SetButton (UIButton button, bool enable)
	{
		button.isEnabled = enable;
		UIWidget[] widgets = button.GetComponentsInChildren <UIWidget> ();
		if (enable) 
		{
			for (int i = 0; i < widgets.Length; i++) 
			{
				widgets [i].color = Color.white;
			}
		}
		else
		{
			for (int i = 0; i < widgets.Length; i++) 
			{
				widgets [i].color = Color.gray;
			}
		}
	}

	public static void AddActionToButton (UIButton button, Action onClick, bool oneShot = true, int index = -1)
	{
		EventDelegate del = new EventDelegate (onClick.Invoke);
		del.oneShot = oneShot;
		// add action
		if(index >= 0)
		{
			button.onClick.Insert (index, del);
		}
		else
		{
			button.onClick.Add (del);
		}
	}

	public static int GetItemRarity (ItemPreset preset)
	{
		int result = 0;
		if (preset.groupId >= 5)
		{
			result = 1;
		}
		// A set id outranks the group check, so any set item gets rarity 2 whatever its group.
		if (preset.setId > 0) 
		{
			result = 2;
		}
		return result;
	}

	public static int GetItemBaseShopPrice (int levelReq)
	{
		// levelReq 0 gives 20, 20 gives 510, and 40 or more gives 1000.
		return (int) Mathf.Clamp (Mathf.Lerp (20, 1000, levelReq/40f), 20, 1000);
	}

	public static int GetItemSellPrice (ItemPreset preset, int itemCount, int itemLevel)
	{
		int result = (GetItemBaseShopPrice (preset.levelReq)); // base cost
		// result + result * max(0, count - 1) is the base times the count for counts of at least 1
		// and the base for 0, then halved: base 510 with 3 items sells for 765.
		return (int) ((result + result * Mathf.Max (0, itemCount - 1)) * 0.5f);
	}

	public static int GetRankUpPrice (ItemPreset preset = null, int itemLevel = 0)
	{
		if (preset == null) 
		{
			return 200;
		}

		int itemPrice = (int) Mathf.Clamp (Mathf.Lerp (20, 1000, preset.levelReq/40f), 20, 1000);
		// The multiplier grows by 10 per level: itemLevel 2 and a 510 price give 30 * 510 = 15300.
		int result = 10 + 10 * itemLevel;
		return result * itemPrice;
	}

	public static int GetDiamondPriceByTime (int timeLeft)
	{
		// Seconds are rounded up to whole minutes first, so 61 seconds is charged as 2 minutes.
		int minutesLeft = Mathf.CeilToInt (timeLeft / 60f);
		return Mathf.CeilToInt (minutesLeft * Declarations.DiamondPricePerMinute);
	}

	public static int GetDiamondsAmount (Declarations.DiamondsType diamondsType)
	{
		switch (diamondsType) 
		{
		case Declarations.DiamondsType.Diamonds_1:
		{ 
			return Declarations.DIAMONDS_1;
		}
		case Declarations.DiamondsType.Diamonds_2:
		{ 
			return Declarations.DIAMONDS_2;
		}
		case Declarations.DiamondsType.Diamonds_3:
		{ 
			return Declarations.DIAMONDS_3;
		}
		}
		return 0;
	}

	public static int GetChestDiamCost (int chestId)
	{
		if (chestId == 70002) 
		{
			return Declarations.CHEST_SILVER_DIAM_COST;
		}
		if (chestId == 70003) 
		{
			return Declarations.CHEST_GOLD_DIAM_COST;
		}
		if (chestId == 70006) 
		{
			return Declarations.CHEST_AMETHYST_DIAM_COST;
		}
		return 0;
	}

	public static int GetSpecialID (Cell.SPECIALTYPE specialType)
	{
		if (specialType == Cell.SPECIALTYPE.LINE_X || specialType == Cell.SPECIALTYPE.LINE_Y) 
		{
			return 80001;
		}
		if (specialType == Cell.SPECIALTYPE.LINE_CROSS) 
		{
			return 80002;
		}
		if (specialType == Cell.SPECIALTYPE.LINE_BLOW_1) 
		{
			return 80003;
		}
		if (specialType == Cell.SPECIALTYPE.SPECIAL_SKILL_1) 
		{
			return 80004;
		}
		// -1 marks types with no id; every id returned above falls in the IsSpecial range.
		return -1;
	}

	public static bool IsSpecial (int id)
	{
		return id >= 80000 && id < 90000;
	}

	public static bool IsChimera (int id)
	{
		return id >= 100000 && id < 110000;
	}

	public static void Log (object msg, Color color)
	{
		// Builds an RRGGBBAA hex string for Unity's rich-text color tag in the console.
		string hex = "#" + GetHexFrom01 (color.r) + GetHexFrom01 (color.g) + GetHexFrom01 (color.b) + GetHexFrom01 (color.a);
		Debug.Log ("<color=" + hex + ">" + msg + "</color>");
	}

	public static string GetHexFrom01 (float val01)
	{
		// Truncates rather than rounds, so 0.5 becomes 127, written "7F".
		return ((int)(val01 * 255)).ToString ("X2");
	}

	public static string BoolArrToString (bool[] boolArr, string separator = ",")
	{
		// A null array gives an empty string; {true, false} with the default separator gives
		// "1,0".
		string result = string.Empty;
		if (boolArr != null) 
		{
			for (int i = 0; i < boolArr.Length; i++) 
			{
				result += boolArr [i] ? "1" : "0";
				if (i != boolArr.Length - 1) 
				{
					result += separator;
				}
			}
		}
		return result;
	}

	public static bool[] StringToBoolArr (string strData, string separator = ",")
	{
		// Each character of separator acts as its own split character.
		char[] splitChar = separator.ToCharArray();
		string[] resultString = strData.Split (splitChar);
		bool[] result = new bool[resultString.Length];
		for (int i = 0; i < resultString.Length; i++) 
		{
			// Only an exact "1" is true; an empty input yields a one-element array holding false.
			result [i] = resultString [i].Equals ("1") ? true : false;
		}
		return result;
	}

	public static string IntArrToString (int[] intArr, string separator = ",")
	{
		string result = string.Empty;
		if (intArr != null) 
		{
			for (int i = 0; i < intArr.Length; i++) 
			{
				result += intArr [i];
				if (i != intArr.Length - 1) 
				{
					result += separator;
				}
			}
		}
		return result;
	}

	public static int[] StringToIntArr (string strData, string separator = ",")
	{
		// Convert.ToInt32 throws on a non-numeric token, so an empty string is handled here and
		// returns no elements.
		if (strData.Length == 0)
		{
			return new int[0];
		}
		char[] splitChar = separator.ToCharArray();
		string[] resultString = strData.Split (splitChar);
		int[] result = new int[resultString.Length];
		for (int i = 0; i < resultString.Length; i++) 
		{
			result [i] = Convert.ToInt32 (resultString [i]);
		}
		return result;
	}

	public static void Shuffle<T> (List<T> list)
	{
		// Fisher-Yates shuffle: Random.Range with int bounds excludes the maximum, so i + 1 lets
		// an element stay in place.
		for (int i = list.Count - 1; i > 0; i--)
		{
			int r = UnityEngine.Random.Range (0, i + 1);
			T tmp = list [i];
			list [i] = list [r];
			list [r] = tmp;
		}
	}
}
