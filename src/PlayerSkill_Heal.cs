/*
 * Active skill that restores the player's health. UseSkill heals after a quarter second and plays
 * the receive particle. After two seconds it hides the in-use effect and returns the state to
 * ST_DONOTHING. OnClickSelect ignores clicks while the skill is selected or while result is
 * nonzero.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSkill_Heal : PlayerSkillBase
{
    public int healAmount = 50;

    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);

        healAmount = (preset as PlayerSkill_Heal).healAmount;
    }

    public override bool CanUseSkill()
    {
        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

        // The heal is 60 percent of max health, truncated to an int: MaxHealth 150 gives 90.
        var addValue = (int)(playerLogic.PlayerStats.MaxHealth * 0.6f);

        if (gameLogic.IsOnlineGame())
        {
            gameLogic.networkGame.StartTurn();
            gameLogic.networkGame.AddAnimToSpawn(Vector3.zero, 0, "HM");
        }

        // The amount is computed before the delay, so the heal uses max health as it was at the
        // moment of use.
        playerLogic.InvokeAfterTime(0.25f, delegate {
            playerLogic.AddHealth(addValue);
            MonoBehaviourSingleton<SndManager>.Instance.PlayHeal();
        });

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Heal_Receive, playerCell.transform.position);

        playerLogic.InvokeAfterTime(2f, delegate
        {
            result = 2;

            isSelected = false;

            gameLogic.State = GameLogic.STATE.ST_DONOTHING;

            skillButton.ShowInUseEffect(false);

            result = 0;
        });

        gameLogic.magicManager.UpdateSkillButtonsStates();
        skillButton.SkillClicked();
    }

    /// <summary>
    /// This is healAmount plus a tenth of it per level, truncated to an int: 50 at level 3 gives 50
    /// + 15 = 65.
    /// </summary>
    public int GetHealAmount() { return healAmount + (int)(healAmount * playerLogic.PlayerStats.Level * 0.1f); }

    public override void OnClickSelect()
    {
        if (isSelected)
            return;

        if (result != 0)
            return;

        if (CanUseSkill())
        {
            isSelected = true;

            skillButton.ShowInUseEffect(true);
            UseSkill();
            skillButton.UpdateState(0);

            DeselectOtherSpells();
        }
    }
}
