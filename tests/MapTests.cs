/*
 * Checks the scenario map reached through Main's play button and the mode select. Chapter buttons
 * follow UserChapter. Choosing a chapter or an abyss entry loads Game with the matching
 * SelectChapter and monster level. The Game background scrolls with scaled time. Map sets
 * UserChapter and UserBestStage before opening the map so its buttons are built from them.
 */
using UnityEngine;
using Xunit;

public class MapTests
{
	static MapControl Map(int userChapter, int best = 0)
	{
		Harness.StartMain();
		UserData.UserChapter = userChapter;
		UserData.UserBestStage = best;
		Harness.Find<MainManager>().OnPlay();
		Engine.Step();
		Harness.Find<ModeSelectPopup>().OnScenario();
		Engine.Step();
		return Harness.Find<MapControl>();
	}

	static string Label(string button)
	{
		return GameObject.Find(button).GetComponentInChildren<UILabel>().text;
	}

	[Fact]
	public void MapShowsClearedCurrentAndLaterChaptersAndLoadsTheChosenOne()
	{
		MapControl map = Map(3);
		// Chapters below UserChapter read Clear and the current one its number with the finger on
		// it. Later ones stay disabled with the Map_off sprite.
		Assert.Equal("Clear", Label("BT_Chapter_2"));
		Assert.Equal("Ch.3", Label("BT_Chapter_3"));
		Assert.Equal("BT_Chapter_3", map.sp_finger.transform.parent.name);
		UIButton later = GameObject.Find("BT_Chapter_4").GetComponent<UIButton>();
		Assert.False(later.enabled);
		Assert.Equal("Map_off", later.normalSprite);
		Assert.Equal("Ch.4", Label("BT_Chapter_4"));

		map.OnChapter(GameObject.Find("BT_Chapter_2"));
		Engine.Run(0.1f);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(2, GameManager.SelectChapter);
		Assert.Equal("13", Harness.Text("T_MonsterLevel"));
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(15, 0, false, "Abyss5", 11, "200")]
	[InlineData(21, 305, true, "Deep Abyss6", 21, "301")]
	public void AbyssPanelOffersDeepAbyssOnlyFromChapter21(int chapter, int best, bool deep, string current, int starts, string level)
	{
		// Tapping chapter 11 opens the abyss panel. Chapter 15 shows Abyss5 (15 - 11 + 1), and
		// chapter 21 with best stage 305 shows Deep Abyss6. Abyss starts chapter 11 at level 200,
		// and deep abyss, enabled only from chapter 21, starts chapter 21 at level 301.
		MapControl map = Map(chapter, best);
		map.OnChapter(GameObject.Find("BT_Chapter_11"));
		Assert.Equal("Abyss1", Label("BT_BeginAbyss"));
		Assert.Equal("Deep Abyss1", Label("BT_BeginDeepAbyss"));
		Assert.Equal(current, Label("BT_BeginCurrentAbyss"));
		Assert.Equal(deep, map.bt_beginDeepAbyss.isEnabled);

		if (deep)
		{
			map.OnBeginDeepAbyss();
		}
		else
		{
			map.OnBeginAbyss();
		}
		Engine.Run(0.1f);
		Assert.Equal(starts, GameManager.SelectChapter);
		Assert.Equal(level, Harness.Text("T_MonsterLevel"));
	}

	[Fact]
	public void BackgroundScrollsInScaledTimeAndWraps()
	{
		Harness.Start("Game");
		Material bg = GameObject.Find("BG").GetComponent<Renderer>().material;
		Engine.Run(3.5f);
		// The offset grows 0.2 per second: 3.5 seconds give 0.7, and 2 more would reach 1.1, which
		// wraps to 0.1. At time scale 0 it stays put.
		Assert.Equal(0.7f, bg.mainTextureOffset.x, 3);
		Engine.Run(2);
		Assert.Equal(0.1f, bg.mainTextureOffset.x, 3);
		Time.timeScale = 0;
		Engine.Run(1);
		Assert.Equal(0.1f, bg.mainTextureOffset.x, 3);
	}
}
