/*
 * Runs an online duel between two players who take turns on the same board through Photon events.
 * The players exchange info, and the master picks a seed and the places and sends EV_START. Both
 * sides then load the Board scene, and EV_CLIENT_READY followed by EV_BEGIN opens the first master
 * turn. On its turn a side records its path, destroyed cells, animations, hits, refilled cells and
 * any kill, and sends them as one encoded string. The other side decodes the string and replays it
 * in Do_ReplayTurn, and EndTurn then swaps the turn on both sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
///  The online PvP duel: both players play the same board (same seed) in turns; the side on turn records its path,
///  destroyed cells, animations, hits and new cells, and the other side replays them on its board
/// </summary>
public class NetworkGameLogic : MonoBehaviour
{
	/// <summary>
	/// S_OFFLINE outside a duel, ST_NONE from match start until the first turn, then alternating
	/// master and client turns until S_GAMEOVER.
	/// </summary>
	public enum STATE_GAME
	{
		S_OFFLINE = -1,
		ST_NONE = 0,
		S_MASTER_TURN,
		S_CLIENT_TURN,
		S_GAMEOVER
	}

	/// <summary>
	/// Photon event codes; both devices must use the same numbers.
	/// </summary>
	const byte EV_PLAYER_INFO = 1;
	const byte EV_START = 2;
	const byte EV_CLIENT_READY = 3;
	const byte EV_BEGIN = 4;
	const byte EV_TURN = 5;
	const byte EV_SURRENDER = 6;
	const byte EV_PLAY_AGAIN = 7;

	/// <summary>
	/// One refilled board cell: its position, gem type and special kind.
	/// </summary>
	class SpawnInfo
	{
		public int x, y;
		public Cell.TYPE type;
		public Cell.SPECIALTYPE special;
	}

	/// <summary>
	/// Everything one turn sends; animsPrepared splits anims into those played before the cells are
	/// destroyed and those played after.
	/// </summary>
	class TurnData
	{
		public List<Vector2> path = new List<Vector2>();
		public List<Vector2> cellsToDestroy = new List<Vector2>();
		public List<string> anims = new List<string>();
		public int animsPrepared = 0;
		public List<Vector3> hits = new List<Vector3>();
		public List<SpawnInfo> spawns = new List<SpawnInfo>();
		public bool opponentKilled = false;
	}

	public DungeonSO pvpDungeon;

	[HideInInspector] public STATE_GAME State = STATE_GAME.S_OFFLINE;
	[HideInInspector] public bool OnlinePvP = false;
	[HideInInspector] public int Seed;
	[HideInInspector] public int MasterPlaceId;
	[HideInInspector] public int OpponentPlaceId;

	[HideInInspector] public string OpponentName = string.Empty;
	[HideInInspector] public int OpponentPhotoId;
	int opponentLevel;
	int opponentHealth;

	[HideInInspector] public int ScoreMe;
	[HideInInspector] public int ScoreOpponent;
	[HideInInspector] public int MeSide;
	/// <summary>
	/// For both play-again fields, 0 means undecided and 1 means a rematch is wanted;
	/// OpponentPlayAgain is also set to -1 when the opponent disconnects.
	/// </summary>
	[HideInInspector] public int MePlayAgain;
	[HideInInspector] public int OpponentPlayAgain;

	[HideInInspector] public EnemyBeh EnemyLogic;
	[HideInInspector] public OpponentBeh OpponentLogic;
	[HideInInspector] public MenuPvP menuPvP;

	/// <summary>
	/// Counts down only while neither acting nor replaying is set, so it stops once a move starts
	/// or a replay runs.
	/// </summary>
	float turnTimeLeft = Declarations.PVP_TURN_LENGTH;
	bool acting = false;
	bool replaying = false;
	TurnData myTurn = new TurnData();
	TurnData opponentTurn = new TurnData();

	void OnEnable()
	{
		PhotonNetwork.OnEventCall += OnEvent;
	}

	void OnDisable()
	{
		PhotonNetwork.OnEventCall -= OnEvent;
	}

	void Update()
	{
		if (State != STATE_GAME.S_MASTER_TURN && State != STATE_GAME.S_CLIENT_TURN)
		{
			return;
		}
		if (acting || replaying)
		{
			return;
		}
		turnTimeLeft -= Time.deltaTime;
		if (menuPvP != null)
		{
			menuPvP.RefreshTime(turnTimeLeft);
		}
		// Only the side on turn acts on the timeout; the other side waits for its EV_TURN.
		if (turnTimeLeft <= 0 && isMyTurn())
		{
			// times up: the turn ends without a move
			acting = true;
			// Discards anything recorded so far before the round is forced to end.
			myTurn = new TurnData();
			MonoBehaviourSingleton<GameLogic>.Instance.ForceEndRound();
		}
	}

	bool isMyTurn()
	{
		return (PhotonNetwork.isMasterClient && State == STATE_GAME.S_MASTER_TURN) || (!PhotonNetwork.isMasterClient && State == STATE_GAME.S_CLIENT_TURN);
	}

	void send(byte eventCode, string content)
	{
		// Every event carries a '|' separated string; the true flag asks Photon for reliable
		// delivery.
		PhotonNetwork.RaiseEvent(eventCode, content, true, RaiseEventOptions.Default);
	}

	#region Match
	public void SendPlayerInfo()
	{
		SaveData data = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData;
		// Name, portrait, level and max health, in the order that OnEvent reads them for
		// EV_PLAYER_INFO.
		send(EV_PLAYER_INFO, data.PlayerName + "|" + data.PlayerPortraitId + "|" + data.PlyStats.Level + "|" + (int)data.PlyStats.MaxHealth);
	}

	void startMatchAsMaster()
	{
		// The seed is at least 1, and the two place ids are 0 and 1 in random order.
		Seed = UnityEngine.Random.Range(1, int.MaxValue);
		MasterPlaceId = UnityEngine.Random.Range(0, 2);
		OpponentPlaceId = 1 - MasterPlaceId;
		// The client receives the same seed and places and runs startGame as well, so both sides
		// start from the same values.
		send(EV_START, Seed + "|" + MasterPlaceId + "|" + OpponentPlaceId);
		startGame();
	}

	void startGame()
	{
		State = STATE_GAME.ST_NONE;
		OnlinePvP = true;
		MeSide = PhotonNetwork.isMasterClient ? -1 : 1;
		MePlayAgain = 0;
		OpponentPlayAgain = 0;
		acting = false;
		replaying = false;
		myTurn = new TurnData();
		opponentTurn = new TurnData();

		// Switches to the PvP dungeon and loads the Board scene; turns only begin after the client
		// reports that it is ready.
		GameManager.Instance.currentDungeon = pvpDungeon;
		pvpDungeon.GenerateDungeon();
		pvpDungeon.StartDungeon();
		SceneManager.LoadScene("Board");
	}

	public void ClientReady()
	{
		send(EV_CLIENT_READY, string.Empty);
	}

	/// <summary>
	/// Both sides reach this point: the master on EV_CLIENT_READY, and the client on the master's
	/// EV_BEGIN reply; the master always moves first.
	/// </summary>
	void beginDuel()
	{
		State = STATE_GAME.S_MASTER_TURN;
		turnTimeLeft = Declarations.PVP_TURN_LENGTH;
		if (menuPvP != null)
		{
			menuPvP.TourChange();
		}
	}

	public void ResetLogic()
	{
		State = STATE_GAME.S_OFFLINE;
		OnlinePvP = false;
		acting = false;
		replaying = false;
		ScoreMe = 0;
		ScoreOpponent = 0;
		MePlayAgain = 0;
		OpponentPlayAgain = 0;
		myTurn = new TurnData();
		opponentTurn = new TurnData();
	}

	public int GetEnemyLevel()
	{
		return opponentLevel;
	}

	/// <summary>
	/// Gives the opponent's figure the level and full health from their EV_PLAYER_INFO; EnemyLogic
	/// must already be set.
	/// </summary>
	public void UpdatePlayerPvP()
	{
		EnemyLogic.level = opponentLevel;
		EnemyLogic.liveMax = opponentHealth;
		EnemyLogic.live = opponentHealth;
		EnemyLogic.Refresh();
	}
	#endregion

	#region My turn
	/// <summary>
	/// Starts recording a new move; acting stops the timer and lets EndTurn send the move.
	/// </summary>
	public void StartTurn()
	{
		acting = true;
		myTurn = new TurnData();
	}

	public bool IsTimesUp()
	{
		return turnTimeLeft <= 0;
	}

	public void SetPathData(List<Vector2> path)
	{
		myTurn.path = new List<Vector2>(path);
	}

	public void AddCellToDestroy(Vector2 pos)
	{
		myTurn.cellsToDestroy.Add(pos);
	}

	public void AddAnimToSpawn(Vector3 pos, float angle, string animName, string param = "")
	{
		// Six comma fields (x, y, z, angle, name, param), with invariant-culture floats; param
		// holds '^' separated values, as playAnims reads them.
		myTurn.anims.Add(f(pos.x) + "," + f(pos.y) + "," + f(pos.z) + "," + f(angle) + "," + animName + "," + param);
	}

	public void PrepareAnimToSpawn()
	{
		// the walk is over: the animations from here on are played after the destroyed cells
		myTurn.animsPrepared = myTurn.anims.Count;
	}

	public void AddHit(int hit, Item.TYPE itemType, int itemId)
	{
		// Packed as a Vector3 of damage, item type number and item id; the replay uses only the
		// damage.
		myTurn.hits.Add(new Vector3(hit, (int)itemType, itemId));
	}

	/// <summary>
	/// Records the type of each refilled cell; a cell that is reported again later overwrites the
	/// same entry.
	/// </summary>
	public void PrepareToSpawnData(List<Vector2> emptySpots)
	{
		GameLogic logic = MonoBehaviourSingleton<GameLogic>.Instance;
		for (int i = 0; i < emptySpots.Count; i++)
		{
			int x = (int)emptySpots[i].x;
			int y = (int)emptySpots[i].y;
			Cell cell = logic.BoardArr[x, y];
			if (cell != null)
			{
				setSpawn(x, y, cell.Type, Cell.SPECIALTYPE.NONE);
			}
		}
	}

	public void UpdateSpecialToSpawnData(Cell cell)
	{
		setSpawn(cell.X, cell.Y, cell.Type, cell.GetSpecialType());
	}

	void setSpawn(int x, int y, Cell.TYPE type, Cell.SPECIALTYPE special)
	{
		// Keeps one entry per position, and a later call updates its type and special, for example
		// when a refilled cell then becomes special.
		SpawnInfo info = myTurn.spawns.Find(s => s.x == x && s.y == y);
		if (info == null)
		{
			info = new SpawnInfo() { x = x, y = y };
			myTurn.spawns.Add(info);
		}
		info.type = type;
		info.special = special;
	}

	public void PrepareOpponentKilled()
	{
		myTurn.opponentKilled = true;
	}

	/// <summary>
	/// Called on both sides when a round ends. The side on turn sends its move only if it was
	/// acting, and the other side continues only while it is replaying. In either case the turn
	/// swaps, the timer resets and both records are cleared.
	/// </summary>
	public void EndTurn()
	{
		if (State != STATE_GAME.S_MASTER_TURN && State != STATE_GAME.S_CLIENT_TURN)
		{
			return;
		}
		if (isMyTurn())
		{
			if (!acting)
			{
				return;
			}
			send(EV_TURN, encode(myTurn));
		}
		else if (!replaying)
		{
			return;
		}
		State = State == STATE_GAME.S_MASTER_TURN ? STATE_GAME.S_CLIENT_TURN : STATE_GAME.S_MASTER_TURN;
		turnTimeLeft = Declarations.PVP_TURN_LENGTH;
		acting = false;
		replaying = false;
		myTurn = new TurnData();
		opponentTurn = new TurnData();
	}

	public void EndRound()
	{
		if (State == STATE_GAME.S_GAMEOVER)
		{
			// a surrender ends with a round (GameLogic.Surrender/ForceWin): the board stays over
			MonoBehaviourSingleton<GameLogic>.Instance.State = GameLogic.STATE.ST_GAMEOVER;
		}
		else if (menuPvP != null)
		{
			menuPvP.TourChange();
		}
	}
	#endregion

	#region Opponent turn: spawn data for GameLogic.FillEmptyBoardSpots
	/// <summary>
	/// Positions the opponent's move refilled; the type and special lookups below return T_INVALID
	/// or NONE for a position that has no entry.
	/// </summary>
	public List<Vector2> GetSpawnInfoPosArry()
	{
		List<Vector2> positions = new List<Vector2>();
		for (int i = 0; i < opponentTurn.spawns.Count; i++)
		{
			positions.Add(new Vector2(opponentTurn.spawns[i].x, opponentTurn.spawns[i].y));
		}
		return positions;
	}

	public Cell.TYPE GetSpawnInfoType(int x, int y)
	{
		SpawnInfo info = opponentTurn.spawns.Find(s => s.x == x && s.y == y);
		return info != null ? info.type : Cell.TYPE.T_INVALID;
	}

	public Cell.SPECIALTYPE GetSpawnInfoSpecial(int x, int y)
	{
		SpawnInfo info = opponentTurn.spawns.Find(s => s.x == x && s.y == y);
		return info != null ? info.special : Cell.SPECIALTYPE.NONE;
	}

	/// <summary>
	/// Waits for the board to go idle and walks the opponent's path. It then plays the animations
	/// before destruction, silently destroys the listed regular cells and plays the remaining
	/// animations. Each hit is applied 0.3 seconds apart, and then the duel either ends or the
	/// board moves to ST_ADDING to refill.
	/// </summary>
	IEnumerator Do_ReplayTurn()
	{
		GameLogic logic = MonoBehaviourSingleton<GameLogic>.Instance;
		while (logic.State != GameLogic.STATE.ST_DONOTHING)
		{
			yield return null;
		}

		// A path of a single cell is not a move, so nothing walks.
		if (opponentTurn.path.Count > 1 && OpponentLogic != null)
		{
			OpponentLogic.PlayPath(opponentTurn.path, null);
			while (OpponentLogic.IsMoving)
			{
				yield return null;
			}
		}
		playAnims(0, opponentTurn.animsPrepared);

		for (int i = 0; i < opponentTurn.cellsToDestroy.Count; i++)
		{
			Vector2 pos = opponentTurn.cellsToDestroy[i];
			Cell cell = logic.BoardArr[(int)pos.x, (int)pos.y];
			// Only regular cells are destroyed; anything else at that position is left alone.
			if (cell != null && cell.IsRegularType())
			{
				logic.DestroySilentlyCell(cell);
			}
		}
		playAnims(opponentTurn.animsPrepared, opponentTurn.anims.Count);

		PlayerLogic playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;
		for (int i = 0; i < opponentTurn.hits.Count; i++)
		{
			if (EnemyLogic != null)
			{
				EnemyLogic.DoHurtPlayerPvP(playerLogic.playerCell.X, playerLogic.playerCell.Y);
			}
			playerLogic.Hurt((int)opponentTurn.hits[i].x);
			yield return new WaitForSeconds(0.3f);
		}

		// The opponent's kill flag, or my own health at 0, ends the duel here as a loss.
		if (opponentTurn.opponentKilled || playerLogic.PlayerStats.StatsHealth <= 0)
		{
			EndPvPGame(false);
			yield break;
		}

		// the board refills from the opponent's spawn data, then the round ends (EndTurn gives me the turn)
		logic.State = GameLogic.STATE.ST_ADDING;
	}

	/// <summary>
	/// Plays anims from index from up to but not including to; for example, with 5 anims and 3
	/// prepared, the calls are (0,3) and (3,5).
	/// </summary>
	void playAnims(int from, int to)
	{
		for (int i = from; i < to && i < opponentTurn.anims.Count; i++)
		{
			string[] a = opponentTurn.anims[i].Split(',');
			Vector3 pos = new Vector3(pf(a[0]), pf(a[1]), pf(a[2]));
			float angle = pf(a[3]);
			string[] param = a[5].Split('^');
			ParticleManager particles = MonoBehaviourSingleton<ParticleManager>.Instance;
			if (a[4] == "Line")
			{
				particles.PlayLightingLine((DamageType)int.Parse(param[0]), pos, -1, angle, int.Parse(param[1]));
			}
			else if (a[4] == "LineX")
			{
				// LineX fires eight lines, one every 45 degrees from -135 through 180.
				for (int r = -135; r <= 180; r += 45)
				{
					particles.PlayLightingLine((DamageType)int.Parse(param[0]), pos, -1, r, int.Parse(param[1]));
				}
			}
			else if (a[4] == "Mine")
			{
				particles.PlayMineBlow((DamageType)int.Parse(param[0]), pos);
			}
			else
			{
				// Animation names that are not recognised are only logged.
				Debug.Log("PvP opponent animation " + a[4] + " at " + pos);
			}
		}
	}
	#endregion

	#region End of the duel
	public void Surrender()
	{
		send(EV_SURRENDER, string.Empty);
		// Tells the opponent, whose OnEvent then forces its win, and ends here as a loss.
		EndPvPGame(false);
	}

	public void SurrenderOpponent()
	{
		EndPvPGame(true);
	}

	public void EndPvPGame(bool win)
	{
		// Returns early so the duel ends only once, whichever report arrives first.
		if (State == STATE_GAME.S_GAMEOVER)
		{
			return;
		}
		// A winning kill also sends the move, so the opponent replays the final blow and sees the
		// kill flag.
		if (win && myTurn.opponentKilled)
		{
			send(EV_TURN, encode(myTurn));
		}
		State = STATE_GAME.S_GAMEOVER;
		acting = false;
		replaying = false;
		MonoBehaviourSingleton<GameLogic>.Instance.GameOverPvP(win);
	}

	public void MarkPlayAgain()
	{
		MePlayAgain = 1;
		send(EV_PLAY_AGAIN, string.Empty);
		refreshSummary();
		// Only the master restarts, and only when both sides have asked, so whichever request
		// arrives second triggers the restart.
		if (OpponentPlayAgain == 1 && PhotonNetwork.isMasterClient)
		{
			startMatchAsMaster();
		}
	}

	void refreshSummary()
	{
		ContainerPvPSummary summary = FindObjectOfType<ContainerPvPSummary>();
		if (summary != null)
		{
			summary.RefreshPlayAgain();
		}
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		// -1 records that the opponent has gone, for the summary's play-again view.
		OpponentPlayAgain = -1;
		refreshSummary();
		// A disconnect before or during the turns gives me the win; after game over, nothing
		// changes.
		if (State == STATE_GAME.ST_NONE || State == STATE_GAME.S_MASTER_TURN || State == STATE_GAME.S_CLIENT_TURN)
		{
			MonoBehaviourSingleton<GameLogic>.Instance.ForceWin();
		}
	}

	void OnLeftRoom()
	{
		// Leaving the room resets all duel state and, if on the board, returns to the Town scene.
		ResetLogic();
		if (SceneManager.GetActiveScene().name.Equals("Board"))
		{
			SceneManager.LoadScene("Town");
		}
	}
	#endregion

	#region Events
	void OnEvent(byte eventCode, object content, int senderId)
	{
		// A missing or non-string payload becomes a single empty field.
		string[] data = ((content as string) ?? string.Empty).Split('|');
		switch (eventCode)
		{
			case EV_PLAYER_INFO:
				OpponentName = data[0];
				OpponentPhotoId = int.Parse(data[1]);
				opponentLevel = int.Parse(data[2]);
				opponentHealth = int.Parse(data[3]);
				// Only the master answers player info by starting the match; the client waits for
				// EV_START.
				if (PhotonNetwork.isMasterClient)
				{
					startMatchAsMaster();
				}
				break;
			case EV_START:
				Seed = int.Parse(data[0]);
				MasterPlaceId = int.Parse(data[1]);
				OpponentPlaceId = int.Parse(data[2]);
				startGame();
				break;
			case EV_CLIENT_READY:
				beginDuel();
				send(EV_BEGIN, string.Empty);
				break;
			case EV_BEGIN:
				beginDuel();
				break;
			case EV_TURN:
				// A move that arrives after the duel has ended is ignored.
				if (State == STATE_GAME.S_GAMEOVER)
				{
					break;
				}
				opponentTurn = decode((string)content);
				replaying = true;
				StartCoroutine(Do_ReplayTurn());
				break;
			case EV_SURRENDER:
				MonoBehaviourSingleton<GameLogic>.Instance.ForceWin();
				break;
			case EV_PLAY_AGAIN:
				OpponentPlayAgain = 1;
				refreshSummary();
				if (MePlayAgain == 1 && PhotonNetwork.isMasterClient)
				{
					startMatchAsMaster();
				}
				break;
		}
	}

	// turn: path | cells to destroy | animations | animations prepared | hits | spawns | opponent killed
	static string encode(TurnData turn)
	{
		StringBuilder sb = new StringBuilder();
		// Lists use ';' between items and ',' inside each item; for example, a path through (1,2)
		// and (1,3) becomes "1,2;1,3".
		sb.Append(string.Join(";", turn.path.ConvertAll(p => (int)p.x + "," + (int)p.y))).Append('|');
		sb.Append(string.Join(";", turn.cellsToDestroy.ConvertAll(p => (int)p.x + "," + (int)p.y))).Append('|');
		sb.Append(string.Join(";", turn.anims)).Append('|');
		sb.Append(turn.animsPrepared).Append('|');
		sb.Append(string.Join(";", turn.hits.ConvertAll(h => (int)h.x + "," + (int)h.y + "," + (int)h.z))).Append('|');
		// Types and specials travel as their enum numbers, so both devices need the same enum
		// values.
		sb.Append(string.Join(";", turn.spawns.ConvertAll(s => s.x + "," + s.y + "," + (int)s.type + "," + (int)s.special))).Append('|');
		sb.Append(turn.opponentKilled ? 1 : 0);
		return sb.ToString();
	}

	static TurnData decode(string content)
	{
		string[] parts = content.Split('|');
		TurnData turn = new TurnData();
		foreach (string[] v in split(parts[0])) turn.path.Add(new Vector2(int.Parse(v[0]), int.Parse(v[1])));
		foreach (string[] v in split(parts[1])) turn.cellsToDestroy.Add(new Vector2(int.Parse(v[0]), int.Parse(v[1])));
		// Animations are kept as raw strings for playAnims to split; an empty field adds none.
		if (parts[2].Length > 0) turn.anims.AddRange(parts[2].Split(';'));
		turn.animsPrepared = int.Parse(parts[3]);
		foreach (string[] v in split(parts[4])) turn.hits.Add(new Vector3(int.Parse(v[0]), int.Parse(v[1]), int.Parse(v[2])));
		foreach (string[] v in split(parts[5])) turn.spawns.Add(new SpawnInfo() { x = int.Parse(v[0]), y = int.Parse(v[1]), type = (Cell.TYPE)int.Parse(v[2]), special = (Cell.SPECIALTYPE)int.Parse(v[3]) });
		turn.opponentKilled = parts[6] == "1";
		return turn;
	}

	static List<string[]> split(string list)
	{
		List<string[]> items = new List<string[]>();
		// An empty field gives an empty list, not one empty item.
		if (list.Length == 0) return items;
		foreach (string item in list.Split(';')) items.Add(item.Split(','));
		return items;
	}

	/// <summary>
	/// Invariant culture keeps '.' as the decimal mark, so a comma decimal from a local culture
	/// cannot break the ',' field split.
	/// </summary>
	static string f(float v)
	{
		return v.ToString(CultureInfo.InvariantCulture);
	}

	static float pf(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
	#endregion
}
