// Stand-in for Spine (spine-csharp, spine-unity): animation state with its events, skeleton slots and bones.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public event EventDelegate Event;
		// Every animation carries these events at these times of its own (one second long); a looping one fires them
		// again on each cycle, as Spine does.
		static readonly string[] names = { "Effect_0", "Effect_1", "END" };
		static readonly float[] times = { 0.3f, 0.6f, 1f };
		internal string name = "";
		bool loop;
		float time;
		int next, play;

		internal void SetAnimation(string animation, bool loop)
		{
			name = animation;
			this.loop = loop;
			time = 0;
			next = 0;
			play++;
		}

		internal void Update(float delta)
		{
			if (name == "") return;
			time += delta;
			// A handler that changes the animation ends the old one's events.
			for (int p = play; p == play && next < times.Length && time >= times[next]; )
			{
				Spine.Event e = new Spine.Event(new EventData(names[next++]));
				if (Event != null) Event(this, 0, e);
				if (loop && p == play && next == times.Length)
				{
					time -= 1f;
					next = 0;
				}
			}
		}

		public override string ToString()
		{
			return name == "" ? "<none>" : name;
		}
	}

	public class EventData
	{
		public string Name { get; private set; }
		public EventData(string name) { Name = name; }
		public override string ToString() { return Name; }
	}

	public class Event
	{
		public EventData Data { get; private set; }
		public Event(EventData data) { Data = data; }
		public override string ToString() { return Data.Name; }
	}

	public class Slot
	{
		public float A = 1f;
	}

	// Bones sit at the skeleton's origin.
	public class Bone
	{
		public float WorldX, WorldY;
	}

	public class Skeleton
	{
		public List<Slot> Slots = new List<Slot> { new Slot() };
		Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

		public Bone FindBone(string boneName)
		{
			Bone b;
			if (!bones.TryGetValue(boneName, out b)) bones[boneName] = b = new Bone();
			return b;
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		public Skeleton skeleton { get; } = new Skeleton();
	}
}

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
	public string _animationName;
	public bool loop;
	public float timeScale = 1f;
	public Spine.AnimationState state { get; } = new Spine.AnimationState();

	public string AnimationName
	{
		get { return _animationName ?? ""; }
		set
		{
			if ((value ?? "") == AnimationName) return;
			_animationName = value;
			state.SetAnimation(AnimationName, loop);
		}
	}

	void Start()
	{
		if (AnimationName != state.name) state.SetAnimation(AnimationName, loop);
	}

	void Update()
	{
		state.Update(Time.deltaTime * timeScale);
	}
}
