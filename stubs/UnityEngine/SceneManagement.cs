// Stands in for Unity's engine API: UnityEngine.SceneManagement. Scenes are built in code by builders that the start
// registers; loading one:
//   1. destroys every root object not marked DontDestroyOnLoad (OnDisable/OnDestroy run);
//   2. runs the builder registered for the name (an unknown name logs an error and builds nothing); Awake is held back;
//   3. "deserialization fill": each serialized field (public or [SerializeField], not [NonSerialized]) of the new game
//      components that the builder left null gets a blank: a Component type -> a new child object carrying it (filled
//      the same way, two levels deep); a MonoBehaviourSingleton<T>/ASingleton<T> type -> its static Instance;
//      Sprite/AudioClip/Material/Texture -> a blank named by the field; a ScriptableObject type -> Resources.Load by
//      the type's name; GameObject -> a blank child object; arrays and List<T> -> empty; AnimationCurve -> linear 0..1;
//      a [Serializable] class -> a new instance (as Unity's serializer does); strings stay as they are;
//   4. Awake/OnEnable run on the new objects, sceneLoaded is raised; Start comes on the next frame.
// LoadScene during a frame loads at the end of that frame; outside a frame (the start's first load) at once.
// LoadSceneAsync: see AsyncOperation.
//   SceneManager.RegisterSceneBuilder(string name, Action build)   (re-registering a name replaces its builder)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> order = new List<string>();
		static Scene active = new Scene { name = "", buildIndex = -1 };
		static string pendingLoad;
		static readonly List<AsyncOperation> ops = new List<AsyncOperation>();

		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void RegisterSceneBuilder(string name, Action build)
		{
			builders[name] = build;
			if (!order.Contains(name)) order.Add(name);
		}
		internal static void ResetState() { active = new Scene { name = "", buildIndex = -1 }; pendingLoad = null; ops.Clear(); sceneLoaded = null; }

		public static Scene GetActiveScene() => active;

		public static void LoadScene(string sceneName)
		{
			if (Engine.InFrame) pendingLoad = sceneName;
			else Load(sceneName);
		}
		public static void LoadScene(int sceneBuildIndex) => LoadScene(order[sceneBuildIndex]);

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { sceneName = sceneName };
			ops.Add(op);
			return op;
		}

		internal static void EndOfFrame()
		{
			foreach (var op in ops.ToList())
			{
				if (op.progress < 0.9f) op.progress = 0.9f;
				else if (op.allowSceneActivation)
				{
					ops.Remove(op);
					Load(op.sceneName);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			if (pendingLoad != null) { var n = pendingLoad; pendingLoad = null; Load(n); }
		}

		static void Load(string name)
		{
			foreach (var g in Engine.RootObjects())
				if (!g.dontDestroyOnLoad) Engine.DestroyNow(g);
			Engine.pendingDestroy.RemoveAll(p => p.obj.destroyed);
			active = new Scene { name = name, buildIndex = order.IndexOf(name) };
			if (!builders.TryGetValue(name, out var build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings (no builder registered).");
				build = null;
			}
			bool outer = Engine.BeginDefer();
			try
			{
				build?.Invoke();
				var depth = new Dictionary<Component, int>();
				for (int i = 0; i < Engine.deferred.Count; i++)
				{
					var c = Engine.deferred[i];
					int d = depth.TryGetValue(c, out var dd) ? dd : 0;
					if (d < 2 && !c.destroyed) Fill(c, d, depth);
				}
			}
			catch (Exception e) { Engine.Report(e); }
			finally { Engine.EndDefer(outer); }
			foreach (var h in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
				try { ((Events.UnityAction<Scene, LoadSceneMode>)h)(active, LoadSceneMode.Single); } catch (Exception e) { Engine.Report(e); }
		}

		// ---- deserialization fill ----
		static bool IsGameType(Type t) => t.Assembly != typeof(Object).Assembly; // the stand-ins keep their own defaults

		static void Fill(Component c, int depth, Dictionary<Component, int> depths)
		{
			if (c is Transform || !IsGameType(c.GetType()) || !(c is MonoBehaviour)) return;
			foreach (var f in Object.InstanceFields(c.GetType()))
			{
				if (!Object.IsSerialized(f) || f.GetValue(c) != null) continue;
				var v = Blank(f.FieldType, f.Name, c, depth, depths);
				if (v != null) f.SetValue(c, v);
			}
		}

		static object Blank(Type t, string fieldName, Component owner, int depth, Dictionary<Component, int> depths)
		{
			if (t == typeof(string)) return null;
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(AnimationCurve)) return AnimationCurve.Linear(0, 0, 1, 1);
			if (Resources.Placeholder(t, fieldName) is Object placeholder) return placeholder;
			if (typeof(ScriptableObject).IsAssignableFrom(t)) return Resources.Load(t.Name, t);
			if (t == typeof(GameObject)) return Child(owner, fieldName).gameObject;
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (SingletonInstance(t) is PropertyInfo inst) return inst.GetValue(null);
				if (t.IsAbstract || t.IsInterface) return null;
				var child = Child(owner, fieldName);
				if (t == typeof(Transform)) return child;
				var comp = child.gameObject.AddComponent(t);
				depths[comp] = depth + 1;
				return comp;
			}
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsValueType) return null;
			if (Object.IsSerializableClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return null;
		}

		static Transform Child(Component owner, string name)
		{
			var g = new GameObject(name);
			g.transform.SetParentRaw(owner.transform);
			return g.transform;
		}

		static PropertyInfo SingletonInstance(Type t)
		{
			for (var b = t.BaseType; b != null; b = b.BaseType)
				if (b.IsGenericType && (b.GetGenericTypeDefinition().Name == "MonoBehaviourSingleton`1" || b.GetGenericTypeDefinition().Name == "ASingleton`1"))
					return b.GetGenericArguments()[0] == t ? b.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static) : null;
			return null;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
