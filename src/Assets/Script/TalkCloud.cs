/*
 * Shows a speech bubble containing either a random localized line from dialogsSO or a given text.
 * The close animation starts five seconds after the latest Open, and Close hides the bubble at
 * once.
 */
using System.Collections;
using UnityEngine;

public class TalkCloud : MonoBehaviour
{
	public GameObject frameDialog;
	public UILabel labelText;
	public CharacterDialogs dialogsSO;
	public DialogInfo curDialog;
	public Animator anim;
	// Use this for initialization
	void Start()
	{
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
		anim.Play("talk_bubble_open", 0, 0);
		PickRandomDialog();
		if (curDialog != null) {
			ShowDialog(curDialog);
		}

		// Stopping and starting by name restarts the five-second countdown on each Open. The
		// string form of StopCoroutine only stops coroutines started with the same string.
		StopCoroutine("Do_CloseAfterTime");
		StartCoroutine("Do_CloseAfterTime");
	}
	
	public void Open(string text)
	{
		gameObject.SetActive(true);
		anim.Play("talk_bubble_open", 0, 0);
		labelText.text = text;

		StopCoroutine("Do_CloseAfterTime");
		StartCoroutine("Do_CloseAfterTime");
	}
	
	public void Close()
	{
		StopCoroutine("Do_CloseAfterTime");
		gameObject.SetActive(false);
	}

	void PickRandomDialog()
	{
		// dialogs must not be empty; the int overload of Random.Range excludes its upper bound.
		curDialog = dialogsSO.dialogs[UnityEngine.Random.Range(0, dialogsSO.dialogs.Count)];
	}

	public void ShowDialog(DialogInfo dialog)
	{
		if (dialog != null && dialog.dialogElems.Count > 0) {
			labelText.text = Localization.Get(dialog.dialogElems[0].text);
		}
	}

	public void PlayCloseAnim()
	{
		anim.Play("talk_bubble_close", 0, 0);
	}


	IEnumerator Do_CloseAfterTime()
	{
		yield return new WaitForSeconds(5);
		// Only plays the close animation; this method does not deactivate the object.
		PlayCloseAnim();
	}
}
