/*
 * Maps a set id to its name for GetItemSetInfo.
 */
using UnityEngine;

[System.Serializable]
public class ItemsSetInfo {
    public int setId;
    public string setName = "Set Name";
}
