// Stands in for NGUI's UILocalize: a scene label's text by its key in Localization, set when the label is enabled and
// again when the language changes (Localization.language sends OnLocalize).
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void OnEnable() { OnLocalize(); }

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && key != null) label.text = Localization.Get(key);
	}
}
