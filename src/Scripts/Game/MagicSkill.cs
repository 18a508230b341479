/*
 * An abstract base for magic skills driven by a SkillButton. Init must run before use: it caches
 * PlayerLogic and GameLogic, stores the button and item, activates the GameObject, takes the costs
 * from the item when there is one (otherwise keeping the inspector values) and writes them to the
 * button. The virtual hooks do nothing here, and OnWorking returns true.
 */
using UnityEngine;
using System;

public abstract class MagicSkill : MonoBehaviour
{
    public ItemMagic.MAGIC_TYPE magicType;

    [NonSerialized]
    public bool wasInit = false;

    public PlayerLogic playerLogic;
    public GameLogic gameLogic;

    [System.NonSerialized]
    public bool isActive = false;

    public GameItem gameItem;
    public ItemMagic itemMagic;
    public SkillButton skillButton;
    public int consumeAttack;
    public int consumeMana = 2;

    protected bool isWorking = false;

    protected virtual void Start()
    {
    }

    public virtual void Init(SkillButton skillButton, GameItem gameItem)
    {
        wasInit = true;
        playerLogic = GameObject.FindObjectOfType<PlayerLogic>();
        if (gameLogic == null)
        {
            gameLogic = GameObject.FindObjectOfType<GameLogic>();
        }
        this.skillButton = skillButton;
        this.gameItem = gameItem;
        this.gameObject.SetActive(true);
        if (gameItem)
        {
            consumeAttack = gameItem.GetUseAttackPoints();
            consumeMana = gameItem.GetUseManaPoints();
        }
        skillButton.SetResourcesField(consumeMana, consumeAttack);
    }

    public virtual void OnHitCell(Cell hitCell)
    {
    }

    public virtual bool IsWorking()
    {
        return isWorking;
    }

    public virtual void SetWorking(bool value)
    {
        isWorking = value;
    }

    public virtual void OnSelect()
    {
    }

    public virtual void OnDeselect()
    {
    }

    public virtual bool OnWorking()
    {
        return true;
    }

    public virtual void Clear()
    {
    }
}
