/*
 * Passive skill that grants bonus points whenever the player collects an attack cell that accepts
 * points, unless the skill is blocked. Initialize marks it passive and shows its portrait icon.
 */
using System;

[Serializable]
public class PlayerSkill_AttackCollector : PlayerSkillBase
{
    public int addPoints = 1;

    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);

        isPassive = true;

        MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.AttackX2, true);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);

        // The preset must be a PlayerSkill_AttackCollector, or the as-cast yields null and this
        // line throws.
        addPoints = (preset as PlayerSkill_AttackCollector).addPoints;
    }

    public override void OnCollectCell(Cell cell)
    {
        base.OnCollectCell(cell);

        if (CanUseSkill() && cell && cell.canAddPoints && cell.Type == Cell.TYPE.T_ATTACK)
            gameLogic.addPoints(cell, 1, addPoints);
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
