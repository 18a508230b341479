/*
 * ScriptableObject asset, creatable from the Create menu, holding a list of DialogInfo entries.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class CharacterDialogs : ScriptableObject
{
    public List<DialogInfo> dialogs = new List<DialogInfo>();
}
