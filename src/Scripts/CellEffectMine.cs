using UnityEngine;

public class CellEffectMine : CellEffect {

	public int damage;
	private int timer = -1;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.mineEffect = this;
		effectType = CellEffectType.Mine;
		if (!MonoBehaviourSingleton<GameLogic>.Instance.mines.Contains(this))
			MonoBehaviourSingleton<GameLogic>.Instance.mines.Add(this);
	}

	// rounds until the mine blows up by itself; mines without a timer only blow up when hit
	public void SetTimer(int turns)
	{
		timer = turns;
	}

	public bool IsTimeEnd()
	{
		return timer == 0;
	}

	public override void OnEndTurn()
	{
		if (timer > 0)
			timer--;
	}

	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.mineEffect = null;
		MonoBehaviourSingleton<GameLogic>.Instance.mines.Remove(this);
		PlayRemoveEffect();
	}
}
