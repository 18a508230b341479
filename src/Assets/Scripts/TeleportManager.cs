/*
 * Moves the hero between paired teleport cells on the board; pairs are teleports sharing a
 * customId. Init collects every teleport cell and must run before OnEndRound or OnMapPreview,
 * which use the GameLogic it stores. TeleportPlayer updates the board at once and returns the
 * landing position, while a coroutine plays the effects and sets the game state afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeleportManager : MonoBehaviour
{
	public float teleportTime = 0.5f;

	[HideInInspector]
	public List<Cell> teleports = new List<Cell>();

	private GameLogic gameLogic;

	public void Init()
	{
		gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		teleports.Clear();
		teleports.AddRange(gameLogic.GetAllGemsOnBoardByTypes(new List<Cell.TYPE> { Cell.TYPE.T_TELEPORT }));
	}

	public Cell GetPair(Cell teleport)
	{
		return teleports.Find(t => t != teleport && t.customId == teleport.customId);
	}

	public Vector2 TeleportPlayer(GameLogic game, Cell teleport)
	{
		PlayerLogic playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;
		Cell hero = playerLogic.playerCell;
		Cell target = GetPair(teleport);
		game.CellTeleport = null;
		// With no pair, a stoned pair, or a pair no longer on its board square, the hero lands
		// back on the entry teleport.
		if (target == null || target.stoneEffect != null || game.getCell(target.X, target.Y) != target)
		{
			target = teleport;
		}
		else
		{
			teleport.col.enabled = true;
			target.col.enabled = false;
			playerLogic.lastStepOnCell = target;
		}
		game.BoardArr[target.X, target.Y] = hero;
		hero.ReplacePosition(target.X, target.Y);
		StartCoroutine(doTeleport(game, hero));
		return target.GetPos();
	}

	private IEnumerator doTeleport(GameLogic game, Cell hero)
	{
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_IN, hero.transform.position);
		MonoBehaviourSingleton<SndManager>.Instance.PlaySkillTeleport();
		// The hero's transform only moves after the delay, so the out effect plays at the landing
		// spot.
		yield return new WaitForSeconds(teleportTime);
		hero.UpdatePosition();
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_OUT, hero.transform.position);
		game.centerCameraAction(hero.transform.position, 2f);
		game.State = GameLogic.STATE.ST_BLOWING;
	}

	public void OnEndRound()
	{
		gameLogic.CellTeleport = null;
	}

	public void OnMapPreview(bool inPreview)
	{
		if (inPreview)
		{
			return;
		}
		for (int i = 0; i < teleports.Count; i++)
		{
			Cell pair = GetPair(teleports[i]);
			CellPreview preview = gameLogic.BoardPreviewArr[teleports[i].X, teleports[i].Y];
			// After a preview, a visited teleport also marks its pair as visited.
			if (pair != null && preview != null && preview.Visited && gameLogic.BoardPreviewArr[pair.X, pair.Y] != null)
			{
				gameLogic.BoardPreviewArr[pair.X, pair.Y].Visited = true;
			}
		}
	}
}
