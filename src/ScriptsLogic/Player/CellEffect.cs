/*
 * Base behaviour for an effect attached to a board cell: Init attaches it under the cell and
 * records the cell's type, Remove notifies listeners and destroys it, and the other virtual hooks
 * do nothing unless a subclass overrides them.
 */
using UnityEngine;
using System;

public class CellEffect : MonoBehaviour
{
    public CellEffectType effectType;
    public Cell addedOnCell;
    public Cell.TYPE addedOnType;

    [NonSerialized]
    public bool startCheckNextTurn;

    public Action onRemove;

    protected bool dontDestroyOnRemove;

    public virtual void Init(Cell addOn)
    {
        addedOnType = addOn.Type;
        addedOnCell = addOn;

        // Attaches the effect under the cell and centres it there, so it moves with the cell.
        transform.parent = addOn.transform;
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);
    }

    public virtual void Remove()
    {
        if (onRemove != null)
        {
            onRemove();
        }

        // Subclasses set dontDestroyOnRemove to keep the object after removal.
        if (!dontDestroyOnRemove)
        {
            Destroy(gameObject);
        }
    }

    public virtual void PlaAddEffect() { }
    public virtual void PlayRemoveEffect() { }

    public virtual void Use() { }

    public virtual void SetValue(int value) { }

    public virtual void OnEndTurn() { }
}
