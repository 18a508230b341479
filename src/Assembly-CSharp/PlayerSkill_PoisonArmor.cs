/*
 * Passive poison-shield skill that is activated from the moment it is initialized and shows its
 * portrait icon. It performs no action when used, and CanUseSkill only checks whether it is
 * blocked.
 */
using System;

[Serializable]
public class PlayerSkill_PoisonArmor : PlayerSkillBase
{
    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);

        isPassive = true;
        isActivated = true;

        MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Shield_Poison, true);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);
    }

    public override bool CanUseSkill()
    {
        if (IsSkillBlocked())
            return false;

        return true;
    }

    public override void UseSkill()
    {
    }

    public override void OnClickSelect()
    {
    }
}
