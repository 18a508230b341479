using System.Linq;
using UnityEngine;
using Xunit;

// Board objects and enemies (B26–B50) on the objects floor (Dungeons/DungeonObjects): the hero starts at 3,3 beside a
// chest (2,2), a note (3,2), a lever (4,2) of the gate 0,6-2,6, a torch (2,3), a teleport (4,3) paired with 6,6, an
// enemy (2,4) and two gems (3,4), (4,4: frozen); a chimera at 6,3 breathes north over a second enemy at 6,0.
public class BoardObjectsTests
{
	static GameLogic Enter()
	{
		Play.Start();
		Floor.Enter(Resources.Load<DungeonSO>("Dungeons/DungeonObjects"));
		return Floor.Logic;
	}

	static void Walk(params (int x, int y)[] path)
	{
		Commands.Drag(path.ToList());
		Assert.True(Floor.Settle());
	}

	static void NoErrors() => Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + " @ " + string.Join(" / ", (e.StackTrace ?? "").Split('\n').Take(3).Select(l => l.Trim()))).Distinct()));

	static Cell Hero => MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;

	[Fact] // B30: a chain ending on the lever opens its gate at round end; the gate's cells become walkable again
	public void LeverOpensItsGate()
	{
		var game = Enter();
		var gate = game.gatemanager.GetGateArr().Single();
		Assert.Equal(Cell.TYPE.T_HOLE, Floor.At(1, 6).Type);
		Walk((3, 3), (4, 2));
		Engine.RunSeconds(1.5f);
		Assert.Equal(GateBeh.STYPE.G_OPENED, gate.SType);
		Assert.True(Floor.At(1, 6).IsRegularType());
		NoErrors();
	}

	[Fact] // B31: a chain ending on a teleport moves the hero to its pair
	public void TeleportMovesHeroToItsPair()
	{
		Enter();
		Walk((3, 3), (4, 3));
		Assert.Equal(new Vector2(6, 6), Hero.GetPos());
		Assert.Same(Hero, Floor.At(6, 6));
		NoErrors();
	}

	[Fact] // B32: a chain ending on an unlit torch lights it
	public void ChainToTorchLightsIt()
	{
		var game = Enter();
		var torch = game.torchManager.FindTorch(Floor.At(2, 3));
		Assert.False(torch.IsFired());
		Walk((3, 3), (2, 3));
		Assert.True(torch.IsFired());
		NoErrors();
	}

	[Fact] // B26: a chain onto a chest puts it in a free chest slot of the backpack
	public void ChestGoesToBackpack()
	{
		var game = Enter();
		var tutorial = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_ChestFoundBackpack");
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(tutorial.id, true); // a hero who has seen it (B133)
		Assert.Equal(Cell.TYPE.T_CHEST, Floor.At(2, 2).Type);
		Walk((3, 3), (2, 2));
		Assert.Contains(game.backpackLogic.GetChestsGameItems(), i => i != null && i.item != null && i.item.Id == 70000);
		Assert.NotEqual(Cell.TYPE.T_CHEST, Floor.At(2, 2).Type);
		NoErrors();
	}

	[Fact] // B27: one diamond is put on a gem at the start; collecting it gives 2-5 diamonds
	public void DiamondOnBoardGivesDiamonds()
	{
		Enter();
		var diamond = new[] { Floor.At(3, 4), Floor.At(4, 4) }.Single(c => c.Type == Cell.TYPE.T_DIAMOND);
		var stats = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats;
		int before = stats.StatsDiamonds;
		Walk((3, 3), (diamond.X, diamond.Y));
		Assert.InRange(stats.StatsDiamonds - before, 2, 5);
		NoErrors();
	}

	[Fact] // B28: collecting an unread note opens the note popup
	public void NoteOpensNotePopup()
	{
		Enter();
		var popup = MonoBehaviourSingleton<Holder>.Instance.containerPopupNote;
		Assert.False(popup.gameObject.activeSelf);
		Commands.Drag(new() { (3, 3), (3, 2) });
		Engine.RunSeconds(2f);
		Assert.True(popup.gameObject.activeSelf);
		Assert.True(MonoBehaviourSingleton<PersistenceData>.Instance.IsNoteUnlocked(1));
		Commands.Tap("PopupNote.ClosePopup", null);
		Assert.True(Floor.Settle());
		Assert.False(popup.gameObject.activeSelf);
		NoErrors();
	}

	[Fact] // B33 + B50: the active chimera burns its line; the enemy standing in it dies at the enemies' round, giving its XP
	public void ChimeraBurnsEnemyInItsLine()
	{
		var game = Enter();
		Assert.NotNull(Floor.At(6, 0).enemyBeh);
		Assert.Equal(2, game.EnemyMan.GetEnemies().Count);
		int exp = Floor.Hero.StatsExp;
		Walk((3, 3), (4, 3));
		Assert.Null(Floor.At(6, 0).enemyBeh);
		Assert.True(Floor.At(6, 0).IsRegularType());
		Assert.Single(game.EnemyMan.GetEnemies());
		Assert.Equal(exp + 50, Floor.Hero.StatsExp); // preset 66's exp
		NoErrors();
	}

	[Fact] // B45 + B46 + B47 + B48: the floor's enemy is spawned from the dungeon's spawner preset (66); the hero's attack
	// hurts it and, in the enemies' round, it spots the hero and strikes back
	public void EnemyTakesHitAndStrikesBack()
	{
		Enter();
		var enemy = Floor.At(2, 4).enemyBeh;
		Assert.Equal(66, enemy.id);
		float live = enemy.live, hp = Floor.Hero.StatsHealth;
		Walk((3, 3), (2, 4));
		Assert.True(enemy.live < live);
		Assert.True(enemy.SpotPlayer);
		Assert.True(Floor.Hero.StatsHealth < hp);
		Assert.Equal(new Vector2(3, 3), Hero.GetPos());
		NoErrors();
	}

	[Fact] // B34: a level-placed freeze comes back on its cell after the hero walks off and the board refills
	public void FrozenPlaceRefreezesAfterRefill()
	{
		var game = Enter();
		// the start's random diamond (AddDiamondsOnBoard) may have taken the frozen gem: a gem again, with the level's kept freeze
		if (Floor.At(4, 4).Type == Cell.TYPE.T_DIAMOND) Floor.At(4, 4).InitRegular(4, 4);
		Assert.NotNull(game.GetFrozenPlace(4, 4));
		game.RefreshFrozenEffects();
		Assert.NotNull(Floor.At(4, 4).freezeEffect);
		Walk((3, 3), (4, 4));
		Assert.Equal(new Vector2(4, 4), Hero.GetPos());
		// the floor's enemy follows the hero onto (3,3) or (3,4), whichever its random path picks: step off onto the other
		var off = Floor.At(3, 4).Type == Cell.TYPE.T_ENEMY ? (3, 3) : (3, 4);
		Walk((4, 4), off);
		Assert.Equal(new Vector2(off.Item1, off.Item2), Hero.GetPos());
		Assert.NotNull(Floor.At(4, 4).freezeEffect);
		Assert.True(Floor.At(4, 4).IsRegularType());
		NoErrors();
	}

	[Fact] // B26: with every chest slot taken, a chain onto a chest asks; opening it now costs its diamonds and shows its rewards
	public void FullBackpackChestIsOpenedNowForDiamonds()
	{
		var game = Enter();
		var save = MonoBehaviourSingleton<PersistenceData>.Instance;
		save.SaveTutorial(MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_ChestFoundBackpack").id, true);
		while (game.backpackLogic.GetBackbackFreeSlotId_Chest() > -1) Assert.True(game.backpackLogic.AddItemToBackpack(70000, 1));
		var popup = MonoBehaviourSingleton<Holder>.Instance.openChestPopup;
		Walk((3, 3), (2, 2));
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(Cell.TYPE.T_CHEST, Floor.At(2, 2).Type); // asked, not taken
		Assert.Equal(new Vector2(3, 3), Hero.GetPos());
		var stats = save.SaveData.PlyStats;
		int price = Helpers.GetDiamondPriceByTime(ASingleton<GameManager>.Instance.itemsPresetsManager.GetPreset(70000).value);
		stats.StatsDiamonds = price;
		int spent = stats.DiamondsSpentTotal;
		Commands.Tap("OpenChestPopup.OnOpenChest", null);
		Assert.True(Floor.Settle());
		Assert.Equal(spent + price, stats.DiamondsSpentTotal);
		Assert.True(MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.IsOpen());
		Assert.False(popup.gameObject.activeSelf);
		Assert.NotEqual(Cell.TYPE.T_CHEST, Floor.At(2, 2)?.Type);
		NoErrors();
	}
}
