// The start: stands in for Unity's player. Builds each scene's root objects in code, loads LoadingScene,
// runs frames and reads commands from standard input (see README).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = Path.Combine(Path.GetTempPath(), "DarkestHunters");
		for (int i = 0; i < args.Length - 1; i++)
			if (args[i] == "--data") data = args[i + 1];
		Start(data, args.Contains("--cheats"));
		var commands = new Commands(Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!commands.Run(line)) break;
		Engine.Quit(); // `quit` or the end of the input: the application quits
		return 0;
	}

	/// Sets the data folder, registers the scene builders and loads the first scene (as Unity's player does);
	/// `cheats`: GameManager.cheatsEnabled, as a developer build's scene sets it (its developer buttons show).
	public static void Start(string dataFolder, bool cheats = false)
	{
		Scenes.Cheats = cheats;
		Engine.Reset();
		// the game reseeds Random from the clock in places (DungeonSO.GenerateChests): the start replays a run the same way
		int reseeds = 0;
		UnityEngine.Random.SeedFilter = seed => UnityEngine.Random.DefaultSeed + 7919 * reseeds++;
		Directory.CreateDirectory(dataFolder);
		Application.persistentDataPath = dataFolder;
		Scenes.Register();
		SceneManager.LoadScene("LoadingScene");
		Engine.Step();
	}
}
