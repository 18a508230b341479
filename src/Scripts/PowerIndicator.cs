using UnityEngine;

/// <summary>
/// While a chain is long enough to create a special gem, shows that special's icon, tinted by its
/// damage type, above the chain's last regular gem.
/// </summary>
public class PowerIndicator : MonoBehaviourSingleton<PowerIndicator>
{
	public SpriteRenderer sprRen;
	public Sprite[] specialSprites = new Sprite[0];		// by Cell.SPECIALTYPE
	public Vector3 offset = new Vector3(0f, 0.5f, 0f);

	void Awake()
	{
		if (sprRen == null)
		{
			sprRen = gameObject.AddComponent<SpriteRenderer>();
		}
	}

	public void ShowPower(Cell.SPECIALTYPE specialType, DamageType damageType, Vector3 position)
	{
		transform.position = position + offset;
		sprRen.enabled = true;
		if ((int)specialType < specialSprites.Length)
		{
			sprRen.sprite = specialSprites[(int)specialType];
		}
		sprRen.color = GetDamageColor(damageType);
	}

	public void HidePower()
	{
		sprRen.enabled = false;
	}

	public static Color GetDamageColor(DamageType damageType)
	{
		switch (damageType)
		{
		case DamageType.Fire: return new Color(1f, 0.45f, 0.1f, 1f);
		case DamageType.Ice: return new Color(0.45f, 0.85f, 1f, 1f);
		case DamageType.Poison: return new Color(0.45f, 1f, 0.3f, 1f);
		case DamageType.Lighting: return new Color(1f, 0.95f, 0.35f, 1f);
		}
		return Color.white;
	}
}
