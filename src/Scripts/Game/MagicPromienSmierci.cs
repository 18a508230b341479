/*
 * A magic skill that, once selected with enough mana, waits for a board tap and then damages every
 * enemy and destroys every regular cell within size of the tapped position. OnSelect sets
 * GameLogic to ST_MAGIC_WORKING and registers this skill as currentMagicSkill. OnHitCell collects
 * targets through GetCellsInRange, applies the effects, spends mana and starts a one-second timer.
 * OnWorking counts the timer down on each call, then switches GameLogic to ST_BLOWING and
 * deselects. While isBlowing is true, OnDeselect re-selects instead, so the effect cannot be
 * cancelled partway.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicPromienSmierci : MagicSkill
{

    /// <summary>
    /// Its five damage values are copied into each HitInfo.
    /// </summary>
    public DamageInfo damageInfo;

    /// <summary>
    /// Seconds left before the blast finishes. While it is above 0, new taps are ignored.
    /// </summary>
    float timer = 0;
    bool isBlowing = false;

    /// <summary>
    /// Rebuilt on each hit. AddToProperList adds each enemy and each cell only once.
    /// </summary>
    List<EnemyBeh> enemiesToHit = new List<EnemyBeh>();
    List<Cell> cellsToBlow = new List<Cell>();

    /// <summary>
    /// The radius passed to GetCellsInRange around the tapped board position.
    /// </summary>
    public int size = 1;

    protected override void Start ()
    {
        base.Start();
    }

    public override void Init(SkillButton skillButton, GameItem gameItem)
    {
        base.Init(skillButton, gameItem);
        cellsToBlow.Clear();
        enemiesToHit.Clear();
        timer = 0;
        isBlowing = false;
    }

    public override void OnSelect()
    {
        if (gameLogic.State == GameLogic.STATE.ST_DONOTHING)
        {
            // Works only from the idle state. Without enough mana it unselects the item and plays
            // the error sound.
            if (HasMana())
            {
                SetWorking(true);
                gameLogic.currentMagicSkill = this;
                gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
                skillButton.ShowInUseEffect(true);
            }
            else
            {
                Debug.Log("Cant USe");
                OnDeselect();
                playerLogic.UnSelectInventoryItem(gameItem);
                MonoBehaviourSingleton<SndManager>.Instance.PlayError();
            }
        }
    }

    public override void OnDeselect()
    {
        if (isBlowing == false)
        {
            SetWorking(false);
            skillButton.ShowInUseEffect(false);
            playerLogic.UnSelectInventoryItem(gameItem);
            if (gameLogic.currentMagicSkill == this)
            {
                gameLogic.currentMagicSkill = null;
            }
            if (gameLogic.State == GameLogic.STATE.ST_MAGIC_WORKING)
            {
                gameLogic.State = GameLogic.STATE.ST_DONOTHING;
            }
        }
        else
        {
            playerLogic.SelectInventoryItem(gameItem);
            skillButton.ShowInUseEffect(true);
        }
    }

    /// <summary>
    /// Example: mana 1 with consumeMana 2 returns false.
    /// </summary>
    public bool HasMana()
    {
        return playerLogic.PlayerStats.StatsMana >= consumeMana;
    }

    public void ConsumeMana()
    {
        playerLogic.PlayerStats.StatsMana -= consumeMana;
        playerLogic.UpdateContainerPlayer();
    }

    /// <summary>
    /// An enemy cell contributes its enemyBeh, or else its ghost. Any other cell counts only when
    /// IsRegularType is true. Nulls are skipped.
    /// </summary>
    void AddToProperList(Cell c)
    {
        if (c != null)
        {
            if (c.Type == Cell.TYPE.T_ENEMY)
            {
                if (c.enemyBeh != null)
                {
                    if (enemiesToHit.Contains(c.enemyBeh) == false)
                    {
                        enemiesToHit.Add(c.enemyBeh);
                    }
                }
                else
                {
                    if (c.ghost != null)
                    {
                        if (enemiesToHit.Contains(c.ghost) == false)
                        {
                            enemiesToHit.Add(c.ghost);
                        }
                    }
                }
            }
            else
            {
                if (c.IsRegularType())
                {
                    if (cellsToBlow.Contains(c) == false)
                    {
                        cellsToBlow.Add(c);
                    }
                }
            }
        }
    }

    public override void OnHitCell(Cell hitCell)
    {
        if (timer > 0 || isBlowing)
        {
            return;
        }

        cellsToBlow.Clear();
        enemiesToHit.Clear();

        if (hitCell.Type == Cell.TYPE.T_ENEMY || hitCell.IsRegularType())
        {
            timer = 1;

            // The blast centre is the mouse position on the board, not hitCell's coordinates. z is
            // set to 0 so the point lies on the board plane.
            Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mouseWorldPos.z = 0;

            Vector2 mouseCell = Helpers.WorldToBoardPos(mouseWorldPos);

            // The callback only collects cells. It returns false every time.
            gameLogic.GetCellsInRange(
                (int)mouseCell.x,
                (int)mouseCell.y,
                size, new System.Func<Cell, bool>(
                (c) =>
                {
                    AddToProperList(c);
                    return false;
                }));

            foreach (Cell c in cellsToBlow)
            {
                Debug.Log(c);
                gameLogic.destroyCell(c);
            }

            foreach (EnemyBeh enemy in enemiesToHit)
            {
                HitInfo hitInfo = new HitInfo();
                hitInfo.SetDamage(damageInfo.damage, damageInfo.fireDmg, damageInfo.poisonDmg, damageInfo.iceDmg, damageInfo.lightingDmg);
                hitInfo.itemId = 30001;
                enemy.DoHurt(hitInfo, true);
                // Every enemy that is hit also reacts to the player.
                enemy.SpotPlayerAction(true);
            }


            // Mana is spent and the particle played only when at least one target was found.
            if (cellsToBlow.Count > 0 || enemiesToHit.Count > 0)
            {
                timer = 1;
                isBlowing = true;
                SetWorking(true);
                ConsumeMana();
                MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Fireball1, mouseWorldPos);
            }
            else
            {
                // Nothing in range: the skill cancels and GameLogic returns to idle.
                timer = 0;
                isBlowing = false;
                SetWorking(false);
                Debug.Log("Nothing to destroy: " + hitCell);
                OnDeselect();
                gameLogic.State = GameLogic.STATE.ST_DONOTHING;
            }
        }
        else
        {
            // A tap on an unsuitable cell leaves the skill selected, so the player can tap again.
            timer = 0;
            isBlowing = false;
            Debug.Log("Wrong Cell Hit: " + hitCell);
        }
    }

    /// <summary>
    /// Returns true while the skill is selected or the timer is running. It returns false once,
    /// after the timer expires, having switched to ST_BLOWING. Example: a timer of 1 at 60 fps
    /// lasts about 60 calls.
    /// </summary>
    public override bool OnWorking()
    {
        if (isBlowing)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                gameLogic.State = GameLogic.STATE.ST_BLOWING;
                // Cleared before OnDeselect, so that call takes the real deselect path instead of
                // re-selecting.
                isBlowing = false;
                OnDeselect();
                return false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// Resets the local state without touching GameLogic or the button.
    /// </summary>
    public override void Clear()
    {
        SetWorking(false);
        cellsToBlow.Clear();
        enemiesToHit.Clear();
        timer = 0;
        isBlowing = false;
    }
}
