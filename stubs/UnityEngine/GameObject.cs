// Stands in for Unity's engine API: GameObject, Component, Behaviour (hierarchy, activation, component lookup).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool dontDestroyOnLoad;
		internal bool assetRoot; // a prefab (Engine.NewPrefab / MakePrefab): never active, kept across scene loads
		public Transform transform { get; }
		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag that is not defined in its
		/// tag list is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null ? !assetRoot : transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfField == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = AddComponentRaw(type);
			if (Engine.deferred == null && activeInHierarchy && c is MonoBehaviour) Engine.Wake(c);
			return c;
		}
		internal Component AddComponentRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.deferred?.Add(c);
			return c;
		}

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var c in transform.children.ToList())
				foreach (var g in c.gameObject.SelfAndDescendants(includeInactive)) yield return g;
		}
		internal IEnumerable<Component> Live => components.Where(c => !c.destroyed);

		public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.Live).OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.Live).OfType<T>().ToArray();
		public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
		public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.Live.OfType<T>());
			return list.ToArray();
		}

		/// Calls the named method on every MonoBehaviour of this object that has it (Unity's SendMessage); an inactive
		/// object gets nothing.
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			foreach (var c in Live.OfType<MonoBehaviour>().ToList()) Engine.Send(c, methodName, value);
		}

		/// An active object by name, or by a path "a/b/c" (a leading '/' means a root).
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split('/');
				foreach (var r in Engine.objects.Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]).ToList())
				{
					if (parts.Length == 1) return r;
					var t = r.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		/// <summary>
		/// A tag that matches no active object gives null here, whether the tag is defined or not,
		/// while Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;
		public override string name { get => gameObject?.name; set { if (gameObject != null) gameObject.name = value; } }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive) => gameObject.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (this is MonoBehaviour mb && mb.awoken && !destroyed && gameObject.activeInHierarchy)
					Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => enabledField && !destroyed && gameObject.activeInHierarchy;
	}
}
