/*
 * Runs every delegate in onClick when NGUI sends OnClick, unless isEnabled is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnClickNGUI : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;

	void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}
