// Stand-in for UnityEngine: GameObject, Component, Behaviour and Transform (the object hierarchy).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, keep, dying, asset;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			asset = Scene.loadingAsset;
			transform = (Transform)Attach(new Transform());
			if (!asset) Scene.roots.Add(transform);
		}

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			comps.Add(c);
			return c;
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && !dying && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Scene.Refresh(this, true);
		}

		public bool CompareTag(string tag) => this.tag == tag;

		internal Component GetComponent(Type t) => comps.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		// Only active objects are searched, as in Unity.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			var c = GetComponent(typeof(T));
			if (c != null) return (T)(object)c;
			foreach (var k in transform.kids)
			{
				var r = k.gameObject.active ? k.gameObject.GetComponentInChildren<T>() : default;
				if (r != null) return r;
			}
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			var c = Attach((Component)Activator.CreateInstance(componentType, true));
			Scene.Refresh(this, false);
			return c;
		}

		/// <summary>
		/// A name containing '/' is compared as a whole name in this stub, whereas Unity's
		/// GameObject.Find treats it as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Scene.Objects(true).FirstOrDefault(g => g.name == name);

		/// <summary>
		/// An undefined tag gives an empty array in this stub, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.Objects(true).Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		internal bool awoken, live, started, queued;
		internal System.Reflection.MethodInfo[] hooks;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				Scene.Refresh(gameObject, false);
			}
		}
	}

	public class Transform : Component
	{
		internal List<Transform> kids = new List<Transform>();
		Transform up;
		Vector3 local, scale = Vector3.one;
		Quaternion rot;

		internal Transform() { }

		// World position = parent's world position + local position (rotation and scale do not compose).
		public Vector3 position
		{
			get => up == null ? local : up.position + local;
			set => local = up == null ? value : value - up.position;
		}

		public Vector3 localPosition { get => local; set => local = value; }
		public Vector3 localScale { get => scale; set => scale = value; }
		public Quaternion rotation { get => rot; set => rot = value; }
		public int childCount => kids.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub,
		/// whereas Unity throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) => kids[index];

		public Transform parent
		{
			get => up;
			set
			{
				if (ReferenceEquals(up, value)) return;
				var world = position;
				(up?.kids ?? (gameObject.asset ? null : Scene.roots))?.Remove(this);
				up = value;
				(up?.kids ?? (gameObject.asset ? null : Scene.roots))?.Add(this);
				position = world;
				Scene.Refresh(gameObject, true);
			}
		}

		internal void Detach()
		{
			(up?.kids ?? Scene.roots).Remove(this);
			up = null;
		}

		// Direct child by name; "A/B" goes down one level a part.
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
				if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
			return t;
		}

		public Transform FindChild(string name) => Find(name);

		// Moves along the object's own axes (its z rotation), as Space.Self does in 2D.
		public void Translate(float x, float y, float z)
		{
			double a = rot.euler.z * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
			local += new Vector3((float)(x * c - y * s), (float)(x * s + y * c), z);
		}
	}
}
