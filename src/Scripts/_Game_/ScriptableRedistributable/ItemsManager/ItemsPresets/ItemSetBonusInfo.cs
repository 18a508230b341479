/*
 * Armor and damage bonus values paired with an item count.
 */
using UnityEngine;

[System.Serializable]
public class ItemSetBonusInfo {
    public int itemsCount;
    public float armor;
    public float damage;
}
