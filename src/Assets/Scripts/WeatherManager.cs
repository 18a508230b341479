/*
 * Runs desert tornadoes: IsEnviroBreak counts rounds down in the saved weather state and, when it
 * fires, DoBreak sweeps a tornado across one row, rerolling its cells.
 */
using System.Collections;
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
	public GameObject TornadoPrefab;
	public int roundsMin = 5;
	public int roundsMax = 8;
	public int rowRange = 2;
	public float cellTime = 0.08f;

	[HideInInspector]
	public bool disableTornado;

	public bool IsEnviroBreak(Cell.ENVIROTYPE enviro)
	{
		if (enviro != Cell.ENVIROTYPE.E_DESERT || disableTornado)
		{
			return false;
		}
		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		if (gameLogic.weatherSave == null)
		{
			gameLogic.weatherSave = new WeatherSave();
		}
		// Each call spends one round; at zero or below the counter restarts at a random roundsMin
		// to roundsMax, inclusive through the +1, and the break fires.
		gameLogic.weatherSave.roundsToBreak--;
		if (gameLogic.weatherSave.roundsToBreak > 0)
		{
			return false;
		}
		gameLogic.weatherSave.roundsToBreak = Random.Range(roundsMin, roundsMax + 1);
		return true;
	}

	public void DoBreak(Cell.ENVIROTYPE enviro)
	{
		StartCoroutine(doTornado());
	}

	private IEnumerator doTornado()
	{
		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		Vector2 playerPos = gameLogic.GetPlayerPos();
		// The row is the player's row shifted up to rowRange either way and clamped to the board:
		// player row 0 with offset -2 gives row 0.
		int row = Mathf.Clamp((int)playerPos.y + Random.Range(-rowRange, rowRange + 1), 0, GameLogic.height - 1);

		MonoBehaviourSingleton<SndManager>.Instance.PlayTornado();
		GameObject tornado = Instantiate(TornadoPrefab);
		tornado.SetActive(true);
		for (int x = 0; x < GameLogic.width; x++)
		{
			tornado.transform.position = GameLogic.FIELD_ANCHOR + new Vector3(x * Declarations.WIDTH_CELL, -row * Declarations.WIDTH_CELL, 0f);
			Cell cell = gameLogic.getCell(x, row);
			// Only regular cells that are neither ghost-locked nor frozen are rerolled.
			if (cell != null && cell.IsRegularType() && !cell.isGhostLock && cell.freezeEffect == null)
			{
				cell.RemoveSpecial();
				cell.InitRegular(x, row, false);
			}
			yield return new WaitForSeconds(cellTime);
		}
		Destroy(tornado);
		gameLogic.State = GameLogic.STATE.ST_DONOTHING;
	}
}
