/*
 * Fits a background quad to an area of the level. It picks a sprite for the environment, scales
 * the quad and tiles its material to match, and places it at z 10. textureFromSprite copies a
 * sprite's own pixels into a separate texture when it doesn't fill its source texture's width.
 */
using UnityEngine;

public class TileSpriteTexture : MonoBehaviourSingleton<TileSpriteTexture>
{
	public bool update;
	public Material MatBg;
	public Sprite SprGrass;
	public Sprite SprRock;
	public Sprite SprIce;
	public Sprite SprLava;
	public Sprite SprDesert;

	private void Start()
	{

	}

	public void SetParams(Vector3 position, Vector3 size, Cell.ENVIROTYPE enviro, float scaleTex = 1f)
	{
		// Grass is also used for any environment not listed below.
		Sprite spr = SprGrass;

		if(enviro == Cell.ENVIROTYPE.E_GRASS)
		{
			spr = SprGrass;
		}else if(enviro == Cell.ENVIROTYPE.E_DESERT)
		{
			spr = SprDesert;	
		}else if(enviro == Cell.ENVIROTYPE.E_ICE)
		{
			spr = SprIce;	
		}else if(enviro == Cell.ENVIROTYPE.E_LAVA)
		{
			spr = SprLava;	
		}else if(enviro == Cell.ENVIROTYPE.E_ROCK)
		{
			spr = SprRock;	
		}

		transform.localScale = size;

		// Tiling follows the quad's size; for example, size (8,4) with scaleTex 2 repeats the
		// texture 4 by 2 times.
		MatBg.mainTextureScale = size / scaleTex;
		// When cropping is needed, a new texture is made on every call.
		MatBg.mainTexture = textureFromSprite(spr);

		transform.position = new Vector3(position.x, position.y, 10);
	}

	[ContextMenu("Refresh")]
	private void RefreshInEditor()
	{
	}

	/// <summary>
	/// Textures from sprite.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="sprite">Sprite.</param>
	public static Texture2D textureFromSprite(Sprite sprite)
	{
		// Only width is compared. GetPixels needs the source texture to be readable.
		if(sprite.rect.width != sprite.texture.width){
			Texture2D newText = new Texture2D((int)sprite.rect.width,(int)sprite.rect.height);
			Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x, 
			                                             (int)sprite.textureRect.y, 
			                                             (int)sprite.textureRect.width, 
			                                             (int)sprite.textureRect.height );
			newText.SetPixels(newColors);
			newText.Apply();
			return newText;
		} else
			return sprite.texture;
	}
}
