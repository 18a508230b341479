/*
 * Drives start-up three ways: the loading scene's timed hand-over to Town, a scripted console
 * session whose quit must log the session's end, and the level CSV reader's grid layout.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadingSceneActivatesTownOnlyAfterTimeToLoad()
	{
		Play.Start();
		Assert.Equal("LoadingScene", Play.Scene);
		// Still loading at 2.5 seconds but in Town by 3.5, so the switch falls between the two.
		Engine.RunSeconds(2.5f);
		Assert.Equal("LoadingScene", Play.Scene);
		Engine.RunSeconds(1f);
		Assert.Equal("Town", Play.Scene);
	}

	[Fact] // the start's quit, or the end of its input, quits the application: GameManager ends the session (FlurryLogic)
	public void QuitEndsTheSession()
	{
		// The console streams are saved here and restored in finally, so a failing Main still
		// leaves later tests with the real ones.
		var (input, output, log) = (Console.In, Console.Out, Console.Error);
		var err = new StringWriter();
		Console.SetIn(new StringReader("wait 3.5\nquit\nwait 1\n"));
		Console.SetOut(TextWriter.Null);
		Console.SetError(err);
		try { Program.Main(new[] { "--data", Path.Combine(Path.GetTempPath(), "dh-test-" + Guid.NewGuid().ToString("N")) }); }
		finally { Console.SetIn(input); Console.SetOut(output); Console.SetError(log); }
		Assert.Contains("FLURRY BreadEndSession", err.ToString());
	}

	[Fact]
	public void LevelCsvIsReadColumnByRow()
	{
		var grid = CellLevelEditorHelper.loadCSVText("1,2,3\n4,5,6\n");
		Assert.Equal(3, grid.GetLength(0));
		Assert.Equal(2, grid.GetLength(1));
		// Index [2, 1] is column 2 of row 1, the last value of "4,5,6", and the trailing newline
		// added no row.
		Assert.Equal("6", grid[2, 1]);
	}
}
