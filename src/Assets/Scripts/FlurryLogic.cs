/*
 * Builds analytics events from a name plus key=value parameters and writes each one to the Unity
 * log as a single line prefixed FLURRY. Each public method fixes one event name and its parameter
 * keys. Numbers and enums are turned into strings with ToString, and world, dungeon and quest
 * numbers are logged exactly as the caller passes them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  Analytics events (Flurry): each event with its parameters goes to the game's log
/// </summary>
public class FlurryLogic : ASingleton<FlurryLogic>
{
	/// <summary>
	/// Appends each pair after the name; for example, LogBreadEndSession with 3 breads logs "FLURRY
	/// BreadEndSession breads=3".
	/// </summary>
	void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		string text = "FLURRY " + eventName;
		foreach (KeyValuePair<string, string> p in parameters)
		{
			text += " " + p.Key + "=" + p.Value;
		}
		Debug.Log(text);
	}

	public void LogLevelStart(int worldId, int dungeonId)
	{
		logEvent("LevelStart", new Dictionary<string, string> { { "world", worldId.ToString() }, { "dungeon", dungeonId.ToString() } });
	}

	public void LogLevelFinishFirst(int worldId, int dungeonId, int breadsUsed)
	{
		logEvent("LevelFinishFirst", new Dictionary<string, string> { { "world", worldId.ToString() }, { "dungeon", dungeonId.ToString() }, { "breads", breadsUsed.ToString() } });
	}

	/// <summary>
	/// The exit type is logged by its enum name, so renaming a LevelExitType member changes the
	/// logged value.
	/// </summary>
	public void LogExitLevel(int worldId, int dungeonId, int breadsUsed, LevelExitType exitType)
	{
		logEvent("ExitLevel", new Dictionary<string, string> { { "world", worldId.ToString() }, { "dungeon", dungeonId.ToString() }, { "breads", breadsUsed.ToString() }, { "exit", exitType.ToString() } });
	}

	public void LogQuestFinish(int questOrder, int worldId, int dungeonId)
	{
		logEvent("QuestFinish", new Dictionary<string, string> { { "quest", questOrder.ToString() }, { "world", worldId.ToString() }, { "dungeon", dungeonId.ToString() } });
	}

	public void LogLevelMaster(int worldId, int questOrder)
	{
		logEvent("LevelMaster", new Dictionary<string, string> { { "world", worldId.ToString() }, { "quest", questOrder.ToString() } });
	}

	/// <summary>
	/// Count and total are logged as given; nothing here adds them up or checks them.
	/// </summary>
	public void LogDiamondsSpent(DiamondsSpentPlaceType placeType, int count, int totalSpent)
	{
		logEvent("DiamondsSpent", new Dictionary<string, string> { { "place", placeType.ToString() }, { "count", count.ToString() }, { "total", totalSpent.ToString() } });
	}

	public void LogDiamondsGet(DiamondsGetPlaceType placeType, int count, int totalGet)
	{
		logEvent("DiamondsGet", new Dictionary<string, string> { { "place", placeType.ToString() }, { "count", count.ToString() }, { "total", totalGet.ToString() } });
	}

	/// <summary>
	/// Logs the pack's enum name, such as XXLPack, together with the caller's purchase total.
	/// </summary>
	public void LogBuyInApp(BuyInAppType buyType, int inAppBuyTotal)
	{
		logEvent("BuyInApp", new Dictionary<string, string> { { "type", buyType.ToString() }, { "total", inAppBuyTotal.ToString() } });
	}

	public void LogBuyHero(string heroName, int heroesUnlocked)
	{
		logEvent("BuyHero", new Dictionary<string, string> { { "hero", heroName }, { "unlocked", heroesUnlocked.ToString() } });
	}

	public void LogSpellInvent(string spellName, int spellsUnlocked)
	{
		logEvent("SpellInvent", new Dictionary<string, string> { { "spell", spellName }, { "unlocked", spellsUnlocked.ToString() } });
	}

	/// <summary>
	/// Reads the session's bread counter from GameManager at call time instead of taking it as an
	/// argument.
	/// </summary>
	public void LogBreadEndSession()
	{
		logEvent("BreadEndSession", new Dictionary<string, string> { { "breads", ASingleton<GameManager>.Instance.breadsUsedInOneSession.ToString() } });
	}
}
