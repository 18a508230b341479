/*
 * Skill that marks every diamond, chest and door cell on the board with a radar arrow and keeps
 * them for MAX_TURNS turn ends. UseSkill sets turns to MAX_TURNS, which also blocks reuse through
 * CanUseSkill. OnTurnEnd counts down and, at zero, removes all arrows, hides the portrait icon and
 * resets the selection flags.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerSkill_Radar : PlayerSkillBase
{
	public int MAX_TURNS = 3;

	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);
		MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Radar, true);
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats(preset);
		MAX_TURNS = (preset as PlayerSkill_Radar).MAX_TURNS;
	}

	public override bool CanUseSkill()
	{
		if (turns >= MAX_TURNS)
		{
			return false;
		}
		return base.CanUseSkill();
	}

	public override void UseSkill()
	{
		base.UseSkill();
		isSelected = true;
		isActivated = true;
		skillButton.ShowInUseEffect(true);
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Radar_Wave, playerCell.transform.position);
		// The predicate also refreshes the button for every cell it checks, whether or not the
		// cell matches.
		List<Cell> radarCells = gameLogic.GetAllGemsOnBoardByCondition(delegate(Cell c)
		{
			if (c && (c.Type == Cell.TYPE.T_DIAMOND || c.Type == Cell.TYPE.T_CHEST || c.Type == Cell.TYPE.T_DOOR))
			{
				skillButton.UpdateState(turns);
				skillButton.SkillClicked();
				return true;
			}
			skillButton.UpdateState(turns);
			skillButton.SkillClicked();
			return false;
		});
		for (int i = 0; i < radarCells.Count; i++)
		{
			Cell cell = radarCells[i];
			// Cells already holding an arrow are skipped, so a second arrow is not added.
			if (!cell.radarEffect)
			{
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.RadarEffect, cell);
			}
		}
		gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
		turns = MAX_TURNS;
		// Game state stays ST_MAGIC_WORKING for half a second, then returns to ST_DONOTHING.
		playerLogic.InvokeAfterTime(0.5f, delegate
		{
			result = 2;
			isSelected = false;
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
			result = 0;
		});
		skillButton.UpdateState(turns);
		skillButton.SkillClicked();
	}

	public override void OnClickSelect()
	{
		if (!isActivated && CanUseSkill())
		{
			UseSkill();
			skillButton.UpdateState(turns);
			DeselectOtherSpells();
		}
	}

	public override void OnTurnEnd()
	{
		base.OnTurnEnd();
		if (turns <= 0)
		{
			return;
		}
		// For example, with MAX_TURNS 3 the arrows are removed at the third turn end after use.
		turns--;
		if (turns == 0)
		{
			skillButton.ShowInUseEffect(false);
			isSelected = false;
			result = 0;
			isActivated = false;
			MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Radar, false);
			// Walks from the end because each removal can take the effect out of radarItems.
			for (int i = MonoBehaviourSingleton<Radar>.Instance.radarItems.Count - 1; i >= 0; i--)
			{
				MonoBehaviourSingleton<Radar>.Instance.radarItems[i].RemoveEffect();
			}
		}
		skillButton.UpdateState(turns);
	}
}
