// Stand-in for UnityEngine: AnimationClip (length and events from an .anim JSON) and Animation (plays clips, fires their events).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		internal float length;
		internal List<(float time, string function)> events = new List<(float, string)>();

		internal static AnimationClip Parse(string json)
		{
			using var doc = JsonDocument.Parse(json);
			var r = doc.RootElement;
			var clip = new AnimationClip { length = r.TryGetProperty("length", out var l) ? l.GetSingle() : 0 };
			if (r.TryGetProperty("events", out var es))
				clip.events = es.EnumerateArray().Select(e => (e.GetProperty("time").GetSingle(), e.GetProperty("function").GetString())).OrderBy(e => e.Item1).ToList();
			return clip;
		}
	}

	public class Animation : Behaviour
	{
		public string[] clips;
		Dictionary<string, AnimationClip> named;
		AnimationClip playing;
		float at;
		int next;

		void Awake() => Clips();

		// The clips listed by resource path, named by the path's last part.
		Dictionary<string, AnimationClip> Clips()
		{
			if (named == null)
			{
				named = new Dictionary<string, AnimationClip>();
				foreach (var p in clips ?? new string[0])
				{
					var c = Resources.Load<AnimationClip>(p);
					if (c == null) Engine.Error($"Animation clip '{p}' not found");
					else named[p.Substring(p.LastIndexOf('/') + 1)] = c;
				}
			}
			return named;
		}

		public void AddClip(AnimationClip clip, string newName) => Clips()[newName] = clip;

		public bool Play(string animation)
		{
			Clips().TryGetValue(animation, out playing);
			at = 0;
			next = 0;
			return playing != null;
		}

		// Advances in scaled time; each event due calls its method on every component of the object.
		void Update()
		{
			if (playing == null) return;
			var clip = playing;
			at += Time.deltaTime;
			while (playing == clip && next < clip.events.Count && clip.events[next].time <= at + 1e-5f)
			{
				var f = clip.events[next++].function;
				var receivers = gameObject.comps.Where(c => Scene.Method(c.GetType(), f) != null).ToArray();
				if (receivers.Length == 0) Engine.Error($"AnimationEvent '{f}' on animation has no receiver!");
				foreach (var c in receivers) Scene.Call(c, Scene.Method(c.GetType(), f));
			}
			if (playing == clip && at >= clip.length && next >= clip.events.Count) playing = null;
		}
	}
}
