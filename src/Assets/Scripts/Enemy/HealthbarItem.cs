/*
 * Fills one bar's slider and labels from an enemy; without an enemy, or with zero max health, the
 * slider shows empty.
 */
using UnityEngine;

public class HealthbarItem : MonoBehaviour
{
	public UISlider slider;
	public UILabel labelName;
	public UILabel labelHealth;

	[HideInInspector]
	public EnemyBeh enemy;

	public void Init(EnemyBeh enemy)
	{
		this.enemy = enemy;
		if (labelName)
			labelName.text = Localization.Get("enemy_name_" + enemy.enemyPreset.id);
		SetHealth(enemy.live);
	}

	public void SetHealth(int health)
	{
		int maxHealth = enemy ? enemy.liveMax : 0;
		health = Mathf.Max(0, health);
		if (slider)
			slider.value = maxHealth > 0 ? Mathf.Clamp01((float)health / (float)maxHealth) : 0f;
		if (labelHealth)
			labelHealth.text = health + "/" + maxHealth;
	}
}
