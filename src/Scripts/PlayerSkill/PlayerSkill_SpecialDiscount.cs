/*
 * Passive skill whose GetDiscount returns the configured discount, or 0 while the skill is
 * blocked.
 */
using UnityEngine;
using System;

#region Spells
[Serializable]
public class PlayerSkill_SpecialDiscount : PlayerSkillBase
{
	public int discount = 1;

	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);
		isPassive = true;
		MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.MoreForLess, true);
	}

	/// <summary>
	/// With discount 1, this returns 1 when the skill is not blocked and 0 when IsSkillBlocked is
	/// true.
	/// </summary>
	public int GetDiscount()
	{
		if(CanUseSkill())
			return discount;
		return 0;
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats (preset);
		discount = (preset as PlayerSkill_SpecialDiscount).discount;
	}

	public override bool CanUseSkill()
	{
		if(IsSkillBlocked())
			return false;
		return true;
	}

	public override void UseSkill()
	{

	}
}
#endregion
