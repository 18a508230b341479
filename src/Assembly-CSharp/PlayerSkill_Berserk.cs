/*
 * Active skill that raises the player's damage for several turns. UseSkill sets turns to
 * MAX_TURNS, locks skill button 1, adds the berserk cell effect and frees the game state after one
 * second. Each OnTurnEnd counts turns down, and at zero it removes the effect and unlocks that
 * button. While turns is positive, GetSpecialDamage returns the bonus and CanUseSkill refuses
 * reuse.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSkill_Berserk : PlayerSkillBase
{
    public float dmgMultiplier = 0.5f;
    public int MAX_TURNS = 5;

    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);

        dmgMultiplier = (preset as PlayerSkill_Berserk).dmgMultiplier;

        MAX_TURNS = (preset as PlayerSkill_Berserk).MAX_TURNS;
    }

    public override bool CanUseSkill()
    {
        if (turns > 0)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        isSelected = true;

        skillButton.ShowInUseEffect(true);

        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

        turns = MAX_TURNS;

        isActivated = true;

        // Button index 1 stays locked for as long as berserk lasts and is unlocked in OnTurnEnd
        // once turns reaches zero.
        MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[1].SetLocked(true);
        MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[1].SetInUse(false);

        if (playerCell.berserkEffect == null)
            MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Berserk, playerCell);

        if (gameLogic.IsOnlineGame())
        {
            gameLogic.networkGame.StartTurn();
            gameLogic.networkGame.AddAnimToSpawn(Vector3.zero, 0, "BK");
        }

        MonoBehaviourSingleton<SndManager>.Instance.PlayBerseker();

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Berserk_Player, playerCell.transform.position);

        // This runs one second after use; until then isSelected stays true, so OnClickSelect
        // ignores further clicks.
        playerLogic.InvokeAfterTime(1f, delegate
        {
            result = 2;

            isSelected = false;

            gameLogic.State = GameLogic.STATE.ST_DONOTHING;

            OnTurnEndHideButton();

            result = 0;
        });

        gameLogic.magicManager.UpdateSkillButtonsStates();
    }


    public override void OnTurnEnd()
    {
        base.OnTurnEnd();

        // With MAX_TURNS 5, turns goes 5, 4, 3, 2, 1, 0 over five turn ends, and cleanup runs on
        // the end that reaches 0.
        if (turns > 0)
        {
            turns--;

            if (turns == 0)
            {
                if (playerCell.berserkEffect != null)
                    playerCell.berserkEffect.RemoveEffect();

                skillButton.ShowInUseEffect(false);

                isSelected = false;

                result = 0;

                isActivated = false;

                MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[1].SetLocked(false);
            }

            skillButton.UpdateState(turns);
        }
    }

    public override int GetSpecialDamage(int baseDamage = 0)
    {
        if (turns > 0)
            return Mathf.RoundToInt(baseDamage * dmgMultiplier);

        return 0;
    }

    public override void OnClickSelect()
    {
        if (isSelected)
            return;

        if (result != 0)
            return;

        if (CanUseSkill())
        {
            UseSkill();

            skillButton.UpdateState(turns);

            DeselectOtherSpells();
        }
    }
}
