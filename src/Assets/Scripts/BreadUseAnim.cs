using UnityEngine;

// GameLogic.breadUseAnim: the bread-use animation object on the Board; nothing in src drives it yet.
public class BreadUseAnim : MonoBehaviour
{
}
