/*
 * An empty MonoBehaviour with only an explicit parameterless constructor.
 */
using UnityEngine;

public class GameplaySummary : MonoBehaviour
{
    public GameplaySummary()
    {
    }
}
