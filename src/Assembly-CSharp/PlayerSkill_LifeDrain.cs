/*
 * Active skill that heals the player on the next close-range attacks after it is used. UseSkill
 * arms attacksToUse from attackCount, adds the life-drain cell effect, marks the skill activated
 * and frees the game state after one second. OnAttackEnemy then heals on each close attack until
 * the count runs out. At that point it removes the effect and clears isActivated, so CanUseSkill
 * accepts a new use.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSkill_LifeDrain : PlayerSkillBase
{
    public int lifePercentage = 25;
    public int attackCount = 1;

    /// <summary>
    /// Close-range attacks still left to heal on; set by UseSkill and counted down in
    /// OnAttackEnemy.
    /// </summary>
    private int attacksToUse = 0;
    public override void Initialize(GameItem gameItem)
    {
        base.Initialize(gameItem);
    }

    public override void CopyStats(PlayerSkillBase preset)
    {
        base.CopyStats(preset);

        lifePercentage = (preset as PlayerSkill_LifeDrain).lifePercentage;
        attackCount = (preset as PlayerSkill_LifeDrain).attackCount;
    }

    public override bool CanUseSkill()
    {
        if (IsSkillBlocked())
            return false;

        if (isActivated)
            return false;

        // The player's current mana and attack must both cover the skill's costs.
        if (useMana > playerLogic.PlayerStats.StatsMana)
            return false;

        if (useAttack > playerLogic.PlayerStats.StatsAttack)
            return false;

        if (result != 0)
            return false;

        return true;
    }

    public override void UseSkill()
    {
        // A second activation is ignored while charges from the first remain.
        if (isActivated)
            return;

        base.UseSkill();

        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

        attacksToUse = attackCount;

        if (gameLogic.IsOnlineGame())
        {
            gameLogic.networkGame.StartTurn();
            gameLogic.networkGame.AddAnimToSpawn(Vector3.zero, 0, "LD");
        }

        if (playerCell.lifeDrainEffect == null)
            MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.LifeDrain, playerCell);

        playerLogic.InvokeAfterTime(1f, delegate
        {
            result = 2;

            isSelected = false;

            gameLogic.State = GameLogic.STATE.ST_DONOTHING;

            result = 0;
        });

        MonoBehaviourSingleton<SndManager>.Instance.PlaySkillLifeDrain();

        isActivated = true;

        gameLogic.magicManager.UpdateSkillButtonsStates();

        skillButton.SkillClicked();
    }

    public override void OnAttackEnemy(EnemyBeh enemy, bool isClose)
    {
        base.OnAttackEnemy(enemy, isClose);

        if (attacksToUse <= 0)
            return;

        // Ranged attacks neither heal nor use up a charge.
        if (!isClose)
            return;

        attacksToUse--;

        var healAmount = GetHealAmount();
        playerLogic.AddHealth(healAmount);
        
        MonoBehaviourSingleton<TextManager>.Instance.PlaceText(healAmount, playerCell.transform.position, Color.green);

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.LifeDrain, enemy.transform.position);

        if (gameLogic.IsOnlineGame())
        {
            gameLogic.networkGame.AddAnimToSpawn(enemy.transform.position, 0, "LD_ATK");
        }

        // When the last charge is used, the visual effect is dropped and the button is reset so
        // the skill can be chosen again.
        if (attacksToUse <= 0)
        {
            skillButton.ShowInUseEffect(false);

            if (playerCell.lifeDrainEffect != null)
                playerCell.lifeDrainEffect.RemoveEffect();

            isActivated = false;
            skillButton.UpdateState(0);
        }
    }

    /// <summary>
    /// Heals lifePercentage of max health, capped at the health still missing. With MaxHealth 200,
    /// health 180 and 25 percent, the share is 50 but the cap gives 20. At full health it returns
    /// 0.
    /// </summary>
    public int GetHealAmount()
    {
        int healRemainingAmount = (int)playerLogic.PlayerStats.MaxHealth - (int)playerLogic.PlayerStats.StatsHealth;
        return Mathf.Min(healRemainingAmount, Mathf.RoundToInt(playerLogic.PlayerStats.MaxHealth * (lifePercentage / 100f)));
    }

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
