/*
 * Converts between delimited text and string grids indexed [column, row], reading from Resources,
 * a TextAsset or raw text, and writing grids under Assets/Resources.
 */
using System.IO;
using UnityEngine;

public class CellLevelEditorHelper
{
	public CellLevelEditorHelper ()
	{
	}

	/// <summary>
	/// Emits rows top to bottom, with cells joined by the delimiter, no trailing delimiter, and
	/// Environment.NewLine only between rows: the grid a,b / c,d becomes "a,b" newline "c,d".
	/// WriteAllText replaces any existing file.
	/// </summary>
	public static void saveCSV (string[,] grid, string fileName = "level_data_1", string delimiter = ",")
	{
		string tempData = string.Empty;
		for (int i = 0; i <= grid.GetUpperBound (1); i++) { //row, y position
			for (int j = 0; j <= grid.GetUpperBound (0); j++) { //column, x position
				tempData += grid [j, i];
				if (j < grid.GetUpperBound (0)) {
					tempData += delimiter;
				}
			}

			if (i < grid.GetUpperBound (1)) {
				tempData += System.Environment.NewLine; //Go to next line , new row
			}
		}
		File.WriteAllText ("Assets/Resources/" + fileName + ".csv", tempData);
	}

	public static void saveCSV (string[,] grid, TextAsset textAsset, string delimiter = ",")
	{
		
		// A null asset ends the call before anything is built.
		if (textAsset == null) {
			return;
		}
		string tempData = string.Empty;
		for (int i = 0; i <= grid.GetUpperBound (1); i++) { //row, y position
			for (int j = 0; j <= grid.GetUpperBound (0); j++) { //column, x position
				tempData += grid [j, i];
				if (j < grid.GetUpperBound (0)) {
					tempData += delimiter;
				}
			}

			if (i < grid.GetUpperBound (1)) {
				tempData += System.Environment.NewLine; //Go to next line , new row
			}
		}
	}

	public static string[,] loadCSV (string fileName = "level_spider_1", string delimiter = ",")
	{
		char[] charArr = delimiter.ToCharArray ();
		TextAsset load = Resources.Load (fileName) as TextAsset;
		// Throws when nothing by that name loads as a TextAsset, since load is then null.
		string s = load.text;
		// Empty entries are kept here, so a trailing newline adds a last row holding one empty
		// string, with its other cells left null.
		string[] rows = s.Split ('\n');

		// The first row fixes the column count, so a later row with more fields runs past the
		// array and throws, while a shorter row leaves its last cells null. Trim strips the \r of
		// CRLF lines, and each delimiter character splits on its own.
		int cols = rows [0].Trim ().Split (charArr).Length;
		string[,] grid = new string[cols, rows.Length];

		for (int i = 0; i < rows.Length; i++) {
			string[] data = rows [i].Trim ().Split (charArr);
			for (int j = 0; j < data.Length; j++) {
				grid [j, i] = data [j];
			}
		}

		return grid;
	}

	public static string[,] loadCSV (TextAsset textAsset, string delimiter = ",")
	{
		char[] charArr = delimiter.ToCharArray ();
		string s = textAsset.text;
		// Blank lines are dropped here, so empty text leaves no rows and rows[0] throws.
		string[] rows = s.Split (new string[]{ "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

		int cols = rows [0].Trim ().Split (charArr).Length;
		string[,] grid = new string[cols, rows.Length];

		for (int i = 0; i < rows.Length; i++) {
			string[] data = rows [i].Trim ().Split (charArr);
			for (int j = 0; j < data.Length; j++) {
				grid [j, i] = data [j];

			}
		}

		return grid;
	}
	public static string[,] loadCSVText (string textData, string delimiter = ",")
	{
		char[] charArr = delimiter.ToCharArray ();
		string s = textData;
		string[] rows = s.Split (new string[]{ "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

		int cols = rows [0].Trim ().Split (charArr).Length;
		string[,] grid = new string[cols, rows.Length];

		for (int i = 0; i < rows.Length; i++) {
			string[] data = rows [i].Trim ().Split (charArr);
			for (int j = 0; j < data.Length; j++) {
				grid [j, i] = data [j];

			}
		}

		return grid;
	}
}
