using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PvpTests
{
	// NetworkGameLogic's event codes (its header documents the contents)
	const byte EV_PLAYER_INFO = 1, EV_START = 2, EV_CLIENT_READY = 3, EV_BEGIN = 4, EV_TURN = 5, EV_SURRENDER = 6, EV_PLAY_AGAIN = 7;

	/// The town's "PUN" object (NetworkManager + NetworkGameLogic with the PvP dungeon): this player connects (the test's
	/// own call), finds no room so creates one as master; the opponent (the test) joins and sends its info; the master
	/// picks the seed and places and loads the Board; the opponent's board reports ready and the duel begins.
	static NetworkGameLogic StartDuelAsMaster()
	{
		// Leaves any room, drops the event handler and clears the sent log, so Last() reflects
		// only this duel.
		PhotonNetwork.LeaveRoom();
		PhotonNetwork.OnEventCall = null;
		PhotonNetwork.SentEvents.Clear();
		Play.Start();
		Engine.RunSeconds(3.5f);
		var pun = GameObject.Find("PUN");
		var game = pun.GetComponent<NetworkGameLogic>();
		var manager = pun.GetComponent<NetworkManager>();

		PhotonNetwork.TestSetConnected(true, false);
		manager.Connect();
		manager.StartFindRoom();
		// With no room found, this player created one and is its master.
		Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
		PhotonNetwork.TestOpponentJoins();
		Assert.Equal(EV_PLAYER_INFO, PhotonNetwork.SentEvents.Last().Code);
		// The fields are separated by '|'; the last one, 120, is read back as the rival's liveMax.
		PhotonNetwork.TestOpponentSends(EV_PLAYER_INFO, "Rival|2|3|120");
		Assert.Equal(EV_START, PhotonNetwork.SentEvents.Last().Code);
		// One frame runs before the Board is waited on.
		Engine.Step();
		Assert.True(Floor.Settle());
		Assert.Equal("Board", Play.Scene);
		PhotonNetwork.TestOpponentSends(EV_CLIENT_READY, "");
		Assert.Equal(EV_BEGIN, PhotonNetwork.SentEvents.Last().Code);
		return game;
	}

	/// A move from a cell: the cell, then two orthogonally adjacent gems of one colour.
	static List<(int x, int y)> ChainFrom(Cell start)
	{
		var dirs = new[] { (1, 0), (-1, 0), (0, 1), (0, -1) };
		// Returns null outside the board, so a chain never leaves it.
		Cell at(int x, int y) => x >= 0 && y >= 0 && x < GameLogic.width && y < GameLogic.height ? Floor.At(x, y) : null;
		foreach (var (dx, dy) in dirs)
		{
			var a = at(start.X + dx, start.Y + dy);
			if (a == null || !a.IsRegularType()) continue;
			foreach (var (ex, ey) in dirs)
			{
				var b = at(a.X + ex, a.Y + ey);
				if (b != null && b != start && b.Type == a.Type)
					return new List<(int, int)> { (start.X, start.Y), (a.X, a.Y), (b.X, b.Y) };
			}
		}
		// A board with no move from this cell fails the test here.
		throw new System.Exception("no move from " + start.X + "," + start.Y);
	}

	[Fact]
	public void DuelTurnsAlternateThenSurrenderEndsIt()
	{
		var game = StartDuelAsMaster();
		var logic = Floor.Logic;
		Assert.True(logic.IsOnlineGame());
		Assert.Equal(NetworkGameLogic.STATE_GAME.S_MASTER_TURN, game.State);
		Assert.True(logic.IsMyTurn());
		var rival = game.EnemyLogic.cell;
		Assert.Equal(Declarations.PVP_ID, game.EnemyLogic.id);
		Assert.Equal(120, game.EnemyLogic.liveMax);

		// my turn: a drag from the hero; the turn goes to the opponent with my path
		var hero = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;
		var mine = ChainFrom(hero);
		Commands.Drag(mine);
		Engine.RunSeconds(1f);
		Assert.True(Floor.Settle());
		var sent = PhotonNetwork.SentEvents.Last();
		Assert.Equal(EV_TURN, sent.Code);
		// The sent content starts with the path as "x,y;x,y;x,y|"; the rest is not checked.
		Assert.StartsWith(string.Join(";", mine.Select(c => c.x + "," + c.y)) + "|", (string)sent.Content);
		// The hero ends on the chain's last cell.
		Assert.Equal(mine[2], (MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y));
		Assert.Equal(NetworkGameLogic.STATE_GAME.S_CLIENT_TURN, game.State);
		Assert.False(logic.IsMyTurn());

		// while it's the opponent's turn my drags do nothing
		int sentCount = PhotonNetwork.SentEvents.Count;
		Commands.Drag(ChainFrom(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell));
		Engine.RunSeconds(1f);
		Assert.Equal(sentCount, PhotonNetwork.SentEvents.Count);

		// the opponent's turn (sent by the test): its path is replayed on my board, the emptied cells refill, my turn again
		var theirs = ChainFrom(rival);
		// The first two path cells, which the rival's chain empties, are refilled as mana in
		// "x,y,type,0" form.
		string spawns = string.Join(";", theirs.Take(2).Select(c => c.x + "," + c.y + "," + (int)Cell.TYPE.T_MANA + ",0"));
		PhotonNetwork.TestOpponentSends(EV_TURN, string.Join(";", theirs.Select(c => c.x + "," + c.y)) + "|||0||" + spawns + "|0");
		Engine.RunSeconds(2f);
		Assert.True(Floor.Settle());
		// The rival's cell is now at the end of its path.
		Assert.Same(rival, Floor.At(theirs[2].x, theirs[2].y));
		Assert.Equal(Cell.TYPE.T_MANA, Floor.At(theirs[0].x, theirs[0].y).Type);
		Assert.Equal(Cell.TYPE.T_MANA, Floor.At(theirs[1].x, theirs[1].y).Type);
		Assert.Equal(NetworkGameLogic.STATE_GAME.S_MASTER_TURN, game.State);
		Assert.True(logic.IsMyTurn());

		// surrender: the map button opens the surrender window; yes ends the duel (lost) and tells the opponent
		Play.Tap("LevelSelectContainer.ShowLevelSelecContainer"); // the map button
		Play.Tap("ContainerPvPSurrender.ClickYes");
		Assert.Equal(EV_SURRENDER, PhotonNetwork.SentEvents.Last().Code);
		Assert.Equal(NetworkGameLogic.STATE_GAME.S_GAMEOVER, game.State);
		Engine.RunSeconds(4f);
		Assert.Equal(GameLogic.STATE.ST_GAMEOVER, logic.State);
		Assert.True(Summary.gameObject.activeInHierarchy);
		Assert.False(MonoBehaviourSingleton<InputController>.Instance.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // the round GameLogic.ForceWin ends with must leave the board over (it ended playable: ST_DONOTHING)
	public void OpponentsSurrenderWinsTheDuelAndTheBoardStaysOver()
	{
		var game = StartDuelAsMaster();
		PhotonNetwork.TestOpponentSends(EV_SURRENDER, "");
		Assert.Equal(NetworkGameLogic.STATE_GAME.S_GAMEOVER, game.State);
		Engine.RunSeconds(4f);
		Assert.Equal(GameLogic.STATE.ST_GAMEOVER, Floor.Logic.State);
		Assert.True(Summary.gameObject.activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}

	static ContainerPvPSummary Summary => MonoBehaviourSingleton<MainGUI>.Instance.GetComponentInChildren<ContainerPvPSummary>(true);

	[Fact] // T33/B135: a duel's end opens its summary in place of the dungeon's win or defeat screen: the score, play
	// again (both players: a new duel on a new board), back to town (the room is left)
	public void DuelSummaryKeepsTheScorePlaysAgainAndGoesBackToTown()
	{
		var game = StartDuelAsMaster();
		PhotonNetwork.TestOpponentSends(EV_SURRENDER, ""); // a won duel
		Engine.RunSeconds(4f);
		Assert.True(Summary.gameObject.activeSelf);
		Assert.False(MonoBehaviourSingleton<MainGUI>.Instance.winGameScreen.gameObject.activeSelf);
		// After the won duel, this player has 1 and the rival 0.
		Assert.True(Summary.LeftWin.activeSelf && Summary.RightLose.activeSelf); // the master's side is the left
		Assert.Equal(("1", "0"), (Summary.LeftScore.text, Summary.RightScore.text));

		Play.Tap("ContainerPvPSummary.ClickPlayAgain");
		Assert.Equal(EV_PLAY_AGAIN, PhotonNetwork.SentEvents.Last().Code);
		// Shows that this side asked for another duel.
		Assert.True(Summary.LeftOk.activeSelf);
		PhotonNetwork.TestOpponentSends(EV_PLAY_AGAIN, "");
		// As master, this side starts the new duel once both players have asked.
		Assert.Equal(EV_START, PhotonNetwork.SentEvents.Last().Code);
		Engine.Step();
		Assert.True(Floor.Settle());
		PhotonNetwork.TestOpponentSends(EV_CLIENT_READY, "");
		Assert.Equal(NetworkGameLogic.STATE_GAME.S_MASTER_TURN, game.State);
		Assert.False(Summary.gameObject.activeSelf);

		Play.Tap("LevelSelectContainer.ShowLevelSelecContainer"); // the map button: a lost duel, surrender
		Play.Tap("ContainerPvPSurrender.ClickYes");
		Engine.RunSeconds(4f);
		Assert.True(Summary.gameObject.activeSelf);
		Assert.False(MonoBehaviourSingleton<MainGUI>.Instance.gameOverScreen.gameObject.activeSelf);
		Assert.True(Summary.LeftLose.activeSelf && Summary.RightWin.activeSelf);
		// The lost duel adds a point to the rival: 1 to 1.
		Assert.Equal(("1", "1"), (Summary.LeftScore.text, Summary.RightScore.text));

		Play.Tap("ContainerPvPSummary.ClickBackToTown");
		Engine.RunSeconds(1f);
		Assert.Equal("Town", Play.Scene);
		Assert.False(PhotonNetwork.inRoom);
		// Going back to town resets this player's score.
		Assert.Equal(0, game.ScoreMe);
		Assert.Empty(Engine.Exceptions);
	}
}
