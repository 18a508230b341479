/*
 * Keeps every live bar in a list under one UIGrid, and each bar is linked both ways with its
 * enemy; the grid is repositioned after each add or remove. Hiding toggles each bar's object,
 * while fading animates the alpha of the one shared panel. At most one fade coroutine runs at a
 * time, and none starts while the list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Boss health bars on the HUD: one bar per boss, hidden with the HUD and faded out while the board is dragged.
public class HealthbarManager : MonoBehaviourSingleton<HealthbarManager>
{
	public GameObject prefabHealthbar;
	public UIGrid grid;
	public UIPanel panel;
	public float fadeDuration = 0.25f;

	private List<HealthbarItem> healthbars = new List<HealthbarItem>();
	private Coroutine fadeRoutine;

	public void AddBossHealthBar(EnemyBeh enemy)
	{
		GameObject go = NGUITools.AddChild(grid.gameObject, prefabHealthbar);
		go.SetActive(true);
		HealthbarItem item = go.GetComponent<HealthbarItem>();
		item.Init(enemy);
		enemy.bossHealthbar = item;
		healthbars.Add(item);
		grid.Reposition();
	}

	public void RemoveHealthbar(HealthbarItem item)
	{
		healthbars.Remove(item);
		// Clears the enemy's link only while it still points at this bar.
		if (item.enemy && item.enemy.bossHealthbar == item)
			item.enemy.bossHealthbar = null;
		Destroy(item.gameObject);
		grid.Reposition();
	}

	public void ShowAll()
	{
		for (int i = 0; i < healthbars.Count; i++)
			healthbars[i].gameObject.SetActive(true);
		if (healthbars.Count > 0)
			grid.Reposition();
	}

	public void HideAll()
	{
		for (int i = 0; i < healthbars.Count; i++)
			healthbars[i].gameObject.SetActive(false);
	}

	public void FadeInAll()
	{
		Fade(1f);
	}

	public void FadeOutAll()
	{
		Fade(0f);
	}

	private void Fade(float to)
	{
		if (healthbars.Count == 0)
			return;
		if (fadeRoutine != null)
			StopCoroutine(fadeRoutine);
		fadeRoutine = StartCoroutine(Do_Fade(to));
	}

	private IEnumerator Do_Fade(float to)
	{
		float from = panel.alpha;
		// t advances by frame time divided by fadeDuration, so 0.25 at 60 frames a second takes
		// about 15 frames; the line after the loop snaps alpha to the exact target.
		for (float t = 0f; t < 1f; t += Time.deltaTime / fadeDuration)
		{
			panel.alpha = Mathf.Lerp(from, to, t);
			yield return null;
		}
		panel.alpha = to;
		fadeRoutine = null;
	}
}
