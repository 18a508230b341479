// The scenes' root objects, built in code (the scenes themselves are not in src): only the objects, components
// and values the jobs need; the engine stand-in fills other serialized fields with blank placeholders.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	/// GameManager.cheatsEnabled in the Town scene (the start's --cheats).
	public static bool Cheats;

	public static void Register()
	{
		SceneManager.RegisterSceneBuilder("LoadingScene", BuildLoading);
		SceneManager.RegisterSceneBuilder("Town", BuildTown);
		SceneManager.RegisterSceneBuilder("Board", BuildBoard);
		SceneManager.RegisterSceneBuilder("Outro", BuildOutro);
		SceneManager.sceneLoaded -= ButtonColliders;
		SceneManager.sceneLoaded += ButtonColliders;
	}

	/// NGUI's buttons and toggles take touches through their colliders: each one of the scene (and of its prefabs) carries
	/// one, as the scene's do.
	static void ButtonColliders(Scene s, LoadSceneMode m)
	{
		foreach (var b in Engine.Components<UIButton>(true).Cast<Component>().Concat(Engine.Components<UIToggle>(true)).Concat(Engine.Components<OnClickNGUI>(true)))
			if (b.GetComponent<Collider>() == null) b.gameObject.AddComponent<BoxCollider>();
	}

	/// The sound manager: its SfxAnchor, and its music and ambience sources, which loop as the scenes' do.
	static void Sounds()
	{
		var go = new GameObject("SndManager");
		Child(go.transform, "SfxAnchor");
		var snd = go.AddComponent<SndManager>();
		foreach (var f in typeof(SndManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
		{
			var source = Child<AudioSource>(go.transform, f.Name);
			source.loop = true;
			f.SetValue(snd, source);
		}
	}

	static void BuildLoading()
	{
		new GameObject("LoadingSceneLogic").AddComponent<LoadingSceneLogic>();
	}
}

/// The board as the start's `drag` sees it: set by the Board scene builder.
public static class Board
{
	public static System.Func<(int x, int y), Vector2> CellToScreen;
}
