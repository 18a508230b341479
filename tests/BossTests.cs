using System.Linq;
using UnityEngine;
using Xunit;

// E: bosses (B74-B90), each on its boss floor of the game's data (Fight.EnterBoss: dungeon, floor, boss id) or placed
// next to the hero; rounds are played until the boss's logic (BossBeh.DoLogic -> BossLogicBase) shows its effect.
public class BossTests
{
	[Fact] // B74: the boss spots the hero and its turn picks one of its logics (here the Giant Wasp's summons)
	public void BossTurnPicksALogic()
	{
		var b = Fight.EnterBoss(1, 1, 24);
		Assert.True(Fight.Until(() => b.SpotPlayer && b.bossBeh.previousSkillLogic != null));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B74: during a boss's entrance (GameLogic: the portal opens, the boss lands) MainGUI.BlockInput's blocker covers the HUD
	public void EntranceRefusesHudTaps()
	{
		Play.Start();
		// Tutorials 0 to 12 are marked seen, so no tutorial takes the input this test inspects.
		for (int i = 0; i <= 12; i++) MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(i, true); // a hero past the tutorials
		Play.EnterDungeon(0, 2); // the Giant Spider's floor: the portal is open, the boss not landed yet
		Assert.False(InputController.Instance.enabled);
		Assert.Equal("refused: the touch on btnSettings went to MainGUI/BoxBlocker", Commands.Tap("BoardHud.Press", "btnSettings"));
		// Polls for at most 20 × 0.5 = 10 seconds until the boss has landed and input is back.
		for (int i = 0; i < 20 && !InputController.Instance.enabled; i++) Engine.RunSeconds(0.5f); // landed: the HUD is the player's again
		Assert.Equal("tapped BoardHud.Press", Commands.Tap("BoardHud.Press", "btnSettings"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B75: the Giant Spider webs cells near the hero
	public void GiantSpiderWebsCells()
	{
		Fight.Enter();
		var b = Fight.Spawn(23, 3, -1);
		Assert.True(Fight.Until(() => Fight.Effects(CellEffectType.Web) > 0));
		Assert.True(Fight.Used<WebCellsBoss>(b));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory] // B76 Giant Wasp, B77 Spider Queen: SpawnChildrenBoss summons minions
	[InlineData(1, 1, 24)]
	[InlineData(1, 2, 25)]
	public void BossSummonsMinions(int dungeon, int floor, int id)
	{
		var b = Fight.EnterBoss(dungeon, floor, id);
		// Taken before any round, so a summon shows as a rise in the count.
		int n = Fight.Enemies;
		Assert.True(Fight.Until(() => Fight.Enemies > n, 20));
		Assert.True(Fight.Used<SpawnChildrenBoss>(b));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B77: the Spider Queen's arena starts webbed (GameLogic.Start) and she webs more cells near the hero
	public void SpiderQueenWebsCells()
	{
		var b = Fight.EnterBoss(1, 2, 25);
		int webs = Fight.Effects(CellEffectType.Web);
		Assert.True(webs > 0);
		Assert.True(Fight.Until(() => Fight.Effects(CellEffectType.Web) > webs));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B78: the Ant Queen jumps and hurts the hero (JumpDestroySpecials)
	public void AntQueenJumps()
	{
		var b = Fight.EnterBoss(4, 2, 36);
		Assert.True(Fight.Until(() => Fight.Used<JumpDestroySpecials>(b) || Fight.Used<TeleportAway>(b)));
		Assert.True(Fight.Hero.StatsHealth < 500);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B80: the World Eater sucks gems and reacts (berserk, heal, tranquilized hero or poison bomb)
	public void WorldEaterSucksCrystals()
	{
		var b = Fight.EnterBoss(5, 0, 38);
		// Half health leaves room for a heal to show as b.live > hp.
		b.live = b.liveMax / 2;
		int hp = b.live;
		Assert.True(Fight.Until(() => Fight.Used<CrystalSucker>(b) && (Fight.Effects(CellEffectType.Tranquilize) > 0
			|| Fight.Effects(CellEffectType.Berserk) > 0 || b.live > hp || Fight.Logic.EnemyMan.specialAttacksList.Count > 0)));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B81: the Blue Abomination freezes cells around the hero
	public void BlueAbominationFreezes()
	{
		var b = Fight.EnterBoss(2, 1, 10);
		Assert.True(Fight.Until(() => Fight.Effects(CellEffectType.Freeze) > 0));
		Assert.True(Fight.Used<FreezeBallBoss>(b));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B81: below 90 % health the Blue Abomination splits off an ice clone (75)
	public void BlueAbominationClones()
	{
		var b = Fight.EnterBoss(2, 1, 10);
		// 85 % is under the 90 % threshold; integer math gives, for example, 1000 → 850.
		b.live = b.liveMax * 85 / 100;
		Assert.True(Fight.Until(() => Fight.Logic.EnemyMan.GetEnemies().Any(e => e.id == 75)));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory] // B82 Jotun King (ice spin, ice bomb), B83 Lord Mornteeth (frost beam, ice bomb): ice damage to the hero
	[InlineData(2, 2, 11)]
	[InlineData(3, 0, 12)]
	public void IceBossHurtsHero(int dungeon, int floor, int id)
	{
		var b = Fight.EnterBoss(dungeon, floor, id);
		Assert.True(Fight.Until(() => Fight.Used<IceSpinBoss>(b) || Fight.Used<IceBombBoss>(b) || Fight.Used<FrostBeamBoss>(b), 20));
		Assert.True(Fight.Until(() => Fight.Hero.StatsHealth < 500, 3));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B90: Diablo 2 burns cells (FireWallBoss) and rains meteors (ArmagedonBoss)
	public void DiabloBurnsCells()
	{
		var b = Fight.EnterBoss(9, 1, 78);
		Assert.True(Fight.Until(() => Fight.Effects(CellEffectType.FireBurn) > 0));
		Assert.True(Fight.Used<FireWallBoss>(b));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B79: the Giant Scorpion's poison bomb lands on the hero's area and explodes on a later round (input comes back after the camera pans)
	public void GiantScorpionPoisonBomb()
	{
		var b = Fight.EnterBoss(4, 1, 37);
		Assert.True(Fight.Until(() => Fight.Used<PoisonBombBoss>(b)));
		Assert.True(Fight.Until(() => Fight.Hero.StatsHealth < 500, 3));
		Assert.Empty(Engine.Exceptions);
	}

	/// Rounds in which the hero strikes `b` when it stands next to it, else steps (toward it), until `done`.
	static bool StrikeUntil(EnemyBeh b, System.Func<bool> done, bool approach = true, int max = 20)
	{
		// Strike returns false when the hero cannot hit b. The round is then spent on a move:
		// toward b when approach is set, otherwise a plain turn that keeps the hero out of reach.
		for (int i = 0; i < max && !done(); i++) if (!Fight.Strike(b)) { if (approach) Fight.Turn(b); else Fight.Turn(); }
		return done();
	}

	[Fact] // B85: the Feral Ogre waits on its ledge (rows 2-3, FeralOgreJumpBoss's zone 1); shot from the pit below (rows 5-8, zone 2) it
	// leaps down into the pit, and after its turns there leaps back onto the ledge
	public void FeralOgreLeapsBetweenLedgeAndPit()
	{
		var b = Fight.EnterBoss(8, 0, 63);
		foreach (var t in new[] { "btnBackpack/UIButton.OnClick", "BackpackRows/GameItem.GameItemOnClick", "btnEquip/UIButton.OnClick", "btnCloseBackpack/UIButton.OnClick" })
			Play.Tap(t); // the Hunting Bow into the hand, as a player equips it
		// At most 6 steps toward (4,6), stopping once the hero is in rows 5-8.
		for (int i = 0; i < 6 && Fight.HeroCell.Y > 8; i++) Fight.Turn(new Vector2(4, 6)); // into the pit
		Assert.InRange(Fight.HeroCell.Y, 5, 8);
		Assert.True(ShootUntil(b, () => b.cell.Y >= 5)); // hit, it leaps down beside the hero
		Assert.True(Fight.Used<FeralOgreJumpBoss>(b));
		Assert.True(ShootUntil(b, () => b.cell.Y == 2)); // and back up
		Assert.Empty(Engine.Exceptions);
	}

	/// Rounds in which the hero hits `b` (the bow from afar, the sword beside it) until `done`.
	static bool ShootUntil(EnemyBeh b, System.Func<bool> done, int max = 12)
	{
		// A one-cell chain on the boss's current cell. It is re-read each round because the boss
		// leaps.
		for (int i = 0; i < max && !done(); i++) { Commands.Drag(new() { (b.cell.X, b.cell.Y) }); Fight.Settle(); }
		return done();
	}

	[Fact] // B86: a hit on the Vessel of the Wicked (at 55 % health) forces its telekinesis: it leaves, spikes strike, it returns
	public void VesselTelekinesis()
	{
		var b = Fight.EnterBoss(8, 1, 64);
		b.live = b.liveMax * 55 / 100;
		// approach false: the hero keeps its place, so only strikes from where it stands count.
		Assert.True(StrikeUntil(b, () => Fight.Used<Telekinesis>(b), false));
		Assert.True(b.Sleeping);
		// Up to 8 checks for the return, because the spikes land on a clip event rather than at
		// once.
		Assert.True(Fight.Until(() => !b.Sleeping, 8)); // the spikes have struck (clip event) and it is back on the board
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B87: after three hits the Golden Dragon leaves the board and burns the hero's rows (Incirenate)
	public void GoldenDragonIncinerates()
	{
		var b = Fight.EnterBoss(6, 0, 49);
		Assert.True(StrikeUntil(b, () => Fight.Used<Incirenate>(b)));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B89: with at most two of its orbs alive, the Dark Lord spins fire around itself (FireSpinBoss): the cells around it burn
	public void DarkLordFireSpin()
	{
		var b = Fight.EnterBoss(7, 0, 51);
		// ToList takes the two orbs before any is killed, so the enemy list is not enumerated
		// while it changes.
		foreach (var orb in Fight.Logic.EnemyMan.GetEnemies().Where(e => e.EnemyType == Cell.ENEMYTYPE.E_ORB).Take(2).ToList())
			Fight.Logic.EnemyMan.KillSilently(orb);
		Assert.True(StrikeUntil(b, () => Fight.Used<FireSpinBoss>(b)));
		// Lets the burn effects be placed before the cells are read.
		Engine.RunSeconds(0.5f);
		// Cells within 2 of the boss, measured from its full width (size.x), not only its anchor
		// cell.
		var around = Fight.Logic.GetCellsAroundEnemy(b.cell.X, b.cell.Y, 2, (int)b.size.x);
		Assert.Contains(around, c => c.fireBurnEffect != null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B84: the Giant Rock Golem (a big rock floor with generators and teleports) jumps into the hero's zone or stones its teleports
	public void RockGolemJumpsOrStones()
	{
		var b = Fight.EnterBoss(9, 0, 62);
		Assert.True(StrikeUntil(b, () => Fight.Used<JumpToPlayerBoss>(b) || Fight.Used<StoneThrowPortalBoss>(b)));
		Assert.True(Fight.Until(() => Fight.Hero.StatsHealth < 500, 4));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B88: the Iron Giant's lever (a chain ending on the metal lock) drops its shield and unlocks its fire blast (LockManager)
	public void IronGiantLeverUnlocksFireBlast()
	{
		var b = Fight.EnterBoss(6, 1, 50);
		var lever = new Vector2(19, 36);
		// The hero is next to the lever when it is within one cell on both axes, diagonals
		// included.
		for (int i = 0; i < 12 && (Mathf.Abs(Fight.HeroCell.X - 19) > 1 || Mathf.Abs(Fight.HeroCell.Y - 36) > 1); i++) Fight.Turn(lever);
		Commands.Drag(new() { (Fight.HeroCell.X, Fight.HeroCell.Y), (19, 36) });
		Fight.Settle();
		// Checked before any further turn, so the lever chain alone must have switched the skill
		// on.
		Assert.True(b.bossBeh.skillsLogics.OfType<FireBlastBoss>().First().Active);
		for (int i = 0; i < 20 && !Fight.Used<FireBlastBoss>(b); i++) Fight.Turn(b); // steps toward the giant (its 3-cell range)
		Assert.True(Fight.Used<FireBlastBoss>(b));
		Assert.True(Fight.Hero.StatsHealth < 500);
		Assert.Empty(Engine.Exceptions);
	}
}
