// Stand-in for UnityEngine: Object (fake null, Destroy, Instantiate, Find) and the clone of an object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		string n;
		internal bool destroyed;

		public string name
		{
			get => this is Component c ? c.gameObject.n : n;
			set { if (this is Component c) c.gameObject.n = value; else n = value; }
		}

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object x, Object y) => x || y ? ReferenceEquals(x, y) : true;
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object obj)
		{
			// A Transform or a prefab asset is silently ignored here, while Unity refuses to
			// destroy either and logs an error.
			if (obj && !(obj is Transform) && !(obj is GameObject g && g.asset)) Scene.doomed.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj) Scene.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Any object is marked to be kept here, child or root, whereas Unity honours this only
			// for root objects and logs a warning for the others.
			if (target) (target as GameObject ?? ((Component)target).gameObject).keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

		public static Object Instantiate(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return (Object)original.MemberwiseClone();
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component, Component)>();
			Scene.quiet++;
			GameObject copy;
			try
			{
				copy = CloneTree(src, null, map, pairs);
				copy.n = src.name + "(Clone)";
				copy.transform.localPosition = src.transform.position;
				foreach (var (a, b) in pairs) CopyFields(a, b, a.GetType(), map);
			}
			finally { Scene.quiet--; }
			Scene.Refresh(copy, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = go;
			if (parent != null) go.transform.parent = parent;
			foreach (var c in src.comps)
			{
				if (c.destroyed) continue;
				if (c is Transform t)
				{
					(go.transform.localPosition, go.transform.rotation, go.transform.localScale) = (t.localPosition, t.rotation, t.localScale);
					map[c] = go.transform;
					continue;
				}
				var d = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
				if (c is Behaviour b) ((Behaviour)d).on = b.on;
				pairs.Add((c, (Component)(map[c] = d)));
			}
			foreach (var k in src.transform.kids) CloneTree(k.gameObject, go.transform, map, pairs);
			return go;
		}

		static Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// What Unity serializes: public or [SerializeField] instance fields of serializable types.
		static FieldInfo[] Fields(Type t)
		{
			if (!fieldCache.TryGetValue(t, out var f))
			{
				var l = new List<FieldInfo>();
				for (var b = t; b != null && b != typeof(Object); b = b.BaseType)
					l.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => (x.IsPublic || x.IsDefined(typeof(SerializeField))) && !x.IsInitOnly && !x.IsDefined(typeof(NonSerializedAttribute)) && Kept(x.FieldType)));
				fieldCache[t] = f = l.ToArray();
			}
			return f;
		}

		static bool Kept(Type t)
		{
			if (t.IsArray) return Kept(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Kept(t.GetGenericArguments()[0]);
			// Fields whose type is a custom [Serializable] class or struct are left out, so a
			// clone keeps the values its constructor gave them, whereas Unity copies such fields.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine" && t.IsValueType;
		}

		static void CopyFields(object from, object to, Type t, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(t)) f.SetValue(to, Map(f.GetValue(from), f.FieldType, map));
		}

		static object Map(object v, Type t, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Map(a.GetValue(i), t.GetElementType(), map), i);
				return r;
			}
			if (v is IList l && t.IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var x in l) r.Add(Map(x, t.GetGenericArguments()[0], map));
				return r;
			}
			return v;
		}

		public static Object FindObjectOfType(Type type) => Scene.Components(type).FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object => Scene.Components(typeof(T)).Cast<T>().ToArray();
	}
}
