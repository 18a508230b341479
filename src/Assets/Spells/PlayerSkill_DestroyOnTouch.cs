/*
 * Lets the player tap board cells one at a time to clear them while the skill is armed.
 * OnClickSelect moves the shared result field through its states: from 0 it arms the skill through
 * UseSkill (1), a click while armed cancels, and a click after at least one clear (2) ends the
 * skill and moves the game to ST_BLOWING. OnHitCell handles each tapped cell and consumes
 * resources for it. It closes the skill itself once HasResources reports that none are left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]

public class PlayerSkill_DestroyOnTouch : PlayerSkillBase 
{    
    /// <summary>
    /// Both lists are filled by AddToProperList and drained by the while loops in OnHitCell, so
    /// they are empty between taps.
    /// </summary>
    List<EnemyBeh> enemiesToHit = new List<EnemyBeh>();
    List<Cell> cellsToBlow = new List<Cell>();

    public override void Initialize(GameItem gameItem) {
        base.Initialize(gameItem);
        isOnCellHit = true;
    }

    public override void CopyStats(PlayerSkillBase preset){
        base.CopyStats(preset);
    }

    public override bool CanUseSkill(){
       return base.CanUseSkill();
    }

    /// <summary>
    /// Arms the skill. Result 1 is the state OnHitCell waits for, and ST_MAGIC_WORKING holds until
    /// the skill is cancelled or finished.
    /// </summary>
    public override void UseSkill(){
        result = 1;
        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
    }

    /// <summary>
    /// Result 2 means at least one cell was cleared, so the click finishes the skill and sets
    /// ST_BLOWING. Result 1 means armed but unused, so the click cancels to ST_DONOTHING. Otherwise
    /// the skill is armed only if CanUseSkill allows it.
    /// </summary>
    public override void OnClickSelect()
    {
        base.OnClickSelect();

        if (result == 2) {
            if (playerCell.telekinesisHeroEffect)
            {
                playerCell.telekinesisHeroEffect.RemoveEffect();
            }
            result = 0;
            isSelected = false;
            skillButton.ShowInUseEffect(false);
            gameLogic.State = GameLogic.STATE.ST_BLOWING;
            skillButton.UpdateState(0);
        }
        else if (result == 1) {
            result = 0;
            skillButton.ShowInUseEffect(false);
            gameLogic.State = GameLogic.STATE.ST_DONOTHING;
            isSelected = false;
            if (playerCell.telekinesisHeroEffect)
            {       
                playerCell.telekinesisHeroEffect.RemoveEffect();
            }
            skillButton.UpdateState(0);
        
        }
        else if (CanUseSkill()) {
            isSelected = true;
            // The telekinesis effect on the player's cell marks the armed state, and each exit
            // path removes it again.
            MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.TelekinesisHeroEffect, playerCell, true);
            skillButton.ShowInUseEffect(true);
            UseSkill();
            skillButton.UpdateState(0);
            DeselectOtherSpells();
        }
    }


 public override void OnHitCell(Cell hitCell){
        
        base.OnHitCell(hitCell);
         // Taps still work in state 2, so after the first clear the player can keep tapping until
         // resources run out or the button is clicked again.
         if (result == 1 || result == 2){
            cellsToBlow.Clear();
            enemiesToHit.Clear();
            // Enemy cells pass this check, but AddToProperList puts them in enemiesToHit, not
            // cellsToBlow. The tap therefore clears nothing and only plays the tap-block sound.
            if (hitCell && hitCell.Type == Cell.TYPE.T_ENEMY || hitCell.IsRegularType()) {
               Vector3 playerPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
               playerPos.z = 0;

               // Only the tapped cell is queued, so each tap handles at most one cell.
               AddToProperList(hitCell);

               bool canIBlowStuff = false;

               Cell c = null;
               // Cells are taken from the end of the list and removed after handling, so the list
               // is empty when the loop ends.
               while (cellsToBlow.Count > 0){
                c = cellsToBlow[cellsToBlow.Count - 1];
                if (c != null){
                  MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.TelekinesisBlow, c.transform.position);

                   // A frozen or stone-covered cell only loses that layer on this tap and stays on
                   // the board.
                   bool canRemoveCell = true;
                  if (c.freezeEffect){
                    gameLogic.RemoveFrozenPlace(c.X, c.Y);
                    gameLogic.AddQuestValue(QuestType.Q_RemoveEffect, (int)c.freezeEffect.effectType);
                    c.freezeEffect.RemoveEffect();
                    c.canAddPoints = true;
                    canRemoveCell = false;
                  }
                                   
                  if (c.stoneEffect != null){
                    c.stoneEffect.RemoveEffect();
                    canRemoveCell = false;
                  
                  }
                                    
                  if (canRemoveCell){
                    gameLogic.destroyCell(c);
                    MonoBehaviourSingleton<SndManager>.Instance.PlayTelekinesis();
                  }
                  // Resources are consumed for every handled cell, including cells that only lost
                  // ice or stone.
                  ConsumeResources();
                  canIBlowStuff = true;
                }
                 
                cellsToBlow.RemoveAt(cellsToBlow.Count - 1);
              }
                
              EnemyBeh enemy = null;
              while (enemiesToHit.Count > 0){
                enemy = enemiesToHit[enemiesToHit.Count - 1];
                Debug.Log("Hit enemy?");
                enemiesToHit.RemoveAt(enemiesToHit.Count - 1);
              }

              // Result 2 records that something was cleared, which sends later button clicks to
              // the finishing branch.
              if (canIBlowStuff){
                  result = 2;
                  skillButton.UpdateUseSkill();
              }else{
                MonoBehaviourSingleton<SndManager>.Instance.PlayTapBlockButton();
              }

              // If this tap spent the last resources, the skill closes itself the same way a
              // finishing click does and hands the game to ST_BLOWING.
              if (!HasResources() && result == 2){
                  result = 0;
                  isSelected = false;
                  skillButton.ShowInUseEffect(false);
                  gameLogic.State = GameLogic.STATE.ST_BLOWING;
                  if (playerCell.telekinesisHeroEffect)
                  {
                    playerCell.telekinesisHeroEffect.RemoveEffect();
                  }
              }
            }
            skillButton.UpdateState(0);
        }
    }

    /// <summary>
    /// Enemy cells add their enemyBeh, or their ghost when there is none, to enemiesToHit. Regular
    /// or stone-covered cells go to cellsToBlow. The Contains checks keep each entry once, and null
    /// or other cells are ignored.
    /// </summary>
    void AddToProperList(Cell c){
      if (c != null){
        if (c.Type == Cell.TYPE.T_ENEMY){
          if (c.enemyBeh != null){
            if (!enemiesToHit.Contains(c.enemyBeh)){
              enemiesToHit.Add(c.enemyBeh);
            }
          }else if (c.ghost != null){
            if (!enemiesToHit.Contains(c.ghost)){
              enemiesToHit.Add(c.ghost);
            }
          }
        }else if (c.IsRegularType() || c.stoneEffect != null){
          if (!cellsToBlow.Contains(c)){
            cellsToBlow.Add(c);  
          }
        }
      }
    }
}
