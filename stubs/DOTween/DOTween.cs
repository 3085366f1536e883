// Stand-in for DOTween: linear tweens that run on the frame loop in scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, InQuad, OutQuad, InQuart, InOutQuart, InExpo, OutBounce }
	public enum LoopType { Yoyo }
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public class Tweener
	{
		internal object id;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenCallback onComplete;
		internal Action begin;
		internal Action<float> apply;
		internal bool killed;
		bool started;

		internal void Step(float dt)
		{
			if (!started)
			{
				if ((delay -= dt) > 0) return;
				dt = -delay;
				started = true;
			}
			elapsed += dt;
			int n = duration > 0 ? (int)(elapsed / duration) : Math.Max(loops, 1);
			bool end = loops > 0 && n >= loops, back = loopType == LoopType.Yoyo;
			float p = end ? (back && loops % 2 == 0 ? 0 : 1) : duration > 0 ? elapsed / duration - n : 1;
			if (!end && back && n % 2 == 1) p = 1 - p;
			try
			{
				// The start value is read when the tween begins, after its delay.
				if (begin != null) begin();
				begin = null;
				apply(p);
			}
			catch (Exception e)
			{
				// Safe mode: a failing getter or setter ends the tween, with the error logged.
				killed = true;
				Engine.Fail(e);
				return;
			}
			if (!end) return;
			killed = true;
			if (onComplete != null) onComplete();
		}
	}

	class DOTweenRunner : MonoBehaviour
	{
		internal List<Tweener> tweens = new List<Tweener>();

		void Update()
		{
			foreach (Tweener t in tweens.ToArray())
			{
				try { if (!t.killed) t.Step(Time.deltaTime); }
				catch (Exception e) { Engine.Fail(e); }
			}
			tweens.RemoveAll(t => t.killed);
		}
	}

	public static class DOTween
	{
		static DOTweenRunner runner;

		static List<Tweener> Tweens
		{
			get
			{
				if (!runner)
				{
					GameObject go = new GameObject("[DOTween]");
					UnityEngine.Object.DontDestroyOnLoad(go);
					runner = go.AddComponent<DOTweenRunner>();
				}
				return runner.tweens;
			}
		}

		static Tweener Add<T>(DOGetter<T> getter, DOSetter<T> setter, float duration, Func<T, float, T> at)
		{
			Tweener t = new Tweener { duration = duration };
			t.begin = () => { T a = getter(); t.apply = p => setter(at(a, p)); };
			Tweens.Add(t);
			return t;
		}

		static Vector3 Lerp(Vector3 a, Vector3 b, float p)
		{
			return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(getter, setter, duration, (a, p) => Lerp(a, endValue, p));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color b = endValue;
			return Add(getter, setter, duration, (a, p) => new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p));
		}

		public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
		{
			return Add(() => getter().euler, v => setter(Quaternion.Euler(v)), duration, (a, p) => Lerp(a, endValue, p));
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(getter, setter, duration, (a, p) => (int)Math.Round(a + (endValue - a) * p));
		}

		/// <summary>
		/// randomness is ignored in this stub: each offset is any point inside a sphere of radius
		/// strength, while DOTween limits each new shake direction by the randomness angle.
		/// </summary>
		public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool ignoreZAxis = true, bool fadeOut = true)
		{
			// A new random offset vibrato times a second, shrinking to nothing with fadeOut; the end restores the start.
			int shakes = Math.Max(1, (int)(vibrato * duration)), shake = -1;
			Vector3 offset = Vector3.zero;
			return Add(getter, setter, duration, (a, p) =>
			{
				if (p >= 1) return a;
				if ((int)(p * shakes) != shake)
				{
					shake = (int)(p * shakes);
					offset = UnityEngine.Random.insideUnitSphere * (strength * (fadeOut ? 1 - p : 1));
					if (ignoreZAxis) offset.z = 0;
				}
				return a + offset;
			});
		}

		/// <summary>
		/// complete is ignored in this stub: matching tweens stop where they are and their
		/// OnComplete never runs, whereas DOTween with complete true first sends them to their end
		/// values. Only ids given by SetId match here.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tweener t in Tweens.ToArray())
			{
				if (t.killed || !Equals(t.id, targetOrId)) continue;
				n++;
				t.killed = true;
			}
			return n;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tweener { return t; }	// accepted; motion stays linear
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tweener { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T SetId<T>(this T t, object id) where T : Tweener { t.id = id; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tweener { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tweener { t.onComplete = action; return t; }
	}

	public static class TweenExtensions
	{
		/// <summary>
		/// Does nothing: a tween in this stub runs from the moment it is created and cannot be
		/// paused, while DOTween's Play resumes a paused tween.
		/// </summary>
		public static T Play<T>(this T t) where T : Tweener { return t; }
	}
}
