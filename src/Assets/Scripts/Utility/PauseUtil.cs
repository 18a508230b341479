/*
 * Holds only a key set in the inspector, Z by default.
 */
using UnityEngine;

public class PauseUtil : MonoBehaviour
{
	public KeyCode key = KeyCode.Z;
}
