/*
 * A targeted skill that walls in an enemy: a click arms it (result 1) with an earth-cage effect on
 * the player. Hitting an enemy cell then turns the regular cells around that enemy into holes,
 * held by a MagicWallElem for maxTurns turns. magicWalls holds the active walls, and OnTurnEnd
 * advances each one and drops those that expire. Hitting a non-enemy, or finding no free cells,
 * disarms the skill without cost but still sets wasSkillUsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerSkill_WallEnemy : PlayerSkillBase {
	private List<Cell> cellsToBlock = new List<Cell>();

	/// <summary>
	/// Thickness of the ring passed to GetCellsAroundEnemy.
	/// </summary>
	public int wallSize = 1;

	public int maxTurns = 1;

	[System.NonSerialized]
	public List<MagicWallElem> magicWalls = new List<MagicWallElem>();

	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);

		//request callback to OnHitCell
		isOnCellHit = true;
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats(preset);

		wallSize = (preset as PlayerSkill_WallEnemy).wallSize;
		maxTurns = (preset as PlayerSkill_WallEnemy).maxTurns;
	}

	public override bool CanUseSkill()
	{
		return base.CanUseSkill();
	}

	public override void UseSkill()
	{
		base.UseSkill();
	}
	
	public override void OnClickSelect()
	{
		if (result == 1)
		{
			//deactivate
			isSelected = false;
			
			if (playerCell.earthCageHeroEffect) playerCell.earthCageHeroEffect.RemoveEffect();
			skillButton.ShowInUseEffect(false);
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
			result = 0;
			
			skillButton.UpdateState();
		}
		else if (CanUseSkill())
		{
			isSelected = true;
			
			if (playerCell.earthCageHeroEffect == null) MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.EarthCageHero, playerCell, true);
			
			skillButton.ShowInUseEffect(true);
			gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING; //this is so that other magics don't work at the same time
			result = 1;
			skillButton.UpdateState();

			DeselectOtherSpells();
		}
	}

	private void AddToProperList(Cell c)
	{
		if (c != null && c.IsRegularType() && !c.isGhostLock && !cellsToBlock.Contains(c))
		{
			cellsToBlock.Add(c);
		}
	}

	public override void OnHitCell(Cell hitCell)
	{
		if (result != 1)
		{
			return;
		}
		cellsToBlock.Clear();
		if (hitCell.Type == Cell.TYPE.T_ENEMY)
		{
			// Uses the enemy's behaviour and falls back to its ghost when there is none.
			EnemyBeh enemy = ((!hitCell.enemyBeh) ? hitCell.ghost : hitCell.enemyBeh);
			Vector2 pos = enemy.GetPos();
			int num = (int)pos.x;
			int num2 = (int)pos.y;
			// The enemy's footprint width comes from the x of GetEnemySize, so large enemies get a
			// wider ring.
			gameLogic.GetCellsAroundEnemy(num, num2, wallSize, (int)Helpers.GetEnemySize(enemy.EnemyType, 0f).x, delegate(Cell c)
			{
				AddToProperList(c);
				return false;
			});
			if (cellsToBlock.Count > 0)
			{
				MagicWallElem magicWallElem = new MagicWallElem();
				magicWallElem.Init(cellsToBlock, maxTurns);
				magicWalls.Add(magicWallElem);
				ConsumeResources();
				// Result 2 blocks clicks until the one-second callback resets the skill and starts
				// blowing.
				result = 2;
				gameLogic.wasSkillUsed = true;
				playerLogic.InvokeAfterTime(1f, delegate
				{
					if (playerCell.earthCageHeroEffect) playerCell.earthCageHeroEffect.RemoveEffect();
					gameLogic.State = GameLogic.STATE.ST_BLOWING;
					isSelected = false;
					skillButton.ShowInUseEffect(false);
					result = 0;
					cellsToBlock.Clear();
				});
				skillButton.UpdateUseSkill();
			}
			else
			{
				Debug.Log("No cells arround enemy to block");
				gameLogic.State = GameLogic.STATE.ST_DONOTHING;
				gameLogic.wasSkillUsed = true;
				
				if (playerCell.earthCageHeroEffect) playerCell.earthCageHeroEffect.RemoveEffect();
				
				isSelected = false;
				skillButton.ShowInUseEffect(false);
				result = 0;
				cellsToBlock.Clear();
			}
			skillButton.UpdateState();
		}
		else
		{
			Debug.Log("Wrong cell hit");
			Debug.Log("No cells arround enemy to block");
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
			gameLogic.wasSkillUsed = true;
			isSelected = false;
			skillButton.ShowInUseEffect(false);
			result = 0;
			cellsToBlock.Clear();
			
			if (playerCell.earthCageHeroEffect) playerCell.earthCageHeroEffect.RemoveEffect();
			
			skillButton.UpdateState();
		}
	}

	public override void OnTurnEnd()
	{
		base.OnTurnEnd();
		// i is stepped back after RemoveAt so the element shifted into slot i is not skipped.
		for (int i = 0; i < magicWalls.Count; i++)
		{
			if (magicWalls[i].TurnPassed())
			{
				magicWalls.RemoveAt(i);
				i--;
			}
		}
		skillButton.UpdateState();
	}

	public class MagicWallElem
	{
		public List<Cell> blockedCells;

		public int turnsPassed;

		public int maxTurns;

		public void Init(List<Cell> cellsToBlock, int maxTurns)
		{
			turnsPassed = 0;
			this.maxTurns = maxTurns;
			// Copies the list, so the later Clear of cellsToBlock does not empty the wall.
			blockedCells = new List<Cell>(cellsToBlock);
			foreach (Cell blockedCell in blockedCells)
			{
				blockedCell.Type = Cell.TYPE.T_HOLE;
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.EarthCage, blockedCell.transform.position);
				// A cell that already has a wall effect gets the v1 sprite instead of a second
				// effect.
				if (blockedCell.wallEffect == null)
				{
					MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Wall_Block, blockedCell, true, 1);
				}
				else
				{
					blockedCell.wallEffect.SetSprite(MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite("stone_lock_v1"));
				}
			}
		}

		public void RemoveWall()
		{
			foreach (Cell blockedCell in blockedCells)
			{
				// Each cell gets its real type back and loses its wall effect.
				blockedCell.Type = blockedCell.RealType;
				if (blockedCell.wallEffect != null)
				{
					blockedCell.RemoveEffect(blockedCell.wallEffect);
				}
			}
			blockedCells.Clear();
		}

		public bool TurnPassed()
		{
			turnsPassed++;
			// The sprite switches to v2 on the second turn end.
			if (turnsPassed == 2)
			{
				foreach (Cell blockedCell in blockedCells)
				{
					blockedCell.wallEffect.SetSprite(MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite("stone_lock_v2"));
				}
			}
			// The wall lasts until turn maxTurns+1; with maxTurns 1, the first call counts 1 and
			// keeps it, and the second counts 2, switches to v2 and removes it in the same call.
			if (turnsPassed >= maxTurns + 1)
			{
				RemoveWall();
				return true;
			}
			return false;
		}
	}
}
