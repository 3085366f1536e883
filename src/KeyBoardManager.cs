/*
 * Spawns keys at the right end and slides them left each frame toward the bar. Normal keys come at
 * an interval that starts at MonsterData.baseTime and eases toward modTime. Each negative kind
 * enabled for the stage has its own timer and regen time. Every live key is a child of this object
 * and is also listed in the static keyBoards, which GameManager.OnAttack reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyBoardManager : MonoBehaviour
{
	public enum AttackType
	{
		Normal,
		Critical,
		Skill
	}

	// One per flag of MonsterData.keyBoardEnableByStage, in the same order.
	public enum Type
	{
		Normal,
		NagativeBad,
		NagativeBoom,
		NagativeFast,
		NagativeShield,
		NagativeScrap,
		NagativeHole,
		NagativeFastShield,
		NagativeBoss1,
		NagativeBoss2,
		NagativeBoss3,
		NagativeBoss4,
		NagativeBoss5,
		NagativeBoss6,
		NagativeBoss7,
		NagativeFire
	}

	/// <summary>
	/// Read from the Left and Right children, which KeyBoardManager finds by these names.
	/// </summary>
	public static Vector3 leftPos, rightPos;
	public static List<GameObject> keyBoards = new List<GameObject>();
	/// <summary>
	/// When set, spawning and movement stop, as they do when touchEnable is off.
	/// </summary>
	public static bool stop = false;

	MonsterControl monster;
	string seenBaseTime;
	float interval, plainTimer;
	float[] timers = new float[16];

	void Awake()
	{
		leftPos = transform.Find("Left").position;
		rightPos = transform.Find("Right").position;
		keyBoards.Clear();
		stop = false;
	}

	void Update()
	{
		// A new monster is a new stage: the old keys go and the timers start over.
		if (GameManager.instance.monster != monster)
		{
			monster = GameManager.instance.monster;
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				KeyBoardControl key = transform.GetChild(i).GetComponent<KeyBoardControl>();
				if (key)
				{
					key.Disappear();
				}
			}
			plainTimer = 0;
			for (int i = 0; i < timers.Length; i++)
			{
				// Timers start 0.3 s apart per kind, so kinds enabled together do not all spawn on
				// one frame; kind 3 starts at -0.9 s.
				timers[i] = -0.3f * i;
			}
		}
		if (stop || !GameManager.touchEnable)
		{
			return;
		}

		float delta = Time.deltaTime;
		// The interval is reset only when the baseTime text changes, so the easing below carries
		// on within a stage.
		if (MonsterData.baseTime != seenBaseTime)
		{
			seenBaseTime = MonsterData.baseTime;
			interval = UserData.EncToDecFloat(seenBaseTime);
		}
		plainTimer += delta;
		if (plainTimer >= interval)
		{
			plainTimer = 0;
			Spawn(Type.Normal);
			// Each normal spawn moves the interval a tenth of the way to modTime: with base 2 and
			// mod 1 it goes 1.9, then 1.81.
			interval += (UserData.EncToDecFloat(MonsterData.modTime) - interval) * 0.1f;
		}

		List<bool> enable = MonsterData.keyBoardEnableByStage;
		for (int i = 1; i < enable.Count && i < timers.Length; i++)
		{
			float regen = RegenTime(i);
			// Index 0 (Normal) is skipped, and a kind with no regen time never spawns.
			if (enable[i] && regen > 0 && (timers[i] += delta) >= regen)
			{
				timers[i] = 0;
				Spawn((Type)i);
			}
		}

		// Every key moves by deltaTime × speed × slow; Fast kinds move twice as far.
		float step = delta * GameManager.speed * GameManager.slow;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform key = transform.GetChild(i);
			KeyBoardControl control = key.GetComponent<KeyBoardControl>();
			if (control)
			{
				key.position += new Vector3(-step * (control.type.ToString().Contains("Fast") ? 2f : 1f), 0, 0);
			}
		}
	}

	float RegenTime(int type)
	{
		// The seven boss kinds have no time of their own: NagativeBoss<n> uses the time of
		// the n-th negative kind (Boss1 the bad key's, ... Boss7 the fast shield's).
		if (type > 7 && type < 15)
		{
			type -= 7;
		}
		string[] times = { null, MonsterData.badRegenTime, MonsterData.boomRegenTime, MonsterData.fastRegenTime, MonsterData.shieldRegenTime, MonsterData.scrapRegenTime, MonsterData.holeRegenTime, MonsterData.fastshieldRegenTime, null, null, null, null, null, null, null, MonsterData.fireRegenTime };
		return times[type] == null ? 0 : UserData.EncToDecFloat(times[type]);
	}

	void Spawn(Type type)
	{
		// The prefab is loaded by the enum name and placed at the right end as a child.
		GameObject key = Instantiate(Resources.Load<GameObject>("KeyBoard/" + type));
		key.GetComponent<KeyBoardControl>().type = type;
		key.transform.parent = transform;
		key.transform.position = rightPos;
	}
}
