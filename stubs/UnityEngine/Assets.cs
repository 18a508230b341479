// Stands in for Unity's engine API: asset types (Sprite, Texture, AudioClip, Material, TextAsset) as blank placeholders.
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
				{
					int sx = x + i, sy = y + j;
					if (sx < width && sy < height) r[j * blockWidth + i] = pixels[sy * width + sx];
				}
			return r;
		}
		/// <summary>
		/// A colour array of the wrong length is silently ignored in this stub, whereas Unity
		/// reports an error.
		/// </summary>
		public void SetPixels(Color[] colors) { if (colors.Length == pixels.Length) pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Apply does nothing in this stub, whereas Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	/// A blank sprite: 64x64 pixels at 100 pixels per unit.
	public class Sprite : Object
	{
		public Texture2D texture { get; set; } = new Texture2D(64, 64);
		public Rect rect => new Rect(0, 0, texture.width, texture.height);
		public Rect textureRect => rect;
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width / 100f, texture.height / 100f, 0));
		public static Sprite Blank(string name) => new Sprite { name = name };
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
		public static AudioClip Blank(string name) => new AudioClip { name = name };
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; } = 2000;
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; text = Encoding.UTF8.GetString(bytes).TrimStart((char)0xFEFF); }
		public string text { get; }
		public byte[] bytes { get; }
		public override string ToString() => text;
	}
}
