/*
 * Implements a two-step recolouring spell: a click opens a colour picker panel, then a tap on the
 * board turns the tapped cell and its neighbours within range into the chosen regular type.
 * OnClickSelect opens the panel and puts the game in ST_MAGIC_WORKING. The picker buttons store
 * selectedColor. OnHitCell does the recolouring and resets the skill, while OnCloseBtn cancels it.
 * The shared field result moves through NOT_USED, ONE_TIME_USING and back, and every exit path
 * hides the panel and removes the stone effect on the player cell.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class PlayerSkill_ColorChange : PlayerSkillBase
{
  /// <summary>
  /// Picker panel taken from the MainGUI singleton, so it is shared. Its active state is also a
  /// gate: while it is shown, OnHitCell ignores board hits.
  /// </summary>
  [System.NonSerialized]
  public GameObject uiMagicChangeColor;

  /// <summary>
  /// T_INVALID means no colour has been picked yet. OnHitCell does nothing until one of the picker
  /// buttons replaces it, and every exit path sets it back.
  /// </summary>
  [System.NonSerialized]
  public Cell.TYPE selectedColor;

  /// <summary>
  /// Scratch list that is cleared and rebuilt on every accepted hit. AddToProperList keeps it free
  /// of duplicates.
  /// </summary>
  List<Cell> cellsToChange;

  /// <summary>
  /// Radius around the hit cell that is passed to GetCellsInRange. It is copied from the preset in
  /// CopyStats and is also sent in the online animation message.
  /// </summary>
  public int range = 1;
  /// <summary>
  /// Value of result while the skill is active, both with the picker open and while it waits for a
  /// board hit. CanUseSkill accepts it as well as NOT_USED.
  /// </summary>
  public const int ONE_TIME_USING = 1;

  public PlayerSkill_ColorChange()
  {
    selectedColor = Cell.TYPE.T_INVALID;
    cellsToChange = new List<Cell>();
  }

  public override void Initialize(GameItem gameItem)
  {   
    base.Initialize(gameItem);

    uiMagicChangeColor = MonoBehaviourSingleton<MainGUI>.Instance.uiMagicChangeColor;

    // These child paths must match the panel hierarchy. A missing child makes Find return null,
    // and the chained GetComponent then throws.
    UIButton attackButton = uiMagicChangeColor.transform.Find("grid/attack").GetComponent<UIButton>();
    UIButton moneyButton = uiMagicChangeColor.transform.Find("grid/money").GetComponent<UIButton>();
    UIButton healthButton = uiMagicChangeColor.transform.Find("grid/health").GetComponent<UIButton>();
    UIButton manaButton = uiMagicChangeColor.transform.Find("grid/mana").GetComponent<UIButton>();
    UIButton closeButton = uiMagicChangeColor.transform.Find("Close").GetComponent<UIButton>();

    // Each button's list is cleared before the handler is added, because the panel is shared.
    // Otherwise initialising again would stack handlers on it.
    attackButton.onClick.Clear();
    attackButton.onClick.Add(new EventDelegate(OnSelectAttack));
    moneyButton.onClick.Clear();
    moneyButton.onClick.Add(new EventDelegate(OnSelectMoney));
    healthButton.onClick.Clear();
    healthButton.onClick.Add(new EventDelegate(OnSelectHealth));
    manaButton.onClick.Clear();
    manaButton.onClick.Add(new EventDelegate(OnSelectMana));

    closeButton.onClick.Clear();
    closeButton.onClick.Add(new EventDelegate(OnCloseBtn));
    
    // Flag from the base class, set here before this skill is used. OnHitCell below handles the
    // board hit that follows a colour choice.
    isOnCellHit = true;
  }

  public override void CopyStats(PlayerSkillBase preset)
  {
    base.CopyStats(preset);
    // The preset must be a PlayerSkill_ColorChange. Any other type makes the as-cast yield null
    // and this line throw.
    range = (preset as PlayerSkill_ColorChange).range;
  }

  /// <summary>
  /// Each colour button follows the same pattern: store the colour, hide the panel and keep result
  /// at ONE_TIME_USING. Hiding the panel is what lets OnHitCell pass its activeSelf check.
  /// </summary>
  public  void OnSelectAttack()
  {
       selectedColor = Cell.TYPE.T_ATTACK;
       uiMagicChangeColor.SetActive(false);
       result = ONE_TIME_USING;
  }

  public void OnSelectMoney()
  {
    selectedColor = Cell.TYPE.T_MONEY;
    uiMagicChangeColor.SetActive(false);
    result = ONE_TIME_USING;
 }

public void OnSelectHealth()
{
    selectedColor = Cell.TYPE.T_HEALTH;
    uiMagicChangeColor.SetActive(false);
    result = ONE_TIME_USING;
 }

public  void OnSelectMana()
{
    selectedColor = Cell.TYPE.T_MANA;
    uiMagicChangeColor.SetActive(false);
    result = ONE_TIME_USING;
 }

/// <summary>
/// Cancels the spell without consuming resources. It undoes everything OnClickSelect set up and
/// returns the game to ST_DONOTHING.
/// </summary>
public  void OnCloseBtn()
{
  uiMagicChangeColor.SetActive(false);
  isSelected = false;
  skillButton.ShowInUseEffect(false);
  selectedColor =  Cell.TYPE.T_INVALID;
  gameLogic.State = GameLogic.STATE.ST_DONOTHING;

  result = NOT_USED;

  if (playerCell.philosopherStoneEffect != null)
    playerCell.philosopherStoneEffect.RemoveEffect();

  skillButton.UpdateState();
}

 
  /// <summary>
  /// Cost checks come first, so even an active skill reports false when mana or attack fall short.
  /// Apart from those checks, only result == CANT_USE blocks use.
  /// </summary>
  public override bool CanUseSkill()
  {
    if (IsSkillBlocked())
      return false;

    if (useMana > playerLogic.PlayerStats.StatsMana)
      return false;

    if (useAttack > playerLogic.PlayerStats.StatsAttack)
      return false;
      
    if (result == NOT_USED || result == ONE_TIME_USING)
      return true;
   
    return false;
  }

  public override void UseSkill()
  {
    base.UseSkill();
  }

  public override void OnClickSelect( )
  {
    // A CANT_USE skill only refreshes its button. No panel opens.
    if (result == CANT_USE)
    {
      skillButton.UpdateState();
      return;
    }

    // Clicking again while the skill is already active and affordable passes this check too, so
    // the panel simply reopens.
    if (CanUseSkill())
    {
      isSelected = true;
      skillButton.ShowInUseEffect(true);
      gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;

      uiMagicChangeColor.SetActive(true);

      result = ONE_TIME_USING;
       skillButton.UpdateState();

      // The effect is added only if the player cell has none, so repeated clicks do not stack
      // effects.
      if (playerCell.philosopherStoneEffect == null)
        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.PhilosopherStone, playerCell, true);

      DeselectOtherSpells();
    }
    else
    {
      // This branch is reached only when the skill is active but now fails a cost or block check.
      // The selection is then cancelled in the same way as OnCloseBtn.
      if (result == ONE_TIME_USING)
      {
        uiMagicChangeColor.SetActive(false);
        isSelected = false;
        skillButton.ShowInUseEffect(false);
        selectedColor =  Cell.TYPE.T_INVALID;
        gameLogic.State = GameLogic.STATE.ST_DONOTHING;

        result = NOT_USED;

       skillButton.UpdateState();
      }
    }

  }

  public override void ForceDeselect(  )
  {
    base.ForceDeselect();

    // Besides the base deselection, the shared panel must be hidden, or it would stay open for
    // another skill.
    uiMagicChangeColor.SetActive(false);
  }

 

  public override void OnHitCell(Cell hitCell)
  {
    // Hits are ignored unless the skill is active, the panel is closed and a colour has been
    // chosen.
    if (result != ONE_TIME_USING)
      return;

    if (uiMagicChangeColor.activeSelf || selectedColor == Cell.TYPE.T_INVALID)
      return;

    cellsToChange.Clear();

    if (hitCell != null)
    {
      // The hit cell is queued first, so it is recoloured before its neighbours.
      AddToProperList(hitCell);

      // The returned list is discarded. Cells are collected through the callback, which returns
      // false for every cell.
      gameLogic.GetCellsInRange(hitCell.X, hitCell.Y, range, new Func<Cell, bool>((c) => {
        AddToProperList(c);
        return false;
      }));

      if (cellsToChange.Count > 0)
      {
        // Resources are spent only when at least one cell will actually change. An empty list goes
        // to the else branch at no cost.
        ConsumeResources();

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Shuffle, hitCell.transform.position);
       
        DamageType damageType = DamageType.None;

        for (int i = 0; i < cellsToChange.Count; ++i)
        {
          int x = cellsToChange[i].X;
          int y = cellsToChange[i].Y;

          // The power effect is read before InitRegular so that the special can be put back on the
          // recoloured cell afterwards.
          CellEffectPower powerEffect = cellsToChange[i].powerEffect;
          cellsToChange[i].InitRegular( x, y, false, selectedColor);

          if (powerEffect)
          {
            // hitCell.Type is read at this point in the loop: health gives Poison, attack gives
            // Fire, mana gives Ice and money gives Lighting. damageType carries over between
            // iterations, and its last value is what goes online.
            if (hitCell.Type == Cell.TYPE.T_HEALTH)
              damageType = DamageType.Poison;
            else if (hitCell.Type == Cell.TYPE.T_ATTACK)
              damageType = DamageType.Fire;
            else if (hitCell.Type == Cell.TYPE.T_MANA)
              damageType = DamageType.Ice;
            else if (hitCell.Type == Cell.TYPE.T_MONEY)
              damageType = DamageType.Lighting;  
            cellsToChange[i].RemoveSpecialForce();
            cellsToChange[i].SetSpecial( powerEffect.specialType, damageType);
          }
        }

        if (gameLogic.IsOnlineGame())
        {
          gameLogic.networkGame.StartTurn();
          // The message packs three fields separated by carets. For example, with range 1 it is
          // the colour's enum value, then 1, then the damage type's enum value.
          gameLogic.networkGame.AddAnimToSpawn(hitCell.transform.position, 0, "PStone", ((int)selectedColor).ToString() + "^" + range.ToString() + "^" + ((int)damageType).ToString());
        }

        uiMagicChangeColor.SetActive(false);
        isSelected = false;
        skillButton.ShowInUseEffect(false);
        selectedColor =  Cell.TYPE.T_INVALID;
        result = NOT_USED;
        // ST_BLOWING hands control back to the game so it can resolve the changed board.
        gameLogic.State = GameLogic.STATE.ST_BLOWING;
        gameLogic.magicManager.UpdateSkillButtonsStates();
        MonoBehaviourSingleton<SndManager>.Instance.PlaySkillShuffle();

        if (playerCell.philosopherStoneEffect != null)
          playerCell.philosopherStoneEffect.RemoveEffect();
      }
      else
      {
        // Nothing in range qualified. The skill is cancelled with no cost, and the colour must be
        // picked again next time.
        Debug.Log("Nothing in range changed");
        gameLogic.State = GameLogic.STATE.ST_DONOTHING;

        uiMagicChangeColor.SetActive(false);
        isSelected = false;
        skillButton.ShowInUseEffect(false);
        selectedColor =  Cell.TYPE.T_INVALID;
        result = NOT_USED;

        if (playerCell.philosopherStoneEffect != null)
          playerCell.philosopherStoneEffect.RemoveEffect();
      }
    }
    else
    {
      Debug.Log("Wrong cell");
    }
  }

  /// <summary>
  /// A cell qualifies if it is a non-null regular cell whose type differs from selectedColor and
  /// that is not already queued. A cell with exactly one cell effect is taken only when it also has
  /// a special type. Cells with zero or two or more effects are taken without that check.
  /// </summary>
  void  AddToProperList(Cell c)
  {
    if (c != null && c.IsRegularType() && c.Type != selectedColor && !cellsToChange.Contains(c))
    {
      if (c.cellEffects.Count == 1)
      {
        if (c.GetSpecialType() != Cell.SPECIALTYPE.NONE)
          cellsToChange.Add (c);
      }
      else
        cellsToChange.Add (c);
    }
  }
}
