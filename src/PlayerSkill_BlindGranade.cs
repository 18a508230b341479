/*
 * Active skill that blinds the enemies present for several turns. UseSkill plays smoke effects and
 * sets turns to MAX_TURNS + 1. After one second it adds a blindness effect to each enemy cell that
 * lacks one and switches the state to ST_BLOWING. OnTurnEnd counts turns down; at zero it hides
 * the icon, clears the flags and removes blindness from the enemies in the list at that time.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSkill_BlindGranade : PlayerSkillBase
{
    public int MAX_TURNS = 3;

    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);

        MAX_TURNS = (preset as PlayerSkill_BlindGranade).MAX_TURNS;
    }

    public override bool CanUseSkill()
    {
        // Use is refused while turns is at least MAX_TURNS: with the default 3, turns is 4 right
        // after use and 3 after the first turn end.
        if (turns >= MAX_TURNS)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        isSelected = true;
        isActivated = true;

        skillButton.ShowInUseEffect(true);

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Smoke_Blow, playerCell.transform.position);

        MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Smoke, true);
        MonoBehaviourSingleton<SndManager>.Instance.PlaySmoke();

        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

        turns = MAX_TURNS + 1;

        playerLogic.InvokeAfterTime(1f, delegate
        {
            result = 2;

            isSelected = false;

            gameLogic.State = GameLogic.STATE.ST_BLOWING;

            // Only enemies in the list at this moment are blinded, and the check skips missing
            // entries.
            for (int i = 0; i < gameLogic.EnemyMan.GetEnemies().Count; i++)
            {
                var enemy = gameLogic.EnemyMan.GetEnemies()[i];

                if (enemy && enemy.cell.blindnessEffect == null)
                    MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Blindness, enemy.cell);
            }

            result = 0;
        });

        gameLogic.magicManager.UpdateSkillButtonsStates();
    }

    public override void OnClickSelect()
    {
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
                skillButton.ShowInUseEffect(false);

                isSelected = false;

                result = 0;

                isActivated = false;

                MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Smoke, false);

                // Enemies that arrived after use have no blindness effect, so they are left
                // untouched.
                for (int i = 0; i < gameLogic.EnemyMan.GetEnemies().Count; i++)
                {
                    var enemy = gameLogic.EnemyMan.GetEnemies()[i];

                    if (enemy && enemy.cell.blindnessEffect != null)
                        enemy.cell.blindnessEffect.RemoveEffect();
                }
            }

            skillButton.UpdateState(turns);
        }
    }
}
