/*
 * Covers what follows a stage clear: exp and gold payouts, the level-up stat choices, boss
 * treasure and chapter progress, the story ending, potion and power-stone pickups, and the bonuses
 * unlocked by the artifact count. Battles come from the BattleTests helpers and are advanced with
 * Engine.Step and Engine.Run. Engine.Seed fixes the random rolls so rewards and choices repeat.
 * Kill and BossDown share the finishing blow: the monster is cut to 1 HP and attacked, then time
 * runs long enough for the death and the reward popups.
 */
using System.IO;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class ClearTests
{
	/// <summary>
	/// At 1 HP one attack is lethal. The Normal keyboard type is set and a frame stepped before
	/// attacking, and 4 seconds let the death and rewards play out.
	/// </summary>
	static void Kill(GameManager gm)
	{
		gm.monster.currentHp = Lock.Encrypt("1");
		BattleTests.Key(KeyBoardManager.Type.Normal);
		Engine.Step();
		gm.OnAttack();
		Engine.Run(4f);
	}

	[Fact]
	public void AClearPaysExpAndGoldAndTheLevelUpChoiceLeadsToTheNextStage()
	{
		GameManager gm = BattleTests.Play(1);
		Engine.Seed(2);
		UserData.charInfo[0].exp = Lock.Encrypt("15");
		Kill(gm);
		// A chapter-1 clear adds 10 exp, as the first ClearRewards row shows, so 15 becomes 25,
		// and it pays 5 gold.
		Assert.Equal("25", Lock.Decrypt(UserData.charInfo[0].exp));
		Assert.Equal(5, UserData.UserGold);
		Assert.Equal("5", Harness.Text("T_Gold"));
		Assert.Equal(Localization.Get("leveltuto0"), Harness.Text("T_Text"));

		StatPointPopup popup = Harness.Find<StatPointPopup>();
		// Two OnTuto calls page through the level tutorial before the third button, HP, is picked;
		// raw HP goes to 2 and charInfo is saved with it.
		popup.OnTuto();
		popup.OnTuto();
		popup.OnStatButton_2();
		Engine.Run(2f);
		Assert.Equal("2", Lock.Decrypt(UserData.charInfo[0].hp));
		Assert.Contains(UserData.charInfo[0].hp, PlayerPrefs.GetString("charInfo"));
		Assert.True(UserData.LevelTutoClear);
		// Closing the stat popup starts stage 2, whose monster is an Orc.
		Assert.Equal(2, gm.Stage);
		Assert.Equal("Orc", Harness.Text("T_MonsterName"));
		Assert.Equal("2", Harness.Text("T_UserLevel"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABossGivesTreasureShareTalkAndChapterClearThenTheNextChapter()
	{
		BossDown(BattleTests.Play(1));
		// The chapter-1 boss drops equip item 1 with 5 minimum attack, and the clear moves
		// UserChapter on to 2.
		Assert.Equal(Localization.Get("equipitem1"), Harness.Text("T_Name"));
		Assert.Equal(5, UserData.equipItem.MinAtk(false));
		Assert.Equal(2, UserData.UserChapter);

		TreasurePopup treasure = Harness.Find<TreasurePopup>();
		treasure.OnShare();
		Engine.Step();
		// Share writes a screenshot under persistentDataPath and records a Share entry. Sound
		// records are skipped because they can come after it.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenShot.png")));
		Assert.StartsWith("Share:", Engine.Records.Last(r => !r.StartsWith("Sound")));
		treasure.OnBack();
		Engine.Step();
		Assert.Equal(Localization.Get("talkEnd0"), Harness.Text("T_Talk"));
		// 5.1 seconds let the end talk finish before the chapter clear popup is confirmed; chapter
		// 2 then opens at monster level 13.
		Engine.Run(5.1f);
		Harness.Find<ChapterClearPopup>().OnOk();
		Engine.Step();
		Harness.Find<MapControl>().OnChapter(GameObject.Find("BT_Chapter_2"));
		Engine.Run(0.1f);
		Assert.Equal(2, GameManager.SelectChapter);
		Assert.Equal("13", Harness.Text("T_MonsterLevel"));
		Assert.Empty(Engine.Errors);
	}

	// The chapter's last stage (its boss), fought and won.
	static void BossDown(GameManager gm)
	{
		// Stage is set before StageSetting so the stage-5 monster is built before the kill.
		gm.Stage = 5;
		MonsterData.StageSetting();
		Engine.Step();
		Kill(gm);
	}

	[Fact]
	public void TheStoryBossEndsInTheEndingThenMain()
	{
		// Chapter 20 holds the story boss: closing its treasure sets BossClear and shows the
		// ending talk, and 5.1 seconds later Main is loaded.
		GameManager gm = BattleTests.Game(20);
		BossDown(gm);
		// The boss's aura is hidden when its death ends.
		Assert.False(gm.monster.transform.GetChild(0).gameObject.activeSelf);
		Harness.Find<TreasurePopup>().OnBack();
		Engine.Step();
		Assert.True(UserData.BossClear);
		Assert.Equal(Localization.Get("talkEnding0"), Harness.Text("T_Talk"));
		Engine.Run(5.1f);
		Assert.Equal("Main", Application.loadedLevelName);

		// The kill's levels get their choices at the next clear.
		GameManager.SelectChapter = 1;
		Application.LoadLevel("Game");
		Engine.Run(0.1f);
		// The 1.1 seconds match the delay the stat popup needs in ClearRewardsAndLevelsGained.
		GameManager.gameResultSystem.StageClear();
		Engine.Run(1.1f);
		Assert.True(Harness.Find<StatPointPopup>());
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(false, 0, false, 1, 10, 5, 0)]
	[InlineData(true, 0, false, 1, 20, 5, 1)]
	[InlineData(false, 1, true, 2, 168, 96, 2)]
	public void ClearRewardsAndLevelsGained(bool expBonus, int artifacts, bool comboFinish, int chapter, int exp, int gold, int levels)
	{
		// Rows: chapter 1 gives 10 exp and 5 gold, ExpBonus doubles the exp to 20 and gains one
		// level, and chapter 2 with one artifact and a combo finish gives 168 exp, 96 gold and two
		// levels.
		GameManager gm = BattleTests.Game(chapter);
		UserData.inapplist.ExpBonus = expBonus;
		UserData.ArtifactCount = artifacts;
		GameManager.gameResultSystem.comboFinish = comboFinish;
		GameManager.gameResultSystem.StageClear();
		Assert.Equal(exp, UserData.charInfo[0].exp.EncToDecInt());
		Assert.Equal(gold, UserData.UserGold);
		// Levels gained is read as the current level minus 1. levelupCount is at least 1 even with
		// no gain, so only the popup's presence shows whether a level came.
		Assert.Equal(levels, UserData.UserLevelExpDemandExp()[0] - 1);
		Assert.Equal(levels == 0 ? 1 : levels, StatPointPopup.levelupCount.EncToDecInt());
		// A clear also records the current monster level as the best stage.
		Assert.Equal(MonsterData.Level.EncToDecInt(), UserData.UserBestStage);
		Engine.Run(1.1f);
		Assert.Equal(levels > 0, Harness.Find<StatPointPopup>() != null);
	}

	static string[] Choices()
	{
		// The popup is created directly and a frame stepped so its buttons are filled. Each choice
		// reads as label text, a slash and the band sprite name.
		StatPointPopup popup = Common.PopupCreate("Popup_StatPoint").GetComponent<StatPointPopup>();
		Engine.Step();
		return popup.buttons.Select(b => b.transform.Find("T_Stat").GetComponent<UILabel>().text + "/" + b.transform.Find("SP_StatBand").GetComponent<UISprite>().spriteName).ToArray();
	}

	[Fact]
	public void StatChoicesAreFixedInTheTutorialThenThreeDistinctEligibleOnes()
	{
		GameManager gm = BattleTests.Game();
		StatPointPopup.levelupCount = Lock.Encrypt("3");
		// With three level-ups pending before the tutorial is cleared, the choices are fixed.
		// Picking HP makes Hp(false) 6 and leaves levelupCount at 1.
		Assert.Equal(new[] { "Min ATK/Paper_1", "Max ATK/Paper_1", "HP/Paper_3" }, Choices());
		Harness.Find<StatPointPopup>().OnStatButton_2();
		Assert.Equal(6, UserData.charInfo[0].Hp(false));
		Assert.Equal("1", Lock.Decrypt(StatPointPopup.levelupCount));

		// With cri at 950, crit is never offered across ten seeds, and the three names are always
		// distinct.
		UserData.charInfo[0].cri = Lock.Encrypt("950");
		for (int seed = 0; seed < 10; seed++)
		{
			Engine.Seed(seed);
			string[] names = Choices().Select(c => c.Split('/')[0]).ToArray();
			Assert.Equal(3, names.Distinct().Count());
			Assert.DoesNotContain(Localization.Get("cri"), names);
			// The popup is destroyed and a frame stepped so the next Choices call builds a fresh
			// one.
			Object.Destroy(StatPointPopup.popup);
			Engine.Step();
		}
	}

	[Theory]
	[InlineData(100, 120)]
	[InlineData(190, 200)]
	public void APotionHealsATenthUpToTheMaximum(int hp, int healed)
	{
		GameManager gm = BattleTests.Game();
		// A potion heals a tenth of the 200 maximum: 100 becomes 120, while 190 plus 20 would pass
		// 200 and stops at 200.
		gm.character.currentHp = Lock.Encrypt(hp + "");
		PoolManager.Pools["Effect"].Spawn("Potion", new Vector3(0, 0.2f, 0), Quaternion.identity);
		Engine.Run(3f);
		Assert.Equal(healed, gm.character.currentHp.EncToDecInt());
		Assert.Equal(healed + " / 200", Harness.Text("T_UserHp"));
	}

	[Fact]
	public void APowerStoneRaisesMinAtkAndTheRunGoesOn()
	{
		GameManager gm = BattleTests.Game();
		PowerStoneControl stone = PoolManager.Pools["Effect"].Spawn("PowerStone", Vector3.zero, Quaternion.identity).GetComponent<PowerStoneControl>();
		// The stone is set up by hand for chapter 11 and amount 3. After 1.1 seconds min attack is
		// 3 and the attack label shows the new range in yellow.
		stone.CurrentChapter = 11;
		stone.Amount = "3";
		stone.GetTweenPlay();
		Engine.Run(1.1f);
		Assert.Equal(3, UserData.equipItem.MinAtk(false));
		Assert.Equal(Localization.Get("powerstonename0") + " +3", Harness.Text("T_Name"));
		Assert.StartsWith("[ffff00]13 - 18", Harness.Text("T_UserAtk"));
		Harness.Find<TreasurePopup>().OnBack();
		Engine.Run(2f);
		// Closing the treasure lets the run go on to stage 2.
		Assert.Equal(2, gm.Stage);

		// The deep abyss drops none (seed 1 rolls a stone in the abyss).
		BattleTests.Game(21);
		Engine.Seed(1);
		GameManager.gameResultSystem.StageClear();
		// 2.5 seconds cover the drop, so no PowerStoneControl means none was spawned.
		Engine.Run(2.5f);
		Assert.Null(Harness.Find<PowerStoneControl>());
	}

	[Theory]
	[InlineData(0, "1 0 0 0 0 0 False False")]
	[InlineData(1, "2 0 0 0 0 0 False False")]
	[InlineData(2, "2 5 10 5 0 0 False False")]
	[InlineData(3, "2 5 10 5 1000 50 False False")]
	[InlineData(4, "2 5 10 5 1000 50 True False")]
	[InlineData(5, "2 5 10 5 1000 50 True True")]
	public void ArtifactTiers(int count, string bonuses)
	{
		Harness.Start();
		UserData.ArtifactCount = count;
		// Each tier keeps the earlier bonuses and adds more: count 2 adds cri 5, cp 10 and evs 5
		// to gold 2, count 3 adds hp 1000 and atk 50, and counts 4 and 5 turn on Immortal and then
		// JinBoss.
		Assert.Equal(bonuses, string.Join(" ", Artifact.Gold(), Artifact.Cri(), Artifact.Cp(), Artifact.Evs(), Artifact.Hp(), Artifact.Atk(), Artifact.Immortal(), Artifact.JinBoss()));
	}
}
