// Stands in for NGUI's UIToggle: an on/off state running onChange (with UIToggle.current set); toggles of one group are exclusive.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public bool value
	{
		get => mValue;
		set
		{
			// Unlike NGUI, a grouped toggle can be set off directly.
			if (mValue == value) return;
			mValue = value;
			if (value && group != 0)
				foreach (UIToggle other in FindObjectsOfType(typeof(UIToggle)))
					if (other != this && other.group == group) other.value = false;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	/// The click message: a grouped toggle turns on, a free one flips.
	protected virtual void OnClick()
	{
		if (enabled) value = group != 0 || !value;
	}
}
