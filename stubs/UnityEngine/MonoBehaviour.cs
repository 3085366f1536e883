// Stand-in for UnityEngine: MonoBehaviour (Invoke, coroutines) and the yield instructions.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Scene.invokes.Add(new Scene.Invocation { owner = this, name = methodName, due = Scene.now + time, rate = repeatRate });
		}

		public void CancelInvoke(string methodName) => Scene.invokes.RemoveAll(i => i.owner == this && i.name == methodName);


		// Runs the routine at once up to its first yield; it then goes on in the frame loop.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Engine.Error($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, routine = routine };
			Scene.coroutines.Add(co);
			Scene.Advance(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var m = Scene.Method(GetType(), methodName);
			if (m != null && Scene.Call(this, m) is IEnumerator e) return StartCoroutine(e);
			if (m == null) Engine.Error($"Coroutine '{methodName}' couldn't be started!");
			return null;
		}

		public void StopAllCoroutines() => Scene.Stop(this);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		/// <summary>
		/// Holds whatever the routine last yielded; a yielded Coroutine only waits one frame here,
		/// unlike Unity, which resumes the caller once that coroutine finishes.
		/// </summary>
		internal object wait;
		internal long frame;
		internal double until;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
