/*
 * Shows a buff's icon, title and text, and registers Close with the hardware button service while
 * open, so that button hides the popup and unregisters itself.
 */
using UnityEngine;

public class BuffPopup : MonoBehaviour
{
	public UI2DSprite icon;
	public UILabel labelTitle;
	public UILabel labelInfo;

	public void Open(Sprite iconSp, string titleStr, string infoStr)
	{
		icon.sprite2D = iconSp;
		icon.MakePixelPerfect();
		labelTitle.text = titleStr;
		labelInfo.text = infoStr;

		gameObject.SetActive(true);
		HardwareButtonService.AddListener(Close);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		HardwareButtonService.RemoveListener(Close);
	}
}
