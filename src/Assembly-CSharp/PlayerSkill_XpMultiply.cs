/*
 * Passive skill that awards extra experience for each enemy kill. CanUseSkill always returns true,
 * so the blocked check used by other passives does not apply here.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSkill_XpMultiply : PlayerSkillBase
{
    public float multiplier = 2;

    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);

        isPassive = true;

        MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Xp, true);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);

        multiplier = (preset as PlayerSkill_XpMultiply).multiplier;
    }

    public override void OnKilledEnemy(EnemyBeh enemy)
    {
        base.OnKilledEnemy(enemy);

        if (!enemy)
            return;

        // With the default multiplier 2 and an enemy exp of 15, this adds 30. Negative products
        // are clamped to 0.
        var extraExpAmount = Mathf.Max(0, Mathf.RoundToInt(enemy.exp * multiplier));

        playerLogic.AddExp(extraExpAmount);
    }

    public override bool CanUseSkill()
    {
        return true;
    }

    public override void UseSkill()
    {
    }

    public override void OnClickSelect()
    {
    }
}
