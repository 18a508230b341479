using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Over the enemy a chain ends on: the bonus damages the chain will add (one line per damage type).
/// </summary>
public class BonusDmgElem : MonoBehaviour
{
	public TextMesh[] labels = new TextMesh[0];

	public void Show(List<DamageTypeInfo> damages, Vector3 position, int enemySize)
	{
		gameObject.SetActive(true);
		float half = enemySize * Declarations.WIDTH_CELL * 0.5f;
		transform.position = position + new Vector3(half - Declarations.WIDTH_CELL * 0.5f, half, 0f);

		for (int i = 0; i < labels.Length; i++)
		{
			bool used = i < damages.Count;
			labels[i].gameObject.SetActive(used);
			if (used)
			{
				labels[i].text = "+" + damages[i].value.ToString();
				labels[i].color = PowerIndicator.GetDamageColor(damages[i].type);
			}
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
