/*
 * Checks how the game scene builds each stage's monster from chapter, stage and saved progress.
 * Game calls Harness.Start, sets the static inputs, and seeds the random source with 1. For a
 * later stage, Game sets Stage and calls MonsterData.StageSetting between two engine steps. The
 * tests then read level, type and stage kind from MonsterData and the labels from the scene.
 * Random stages are checked against ranges of Type rather than single values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	static GameManager Game(int chapter, int stage = 1, int best = 0, int artifacts = 0, bool seen = false, bool cleared = false, JinBossPopup.Status fight = JinBossPopup.Status.None, bool deep = false)
	{
		Harness.Start("Game");
		MapControl.beginDeepAbyss = deep;
		UserData.BossEvent = seen;
		UserData.BossClear = cleared;
		JinBossPopup.Fight = fight;
		GameManager.SelectChapter = chapter;
		UserData.UserBestStage = best;
		UserData.ArtifactCount = artifacts;
		// Seeding with 1 makes the random type and deep abyss draws repeat on every run.
		Engine.Seed(1);
		Engine.Step();
		// Stage 1 is the default, so only later stages are set and their data rebuilt by
		// StageSetting.
		if (stage > 1)
		{
			GameManager.instance.Stage = stage;
			MonsterData.StageSetting();
		}
		Engine.Step();
		return GameManager.instance;
	}

	static int Level()
	{
		// Level is stored encrypted; EncToDecInt reads it back as a plain int.
		return MonsterData.Level.EncToDecInt();
	}

	[Fact]
	public void Chapter1ShowsStage1sMonsterAndTheStageMarkers()
	{
		Harness.StartMain();
		Harness.Find<MainManager>().OnPlay();
		Engine.Step();
		Harness.Find<ModeSelectPopup>().OnScenario();
		Engine.Step();
		Harness.Find<MapControl>().OnChapter(GameObject.Find("BT_Chapter_1"));
		Engine.Run(0.1f);
		Assert.Equal("Goblin", Harness.Text("T_MonsterName"));
		Assert.Equal("1", Harness.Text("T_MonsterLevel"));
		Assert.Equal("40 / 40", Harness.Text("T_MonsterHp"));
		Assert.Equal("5 - 8", Harness.Text("T_MonsterAtk"));
		Transform markers = GameObject.Find("PL_Stage").transform;
		// Only active markers count; chapter 1 shows three, at x 50, 150 and 250.
		Assert.Equal(new[] { 50f, 150f, 250f }, Enumerable.Range(0, markers.childCount).Select(i => markers.GetChild(i)).Where(t => t.gameObject.activeInHierarchy).Select(t => t.localPosition.x));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// Columns are chapter, stage, expected level, stage kind, the allowed range of Type and the HP
	/// label, which is skipped when null.
	/// </summary>
	[Theory]
	[InlineData(3, 2, 27, "Normal", 7, 7, "1329 / 1329")]
	[InlineData(3, 4, 31, "Random", 0, 31, null)]
	[InlineData(13, 4, 144, "Random", 37, 66, null)]
	[InlineData(2, 5, 21, "Boss", 2, 2, "2048 / 2048")]
	[InlineData(20, 5, 300, "Boss", 12, 12, "255050 / 255050")]
	public void StageTablesGiveLevelAndType(int chapter, int stage, int level, string kind, int low, int high, string hp)
	{
		GameManager gm = Game(chapter, stage);
		Assert.Equal(level, Level());
		Assert.Equal(kind, MonsterData.stageType.ToString());
		Assert.InRange(int.Parse(MonsterData.Type), low, high);
		// LastStage must be true exactly when the stage kind is Boss.
		Assert.Equal(kind == "Boss", gm.LastStage);
		if (hp != null)
		{
			Assert.Equal(hp, Harness.Text("T_MonsterHp"));
		}
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// In chapter 21, best 100 gives level 301 and best 320 gives 321 at stage 1, while with deep
	/// set stage 3 gives 303.
	/// </summary>
	[Theory]
	[InlineData(1, 100, false, 301)]
	[InlineData(1, 320, false, 321)]
	[InlineData(3, 320, true, 303)]
	public void DeepAbyssBossesAndLevels(int stage, int best, bool deep, int level)
	{
		Game(21, stage, best, deep: deep);
		Assert.Equal(level, Level());
		Assert.Equal("Deep Abyss Troll Chief", Harness.Text("T_MonsterName"));
		Assert.InRange(int.Parse(MonsterData.Type), 22, 33);
		// The deep abyss scene has no stage bar.
		Assert.Null(Harness.Find<GameStageBarControl>());
	}

	/// <summary>
	/// Higher best stages raise life steal from 0.10 to 0.40 and move the first allowed DeepAbyssDB
	/// row from 0 to 3.
	/// </summary>
	[Theory]
	[InlineData(349, 0, 0.10f)]
	[InlineData(399, 3, 0.15f)]
	[InlineData(449, 3, 0.20f)]
	[InlineData(499, 3, 0.40f)]
	public void DeepAbyssDrawsPatternsAndLifeSteal(int best, int firstEntry, float steal)
	{
		GameManager gm = Game(21, 1, best);
		Assert.Equal(steal, gm.monster.bloodSteal.EncToDecFloat());
		// Finds the row whose speed string matches the decrypted monster speed, then allows any of
		// three rows from firstEntry.
		int entry = System.Array.FindIndex(MonsterData.DeepAbyssDB, d => d["speed"] == MonsterData.Speed.EncToDecFloat().ToString());
		Assert.InRange(entry, firstEntry, firstEntry + 2);
		// Key 0 is always on; keys 1 to 6 must match the row's normal count and the rest its boss
		// count.
		bool[] keys = MonsterData.keyBoardEnableByStage.ToArray();
		Assert.True(keys[0]);
		Assert.Equal(int.Parse(MonsterData.DeepAbyssDB[entry]["normal"]), keys.Skip(1).Take(6).Count(k => k));
		Assert.Equal(int.Parse(MonsterData.DeepAbyssDB[entry]["boss"]), keys.Skip(7).Count(k => k));
	}

	[Fact]
	public void ArtifactsShiftTheRowAndKeepTheBaseSpeed()
	{
		// One artifact in chapter 1 stage 1 gives level 16 and 452 HP, while speed stays 0.3 and
		// modTime equals baseTime.
		Game(1, 1, 0, 1);
		Assert.Equal("16", Harness.Text("T_MonsterLevel"));
		Assert.Equal("452 / 452", Harness.Text("T_MonsterHp"));
		Assert.Equal("0.3", MonsterData.Speed.EncToDecFloat().ToString());
		Assert.Equal(MonsterData.baseTime.EncToDecFloat(), MonsterData.modTime.EncToDecFloat());
	}

	/// <summary>
	/// In chapter 11, an unseen event gives Type 11 with the not-fight talk, and a seen one gives
	/// Type 37 and a normal start. In chapter 14 with five artifacts, the fight status decides
	/// between Type 11 and 46.
	/// </summary>
	[Theory]
	[InlineData(11, 0, false, false, JinBossPopup.Status.None, "11", TalkType.JinBossNotFight)]
	[InlineData(11, 0, true, false, JinBossPopup.Status.None, "37", TalkType.Start)]
	[InlineData(14, 5, true, false, JinBossPopup.Status.None, "11", TalkType.JinBossFight)]
	[InlineData(14, 5, true, false, JinBossPopup.Status.NotFight, "46", TalkType.Start)]
	public void JinBossEventAtTheFirstAbyssStage(int chapter, int artifacts, bool seen, bool cleared, JinBossPopup.Status fight, string type, TalkType talk)
	{
		GameManager gm = Game(chapter, 1, 0, artifacts, seen, cleared, fight);
		Assert.Equal(type, MonsterData.Type);
		Assert.Equal(talk, gm.talkSituation);
		// Type 11 fixes the level at 200; other rows follow 10 * chapter + 11, so chapter 14 gives
		// 151.
		Assert.Equal(type == "11" ? 200 : 10 * chapter + 11, Level());
		// BossEvent ends true if it was already seen or the not-fight talk set it.
		Assert.Equal(seen || talk == TalkType.JinBossNotFight, UserData.BossEvent);
	}

	[Fact]
	public void TestModeSetsTheMonsterAndHidesTheStageBar()
	{
		Harness.Start("Game");
		TestMode test = GameManager.instance.GetComponent<TestMode>();
		test.enabled = true;
		// TestMode overrides the type and level; b10 at level 50 shows Dark Knight with a particle
		// and no stage bar.
		test.type = "b10";
		test.level = 50;
		Engine.Run(0.1f);
		Assert.Equal("Dark Knight", Harness.Text("T_MonsterName"));
		Assert.Equal(50, Level());
		Assert.NotNull(GameManager.instance.monster.particle);
		Assert.Null(Harness.Find<GameStageBarControl>());
		Assert.Empty(Engine.Errors);
	}
}
