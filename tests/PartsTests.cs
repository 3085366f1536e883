/*
 * Unit-tests shared helpers: the CSV and JSON readers in CSVLoader, Common.Find, RandomDraw, the
 * Increase counter coroutine and PopupCreate. It also covers the letterbox cameras added for
 * screens off 16:9 and the in-app bonus icons. Temporary CSV files are written under Resources in
 * the output folder and removed in finally blocks. The screen-size test restores the engine's
 * shared width and height the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests
{
	[Fact]
	public void LoadCSVKeysRowsByTheFirstCellAfterTheHeaderAndRefusesARepeatedKey()
	{
		Dictionary<string, string[]> stages = CSVLoader.LoadCSV("StageDB");
		// StageDB yields keys 1 to 10 in order, and each row keeps its key as cell 0; an empty
		// name gives an empty dictionary.
		Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString()), stages.Keys);
		Assert.Equal("1", stages["1"][0]);
		Assert.Empty(CSVLoader.LoadCSV(""));

		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "PartsTestsTwice.csv");
		string endings = Path.Combine(AppContext.BaseDirectory, "Resources", "PartsTestsEndings.csv");
		File.WriteAllText(file, "key,value\na,1\na,2");
		File.WriteAllText(endings, "key,value\r\na,1\r\nb,2\r\n");
		try
		{
			// The repeated key a throws ArgumentException. CRLF endings are stripped, so the value
			// reads 1 and the trailing empty line adds no row.
			Assert.Throws<ArgumentException>(() => CSVLoader.LoadCSV("PartsTestsTwice"));
			Assert.Equal("a=1|b=2", string.Join("|", CSVLoader.LoadCSV("PartsTestsEndings").Select(row => row.Key + "=" + row.Value[1])));
		}
		finally
		{
			File.Delete(file);
			File.Delete(endings);
		}
	}

	[Theory]
	[InlineData("h,h\na,1\nb,2")]
	[InlineData("h,h\r\na,1\r\nb,2\r\n")]
	[InlineData("\n h,h\na,1\nb,2 \n\n")]
	public void LoadCSVtoListSkipsTheHeaderWhateverTheLineEndings(string text)
	{
		// CRLF endings, a leading blank line, stray spaces and trailing blank lines all leave the
		// same two rows after the header.
		Assert.Equal("a,1|b,2", string.Join("|", CSVLoader.LoadCSVtoList(text).Select(row => string.Join(",", row))));
	}

	[Fact]
	public void LoadJsonReadsAnObjectFromTextOrResources()
	{
		// With true the name is read from Resources, and DeepAbyssDB holds six entries with a
		// speed field. Plain text is parsed as JSON, and a top-level array gives null.
		IList deep = (IList)CSVLoader.LoadJson("DeepAbyssDB", true)["DeepAbyssDB"];
		Assert.Equal(6, deep.Count);
		Assert.True(((IDictionary<string, object>)deep[0]).ContainsKey("speed"));
		Assert.Equal("1", CSVLoader.LoadJson("{\"a\":\"1\"}")["a"]);
		Assert.Null(CSVLoader.LoadJson("[1]"));
	}

	[Fact]
	public void CommonFindPrefersADirectChildThenSearchesDepthFirst()
	{
		Harness.Start();
		GameObject root = new GameObject("Root");
		GameObject a = Child(root, "A");
		// Root holds A (with B/X and C/Y), a direct X and D/Y. The direct X wins over the earlier
		// B/X. For Y there is no direct child, so A's subtree is searched first and C/Y beats D/Y.
		Child(Child(a, "B"), "X");
		GameObject direct = Child(root, "X");
		GameObject deep = Child(Child(a, "C"), "Y");
		Child(Child(root, "D"), "Y");
		Assert.Same(direct, Common.Find(root, "X"));
		Assert.Same(deep, Common.Find(root, "Y"));
		Assert.Null(Common.Find(root, "Z"));
	}

	[Fact]
	public void RandomDrawGivesDistinctValuesBelowTheMaximum()
	{
		Engine.Seed(7);
		// Ten draws from 3 up to but not including 13 must return each of 3..12 exactly once.
		Assert.Equal(Enumerable.Range(3, 10), Common.RandomDraw(3, 13, 10).OrderBy(i => i));
	}

	[Theory]
	[InlineData(0, 0, 235, "100|200|210|220|230|231|232|233|234|235")]
	[InlineData(1, 1000, 12, "+1,010|+1,011|+1,012")]
	[InlineData(2, 1000, 12, "+10|+11|+12")]
	[InlineData(3, 0, 3, "||")]
	public void IncreaseCountsUpBy100Then10Then1(int type, int start, int plus, string shown)
	{
		Harness.Start();
		UILabel label = new GameObject("T").AddComponent<UILabel>();
		bool done = false;
		List<string> ticks = new List<string>();
		// A tick is recorded at each WaitForSeconds until done is set. Type 0 from 0 by 235 steps
		// 100 twice, then 10 up to 230, then 1 up to 235.
		IEnumerator steps = Common.Increase(start, plus, label, () => done = true, type);
		while (steps.MoveNext())
		{
			if (steps.Current is WaitForSeconds && !done)
			{
				ticks.Add(label.text);
			}
		}
		// Type 1 shows the running total with a sign and grouping, +1,010 to +1,012, and type 2
		// only the added part, +10 to +12. Type 3 leaves the label empty for its three ticks.
		Assert.Equal(shown, string.Join("|", ticks));
		Assert.True(done);
	}

	[Fact]
	public void PopupsGoUnderThePopupRootEachDrawnAboveTheLast()
	{
		Harness.StartMain();
		GameObject ui = MainManager.instance.ui_popup;
		// The popup root is deactivated first to show PopupCreate turns it back on. Depths rise by
		// 2 per popup (2, 4) and still give 6 after the second is destroyed.
		ui.SetActive(false);
		GameObject first = Common.PopupCreate("Popup_Loading");
		GameObject second = Common.PopupCreate("Popup_Loading");
		Assert.True(ui.activeSelf);
		Assert.Same(ui.transform, first.transform.parent);
		Assert.Equal(2, first.GetComponent<UIPanel>().depth);
		Assert.Equal(4, second.GetComponent<UIPanel>().depth);
		UnityEngine.Object.Destroy(second);
		Engine.Step();
		Assert.Equal(6, Common.PopupCreate("Popup_Loading").GetComponent<UIPanel>().depth);
		Assert.Equal(2, PopupController.popupDepth);
	}

	[Theory]
	[InlineData(2160, 1080, 15f / 270, true)]
	[InlineData(1024, 768, 0.125f, false)]
	[InlineData(1920, 1080, 0f, true)]
	public void CameraMgrAddsBarsOutsideA16To9Screen(int width, int height, float bar, bool wide)
	{
		// 2160x1080 is wider than 16:9 (1920 wide), so each side bar is 120/2160 = 15/270. At
		// 1024x768 the 16:9 height is 576, so top and bottom bars are 96/768 = 0.125. 1920x1080
		// needs only the main camera.
		int oldWidth = Engine.ScreenWidth, oldHeight = Engine.ScreenHeight;
		Engine.ScreenWidth = width;
		Engine.ScreenHeight = height;
		try
		{
			Harness.Start();
			Camera[] cams = Camera.allCameras;
			Assert.Equal(bar > 0 ? 3 : 1, cams.Length);
			Same(wide ? new Rect(bar, 0, 1 - 2 * bar, 1) : new Rect(0, bar, 1, 1 - 2 * bar), cams[0].rect);
			if (bar > 0)
			{
				Same(wide ? new Rect(0, 0, bar, 1) : new Rect(0, 0, 1, bar), cams[1].rect);
				Same(wide ? new Rect(1 - bar, 0, bar, 1) : new Rect(0, 1 - bar, 1, bar), cams[2].rect);
			}
		}
		finally
		{
			Engine.ScreenWidth = oldWidth;
			Engine.ScreenHeight = oldHeight;
		}
	}

	[Fact]
	public void InAppPanelShowsTheIconsOfTheBonusesBought()
	{
		Harness.Start();
		UserData.inapplist.EquipBonus = true;
		UserData.inapplist.BloodStealBonus = true;
		// After 3 seconds the panel is up, and only the icons of the bought bonuses are active.
		Engine.Run(3);
		InAppPanelControl panel = Harness.Find<InAppPanelControl>();
		Assert.True(panel.sp_equip.activeSelf);
		Assert.False(panel.sp_exp.activeSelf);
		Assert.True(panel.sp_blood.activeSelf);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static void Same(Rect expected, Rect actual)
	{
		// Rects are compared at four decimals so float rounding does not fail the check.
		Func<Rect, string> show = r => string.Format("{0:F4} {1:F4} {2:F4} {3:F4}", r.x, r.y, r.width, r.height);
		Assert.Equal(show(expected), show(actual));
	}
}
