using UnityEngine;

/// <summary>
/// Item set info in PopupItem: the set's name, its bonus and one point per set piece (filled when worn).
/// </summary>
public class FrameSets : MonoBehaviour
{
	public UILabel labelSetName;
	public UILabel labelBonus;
	public GameObject[] points = new GameObject[0];
	public GameObject[] pointsActive = new GameObject[0];

	public void SetPoints(int maxPoints, int activePoints)
	{
		// Counts beyond the array lengths are ignored. Active points come from a separate array
		// laid over the first points.
		for (int i = 0; i < points.Length; i++)
		{
			points[i].SetActive(i < maxPoints);
		}
		for (int i = 0; i < pointsActive.Length; i++)
		{
			pointsActive[i].SetActive(i < activePoints);
		}
	}

	public void SetLabels(string setName, string bonus)
	{
		labelSetName.text = setName;
		labelBonus.text = bonus;
	}
}
