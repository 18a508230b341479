// Stands in for Unity's engine API: built-in components as plain state holders (renderers, audio, animator,
// particles, text mesh) and the orthographic Camera. No rendering, no audio output.
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get => mat; set => mat = value; }
		public Material material { get => mat ??= new Material { name = "Default-Material" }; set => mat = value; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time { get; set; } = 5f; }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) => System.Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public Color startColor { get; set; } = Color.white;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Stop(bool withChildren) { foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.isPlaying = false; }
		public void Clear(bool withChildren) { }
	}

	/// Playing state only: isPlaying is true from Play until Stop or Pause, or until the clip's length (at its pitch, in
	/// unscaled time) has passed, unless it loops; a source without a clip plays until stopped.
	public class AudioSource : Behaviour
	{
		bool playing;
		double startedAt, pausedAfter;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying => playing && (clip == null || loop || Time.unscaledD - startedAt < clip.length / Mathf.Abs(pitch));
		public void Play() { playing = true; startedAt = Time.unscaledD; }
		public void Stop() => playing = false;
		public void Pause() { pausedAfter = Time.unscaledD - startedAt; playing = false; }
		public void UnPause() { playing = clip != null; startedAt = Time.unscaledD - pausedAfter; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal float normalized;
		public bool IsName(string name) => state == name || (state != null && state.EndsWith("." + name));
		public float normalizedTime => normalized;
	}

	/// Remembers the state last played; each state lasts 1 second of game time (normalizedTime = seconds since Play).
	public class Animator : Behaviour
	{
		string state;
		int stateHash;
		double startTime;
		public void Play(int stateNameHash) => Play(stateNameHash, -1);
		public void Play(int stateNameHash, int layer) { state = null; stateHash = stateNameHash; startTime = Time.timeD; }
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateHash = StringToHash(stateName); startTime = Time.timeD - normalizedTime; }
		public void StopPlayback() { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			new AnimatorStateInfo { state = state, normalized = (float)(Time.timeD - startTime) };
		static int StringToHash(string name) => name == null ? 0 : name.Aggregate(17, (h, c) => h * 31 + c);
	}

	/// Orthographic: the camera's position is the world point at the screen's centre; orthographicSize is half the
	/// view's height in world units; the screen is Screen.width x Screen.height pixels (origin bottom-left).
	public class Camera : Behaviour
	{
		float? aspectField;
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float aspect { get => aspectField ?? (float)Screen.width / Screen.height; set => aspectField = value; }

		/// The enabled camera of an active object tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				var cams = Engine.Components<Camera>().Where(c => c.enabled).ToList();
				return cams.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? cams.FirstOrDefault();
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var c = transform.position;
			return new Vector3((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2f * orthographicSize) + 0.5f, w.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		/// A ray from the screen point on the camera's plane, looking along +z.
		public Ray ScreenPointToRay(Vector3 pos) => new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), Vector3.forward);
	}
}
