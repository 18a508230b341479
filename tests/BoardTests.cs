using System.Linq;
using UnityEngine;
using Xunit;

// Board jobs through the Board builder: a floor from a level CSV, input as the start feeds it, turns run until they settle.
public class BoardTests
{
	/// <summary>
	/// Rows are y and columns are x: hero (10) at 1,1, wall (-1:12) at 3,3, door (90) at 4,3. The
	/// board is 5 cells wide and 4 high.
	/// </summary>
	const string Room = "0,0,0,0,0\n0,10,0,0,0\n0,0,0,0,0\n0,0,0,-1:12,90\n";

	static void EnterRoom(string csv = Room, params string[] more)
	{
		Play.Start();
		Floor.Enter(Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, new[] { csv }.Concat(more).ToArray()));
	}

	static void Gem(int x, int y, Cell.TYPE t) => Floor.At(x, y).InitRegular(x, y, false, t);

	[Fact] // B2: the floor's CSV puts the hero, walls and gems where it says
	public void FloorIsBuiltFromItsCsv()
	{
		EnterRoom();
		Assert.Equal(GameLogic.STATE.ST_DONOTHING, Floor.Logic.State);
		Assert.Equal(Cell.TYPE.T_PLAYER, Floor.At(1, 1).Type);
		Assert.Equal(Cell.TYPE.T_HOLE, Floor.At(3, 3).Type); // a wall: drawn, not walkable
		Assert.True(Floor.At(3, 3).SpriteRen.enabled);
		Assert.Equal(Cell.TYPE.T_DOOR, Floor.At(4, 3).Type);
		// the "0" cells are gems, but for the one the start's random diamond (AddDiamondsOnBoard) took
		var zeros = Room.Trim().Split('\n').SelectMany((row, y) => row.Split(',').Select((v, x) => (v, x, y))).Where(c => c.v == "0").Select(c => Floor.At(c.x, c.y)).ToList();
		Assert.Single(zeros, c => c.Type == Cell.TYPE.T_DIAMOND);
		Assert.All(zeros.Where(c => c.Type != Cell.TYPE.T_DIAMOND), c => Assert.True(Cell.IsRegularType((int)c.Type)));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B13 + B14 + B15: drag a chain of red gems from the hero; the hero walks it, gains attack, the board refills
	public void DragChainWalksHeroAndCollectsGems()
	{
		EnterRoom();
		Floor.Hero.StatsAttack = 10;
		Gem(2, 1, Cell.TYPE.T_ATTACK); Gem(3, 1, Cell.TYPE.T_ATTACK); Gem(3, 2, Cell.TYPE.T_HEALTH);
		// x 5 lies past the last column (0..4), so the whole command is refused before any move.
		Assert.Contains("no cell 5,1 on this board", Play.Run("drag 1,1 2,1 5,1")); // the start refuses cells off the board
		Assert.Contains("no cell 0,-1 on this board", Play.Run("hold 0,-1"));
		// The chain takes the two attack gems and leaves the health gem at 3,2 untouched.
		Commands.Drag(new() { (1, 1), (2, 1), (3, 1) });
		Floor.Settle();
		Assert.Equal(GameLogic.STATE.ST_DONOTHING, Floor.Logic.State);
		Assert.Equal(Cell.TYPE.T_PLAYER, Floor.At(3, 1).Type);
		Assert.True(Floor.Hero.StatsAttack > 10);
		// The hero's old cell must have been refilled with a regular gem.
		Assert.True(Cell.IsRegularType((int)Floor.At(1, 1).Type));
		Assert.Empty(Engine.Exceptions);
	}
}
