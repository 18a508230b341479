using System.Collections;
using UnityEngine;

/// <summary>
/// Shown when the hero reaches a new level: the level and the points to spend. Closes itself after showTime.
/// </summary>
public class LevelUpPopup : MonoBehaviour
{
	public UILabel labelLevel;
	public UILabel labelPoints;
	public float showTime = 2.5f;

	void OnEnable()
	{
		PlayerStats stats = MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats;
		labelLevel.text = stats.Level.ToString();
		labelPoints.text = stats.PointsToSpend.ToString();

		MonoBehaviourSingleton<SndManager>.Instance.PlayLevelUp();

		StopCoroutine("Do_CloseAfterTime");
		StartCoroutine("Do_CloseAfterTime");
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		StopCoroutine("Do_CloseAfterTime");
		gameObject.SetActive(false);
	}

	IEnumerator Do_CloseAfterTime()
	{
		yield return new WaitForSeconds(showTime);
		Close();
	}
}
