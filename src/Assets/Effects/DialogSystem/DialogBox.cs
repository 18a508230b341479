using System;
using UnityEngine;

/// <summary>
/// Town dialog window: shows the elements of a DialogInfo one by one (localized); after the last
/// one it hides and calls the room's onHide.
/// </summary>
public class DialogBox : MonoBehaviour
{
	public UILabel labelText;

	private DialogInfo dialog;
	private int elemIndex;
	private Action onHide;

	public void Open(DialogInfo dialog, Action onHide)
	{
		this.dialog = dialog;
		this.onHide = onHide;
		elemIndex = 0;

		gameObject.SetActive(true);
		ShowElem();
	}

	void ShowElem()
	{
		labelText.text = Localization.Get(dialog.dialogElems[elemIndex].text);
	}

	public void OnNext()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		elemIndex++;
		if (elemIndex < dialog.dialogElems.Count)
		{
			ShowElem();
			return;
		}

		Action hidden = onHide;
		HideWindow();
		if (hidden != null)
		{
			hidden();
		}
	}

	public void HideWindow()
	{
		onHide = null;
		gameObject.SetActive(false);
	}
}
