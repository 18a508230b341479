/*
 * Mark tints the sprite white when Visited and FogColor otherwise; Clear resets it to white; the
 * SpriteRenderer is cached on first use.
 */
using UnityEngine;

public class CellPreview : MonoBehaviour
{
	public Color FogColor = new Color(0.2f, 0.2f, 0.2f, 1f);

	[HideInInspector]
	public bool Visited;

	private SpriteRenderer spriteRen;

	public void Mark()
	{
		getRenderer().color = Visited ? Color.white : FogColor;
	}

	public void Clear()
	{
		getRenderer().color = Color.white;
	}

	private SpriteRenderer getRenderer()
	{
		if (spriteRen == null)
		{
			spriteRen = GetComponent<SpriteRenderer>();
		}
		return spriteRen;
	}
}
