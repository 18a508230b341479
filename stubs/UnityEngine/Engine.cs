// Stands in for Unity's player loop: the engine driver that the start (host/) and tests call.
//
//   Engine.Reset()            destroy every object (no messages), clear coroutines, invokes, time, input,
//                             the active scene, Resources and PlayerPrefs caches; reseed Random (Random.DefaultSeed).
//                             sceneLoaded handlers and Resources.Register'ed assets go (register prefabs inside the
//                             scene builders); scene builders (SceneManager.RegisterSceneBuilder) stay.
//   Engine.Step()             one frame: time advances by FrameTime (x timeScale); pending Starts; FixedUpdate; Update;
//                             Invokes; coroutines (null, WaitForSeconds, nested, ...); LateUpdate; WaitForEndOfFrame
//                             coroutines; due Destroy()s; pending scene loads; the simulated input of the frame is cleared.
//   Engine.RunFrames(n), Engine.RunSeconds(s)   several frames (RunSeconds: ceil(s / FrameTime) frames).
//   Engine.Quit()             the application quits: OnApplicationQuit to every MonoBehaviour of the active objects.
//   Engine.FrameTime          seconds of game time per frame (default 1/30).
//   Engine.AllObjects, Engine.RootObjects(), Engine.Components<T>(includeInactive)   the live objects.
//   Engine.NewPrefab(name), Engine.MakePrefab(go)   prefabs for the start's builders (see NewPrefab; register them with
//                             Resources.Register(path, prefab) or set them into the fields that Instantiate them).
//   Engine.Exceptions         exceptions thrown by game code inside messages, invokes and coroutines (each is also
//                             logged through Debug.LogException and the frame goes on, as Unity does).
// Messages (Awake, OnEnable, Start, Update, ...) are found by name on MonoBehaviours, public or private, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
		internal static List<Component> deferred; // while not null, new components wait here for their Awake
		internal class InvokeEntry { public MonoBehaviour owner; public string method; public double at; }

		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool InFrame { get; private set; }
		public static float FrameTime { get; set; } = 1f / 30f;
		public static IReadOnlyList<GameObject> AllObjects => objects;
		/// Root objects of the scene and DontDestroyOnLoad ones (prefabs excluded).
		public static List<GameObject> RootObjects() => objects.Where(g => g.transform.parent == null && !g.assetRoot).ToList();
		/// A prefab: an object tree that is never active itself (no messages, not found by Find/FindObjectsOfType/raycasts,
		/// kept across scene loads), whose Instantiate'd clones are active objects that get Awake/OnEnable/Start.
		public static GameObject NewPrefab(string name) => MakePrefab(new GameObject(name));
		/// Turns an object tree into a prefab (see NewPrefab). An active object that already had its Awake gets OnDisable.
		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.SetParentRaw(null);
			bool was = go.activeInHierarchy;
			go.assetRoot = true;
			if (was) ActivationChanged(go, false);
			return go;
		}
		public static List<T> Components<T>(bool includeInactive = false) =>
			objects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Live).OfType<T>().ToList();

		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			foreach (var s in scriptables) s.destroyed = true;
			objects.Clear(); scriptables.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
			deferred = null; InFrame = false; Exceptions.Clear();
			Time.ResetClock(); Input.ClearSimulated(); SceneManagement.SceneManager.ResetState();
			Resources.ClearCache(); PlayerPrefs.ClearCache(); Random.InitState(Random.DefaultSeed);
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }
		public static void Quit() { foreach (var mb in Components<MonoBehaviour>()) Send(mb, "OnApplicationQuit"); }
		public static void RunSeconds(float s) => RunFrames((int)Math.Ceiling(s / FrameTime - 1e-4));

		public static void Step()
		{
			InFrame = true;
			try
			{
				Time.Advance();
				RunStarts();
				Broadcast("FixedUpdate");
				Broadcast("Update");
				RunInvokes();
				RunCoroutines(false);
				Broadcast("LateUpdate");
				RunCoroutines(true);
				foreach (var p in pendingDestroy.Where(p => Time.timeD + 1e-6 >= p.at).ToList()) { pendingDestroy.Remove(p); DestroyNow(p.obj); }
			}
			finally { InFrame = false; }
			SceneManagement.SceneManager.EndOfFrame();
			Input.EndFrame();
		}

		static void RunStarts()
		{
			foreach (var mb in Components<MonoBehaviour>())
				if (mb.awoken && !mb.started && mb.isActiveAndEnabled)
				{
					mb.started = true;
					if (Call(mb, "Start", null, out _) is IEnumerator e) StartCoroutine(mb, e, "Start");
				}
		}

		static void Broadcast(string message)
		{
			foreach (var mb in Components<MonoBehaviour>())
				if (mb.started && mb.isActiveAndEnabled) Send(mb, message);
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToList())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (Time.timeD + 1e-6 < inv.at) continue;
				invokes.Remove(inv);
				Send(inv.owner, inv.method);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, method = method, root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool ready;
				if (co.wait is Coroutine other) ready = other.done;
				else if (co.wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || co.lastFrame >= Time.frameCount) ready = false;
				else if (co.wait is WaitForSeconds) ready = Time.timeD + 1e-6 >= co.resumeAt;
				else if (co.wait is AsyncOperation op) ready = op.isDone;
				else ready = true; // null or anything else: next frame
				if (ready) Advance(co);
			}
			// a coroutine waiting on another that finished later in this pass goes on in this frame, as in Unity
			for (bool again = true; again;)
			{
				again = false;
				foreach (var co in coroutines.ToList())
					if (!co.done && co.wait is Coroutine w && w.done) { Advance(co); again = true; }
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			co.wait = null;
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Report(e); co.done = true; return; }
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if ((y is Coroutine c && (c.done || c == co)) || (y is AsyncOperation op && op.isDone)) continue;
				co.wait = y;
				if (y is WaitForSeconds w) co.resumeAt = Time.timeD + w.seconds;
				return;
			}
		}

		// ---- activation, Awake, destruction ----
		internal static bool BeginDefer() { if (deferred != null) return false; deferred = new List<Component>(); return true; }
		internal static void EndDefer(bool outer)
		{
			if (!outer) return;
			var list = deferred;
			deferred = null;
			foreach (var c in list)
				if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
		}

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.awoken) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject g, bool on)
		{
			foreach (var c in g.components.ToList())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (on)
				{
					if (mb.awoken) { if (mb.enabledField) Send(mb, "OnEnable"); }
					else if (deferred == null) Wake(mb);
					else if (!deferred.Contains(mb)) deferred.Add(mb);
				}
				else
				{
					if (mb.awoken && mb.enabledField) Send(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
			foreach (var child in g.transform.children.ToList())
				if (child.gameObject.activeSelfField && !child.destroyed) ActivationChanged(child.gameObject, on);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy) ActivationChanged(g, false);
				var all = g.SelfAndDescendants(true).ToList();
				foreach (var x in all)
					foreach (var c in x.components.OfType<MonoBehaviour>().ToList())
						if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
				foreach (var x in all) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; objects.Remove(x); }
				g.transform.SetParentRaw(null);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
					mb.StopAllCoroutines();
					if (mb.awoken) Send(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
			{
				if (o is ScriptableObject so) { Send(so, "OnDisable"); Send(so, "OnDestroy"); scriptables.Remove(so); }
				o.destroyed = true;
			}
		}

		// ---- calling messages by name ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		static MethodInfo Find(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
			{
				var cands = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition).ToList();
				// with a value, a method without parameters also answers (as SendMessage does); without one, only those
				m = cands.FirstOrDefault(x => x.GetParameters().Length == args) ?? cands.FirstOrDefault(x => x.GetParameters().Length == 0);
			}
			return methods[(type, name, args)] = m;
		}

		/// Calls a method by name with no argument or one (`arg`); returns its result.
		internal static object Call(object target, string name, object arg, out bool found)
		{
			var m = Find(target.GetType(), name, arg == null ? 0 : 1);
			found = m != null;
			if (m == null) return null;
			var ps = m.GetParameters();
			try { return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}
		internal static void Send(object target, string name, object arg = null) => Call(target, name, arg, out _);

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}
	}
}
