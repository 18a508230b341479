/*
 * Init finds the boss and resets the flags, and StartGrassGate opens stage 0. After that,
 * DestroyOrb only records which stage to open, and EndRound opens it, so a gate never opens in the
 * middle of a round. Opening a stage also sets which single orb flag is active, so only that orb
 * advances the fight. Armageddon runs in order: PlaceMarks, then MeteorRain, then each meteor
 * calls MeteorMakeDamage back. IsMeteorFinished reports when all meteors have landed.
 */
using UnityEngine;
using System.Collections.Generic;

// Final-boss arena (Diablo, boss 78). Four coloured gates (grass, lava, ice, rock: the GateManager colours) open one
// after another: the grass gate after the intro, the next one at the end of the round in which the hero collected the
// active broken orb (green, red, blue, yellow). Collecting the red orb takes Diablo's fire wall, the yellow one his
// meteors. Armageddon: marks around the hero, then meteors fall on the marks.
public class DiabloManager : MonoBehaviour
{
	public GameLogic gameLogic;

	public Color ColorGrass = new Color(0.45f, 0.85f, 0.3f, 1f);
	public Color ColorLava = new Color(1f, 0.35f, 0.1f, 1f);
	public Color ColorIce = new Color(0.4f, 0.8f, 1f, 1f);
	public Color ColorRock = new Color(0.85f, 0.75f, 0.4f, 1f);

	public GameObject prefabMeteor;
	public GameObject prefabMark;
	public int MeteorsCount = 6;
	public int MarksRange = 2;

	[HideInInspector]
	public EnemyBeh boss;
	[HideInInspector]
	public float DamageMeteor;
	[HideInInspector]
	public bool GreenActive;
	[HideInInspector]
	public bool RedActive;
	[HideInInspector]
	public bool BlueActive;
	[HideInInspector]
	public bool YellowActive;

	/// <summary>
	/// -1 means no stage is pending; DestroyOrb sets 1 to 3, and EndRound opens that stage and
	/// resets the value.
	/// </summary>
	private int stageToOpen = -1;
	/// <summary>
	/// markedPositions[i] is the board position under marks[i]; MeteorRain relies on both lists
	/// staying in step.
	/// </summary>
	private List<Vector2> markedPositions = new List<Vector2>();
	private List<GameObject> marks = new List<GameObject>();
	/// <summary>
	/// Counts meteors launched but not yet landed.
	/// </summary>
	private int meteorsFalling;

	public void Init()
	{
		// Must run before StartGrassGate. When GetBoss returns null, the gate and round logic stay
		// off.
		boss = gameLogic.EnemyMan.GetBoss(Declarations.B_R_DIABLO_2_ID);
		GreenActive = RedActive = BlueActive = YellowActive = false;
		stageToOpen = -1;
		meteorsFalling = 0;
	}

	public void StartGrassGate()
	{
		// With no boss, no gate opens.
		if (boss == null)
			return;
		OpenStage(0);
	}

	public void DestroyOrb(Cell cell)
	{
		// An orb counts only while its flag is active, so collecting an orb out of turn changes
		// nothing.
		if (cell.Type == Cell.TYPE.T_ORB_BROKEN_GREEN && GreenActive)
		{
			GreenActive = false;
			stageToOpen = 1;
		}
		else if (cell.Type == Cell.TYPE.T_ORB_BROKEN_RED && RedActive)
		{
			RedActive = false;
			stageToOpen = 2;
			if (boss && boss.bossBeh && boss.bossBeh.GetSkill<FireWallBoss>() != null)
				boss.bossBeh.GetSkill<FireWallBoss>().Block = true;
		}
		else if (cell.Type == Cell.TYPE.T_ORB_BROKEN_BLUE && BlueActive)
		{
			BlueActive = false;
			stageToOpen = 3;
		}
		else if (cell.Type == Cell.TYPE.T_ORB_BROKEN_YELLOW && YellowActive)
		{
			// The yellow orb opens no further gate; it blocks the skill and removes any pending
			// marks.
			YellowActive = false;
			if (boss && boss.bossBeh && boss.bossBeh.GetSkill<ArmagedonBoss>() != null)
				boss.bossBeh.GetSkill<ArmagedonBoss>().Block = true;
			ClearMarks();
		}
	}

	public void EndRound()
	{
		// Once the boss is dead or missing, leftover marks are removed and no gate opens.
		if (boss == null || boss.IsDeath())
		{
			ClearMarks();
			return;
		}
		if (stageToOpen >= 0)
		{
			OpenStage(stageToOpen);
			stageToOpen = -1;
		}
	}

