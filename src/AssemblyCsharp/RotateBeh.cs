/*
 * Spins its object about the local Z axis at Spd degrees per second.
 */
using UnityEngine;

public class RotateBeh : MonoBehaviour
{
    public float Spd = 160f;

	private void Update () {
        Vector3 euler = transform.localEulerAngles;            
        euler.z += Time.deltaTime*Spd;
        transform.localEulerAngles = euler;
    }

}
