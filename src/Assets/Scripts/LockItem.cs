/*
 * Empty MonoBehaviour that declares only a public parameterless constructor.
 */
using UnityEngine;

public class LockItem : MonoBehaviour {

    public LockItem() { }

};
