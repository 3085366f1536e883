/*
 * Plays raid mode: entry through mode select with its artifact and ticket checks, the raid map
 * lock, each raid's boss stats, clear rewards, the dragon's breath and the swap for a fallen hero.
 * Raid loads Game directly with the static RaidData and RaidMapControl flags set, marks the given
 * heroes owned and selects the first. Strong gives the equipment enough HP to survive the boss,
 * with an attack the test chooses.
 */
using UnityEngine;
using Xunit;

public class RaidTests
{
	static void Raid(int raid, params int[] owned)
	{
		Harness.Start("Game");
		RaidData.RaidBattle = true;
		RaidMapControl.SelectRaid = raid;
		foreach (int c in owned)
		{
			UserData.charInfo[c].own = Common.True;
		}
		// With no heroes given, hero 0 is selected.
		UserData.SelectCharacter = owned.Length > 0 ? owned[0] : 0;
	}

	static void Strong(int atk)
	{
		UserData.equipItem.minAtk = Lock.Encrypt(atk + "");
		UserData.equipItem.hp = Lock.Encrypt("100000000");
	}

	static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	[Fact]
	public void RaidOneFromModeSelectToBossDownPaysInMain()
	{
		Harness.StartMain();
		// One artifact unlocks raids, and 200000 attack lets the boss fall within the attack loop.
		UserData.ArtifactCount = 1;
		Strong(200000);
		Harness.Find<MainManager>().OnPlay();
		Harness.Find<ModeSelectPopup>().OnRaid();
		Engine.Step();
		Harness.Find<RaidMapControl>().OnChapter(GameObject.Find("BT_Raid_1"));
		Engine.Step();
		// A full set of tickets shows 3/3, and starting spends one, leaving 2.
		Assert.Equal("Start (3/3)", Harness.Text("T_Start"));
		Assert.Equal("Dragon Piece\n0 / 30", Harness.Text("T_Piece"));
		Harness.Find<RaidPopup>().OnStart();
		Engine.Run(0.1f);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(2, UserData.RaidTicket);
		Assert.Equal("Red Dragon", Harness.Text("T_MonsterName"));

		// Attacks every 0.1 seconds until the treasure popup appears, stopping after 100 tries.
		for (int i = 0; i < 100 && !Harness.Find<TreasurePopup>(); i++)
		{
			Harness.Find<GameManager>().OnAttack();
			Engine.Run(0.1f);
		}
		Assert.Equal("+1", Harness.Text("T_StatAmount"));
		Harness.Find<TreasurePopup>().OnBack();
		Engine.Step();
		Assert.Equal("The dragon falls!", Harness.Text("T_Talk"));
		Engine.Run(6);
		Assert.Equal("Main", Application.loadedLevelName);
		// Back in Main, raid 1 pays 500 gold and one dragon piece and sets Raid1Clear.
		Assert.Equal("You got 500 gold.", Harness.Text("T_Info2"));
		Assert.Equal("500", Harness.Text("T_Gold"));
		Assert.Equal(1, UserData.RaidDragonPiece);
		Assert.True(UserData.Raid1Clear);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RaidIsRefusedWithoutArtifactOrTicket()
	{
		Harness.StartMain();
		Harness.Find<MainManager>().OnPlay();
		Harness.Find<ModeSelectPopup>().OnRaid();
		// Without an artifact the raid button only warns and opens no raid map. With no tickets,
		// Start stays in Main and asks for a ticket.
		Assert.Equal(Localization.Get("raidwarning"), Harness.Text("T_Info"));
		Assert.False(Shown("Popup_RaidMap(Clone)"));

		Harness.Find<MessagePopup>().OnClose();
		Engine.Step();
		UserData.RaidTicket = 0;
		Common.PopupCreate("Popup_RaidInfo").GetComponent<RaidPopup>().OnStart();
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal(Localization.Get("ticketneed"), Harness.Find<MessagePopup>().t_info.text);
	}

	[Theory]
	[InlineData(false, "BT_Raid_1", 2)]
	[InlineData(true, "BT_Raid_2", 3)]
	public void RaidMapLocksRaidTwoAndSelectsTheTappedRaid(bool raid1Clear, string finger, int tapped)
	{
		Harness.StartMain();
		UserData.Raid1Clear = raid1Clear;
		UserData.RaidTicket2 = 1;
		RaidMapControl map = Common.PopupCreate("Popup_RaidMap").GetComponent<RaidMapControl>();
		map.ChapterPoint();
		// Raid 2 is enabled only once raid 1 is cleared, and the finger moves from raid 1 to raid
		// 2 to match. OnChapter still selects a disabled raid when called directly.
		Assert.Equal(raid1Clear, map.bt_chapter[1].enabled);
		Assert.Equal(finger, map.sp_finger.transform.parent.name);

		map.OnChapter(GameObject.Find("BT_Raid_" + tapped));
		Engine.Step();
		Assert.Equal(tapped, RaidMapControl.SelectRaid);
		Assert.Equal(Localization.Get("raidlongname" + tapped), Harness.Text("T_Head"));
		// Raid 3 shows 1/3, matching RaidTicket2 set to 1, while raids 1 and 2 show 3/3.
		Assert.Equal("Start (" + (tapped == 3 ? 1 : 3) + "/3)", Harness.Text("T_Start"));
	}

	[Theory]
	[InlineData(1, "150", "343197 / 343197", "1189 - 2480")]
	[InlineData(2, "250", "959761 / 959761", "2723 - 5591")]
	[InlineData(3, "300", "2500380 / 2500380", "4428 - 9032")]
	public void RaidBossTakesTheRaidsLevelStatsAndFireKey(int raid, string level, string hp, string atk)
	{
		Raid(raid);
		Engine.Run(0.1f);
		Assert.Equal(level, Harness.Text("T_MonsterLevel"));
		Assert.Equal(hp, Harness.Text("T_MonsterHp"));
		Assert.Equal(atk, Harness.Text("T_MonsterAtk"));
		// The raid's stage list has 16 entries, with the key enabled at the last one, index 15.
		Assert.Equal(16, MonsterData.keyBoardEnableByStage.Count);
		Assert.True(MonsterData.keyBoardEnableByStage[15]);
	}

	[Theory]
	[InlineData(2, 28, false, 31, true, false, "1,500")]
	[InlineData(3, 178, true, 181, true, true, "1,500")]
	public void RaidClearGivesPiecesHeroSwordAndGold(int raid, int before, bool own16, int after, bool hero, bool sword, string gold)
	{
		// Raid 2 adds 3 pieces (28 to 31), and raid 3 takes 178 to 181. Both grant hero 16, and
		// the legend sword comes only when hero 16 was already owned.
		Raid(raid, own16 ? new[] { 0, 16 } : new[] { 0 });
		UserData.RaidDragonPiece = before;
		Engine.Step();
		GameManager.gameResultSystem.StageClear();
		Engine.Run(2.5f);
		Assert.Equal(after, UserData.RaidDragonPiece);
		Assert.Equal(hero, UserData.EnctoDecBool(UserData.charInfo[16].own));
		Assert.Equal(sword, UserData.LegendSword);
		// Neither row is raid 1, so Raid1Clear stays false; both show 1,500 gold once back in
		// Main.
		Assert.False(UserData.Raid1Clear);
		Harness.Find<TreasurePopup>().OnBack();
		Engine.Run(6);
		Assert.Equal(gold, Harness.Text("T_Gold"));
	}

	[Fact]
	public void BreathWarnsCountsDownAndBurnsThenComesBack()
	{
		Raid(1);
		Strong(0);
		// With 0 attack the fight goes on, and at 9.1 seconds the breath tutorial shows. Five taps
		// 0.6 seconds apart page through it, leaving the countdown at 3.
		Engine.Run(9.1f);
		Assert.Equal(Localization.Get("breathtuto0"), Harness.Text("T_Text"));
		for (int i = 0; i < 5; i++)
		{
			Harness.Find<BreathTutoControl>().OnTouch();
			Engine.Run(0.6f);
		}
		Assert.Equal("3", Harness.Text("T_Count"));
		int hp = GameManager.instance.character.currentHp.EncToDecInt();
		// 3.5 seconds later the tutorial is gone, the breath has dealt at least 99999 damage and
		// its sound played; 15 seconds on it warns again.
		Engine.Run(3.5f);
		Assert.False(Shown("BreathTuto(Clone)"));
		Assert.True(hp - GameManager.instance.character.currentHp.EncToDecInt() >= 99999);
		Assert.Contains("Sound: play DragonFireBreath", Engine.Records);
		Engine.Run(15);
		Assert.True(Shown("BreathTuto(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FallenHeroIsReplacedByAnotherOwnedOne()
	{
		Raid(1, 0, 1);
		// Without Strong, hero 0 falls within 12 seconds; continuing brings in hero 1, Zenobia,
		// and re-enables touch.
		Engine.Run(12);
		Assert.Equal("Heroes able to fight: 1/2", Harness.Text("T_Info1"));
		Harness.Find<GameOverPopup>().OnRaidContinue();
		Engine.Run(1);
		Assert.Equal(1, UserData.SelectCharacter);
		Assert.Equal("Zenobia", Harness.Text("T_CharName"));
		Assert.Null(Harness.Find<GameOverPopup>());
		Assert.True(GameManager.touchEnable);
		Engine.Run(12);
		// When hero 1 falls too, only the in-app raid option is left, and OK puts the selection
		// back to hero 0.
		Assert.True(Harness.Find<GameOverPopup>().inappraid.activeSelf);
		Assert.False(Harness.Find<GameOverPopup>().raid.activeSelf);
		Harness.Find<GameOverPopup>().OnOk();
		Engine.Run(0.1f);
		Assert.Equal(0, UserData.SelectCharacter);
	}
}
