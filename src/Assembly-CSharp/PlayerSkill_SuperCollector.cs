/*
 * Active skill that, for several turns, grants bonus points on every collected attack, mana, money
 * or health cell. UseSkill sets turns and isActivated and shows the all-types portrait icon.
 * OnTurnEnd counts turns down and clears everything at zero. OnCollectCell skips any cell type
 * whose dedicated collector skill is among the skills in use, so that type does not get a second
 * bonus.
 */
using System;

[Serializable]
public class PlayerSkill_SuperCollector : PlayerSkillBase
{
    public int addPoints = 1;
    public int MAX_TURNS = 5;

    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);

        addPoints = (preset as PlayerSkill_SuperCollector).addPoints;

        MAX_TURNS = (preset as PlayerSkill_SuperCollector).MAX_TURNS;
    }

    public override void OnCollectCell(Cell cell)
    {
        base.OnCollectCell(cell);

        if (isActivated && cell && cell.canAddPoints)
        {
            if (cell.Type == Cell.TYPE.T_ATTACK)
            {
                // Attack cells only get points here when no PlayerSkill_AttackCollector is in use,
                // because that skill grants its own bonus for attack cells. The other three
                // branches follow the same rule.
                var playerSkill = gameLogic.playerSkillsInUse.Find((sk) => { return sk is PlayerSkill_AttackCollector; });

                if (playerSkill == null)
                    gameLogic.addPoints(cell, 1, addPoints);
            }
            else if (cell.Type == Cell.TYPE.T_MANA)
            {
                var playerSkill = gameLogic.playerSkillsInUse.Find((sk) => { return sk is PlayerSkill_ManaCollector; });

                if (playerSkill == null)
                    gameLogic.addPoints(cell, 1, addPoints);
            }
            else if (cell.Type == Cell.TYPE.T_MONEY)
            {
                var playerSkill = gameLogic.playerSkillsInUse.Find((sk) => { return sk is PlayerSkill_MoneyCollector; });

                if (playerSkill == null)
                    gameLogic.addPoints(cell, 1, addPoints);
            }
            else if (cell.Type == Cell.TYPE.T_HEALTH)
            {
                var playerSkill = gameLogic.playerSkillsInUse.Find((sk) => { return sk is PlayerSkill_HealthCollector; });

                if (playerSkill == null)
                    gameLogic.addPoints(cell, 1, addPoints);
            }
        }
    }

    public override bool CanUseSkill()
    {
        // Reuse is refused while an earlier activation is still counting down.
        if (turns > 0)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayCrystalHarv();
        base.UseSkill();

        isSelected = true;
        isActivated = true;

        skillButton.ShowInUseEffect(true);

        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

        // This is one more than MAX_TURNS. With 5, turns runs from 6 down to 0 over six turn ends,
        // and cleanup happens on the sixth.
        turns = MAX_TURNS + 1;

        MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.AllX2, true);

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Double_Crystals, playerCell.transform.position);

        playerLogic.InvokeAfterTime(1f, delegate
        {
            result = 2;

            isSelected = false;

            gameLogic.State = GameLogic.STATE.ST_DONOTHING;

            result = 0;
        });

        skillButton.HideForce();
        gameLogic.magicManager.UpdateSkillButtonsStates();
    }

    public override void OnClickSelect()
    {
        // Clicks are ignored while the bonus is active.
        if (isActivated)
            return;

        if (CanUseSkill())
        {
            UseSkill();
            skillButton.UpdateState(turns);

            DeselectOtherSpells();
        }
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();

        if (turns > 0)
        {
            turns--;

            if (turns == 0)
            {
                // When the count reaches zero, the flags return to idle and the all-types icon is
                // hidden, so CanUseSkill depends on the base class again.
                skillButton.ShowInUseEffect(false);

                isSelected = false;

                result = 0;

                isActivated = false;

                MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.AllX2, false);
            }

            skillButton.UpdateState(turns);
        }
    }
}
