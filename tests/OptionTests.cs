/*
 * Exercises the option popup in Main and in Game: the language, sound and auto toggles, restore,
 * cloud save and load, the tutorial pages and quitting to Main. The first test then resets the
 * engine while keeping persistent data and reloads Intro, to show the settings survive a restart.
 * Flip changes a toggle's value so its NGUI handlers run.
 */
using UnityEngine;
using Xunit;

public class OptionTests
{
	[Fact]
	public void OptionsInMainSetLanguageSoundCloudRestoreAndPages()
	{
		Harness.StartMain();
		Harness.Find<MainManager>().OnOption();
		Engine.Step();
		Assert.Equal(0, Time.timeScale);
		OptionPopup option = Harness.Find<OptionPopup>();
		// Auto play cannot be toggled from the Main options.
		Assert.False(option.tg_Auto.enabled);
		Flip("TG_Korea");
		Flip("TG_SFX");
		Assert.Equal("OFF", Harness.Text("T_SFX"));

		option.Restore();
		// Restore records a dialog, and one frame later the loading popup is gone.
		Assert.Contains("Dialog: 복원: 구매 내역을 복원했습니다.", Engine.Records);
		Engine.Step();
		Assert.False(MainManager.loadingPopup);
		option.Save();
		option.Load();
		Assert.Contains("Cloud: saved", Engine.Records);
		Assert.Contains("Cloud: loaded", Engine.Records);

		option.OnTutorial();
		Engine.Step();
		OptionTutoPopup tuto = Harness.Find<OptionTutoPopup>();
		// Left on page 0 stays there and four Rights stop at page 3, so paging is clamped at both
		// ends.
		tuto.OnLeft();
		Assert.True(tuto.pages[0].activeSelf);
		for (int i = 0; i < 4; i++)
		{
			tuto.OnRight();
		}
		Assert.True(tuto.pages[3].activeSelf);
		Assert.False(tuto.pages[2].activeSelf);
		option.OnClose();
		Engine.Step();
		Assert.Equal(1, Time.timeScale);

		// Resetting with the persistent path keeps the saved prefs. Intro shows its warning in the
		// Korean picked above, and after 3 seconds Main's options still have SFX off and BGM on.
		Engine.Reset(Engine.PersistentDataPath);
		Engine.LoadScene("Intro");
		Engine.Step();
		Assert.Equal("진행 상황은 이 기기에만 저장됩니다.", Harness.Text("T_WarningInfo"));
		Engine.Run(3);
		Harness.Find<MainManager>().OnOption();
		Engine.Step();
		Assert.Equal("OFF", Harness.Text("T_SFX"));
		Assert.Equal("ON", Harness.Text("T_BGM"));
		// Choosing ENGLISH sets Localization.language and saves it under Language.
		Harness.Find<OptionPopup>().popupList_Language.value = "ENGLISH";
		Assert.Equal("English", Localization.language);
		Assert.Equal("English", PlayerPrefs.GetString("Language"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OptionsInGameFollowInAppAutoAndQuitToMainWithAnAd()
	{
		Harness.StartMain();
		Application.LoadLevel("Game");
		Engine.Run(1);
		// Without the InAppAuto purchase, flipping auto opens the purchase popup and leaves Auto
		// off, and the option popup's toggle is disabled. Once InAppAuto is set, the flip turns
		// Auto on with no popup.
		Flip("TG_Auto");
		Assert.True(InAppAutoPopup.popup);
		Assert.False(UserData.Auto || GameManager.instance.tg_auto.value);
		Object.Destroy(InAppAutoPopup.popup);
		GameManager.instance.OnOption();
		Engine.Step();
		Assert.False(Harness.Find<OptionPopup>().tg_Auto.enabled);
		Harness.Find<OptionPopup>().OnClose();
		UserData.InAppAuto = true;
		Flip("TG_Auto");
		Assert.True(UserData.Auto);
		Assert.False(InAppAutoPopup.popup);

		GameManager.instance.OnOption();
		Engine.Step();
		Assert.Equal(0, Time.timeScale);
		Assert.True(Harness.Find<OptionPopup>().tg_Auto.enabled);
		Assert.Equal("ON", Harness.Text("T_Auto"));
		// The option popup's auto toggle turns off both UserData.Auto and the game's own toggle.
		Flip("TG_OptionAuto");
		Assert.Equal("OFF", Harness.Text("T_Auto"));
		Assert.False(UserData.Auto || GameManager.instance.tg_auto.value);

		// Quitting loads Main, restores time scale 1 and records an interstitial ad.
		Harness.Find<OptionPopup>().OnQuit();
		Engine.Step();
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("Ad: interstitial", Engine.Records);
		Assert.Empty(Engine.Errors);
	}

	// A tap on a toggle flips it; NGUI then runs its handlers.
	static void Flip(string toggle)
	{
		UIToggle t = GameObject.Find(toggle).GetComponent<UIToggle>();
		t.value = !t.value;
	}
}
