// Stands in for Unity's engine API: UnityEngine.Object (null semantics of destroyed objects, Destroy, Instantiate, Find*).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object x, Object y) => Dead(x) ? Dead(y) : !Dead(y) && ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => !Dead(exists);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// Destroyed at the end of the current frame (or the end of the first frame at least t seconds of game time later).
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) Engine.pendingDestroy.Add((obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else go.dontDestroyOnLoad = true;
		}

		/// Components (or GameObjects) of active GameObjects, enabled or not, in creation order; loaded ScriptableObjects.
		public static Object[] FindObjectsOfType(Type type)
		{
			IEnumerable<Object> found;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) found = Engine.scriptables.Where(s => !s.destroyed && type.IsInstanceOfType(s));
			else if (type == typeof(GameObject)) found = Engine.objects.Where(g => g.activeInHierarchy);
			else found = Engine.Components<Component>().Where(type.IsInstanceOfType);
			var list = found.ToList();
			var arr = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Object[])arr;
		}
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).FirstOrDefault() as T;

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

		// Fields of the engine's own bases are not copied (state is set up by the clone itself).
		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(GameObject) };

		static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				copy.name = so.name + "(Clone)";
				map[so] = copy;
				CopyFields(so, copy, map);
				Engine.scriptables.Add(copy);
				return copy;
			}
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var srcRoot = original as GameObject ?? ((Component)original).gameObject;
			var pairs = new List<(Component src, Component dst)>();
			bool outer = Engine.BeginDefer();
			GameObject root;
			try
			{
				root = CloneTree(srcRoot, parent, map, pairs);
				root.name = srcRoot.name + "(Clone)";
				foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
				if (place) { root.transform.position = position; root.transform.rotation = rotation; }
			}
			finally { Engine.EndDefer(outer); }
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.name);
			g.activeSelfField = src.activeSelf; g.tag = src.tag; g.layer = src.layer;
			map[src] = g; map[src.transform] = g.transform;
			var t = g.transform; var st = src.transform;
			t.SetParentRaw(parent);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (parent == null && st.parent != null) { t.localPosition = st.position; t.localRotation = st.rotation; t.localScale = st.lossyScale; }
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = g.AddComponentRaw(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
				map[c] = nc; pairs.Add((c, nc));
			}
			foreach (var child in st.children.ToList()) CloneTree(child.gameObject, t, map, pairs);
			return g;
		}

		internal static IEnumerable<FieldInfo> InstanceFields(Type t)
		{
			for (; t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in InstanceFields(src.GetType()))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1)) continue;
				var v = f.GetValue(src);
				// a private cache (dictionary, set, ...) is not serialized in Unity: the clone keeps its own initial value
				if (!IsSerialized(f) && v != null && !Copyable(v.GetType())) continue;
				// Unity copies only serialized fields. Here, non-serialized fields (private
				// without SerializeField, readonly or [NonSerialized]) are copied too when their
				// value is copyable, such as a value type, string, Object, array, list or
				// [Serializable] class. A public field of another reference type, such as a
				// Dictionary, comes back from CloneValue as the same instance, so the original and
				// the clone share it, while Unity leaves the clone its own initial value.
				f.SetValue(dst, CloneValue(v, map));
			}
		}

		static bool Copyable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
			|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || IsSerializableClass(t);

		/// A game's [Serializable] class (Unity serializes these by value; .NET's own [Serializable] types, such as Dictionary, it does not).
		internal static bool IsSerializableClass(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false)
			&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a && a.Rank == 1)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (var e in (IList)v) nl.Add(CloneValue(e, map));
				return nl;
			}
			if (IsSerializableClass(t))
			{
				object n;
				try { n = Activator.CreateInstance(t, true); } catch { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
				map[v] = n;
				// Every field of a [Serializable] class is copied here, including private ones
				// without SerializeField, while Unity copies only the fields it serializes and
				// leaves the rest at their initial values.
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, CloneValue(f.GetValue(v), map));
				return n;
			}
			return v;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			return Enable((ScriptableObject)Activator.CreateInstance(type, true));
		}

		/// A new asset joins the loaded ones and gets Awake and OnEnable.
		internal static ScriptableObject Enable(ScriptableObject so)
		{
			Engine.scriptables.Add(so);
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
			return so;
		}
	}
}