	private void OpenStage(int stage)
	{
		// For stages 0 to 3, exactly one flag becomes true; any other stage clears all four.
		GreenActive = stage == 0;
		RedActive = stage == 1;
		BlueActive = stage == 2;
		YellowActive = stage == 3;

		List<GateBeh> gates = gameLogic.gatemanager.GetGateArr();
		// With fewer gates than the stage index, the flags are still set, but no camera move or
		// gate opening happens.
		if (stage >= gates.Count)
			return;
		GateBeh gate = gates[stage];
		// Input stays blocked through both camera moves and is released only in the second
		// callback.
		MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
		Vector3 gatePos = gate.GetMiddlePoint();
		// Keeping the camera's own depth makes the move change only x and y.
		gatePos.z = Camera.main.transform.position.z;
		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(gatePos, 1f, () =>
		{
			gate.Open();
			Vector3 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position;
			playerPos.z = Camera.main.transform.position.z;
			MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerPos, 1f, () =>
			{
				MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(false);
			});
		});
	}

	public void PlaceMarks()
	{
		// Old marks are removed first, so both lists hold only this volley.
		ClearMarks();
		Cell playerCell = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;
		// Candidates are regular cells within MarksRange of the hero, excluding the hero's own
		// cell, because that cell is added first.
		List<Cell> cells = gameLogic.GetCellsInRange(playerCell.X, playerCell.Y, MarksRange, c => c != playerCell && c.IsRegularType());
		List<Cell> picked = new List<Cell>();
		picked.Add(playerCell);
		// The hero's cell is always marked, and the rest are drawn at random without repeats. For
		// example, MeteorsCount 6 gives the hero plus five others, or fewer when the range has too
		// few cells.
		while (picked.Count < MeteorsCount && cells.Count > 0)
		{
			int r = Random.Range(0, cells.Count);
			picked.Add(cells[r]);
			cells.RemoveAt(r);
		}
		for (int i = 0; i < picked.Count; i++)
		{
			GameObject mark = Instantiate(prefabMark);
			mark.transform.position = picked[i].transform.position;
			mark.SetActive(true);
			marks.Add(mark);
			markedPositions.Add(picked[i].GetPos());
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BossDiablo5_ArmageddonAim, picked[i].transform.position);
		}
	}

	public void MeteorRain()
	{
		// Set before any meteor is launched, so IsMeteorFinished stays false until every meteor
		// has called MeteorMakeDamage.
		meteorsFalling = marks.Count;
		for (int i = 0; i < marks.Count; i++)
		{
			GameObject go = Instantiate(prefabMeteor);
			go.GetComponent<MeteorBeh>().Init(this, marks[i].transform.position, markedPositions[i], marks[i]);
		}
		// The mark objects now travel with their meteors and are destroyed in MeteorMakeDamage, so
		// only the lists are emptied here.
		marks.Clear();
		markedPositions.Clear();
	}

	public bool IsMeteorFinished()
	{
		return meteorsFalling <= 0;
	}

	public void MeteorMakeDamage(MeteorBeh meteor)
	{
		// Disabling the meteor's behaviour stops its own updates before its object is destroyed.
		meteor.enabled = false;
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BossDiablo5_ArmageddonExplode, meteor.end);

		int x = (int)meteor.cellPos.x;
		int y = (int)meteor.cellPos.y;
		PlayerLogic player = MonoBehaviourSingleton<PlayerLogic>.Instance;
		Cell cell = gameLogic.getCell(x, y);
		// A meteor on the hero's cell deals DamageMeteor as fire, which is the second argument of
		// Hurt. On any other regular cell it destroys the gem, and it leaves all other cells
		// untouched.
		if (player.playerCell.X == x && player.playerCell.Y == y)
		{
			player.Hurt(0, (int)DamageMeteor, 0, 0, 0);
		}
		else if (cell != null && cell.IsRegularType())
		{
			gameLogic.DestroySilentlyCell(cell);
		}

		Destroy(meteor.marker);
		Destroy(meteor.gameObject);
		// When this reaches zero, IsMeteorFinished turns true.
		meteorsFalling--;
	}

	private void ClearMarks()
	{
		for (int i = 0; i < marks.Count; i++)
			Destroy(marks[i]);
		marks.Clear();
		markedPositions.Clear();
	}
}
