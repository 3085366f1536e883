// Stand-in for UnityEngine: the engine's own part (scene registry, frame loop, lifecycle calls by reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameStep = 0.02f;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly List<string> Records = new List<string>(), Errors = new List<string>();
		public static int ScreenWidth = Env("UNITY_SCREEN_WIDTH", 1280), ScreenHeight = Env("UNITY_SCREEN_HEIGHT", 720);
		public static string PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static string ApplicationIdentifier = Environment.GetEnvironmentVariable("UNITY_APPLICATION_IDENTIFIER") ?? "com.example.game";
		public static bool AdsReady = !new[] { "0", "false", "no" }.Contains(Environment.GetEnvironmentVariable("UNITY_ADS_READY")?.ToLowerInvariant());

		static int Env(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out var v) ? v : fallback;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException($"Scene '{name}' is not registered");
			foreach (var r in Scene.roots.ToArray())
				if (!r.gameObject.keep) Scene.DestroyNow(r.gameObject);
			Application.loadedLevelName = name;
			Scene.quiet++;
			try { build(); }
			finally { Scene.quiet--; }
			foreach (var r in Scene.roots.ToArray()) Scene.Refresh(r.gameObject, true);
			Scene.Flush();
		}

		public static void Step() => Scene.Step();

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / FrameStep); i > 0; i--) Scene.Step();
		}

		// Destroys everything, then sets every other stand-in type's statics back to their start (UnityEngine's first).
		public static void Reset(string persistentDataPath)
		{
			foreach (var r in Scene.roots.ToArray()) Scene.DestroyNow(r.gameObject);
			PersistentDataPath = persistentDataPath;
			ResetStatics(typeof(Engine).Assembly, typeof(Engine).Assembly.GetTypes().Where(t => t.Namespace == "UnityEngine" && t != typeof(Engine)).ToArray());
			Records.Clear();
			Errors.Clear();
		}

		// For tests: every static field of the assembly's types to its default (a field initialized to a default value
		// has no initializer code), then each type's static initializer again, the given types first.
		public static void ResetStatics(Assembly assembly, params Type[] first)
		{
			var types = first.Concat(assembly.GetTypes().Except(first)).Where(t => t != typeof(Engine) && !t.ContainsGenericParameters).ToArray();
			foreach (var t in types)
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			foreach (var t in types)
				if (t.TypeInitializer is ConstructorInfo init)
				{
					// TypeInitializer.Invoke does nothing once a type is initialized, so its code is called directly.
					var again = new DynamicMethod("", null, Type.EmptyTypes, t.Module, true);
					var il = again.GetILGenerator();
					il.Emit(OpCodes.Call, init);
					il.Emit(OpCodes.Ret);
					((Action)again.CreateDelegate(typeof(Action)))();
				}
		}

		public static void Record(string what) => Records.Add(what);

		public static void Seed(int seed) => Random.rng = new System.Random(seed);

		internal static void Fail(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			// The innermost frame, the innermost one with a source file if there is one (the script's rather than the library's).
			var fs = new StackTrace(e, true).GetFrames();
			var f = fs.FirstOrDefault(x => x.GetFileName() != null) ?? fs.FirstOrDefault();
			var m = f?.GetMethod();
			Errors.Add($"{e.GetType().Name}: {e.Message}");
			Console.WriteLine($"Exception: {Errors[^1]}" + (m == null ? "" : $"\n  at {m.DeclaringType?.Name}.{m.Name}{(f.GetFileName() == null ? "" : $" ({Path.GetFileName(f.GetFileName())}:{f.GetFileLineNumber()})")}"));
		}

		// What Unity logs as an error without an exception.
		internal static void Error(string message)
		{
			Errors.Add(message);
			Console.WriteLine("Error: " + message);
		}
	}

	// The lifecycle messages, by name.
	internal enum On { Awake, OnEnable, OnDisable, Start, Update, OnDestroy, OnTriggerEnter2D, OnTriggerStay2D, OnTriggerExit2D, OnCollisionEnter2D }

	// The scene's state; Engine.Reset gives it fresh values through its static initializer.
	internal static class Scene
	{
		internal static List<Transform> roots = new List<Transform>();
		internal static List<Object> doomed = new List<Object>();
		internal static List<Component> starts = new List<Component>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		// Every field has an initializer, so that Engine.Reset sets it back.
		internal static int quiet = 0;
		internal static bool loadingAsset = false, beforeEnd = false;
		internal static long frame = 0;
		internal static double now = 0;
		internal static string level = null;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public double due;
			public float rate;
		}

		// A method by name on the type or its bases, private ones too (fewest parameters first).
		internal static MethodInfo Method(Type t, string name)
		{
			if (!methods.TryGetValue((t, name), out var m))
			{
				for (var b = t; b != null && m == null; b = b.BaseType)
					m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				methods[(t, name)] = m;
			}
			return m;
		}

		internal static MethodInfo Hook(Component c, On i) => (c.hooks ??= Enum.GetNames<On>().Select(n => Method(c.GetType(), n)).ToArray())[(int)i];

		// Calls into script code: an exception is reported and the game goes on.
		internal static object Call(object target, MethodInfo m, object arg = null)
		{
			if (m == null) return null;
			try
			{
				var ps = m.GetParameters();
				return m.Invoke(target, ps.Length == 0 ? null : ps.Select((p, i) => i == 0 && p.ParameterType.IsInstanceOfType(arg) ? arg
					: p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
			}
			catch (Exception e)
			{
				Engine.Fail(e);
				return null;
			}
		}

		internal static void Call(Component c, On hook, object arg = null) => Call(c, Hook(c, hook), arg);

		// Brings each component in line with its object's state: Awake once when active, OnEnable/OnDisable on change.
		internal static void Refresh(GameObject go, bool deep)
		{
			if (quiet > 0 || go.asset || go.destroyed) return;
			foreach (var c in go.comps.ToArray())
			{
				if (c.destroyed) continue;
				if (go.activeInHierarchy && !c.awoken && (c.awoken = true)) Call(c, On.Awake);
				bool want = go.activeInHierarchy && go.comps.Contains(c) && (!(c is Behaviour b) || b.on);
				if (want == c.live) continue;
				c.live = want;
				Call(c, want ? On.OnEnable : On.OnDisable);
				if (want && !c.started && !c.queued && (c.queued = true)) starts.Add(c);
				if (!go.activeInHierarchy) Stop(c);
			}
			if (deep)
				foreach (var k in go.transform.kids.ToArray()) Refresh(k.gameObject, true);
		}

		internal static void Stop(Component owner) => coroutines.ForEach(co => co.done |= co.owner == owner);

		// OnDisable, then OnDestroy for what got Awake, then fake null.
		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			var all = new List<GameObject>();
			if (o is GameObject g) Walk(g.transform, all, false);
			all.ForEach(x => x.dying = true);
			var comps = all.SelectMany(x => x.comps).ToList();
			if (o is Component k && k.gameObject.comps.Remove(k)) comps.Add(k);
			foreach (var c in comps)
				if (c.live && !(c.live = false)) Call(c, On.OnDisable);
			foreach (var c in comps)
				if (c.awoken) Call(c, On.OnDestroy);
			foreach (var c in comps) Stop(c);
			foreach (var x in comps.Concat<Object>(all).Append(o)) x.destroyed = true;
			(o as GameObject)?.transform.Detach();
		}

		internal static void Flush()
		{
			for (; doomed.Count > 0; doomed.RemoveAt(0)) DestroyNow(doomed[0]);
		}

		static void Walk(Transform t, List<GameObject> into, bool activeOnly)
		{
			if (activeOnly && !t.gameObject.active) return;
			into.Add(t.gameObject);
			foreach (var k in t.kids) Walk(k, into, activeOnly);
		}

		// Scene objects in hierarchy order: roots in creation order, depth-first.
		internal static List<GameObject> Objects(bool activeOnly)
		{
			var l = new List<GameObject>();
			foreach (var r in roots) Walk(r, l, activeOnly);
			return l;
		}

		internal static IEnumerable<Component> Components(Type t) => Objects(true).SelectMany(g => g.comps).Where(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray();

		internal static void Step()
		{
			frame++;
			beforeEnd = true;
			Time.deltaTime = Engine.FrameStep * Time.timeScale;
			now += Time.deltaTime;
			var s = starts.ToArray();
			starts.Clear();
			foreach (var c in s)
			{
				c.queued = false;
				if (c.destroyed || !c.live || c.started) continue;
				c.started = true;
				if (Call(c, Hook(c, On.Start)) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			Physics.Step(Time.deltaTime);
			foreach (var c in Objects(true).SelectMany(g => g.comps).Where(c => c.started && Hook(c, On.Update) != null).ToArray())
				if (c.live && !c.destroyed) Call(c, On.Update);
			Invokes();
			foreach (var co in coroutines.ToArray())
				if (Running(co) && !(co.wait is WaitForEndOfFrame) && Ready(co)) Advance(co);
			beforeEnd = false;
			foreach (var co in coroutines.ToArray())
				if (Running(co) && co.wait is WaitForEndOfFrame && co.frame <= frame) Advance(co);
			coroutines.RemoveAll(co => co.done);
			Flush();
			var l = level;
			level = null;
			if (l != null)
			{
				try { Engine.LoadScene(l); }
				catch (Exception e) { Engine.Fail(e); }
			}
		}

		static void Invokes()
		{
			// Each runs once a frame at most; one made meanwhile waits for the next frame, as in Unity.
			var waiting = new HashSet<Invocation>(invokes);
			while (true)
			{
				Invocation next = null;
				foreach (var i in invokes)
					if (waiting.Contains(i) && i.due <= now + 1e-5 && (next == null || i.due < next.due)) next = i;
				if (next == null) return;
				waiting.Remove(next);
				if (next.rate > 0 && next.owner) next.due += next.rate;
				else invokes.Remove(next);
				if (!next.owner) continue;
				var m = Method(next.owner.GetType(), next.name);
				if (m == null) Engine.Error($"Trying to Invoke method: {next.owner.GetType().Name}.{next.name} couldn't be called.");
				else Call(next.owner, m);
			}
		}

		static bool Running(Coroutine co)
		{
			if (!co.done && !(co.owner && co.owner.gameObject.activeInHierarchy)) co.done = true;
			return !co.done;
		}

		static bool Ready(Coroutine co)
		{
			if (co.wait is WaitForSeconds) return frame > co.frame && now >= co.until - 1e-5;
			return frame > co.frame;
		}

		// Runs the routine to its next yield and notes what it waits for.
		internal static void Advance(Coroutine co)
		{
			bool more = false;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Engine.Fail(e); }
			if (!more)
			{
				co.done = true;
				return;
			}
			var y = co.routine.Current;
			co.wait = y;
			co.frame = frame + (y is WaitForEndOfFrame && !beforeEnd ? 1 : 0);
			if (y is WaitForSeconds w) co.until = now + w.seconds;
		}
	}
}
