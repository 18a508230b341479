using UnityEngine;

/// <summary>
///  Full-screen ad popup; while it is open the hardware back button is blocked
/// </summary>
public class EccAd : MonoBehaviour
{
	public static bool isOpen = false;

	public void Open()
	{
		isOpen = true;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		isOpen = false;
		gameObject.SetActive(false);
	}
}
