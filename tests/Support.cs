using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the game as the host does, in a fresh data folder (`cheats`: the start's --cheats).
public static class Play
{
	public static string Start(bool cheats = false)
	{
		// Each start gets a new folder, so no save data carries over between tests.
		string dir = Path.Combine(Path.GetTempPath(), "dh-test-" + Guid.NewGuid().ToString("N"));
		Program.Start(dir, cheats);
		return dir;
	}

	public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

	/// Generates dungeon `dungeon` (0-based, DungeonsManager order) and enters its floor `floor`, the earlier floors' doors taken.
	public static DungeonSO EnterDungeon(int dungeon, int floor = 0)
	{
		var d = Resources.Load<DungeonsManager>("DungeonsManager").GetDungeon(dungeon);
		d.GenerateDungeon();
		Floor.Enter(d);
		// Each earlier floor loads its next map, reloads the Board scene, steps once and settles.
		for (int i = 0; i < floor; i++) { d.LoadNextLevelMap(); UnityEngine.SceneManagement.SceneManager.LoadScene("Board"); Engine.Step(); Floor.Settle(); }
		return d;
	}

	/// The start's `tap`, which must reach its handler.
	public static void Tap(string target, string arg = null) => Assert.Equal("tapped " + target, Commands.Tap(target, arg));

	/// A command line as the start reads it (`key escape`, `tilt x,y`, `drag ITEM SURFACE`, ...): what it printed.
	public static string Run(string line)
	{
		var o = new StringWriter();
		// The Commands instance writes into a buffer so its printout can be returned.
		new Commands(o).Run(line);
		return o.ToString();
	}

	/// The start's `drag` over board cells, then frames until the board waits for input.
	public static void Drag(params (int x, int y)[] cells) { Commands.Drag(cells.ToList()); Floor.Settle(); }
}
