/*
 * Two-step attack skill: a click arms it, and hitting an enemy cell while armed teleports the
 * player beside that enemy, attacks and returns. result tracks the phase: 0 idle, 1 armed and
 * waiting for a hit, 2 attack under way. The attack runs as nested half-second delays, with input
 * disabled and the camera panned to the enemy until the player's transform is put back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerSkill_ShadowPhase : PlayerSkillBase
{
	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);
		isOnCellHit = true;
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats(preset);
	}

	public override bool CanUseSkill()
	{
		return base.CanUseSkill();
	}

	public override void UseSkill()
	{
		// Only arms the skill; resources are spent later in TeleportAttack.
		result = 1;
	}

	[NonSerialized]
	private EnemyBeh enemyToAttack;

	public override void OnClickSelect()
	{
		// While an attack is running a click only refreshes the button, while armed it cancels,
		// and otherwise it arms the skill if allowed.
		if (result == 2)
		{
			skillButton.UpdateState();
		}
		else if (result == 1)
		{
			result = 0;
			skillButton.ShowInUseEffect(false);
			isSelected = false;
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
			enemyToAttack = null;
			skillButton.UpdateState();
		}
		else if (CanUseSkill())
		{
			UseSkill();
			skillButton.ShowInUseEffect(true);
			isSelected = true;
			skillButton.UpdateState();
			DeselectOtherSpells();
		}
	}

	public override void OnHitCell(Cell hitCell)
	{
		base.OnHitCell(hitCell);
		if (result == 1 && hitCell && hitCell.Type == Cell.TYPE.T_ENEMY && hitCell.enemyBeh)
		{
			EnemyBeh enemy = hitCell.enemyBeh;
			Vector2 enemyPos = enemy.GetPos();
			List<Cell> cellAround = gameLogic.GetCellsAroundEnemy((int)enemyPos.x, (int)enemyPos.y, 1, (int)enemy.size.x, delegate(Cell c)
			{
				// The enemy qualifies only if at least one neighbouring regular cell has no ghost
				// lock, no ghost and no effects.
				if (c && c.IsRegularType() && !c.isGhostLock && c.ghost == null && c.cellEffects.Count <= 0)
				{
					return true;
				}
				return false;
			});
			if (cellAround.Count > 0)
			{
				result = 2;
				enemyToAttack = enemy;
				cellAround.Sort((Cell c1, Cell c2) => (c1.transform.position - playerCell.transform.position).sqrMagnitude.CompareTo((c2.transform.position - playerCell.transform.position).sqrMagnitude));
				TeleportAttack();
				skillButton.UpdateUseSkill();
			}
			skillButton.UpdateState();
		}
	}

	/// <summary>
	/// Declared new, so calls made through a PlayerSkillBase reference do not reach this method.
	/// </summary>
	public new virtual void ForceDeselect()
	{
		base.ForceDeselect();
	}

	private void TeleportAttack()
	{
		result = 2;
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_IN, playerCell.transform.position);
		ConsumeResources();
		playerLogic.InvokeAfterTime(0.5f, delegate
		{
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Berserk, playerCell.transform.position);
			Vector2 enemyPos = enemyToAttack.GetPos();
			Vector2 playerPos = playerCell.GetPos();
			// Neighbours are recomputed after the delay, excluding the player cell, and sorted by
			// grid distance to the player's grid position.
			List<Cell> allNearestPosPlayer = gameLogic.GetCellsAroundEnemy((int)enemyPos.x, (int)enemyPos.y, 1, (int)enemyToAttack.size.x, (Cell c) => !(c == null) && c.Type != Cell.TYPE.T_PLAYER);
			allNearestPosPlayer.Sort((Cell a, Cell b) => (a.GetPos() - playerPos).sqrMagnitude.CompareTo((b.GetPos() - playerPos).sqrMagnitude));
			// Moves the first regular cell in that order to index 0, ignoring one found only at
			// the last index; if none is found, the nearest cell stays first. For example,
			// [non-regular A, regular B, regular C] becomes [B, A, C].
			for (int i = 0; i < allNearestPosPlayer.Count; i++)
			{
				Cell cell = allNearestPosPlayer[i];
				if (cell.IsRegularType() && i < allNearestPosPlayer.Count - 1)
				{
					Cell tmp = allNearestPosPlayer[0];
					allNearestPosPlayer[0] = cell;
					allNearestPosPlayer[i] = tmp;
					break;
				}
			}
			Vector2 cellGridPos = allNearestPosPlayer[0].GetPos();
			Cell player = playerCell;
			Vector3 oldPlayerPos = playerCell.transform.position;
			// Only the transform moves here. The grid coordinates are changed just around
			// AttackEnemy so the attack sees the player next to the enemy, then set straight back
			// to the saved values.
			playerCell.transform.position = allNearestPosPlayer[0].transform.position;
			MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyToAttack.transform.position, 3f, null);
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_OUT, playerCell.transform.position);
			playerCell.X = (int)cellGridPos.x;
			playerCell.Y = (int)cellGridPos.y;
			playerLogic.UnSelectInventoryItem();
			playerLogic.AttackEnemy(enemyToAttack);
			playerCell.X = (int)playerPos.x;
			playerCell.Y = (int)playerPos.y;
			// After 0.5 s the exit particle plays. Another 0.5 s later the transform returns,
			// input is re-enabled, state becomes ST_BLOWING and the skill resets to idle.
			playerLogic.InvokeAfterTime(0.5f, delegate
			{
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_IN, playerCell.transform.position);
				playerLogic.InvokeAfterTime(0.5f, delegate
				{
					playerCell.transform.position = oldPlayerPos;
					MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(player.transform.position, 3f, delegate
					{
						MonoBehaviourSingleton<InputController>.Instance.enabled = true;
					});
					MonoBehaviourSingleton<InputController>.Instance.enabled = true;
					gameLogic.State = GameLogic.STATE.ST_BLOWING;
					result = 0;
					skillButton.ShowInUseEffect(false);
					isSelected = false;
					enemyToAttack = null;
					MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_OUT, playerCell.transform.position);
				});
			});
			MonoBehaviourSingleton<SndManager>.Instance.PlaySkillTeleport();
		});
	}
}
