// Stand-in for UnityEngine: Resources (prefab JSON, .anim clips, text assets under <program>/Resources) and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static Dictionary<string, WeakReference<Object>> unused = new Dictionary<string, WeakReference<Object>>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();
		static (string ext, Type type)[] kinds = { (".prefab", typeof(GameObject)), (".anim", typeof(AnimationClip)), (".txt", typeof(TextAsset)), (".csv", typeof(TextAsset)), (".json", typeof(TextAsset)) };

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		static Object Load(string path, Type want)
		{
			foreach (var (ext, type) in kinds)
			{
				if (!want.IsAssignableFrom(type)) continue;
				var key = path + ext;
				if (cache.TryGetValue(key, out var o)) return o;
				if (unused.TryGetValue(key, out var w) && w.TryGetTarget(out o)) return cache[key] = o;
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", key);
				if (!File.Exists(file)) continue;
				var text = File.ReadAllText(file);
				var name = Path.GetFileName(path);
				o = ext == ".prefab" ? Prefab(text, name, key) : ext == ".anim" ? AnimationClip.Parse(text) : new TextAsset { text = text };
				if (o.name == null) o.name = name;
				return cache[key] = o;
			}
			return null;
		}

		// Assets still referenced elsewhere stay the same objects when loaded again.
		public static void UnloadUnusedAssets()
		{
			// Unity returns an AsyncOperation from this call. Here it returns nothing and only
			// swaps the cache's strong references for weak ones, so an asset survives for as long
			// as anything else still holds it.
			foreach (var p in cache) unused[p.Key] = new WeakReference<Object>(p.Value);
			cache.Clear();
		}

		static GameObject Prefab(string json, string name, string file)
		{
			using var doc = JsonDocument.Parse(json);
			var sets = new List<(Component, JsonElement)>();
			Scene.loadingAsset = true;
			try
			{
				var root = Build(doc.RootElement, null, name, sets);
				foreach (var (c, e) in sets)
					foreach (var p in e.EnumerateObject())
						if (p.Name != "type") Set(c, p.Name, p.Value, root, file);
				return root;
			}
			finally { Scene.loadingAsset = false; }
		}

		static GameObject Build(JsonElement e, Transform parent, string name, List<(Component, JsonElement)> sets)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : name);
			go.transform.parent = parent;
			if (e.TryGetProperty("tag", out var v)) go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("active", out v)) go.active = v.GetBoolean();
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Value(v, typeof(Vector3), go);
			if (e.TryGetProperty("components", out v))
				foreach (var c in v.EnumerateArray())
				{
					var t = TypeNamed(c.GetProperty("type").GetString());
					sets.Add((t == typeof(Transform) ? go.transform : go.Attach((Component)Activator.CreateInstance(t, true)), c));
				}
			if (e.TryGetProperty("children", out v))
				foreach (var k in v.EnumerateArray()) Build(k, go.transform, "GameObject", sets);
			return go;
		}

		// A component type by simple name in any loaded assembly; one without namespace or in UnityEngine first.
		static Type TypeNamed(string name)
		{
			if (!types.TryGetValue(name, out var t))
			{
				// Loaded assemblies and what they reference (the scripts' assembly may not be loaded yet).
				var asms = AppDomain.CurrentDomain.GetAssemblies().ToList();
				for (int i = 0; i < asms.Count; i++)
					foreach (var r in asms[i].GetReferencedAssemblies())
						if (!r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft") && asms.All(x => x.GetName().Name != r.Name))
							try { asms.Add(Assembly.Load(r)); } catch (IOException) { }
				var all = asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(y => y != null); } })
					.Where(x => x.Name == name && typeof(Component).IsAssignableFrom(x)).ToList();
				types[name] = t = all.FirstOrDefault(x => x.Namespace == null || x.Namespace == "UnityEngine") ?? all.FirstOrDefault()
					?? throw new InvalidDataException($"Prefab component type '{name}' not found");
			}
			return t;
		}

		static void Set(Component c, string key, JsonElement v, GameObject root, string file)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = c.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(key, all);
				var p = t.GetProperty(key, all);
				if (f != null) f.SetValue(c, Value(v, f.FieldType, root));
				else if (p?.SetMethod != null) p.SetValue(c, Value(v, p.PropertyType, root));
				else continue;
				return;
			}
			// A JSON key that matches no field or property throws here, whereas Unity skips
			// unknown serialized data without complaint.
			throw new InvalidDataException($"{file}: {c.GetType().Name} has no field or property '{key}'");
		}

		static object Value(JsonElement v, Type t, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var path = v.GetString();
				var at = path == "" ? root.transform : root.transform.Find(path) ?? throw new InvalidDataException($"Prefab {root.name}: no object '{path}'");
				return t == typeof(GameObject) ? at.gameObject : at.gameObject.GetComponent(t) ?? throw new InvalidDataException($"Prefab {root.name}: '{path}' has no {t.Name}");
			}
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				foreach (var x in v.EnumerateArray()) l.Add(Value(x, et, root));
				if (!t.IsArray) return l;
				var a = Array.CreateInstance(et, l.Count);
				l.CopyTo(a, 0);
				return a;
			}
			if (t.IsEnum) return Enum.Parse(t, v.GetString());
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.GetBoolean();
			if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			var n = t.Namespace == "UnityEngine" && t.IsValueType ? v.EnumerateArray().Select(x => x.GetSingle()).ToArray() : null;
			if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
			if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
			if (t == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
			return v.Deserialize(t, new JsonSerializerOptions { IncludeFields = true });
		}
	}
}
