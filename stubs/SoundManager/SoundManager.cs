// Stand-in for Sound Manager Pro: no audio device; records what plays and what stops.
using System.Collections.Generic;
using UnityEngine;

public enum SoundDuckingSetting { DoNotDuck }

public delegate void SongCallBack();

public class SoundManager : MonoBehaviour
{
	// Looping sounds and the objects they play on.
	static List<KeyValuePair<GameObject, string>> loops = new List<KeyValuePair<GameObject, string>>();

	public static void PlaySFX(string clipName, bool looping = false, float delay = 0)
	{
		Engine.Record("Sound: play " + clipName + (looping ? " (loop)" : ""));
	}

	public static void PlaySFXLoop(GameObject gO, string clipName, bool tillDestroy = true, float volume = float.MaxValue, float pitch = float.MaxValue, float maxDuration = 0, SongCallBack runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0, float duckPitch = 1)
	{
		// The loop never ends by itself and runOnEndFunction never runs in this stub, whereas
		// Sound Manager Pro stops the loop after maxDuration and then calls it.
		loops.Add(new KeyValuePair<GameObject, string>(gO, clipName));
		Engine.Record("Sound: loop " + clipName);
	}

	public static void StopSFXObject(GameObject gO)
	{
		foreach (KeyValuePair<GameObject, string> l in loops.FindAll(l => l.Key == gO))
		{
			loops.Remove(l);
			Engine.Record("Sound: stop " + l.Value);
		}
	}

	public static void StopSFX()
	{
		loops.Clear();
		Engine.Record("Sound: stop SFX");
	}

	public static void StopMusic()
	{
		Engine.Record("Sound: stop music");
	}
}
