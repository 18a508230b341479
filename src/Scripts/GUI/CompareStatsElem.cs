using UnityEngine;

/// <summary>
/// Difference of one stat against the equipped item: hidden when equal, green when better, red when worse.
/// </summary>
public class CompareStatsElem : MonoBehaviour
{
	public UILabel labelValue;
	public GameObject arrowUp;
	public GameObject arrowDown;
	public Color colorBetter = new Color(0.2f, 0.9f, 0.2f, 1f);
	public Color colorWorse = new Color(0.9f, 0.2f, 0.2f, 1f);

	/// <param name="lowerIsBetter">true for costs (attack/mana points to use an item)</param>
	public void SetStats(int difference, bool lowerIsBetter)
	{
		// A zero difference hides the label and both arrows and leaves the old text and colour
		// untouched.
		labelValue.gameObject.SetActive(difference != 0);
		arrowUp.SetActive(difference > 0);
		arrowDown.SetActive(difference < 0);
		if (difference == 0)
		{
			return;
		}

		// For costs a negative difference is the improvement. The label still shows the raw sign,
		// e.g. -2 mana appears as "-2" in green.
		bool better = lowerIsBetter ? difference < 0 : difference > 0;
		labelValue.text = (difference > 0 ? "+" : string.Empty) + difference.ToString();
		labelValue.color = better ? colorBetter : colorWorse;
	}
}
