/*
 * Runs startup from the Intro scene to Main and checks what the player sees and what is saved.
 * Engine.Reset is given PersistentDataPath, and Restart uses the same call to start again on the
 * same save folder. The daily test moves the saved time back a day and expects one payment of 200
 * gold, however often Main or Intro loads afterwards.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void IntroShowsTheWarningThenMainShowsTheGold()
	{
		Harness.Start();
		PlayerPrefs.SetString("Language", "Japanese");
		Engine.Reset(Engine.PersistentDataPath);
		Engine.LoadScene("Intro");
		Engine.Step();
		Assert.Equal("Intro", Application.loadedLevelName);
		// The warning is expected in English even though Japanese was chosen before the scene
		// loaded.
		Assert.Equal("Progress is kept on this device only.", Harness.Text("T_WarningInfo"));
		Assert.Equal(Engine.ApplicationIdentifier, Common.packageName);
		Assert.NotNull(UserData.time);
		// Gold set during Intro must appear on Main after three seconds, formatted as 1,234.
		UserData.UserGold = 1234;

		Engine.Run(3);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal("1,234", Harness.Text("T_Gold"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ANewDayPaysTheDailyGoldOnce()
	{
		Harness.StartMain();
		// The saved time is stored through Lock.Encrypt and moved back one day.
		PlayerPrefs.SetString("time", Lock.Encrypt(DateTime.Now.AddDays(-1).ToString()));

		Restart();
		Assert.Equal("200", Harness.Text("T_Gold"));
		Assert.Equal("1", PlayerPrefs.GetString("DailyCount"));

		Application.LoadLevel("Main");
		Engine.Run(1);
		Assert.Equal("200", Harness.Text("T_Gold"));
		Assert.Equal("1", PlayerPrefs.GetString("DailyCount"));

		Restart();
		Assert.Equal("200", Harness.Text("T_Gold"));
		Assert.Equal("1", PlayerPrefs.GetString("DailyCount"));
		Assert.Empty(Engine.Errors);
	}

	// The game started again on the same save folder.
	static void Restart()
	{
		Engine.Reset(Engine.PersistentDataPath);
		Engine.LoadScene("Intro");
		Engine.Run(3);
	}
}
