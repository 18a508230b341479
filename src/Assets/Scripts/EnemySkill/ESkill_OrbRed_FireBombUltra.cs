/*
 * Bomb skill usable only once its owner reports death through IsDeath. It launches a fire bomb
 * from the enemy toward the player's cell and, after a quarter-second delay, plays the area effect
 * and adds the attack to the enemy manager's special attacks list.
 */
using UnityEngine;

[System.Serializable]
public class ESkill_OrbRed_FireBombUltra: EnemySkillBase
{
	BossBombAttack bombAttack;
	public int damage = 20;
	public int range = 2;

	// Use this for initialization
	public override void Initialize (EnemyBeh enemyBeh)
	{
		base.Initialize (enemyBeh);
	}

	public override void CopyStats (EnemySkillBase preset)
	{
		base.CopyStats (preset);
		ESkill_OrbRed_FireBombUltra _preset = preset as ESkill_OrbRed_FireBombUltra;
		this.range = _preset.range;
		this.damage = _preset.damage;
	}

	public override bool CanUseSkill ()
	{
		if (!base.CanUseSkill ()) return false;

		if (!enemyBeh.IsDeath ()) return false;

		return true;
	}

	public override void UseSkill ()
	{
		base.UseSkill ();
		// result is 1 from here and becomes 2 only when the delayed callback has run.
		result = 1;

		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

		bombAttack = gameLogic.AddBombBossAttack (this.enemyBeh.gameObject, enemyBeh.transform.position, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, range, GetDamage (), DamageType.Fire, 1f, 1f);
		MonoBehaviourSingleton<SndManager>.Instance.PlayBomb ();

		gameLogic.InvokeAfterTime (0.25f, () => {
			bombAttack.PlayAreaEffectOnTarget ();
			gameLogic.EnemyMan.specialAttacksList.Add (bombAttack);
			result = 2;
		});
	}

	public override float GetSkillPriority ()
	{
		return 1;
	}

	public override void OnTurnEnd ()
	{
		base.OnTurnEnd ();
	}

	/// <summary>
	/// Adds ten percent of damage per enemy level, rounded: damage 20 at level 3 gives 20 + 6 = 26.
	/// </summary>
	int GetDamage ()
	{
		return this.damage + Mathf.RoundToInt ((damage * enemyBeh.level) * 0.1f);
	}
}
