// Stands in for Unity's engine API: Debug (to standard error), Time (fixed step per frame), Random (seedable),
// Application, PlayerPrefs (a JSON file in the data folder), Screen, Gizmos, WWW (offline), the Android bridge's proxy.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Debug
	{
		/// When true nothing is written (tests may mute the game's chatter).
		public static bool Muted { get; set; }
		static void Write(string kind, object message) { if (!Muted) Console.Error.WriteLine(kind + (message ?? "Null")); }
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogException(Exception exception) => Write("Exception: ", exception);
		/// <summary>
		/// Unity pauses the editor here; this stub does nothing.
		/// </summary>
		public static void Break() { }
	}

	/// Game time advances by Engine.FrameTime x timeScale each Engine.Step; realtimeSinceStartup
	/// advances by Engine.FrameTime (simulated, so runs are repeatable).
	public static class Time
	{
		internal static double timeD, unscaledD;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime => Engine.FrameTime * timeScale;
		public static float time => (float)timeD;
		public static float realtimeSinceStartup => (float)unscaledD;
		internal static void Advance() { frameCount++; unscaledD += Engine.FrameTime; timeD += (double)Engine.FrameTime * timeScale; }
		internal static void ResetClock() { timeD = unscaledD = 0; frameCount = 0; timeScale = 1f; }
	}

	public static class Random
	{
		/// The seed that Engine.Reset uses.
		public static int DefaultSeed { get; set; } = 12345;
		static System.Random rng = new System.Random(DefaultSeed);
		/// The start may map the seeds the game passes (some come from the clock) so that a command file replays the same.
		public static Func<int, int> SeedFilter { get; set; }
		public static void InitState(int seed) => rng = new System.Random(SeedFilter != null ? SeedFilter(seed) : seed);
		/// [min, max) for ints; min when max <= min.
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		/// [min, max] for floats.
		public static float Range(float min, float max) => min + (max - min) * value;
		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
	}

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		static string dataFolder;
		/// The data folder (saves, PlayerPrefs); set by the start (--data DIR); default a folder under the system temp.
		public static string persistentDataPath
		{
			get { var d = dataFolder ?? Path.Combine(Path.GetTempPath(), "DarkestHunters"); Directory.CreateDirectory(d); return d; }
			set { dataFolder = value; PlayerPrefs.ClearCache(); }
		}
		/// The folder holding Resources/ (src/).
		public static string dataPath => Path.GetDirectoryName(Resources.Root.TrimEnd('/', '\\'));
		/// <summary>
		/// Always true here, unlike Unity, where it is false in edit mode.
		/// </summary>
		public static bool isPlaying => true;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Unity opens the URL; here it is only logged.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
	}

	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints = new Dictionary<string, int>(); public Dictionary<string, float> floats = new Dictionary<string, float>(); public Dictionary<string, string> strings = new Dictionary<string, string>(); }
		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Store S => store ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
		internal static void ClearCache() => store = null;

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
		// Unity writes on Save() or quit; here every change is written at once, so a killed start loses nothing.
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
	}

	public static class Screen
	{
		/// Settable screen size in pixels (portrait phone by default).
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static bool fullScreen { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// These draw nothing, unlike Unity's scene view gizmos.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	/// Never connects: the request finishes at once with an error and empty text.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public WWW(string url) { this.url = url; }
		public string url { get; }
		public override bool keepWaiting => false;
		public bool isDone => true;
		public string error => "offline: " + url + " is not reachable";
		public string text => "";
		public void Dispose() { }
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
	}
}
