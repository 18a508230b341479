using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void EveryDungeonFloorLoadsThroughDungeonSOAndLevelInfo()
	{
		Engine.Reset();
		var dungeons = Resources.Load<DungeonsManager>("DungeonsManager");
		for (int d = 0; d < dungeons.dungeons.Count; d++)
		{
			var dungeon = dungeons.GetDungeon(d);
			dungeon.GenerateDungeon();
			dungeon.StartDungeon();
			for (int f = 0; f < dungeon.levels.Count; f++)
			{
				var map = dungeon.levels[f];
				var level = map.levelInfo;
				// A width above zero keeps an empty floor from passing as 0 == 0; a 5 by 4 floor
				// must list exactly 20 cells.
				Assert.True(level.width > 0 && level.board.Count == level.width * level.height, dungeon.name + " floor " + f);
				Assert.Contains(level.board, b => b.Type == (int)Cell.TYPE.T_PLAYER);
				// Each spawner in the floor's data must have produced one enemy on the loaded map.
				Assert.Equal(level.spawners.Count, map.enemies.Count);
				Assert.All(map.enemies, e => Assert.NotNull(e.preset));
				// Every floor but the last needs exactly one door; the last floor's doors are not
				// checked.
				if (f < dungeon.levels.Count - 1)
					Assert.Single(map.doors);
			}
		}
	}

	[Fact] // T26: the notes on the floors are the tavern's (NotesListContainer lists ids 1-15), each placed once, each with its title and text
	public void FloorNotesAreTheTavernsWithTheirTexts()
	{
		Engine.Reset();
		var dungeons = Resources.Load<DungeonsManager>("DungeonsManager");
		// Note ids from every floor of every dungeon, sorted, so a repeated or missing id breaks
		// the equality with 1 to 15.
		var notes = Enumerable.Range(0, dungeons.dungeons.Count).SelectMany(d => dungeons.GetDungeon(d).levels)
			.SelectMany(l => l.levelInfo.board).Where(b => b.Type == (int)Cell.TYPE.T_NOTE).Select(b => b.Id).OrderBy(id => id).ToList();
		Assert.Equal(Enumerable.Range(1, 15), notes);
		Assert.All(notes, id => Assert.True(Localization.Exists("note_" + id) && Localization.Exists("note_title_" + id)));
	}

	[Fact] // T10 + T29: the map's two pages have place names (MapSelectorsContainer reads location_N); Polish (ClickPolish) has its own texts
	public void MapPlaceNamesAndPolishTexts()
	{
		Engine.Reset();
		var keys = new[] { "location_0", "location_1", "quest_name_0", "note_1" };
		var english = keys.Select(Localization.Get).ToList();
		// A key that comes back unchanged, such as "location_0", counts as having no text.
		Assert.DoesNotContain(english, t => t.StartsWith("location_"));
		Localization.language = "Polish [PL]";
		// Each Polish text must differ from its English one; the finally block puts English back
		// so later tests do not run in Polish.
		try { Assert.All(keys.Zip(english), k => Assert.NotEqual(k.Second, Localization.Get(k.First))); }
		finally { Localization.language = "English [EN]"; }
	}

	[Fact] // B63: Bite, which EnemyBeh.DoHurtPlayer uses on a melee hit only, is given to melee presets only
	public void BiteIsGivenToMeleePresetsOnly()
	{
		Engine.Reset();
		int bite = Resources.Load<EnemySkillsPresets>("EnemySkillsPresets").bite.id;
		var biters = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager").enemyPresets
			.Where(p => p.attackType != EnemyBeh.E_TYPE.BOSS && p.skillsPicks.Any(k => k.id == bite)).ToList();
		Assert.NotEmpty(biters);
		Assert.All(biters, p => Assert.Equal(EnemyBeh.E_TYPE.CLOSE, p.attackType));
	}

	[Fact] // B73: the Sand Worm's card names its Charge (a skill id of its own; 30 is Silence's, which BuffIconElem reads)
	public void SandWormsChargeHasItsOwnNameAndText()
	{
		Engine.Reset();
		int charge = Resources.Load<EnemySkillsPresets>("EnemySkillsPresets").charge.id;
		Assert.Contains(Resources.Load<EnemyPresetsManager>("EnemyPresetsManager").GetPreset(26).skillsPicks, k => k.id == charge);
		Assert.Equal("Charge", Localization.Get("e_skill_name_" + charge));
		Assert.Equal("Silence", Localization.Get("e_skill_name_30"));
	}

	[Fact] // T29, B129-B134: every tutorial frame says what it asks, in each language the settings offer (none falls back to English)
	public void TutorialFramesHaveTheirTextInEveryLanguage()
	{
		Engine.Reset();
		// The key is the first comma-separated field of each line; only keys starting with
		// "tutorial_" are checked.
		var keys = Resources.Load<TextAsset>("Localization").text.Split('\n').Select(l => l.Split(',')[0]).Where(k => k.StartsWith("tutorial_")).ToList();
		var english = keys.ToDictionary(k => k, Localization.Get);
		Assert.DoesNotContain(english.Values, t => t.StartsWith("Tutorial: step"));
		var languages = new[] { "Polish [PL]", "German [DE]", "French [FR]", "Spanish [ES]", "Brazilian Portuguese [PT-BR]", "Japanese [JA]", "Korean [KO]", "Chinese Simplified [ZH-HANS]", "Russian [RU]" };
		try
		{
			foreach (var language in languages)
			{
				Localization.language = language;
				// A text equal to the English one counts as a fallback to English.
				Assert.All(keys, k => Assert.NotEqual(english[k], Localization.Get(k)));
			}
		}
		finally { Localization.language = "English [EN]"; }
	}
}
