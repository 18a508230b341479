/*
 * Destroys its own GameObject whenever OnAnimFinished is invoked.
 */
using UnityEngine;

public class UnlockMapAnim : MonoBehaviour
{
    public void OnAnimFinished()
    {
        Object.Destroy(gameObject);
    }
}
