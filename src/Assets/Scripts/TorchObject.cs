/*
 * Torch visual: switches its optional fire child; without one nothing happens.
 */
using UnityEngine;

public class TorchObject : MonoBehaviour
{
	public GameObject fire;

	public void SetFire(bool on)
	{
		if (fire)
		{
			fire.SetActive(on);
		}
	}
}
