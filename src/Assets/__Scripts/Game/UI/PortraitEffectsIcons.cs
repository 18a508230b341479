/*
 * Shows or hides portrait status icons by type, toggling every entry of the given type. The grid
 * is repositioned only when some icon's visibility actually changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IconEffectElem
{
	public PortraitIconType type;

	public GameObject go;
}

public class PortraitEffectsIcons : MonoBehaviourSingleton<PortraitEffectsIcons>
{
	public UIGrid grid;

	public List<IconEffectElem> iconsEffectsElems = new List<IconEffectElem>();

	public void SetIcon(PortraitIconType type, bool visible)
	{
		bool changed = false;
		for (int i = 0; i < iconsEffectsElems.Count; i++)
		{
			IconEffectElem elem = iconsEffectsElems[i];
			if (elem.type == type && elem.go.activeSelf != visible)
			{
				changed = true;
				elem.go.SetActive(visible);
			}
		}
		if (changed)
		{
			grid.Reposition();
		}
	}
}
