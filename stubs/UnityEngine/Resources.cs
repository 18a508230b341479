// Stands in for Unity's engine API: Resources.Load from a folder (default: src/Resources of the project).
//
//   Resources.Root                 the folder (settable); default: src/Resources of the first folder holding Game.csproj
//                                  found walking up from the current directory (or from the program's folder).
//   Resources.Register(path, obj)  makes Load(path) return obj (the start registers code-built prefabs this way).
//   Load(path) / Load<T>(path):
//     - a registered asset (for a Component type: its GameObject's component);
//     - X.csv / X.txt / X.bytes as TextAsset (when T is TextAsset or Object);
//     - X.json as a ScriptableObject of type T (untyped: the ScriptableObject type named like the file, or the file's
//       "$type"), filled by field name with Newtonsoft (public and [SerializeField] fields); a JSON string in a field
//       whose type is a UnityEngine.Object subclass is a Resources path loaded as that type;
//     - Sprite / AudioClip / Material / Texture asked by path: a blank placeholder named by the path (never null);
//     - anything else missing: null.
//   Loaded assets are cached by path, so the same asset object comes back each time (as in Unity).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		static string root;
		public static string Root { get => root ??= FindRoot(); set => root = value; }
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string FindRoot()
		{
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return Path.Combine(d.FullName, "src", "Resources");
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		public static void Register(string path, Object asset) => registered[path] = asset;
		internal static void ClearCache() { cache.Clear(); registered.Clear(); }

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type type)
		{
			if (registered.TryGetValue(path, out var reg) && reg)
			{
				if (type.IsInstanceOfType(reg)) return reg;
				if (typeof(Component).IsAssignableFrom(type) && reg is GameObject rg) return rg.GetComponent(type);
			}
			if (cache.TryGetValue(path, out var hit) && hit && type.IsInstanceOfType(hit)) return hit;
			var asset = LoadFile(path, type);
			if (asset != null) cache[path] = asset;
			return asset;
		}

		static readonly string[] textExts = { ".csv", ".txt", ".bytes", ".xml" };
		static string FileFor(string path, string ext) { var f = Path.Combine(Root, path + ext); return File.Exists(f) ? f : null; }

		static Object LoadFile(string path, Type type)
		{
			string leaf = path.Split('/').Last();
			if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (var ext in textExts)
					if (FileFor(path, ext) is string tf) return new TextAsset(File.ReadAllBytes(tf)) { name = leaf };
			if (Placeholder(type, path) is Object placeholder) return placeholder;
			var json = FileFor(path, ".json");
			if (json == null) return null;
			if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(json)) { name = leaf };
			var text = File.ReadAllText(json);
			var soType = type;
			if (!typeof(ScriptableObject).IsAssignableFrom(soType) || soType.IsAbstract)
			{
				var typeName = (string)Newtonsoft.Json.Linq.JObject.Parse(text)["$type"] ?? leaf;
				soType = FindType(typeName);
				if (soType == null || !typeof(ScriptableObject).IsAssignableFrom(soType) || !type.IsAssignableFrom(soType)) return null;
			}
			var so = (ScriptableObject)Activator.CreateInstance(soType, true);
			so.name = leaf;
			cache[path] = so; // assets that name each other resolve to this one
			JsonConvert.PopulateObject(text, so, Settings);
			return ScriptableObject.Enable(so);
		}

		/// A blank sprite, sound, material or texture of that name (art is not shipped); null for other types.
		internal static Object Placeholder(Type t, string name)
		{
			if (t == typeof(Sprite)) return Sprite.Blank(name);
			if (t == typeof(AudioClip)) return AudioClip.Blank(name);
			if (t == typeof(Material)) return new Material { name = name };
			if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(64, 64) { name = name };
			return null;
		}

		static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies()
			.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
			.FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t));

		/// The Newtonsoft settings used for ScriptableObject assets (Unity's field rules, asset references by path).
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			Converters = { new AssetConverter() },
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				var list = new List<MemberInfo>();
				for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(Object) && bt != typeof(ScriptableObject); bt = bt.BaseType)
					list.AddRange(bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		class AssetConverter : JsonConverter
		{
			public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
			public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
			{
				if (r.TokenType == JsonToken.Null) return null;
				if (r.TokenType == JsonToken.String)
				{
					var path = (string)r.Value;
					return path == "" ? null : Load(path, t);
				}
				if (r.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
				{
					var so = (ScriptableObject)Activator.CreateInstance(t, true);
					s.Populate(r, so);
					Engine.scriptables.Add(so);
					return so;
				}
				throw new JsonSerializationException("Cannot read " + t.Name + " from " + r.TokenType + " at " + r.Path);
			}
		}
	}
}
