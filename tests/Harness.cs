using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One engine for the whole process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts each test on a fresh game: an empty save folder, the stand-ins' and the scripts' statics back to their start,
// and the host's scenes, as play/ joins them.
public static class Harness
{
	public static void Start(string scene = "Intro")
	{
		Engine.Reset(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		Engine.ResetStatics(typeof(GameManager).Assembly, typeof(Lock), typeof(Common));
		Scenes.Register();
		if (scene != "Intro")
		{
			// The game starts at the Intro, which sets the play time: a test that starts elsewhere does that first.
			UserData.SetTime();
		}
		Engine.LoadScene(scene);
	}

	// The game as a player starts it: Intro, then Main.
	public static void StartMain()
	{
		Start();
		Engine.Run(3);
	}

	public static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	public static string Text(string label)
	{
		return GameObject.Find(label).GetComponent<UILabel>().text;
	}
}
