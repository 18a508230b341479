/*
 * Casts an ice blast over the cells within range of the pointer: it destroys regular cells, strips
 * ice and stone layers and hurts enemies, then ends after two seconds. OnClickSelect arms or
 * cancels the skill through the shared result field. OnHitCell gathers targets with
 * GetCellsInRange and AddToProperList, applies them, and sets result to 2. A delayed callback then
 * resets result to 0 and sets ST_BLOWING. Online games also receive the turn start, each destroyed
 * cell and the animation through networkGame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]

public class PlayerSkill_IceDeathRay : PlayerSkillBase 
{  
    /// <summary>
    /// Range is handed to GetCellsInRange. Enemy damage comes from GetDamage, not from the damage
    /// field.
    /// </summary>
    public int damage = 10;
    public int range = 1;
    
    List<EnemyBeh> enemiesToHit = new List<EnemyBeh>();
    List<Cell> cellsToBlow = new List<Cell>();

    public override void Initialize(GameItem gameItem) {
        base.Initialize(gameItem);
        isOnCellHit = true;
    }

    public override void CopyStats(PlayerSkillBase preset){
        base.CopyStats(preset);
        // Expects preset to be a PlayerSkill_IceDeathRay, because both fields are read through
        // this cast.
        damage = (preset as PlayerSkill_IceDeathRay).damage;
        range = (preset as PlayerSkill_IceDeathRay).range;
    }

    public override bool CanUseSkill(){
       return base.CanUseSkill();
    }

    public override void UseSkill(){
        result = 1;
        gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
    }

    /// <summary>
    /// Half the player's max mana, truncated: MaxMana 30 gives 15, and MaxMana 31 also gives 15.
    /// </summary>
    public int GetDamage(){
        return (int) ((float) MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.MaxMana * 0.5f);
    }

     public override string GetStringDmg(){
        return GetDamage().ToString();
    }

    /// <summary>
    /// base.OnClickSelect is not called here. Result 2 (blast running) only refreshes the button,
    /// result 1 cancels, and otherwise the skill is armed if CanUseSkill allows.
    /// </summary>
    public override void OnClickSelect()
    {

        if (result == 2) {
            skillButton.UpdateState(0);
        }
        else if (result == 1) {
            result = 0;
            skillButton.ShowInUseEffect(false);
            gameLogic.State = GameLogic.STATE.ST_DONOTHING;
            isSelected = false;
            skillButton.UpdateState(0);
            if (playerCell.iceRayEffect)
            {       
                playerCell.iceRayEffect.RemoveEffect();
            }
        }
        else if (CanUseSkill()) {
            isSelected = true;
            skillButton.ShowInUseEffect(true);
            UseSkill();
            skillButton.UpdateState(0);
            // The ice ray effect is added only when absent, so arming again does not add a second
            // one.
            if (playerCell.iceRayEffect == null){
              MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.IceRay, playerCell, true);
            }
            DeselectOtherSpells();
        }
    }


    /// <summary>
    /// Besides the base deselect, removes the ice ray marker from the player's cell.
    /// </summary>
    public override void ForceDeselect(){
        base.ForceDeselect();
        if (playerCell.iceRayEffect)
        {       
            playerCell.iceRayEffect.RemoveEffect();
        }
    }

 public override void OnHitCell(Cell hitCell){

         if (hitCell == null){
            return;
        }

        base.OnHitCell(hitCell);
        // Only the armed state reacts. While result is 2, taps are ignored until the delayed
        // reset.
        if (result == 1){
            
            cellsToBlow.Clear();
            enemiesToHit.Clear();
            // Enemy or regular cells start the blast. Unlike the fire skill, a tapped torch does
            // not.
            if ((hitCell && hitCell.Type == Cell.TYPE.T_ENEMY) ||hitCell.IsRegularType()) {

               if (gameLogic.IsOnlineGame()){
                 gameLogic.networkGame.StartTurn();
               }
               // The blast centre is the pointer position in board coordinates, not hitCell.
               Vector3 playerPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
               playerPos.z = 0;
               Vector2 boardPos = Helpers.WorldToBoardPos(playerPos);

               
                // Each cell in range is sorted into the lists, and the button is refreshed once
                // per visited cell.
                gameLogic.GetCellsInRange(
                    (int) boardPos.x, 
                    (int) boardPos.y, 
                    range,
                    delegate(Cell c) {         
                      AddToProperList(c);
                      skillButton.UpdateState(0);
                      return false;
                    }); 
               
               bool canIBlowStuff = false;
              
               foreach (var item in cellsToBlow)
               {

                  bool shouldDestroyCell = true;
                  if(item.Type == Cell.TYPE.T_MANA){
                    // Mana cells caught in the blast award no points.
                    item.canAddPoints = false;
                  }
                  
                  // The ice and stone checks are independent, so a cell with both layers loses
                  // both and stays on the board.
                  if (item.freezeEffect){
                    gameLogic.RemoveFrozenPlace(item.X, item.Y);
                    gameLogic.AddQuestValue(QuestType.Q_RemoveEffect, (int)item.freezeEffect.effectType);
                    item.freezeEffect.RemoveEffect();
                    item.canAddPoints = true;
                    shouldDestroyCell = false;
                  }
                                   
                  if (item.stoneEffect != null){
                    item.stoneEffect.RemoveEffect();
                    shouldDestroyCell = false;
                  }
                  
                  // Only regular cells without ice or stone are destroyed. Other collected cells
                  // still count as hits below.
                  if (item.IsRegularType() && shouldDestroyCell){

                      if (gameLogic.IsOnlineGame()){
                         gameLogic.networkGame.AddCellToDestroy(new Vector2(item.X, item.Y));
                      }
                      gameLogic.destroyCell(item);
                  }
                  canIBlowStuff = true;
               }

               foreach (var item in enemiesToHit)
               {
                    HitInfo hit = new HitInfo();
                    // GetDamage goes in the third damage slot of SetDamage.
                    hit.SetDamage(0, 0, GetDamage());
                    hit.itemId = this.id;
                    hit.itemType = Item.TYPE.MAGIC;  
                    item.DoHurt(hit, true);
                    item.SpotPlayerAction(true);       
                  canIBlowStuff = true;
               }

               // If nothing was collected, result stays 1 and the skill stays armed for another
               // tap. Otherwise resources are consumed once for the whole cast.
               if (canIBlowStuff){
                  ConsumeResources();
                  result = 2;
                  MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.IceRay, playerPos);
                  // The skill holds state 2 for two seconds, then resets its selection and moves
                  // the game to ST_BLOWING.
                  playerLogic.InvokeAfterTime(2.0f, delegate() {
                        result = 0;
                        isSelected = false;
                        skillButton.ShowInUseEffect(false);
                        gameLogic.State = GameLogic.STATE.ST_BLOWING;
                      if (playerCell.iceRayEffect)
                      {       
                            playerCell.iceRayEffect.RemoveEffect();
                      }
                  });
                  MonoBehaviourSingleton<SndManager>.Instance.PlayCellIce();
                  if (gameLogic.IsOnlineGame()){
                      // The "IB" tag passes the ice animation to the network game.
                      gameLogic.networkGame.AddAnimToSpawn( playerPos, 0, "IB" , string.Empty);
                  }
               
               }
            }
            skillButton.UpdateState(0);
        }
    }

    /// <summary>
    /// Enemies are stored once each, by enemyBeh or else by ghost. Regular, stone-covered and chest
    /// cells go to cellsToBlow, and torches are not collected. Here stoneEffect is tested through
    /// Unity's object-to-bool check.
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
        }else if (c.IsRegularType() || c.stoneEffect || c.Type == Cell.TYPE.T_CHEST){
          if (!cellsToBlow.Contains(c)){
            cellsToBlow.Add(c);  
          }
        }
      }
    }
}
