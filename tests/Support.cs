using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the game as the host does, in a fresh data folder.
public static class Play
{
	public static string Start()
	{
		string dir = Path.Combine(Path.GetTempPath(), "dh-test-" + Guid.NewGuid().ToString("N"));
		Program.Start(dir);
		return dir;
	}

	public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
