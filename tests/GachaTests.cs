/*
 * Exercises the hero draw from the main menu: the 500-gold price, the castle animation, the result
 * popup and the rules that turn the weights in UserData.gachaPB into a hero or a power stone. The
 * result is read from the encrypted static GachaControl.select. Each draw must raise GachaCount by
 * one and leave the saved PlayerPrefs in step with UserData.
 */
using UnityEngine;
using Xunit;

public class GachaTests
{
	[Fact]
	public void GachaPaysOpensTheCastleAndShowsTheNewHero()
	{
		Harness.StartMain();
		// 499 is one short of the 500 price, so the draw is refused with the not-enough-gold
		// message.
		UserData.UserGold = 499;
		Harness.Find<MainManager>().OnGacha();
		Engine.Step();
		Assert.Equal(Localization.Get("notenoughgold"), Harness.Text("T_Info"));
		Harness.Find<MessagePopup>().OnClose();
		Engine.Step();

		UserData.UserGold = 1000;
		Harness.Find<MainManager>().OnGacha();
		// Gold is taken and saved before the animation starts: 1000 - 500 = 500.
		Assert.Equal("500", Harness.Text("T_Gold"));
		Assert.Equal(500, PlayerPrefs.GetString("UserGold").EncToDecInt());
		Engine.Run(4);
		GachaControl gacha = Harness.Find<GachaControl>();
		// After 4 seconds the castle light is on and the left door is scaled below 0.5; 3.5
		// seconds more reveal the hero.
		Assert.True(gacha.light.activeSelf);
		Assert.True(gacha.leftdoor.transform.localScale.x < 0.5f);

		Engine.Run(3.5f);
		int hero = UserData.EncToDecInt(GachaControl.select);
		Assert.Contains(hero, new[] { 1, 2 });
		Assert.Equal(Localization.Get("characternew"), Harness.Text("T_BottomNew"));
		Assert.Equal(Localization.Get("charname" + hero), Harness.Text("T_Name"));
		Assert.True(Harness.Find<SoloCharacterPopup>().character.GetComponent<CharacterControl>());
		// Splitting the saved charInfo on Common.True gives three pieces, that is two owned
		// heroes: the starting one and the new one.
		Assert.Equal(3, PlayerPrefs.GetString("charInfo").Split(Common.True).Length);
		Assert.Equal(1, UserData.GachaCount);
		Assert.Empty(Engine.Errors);
	}

	// expected 0 = the power stone; max 99 = every hero owned at max exp.
	[Theory]
	[InlineData(0, 1, -1, "1", 2)]
	[InlineData(2, 2, -1, "1", 1)]
	[InlineData(1, -1, -1, "0,0,0,0,0,1", 5)]
	[InlineData(1, -1, 3, "0,0,0,50,1", 4)]
	[InlineData(1, -1, -1, "1", 0)]
	[InlineData(1, -1, 99, "0", 0)]
	public void DrawFollowsTheRules(int count, int own, int max, string weights, int expected)
	{
		// Row by row: with count 0 or 2 the weight on slot 0 is not followed and the draw gives
		// whichever of heroes 1 and 2 is unowned. Only slot 5 weighted gives hero 5. A maxed hero
		// 3 is passed over for hero 4 despite its weight of 50. Only slot 0 weighted, or every
		// hero maxed, gives the stone.
		Harness.StartMain();
		UserData.GachaCount = count;
		for (int i = 0; i < UserData.gachaPB.Length; i++)
		{
			string[] w = weights.Split(',');
			// Slots beyond the listed weights get 0, and every slot is encrypted as UserData
			// stores it.
			UserData.gachaPB[i] = Lock.Encrypt(i < w.Length ? w[i] : "0");
			if (i == own || max == 99)
			{
				UserData.charInfo[i].own = Common.True;
			}
			if (i == max || max == 99)
			{
				UserData.charInfo[i].exp = Lock.Encrypt("7865858");
			}
		}
		UserData.UserGold = 500;
		Harness.Find<MainManager>().OnGacha();
		Engine.Step();
		Assert.Equal(expected, UserData.EncToDecInt(GachaControl.select));
		// A stone result queues exactly one GachaStonePopup type; a hero result queues none.
		Assert.Equal(expected == 0 ? 1 : 0, GachaStonePopup.type.Count);

		Engine.Run(8);
		if (expected == 0)
		{
			bool atk = GachaStonePopup.type[0] == GachaStonePopup.Type.MINATK;
			// The stone is either +3 minimum attack or +50 HP, and the raised equipment is saved
			// under equipItem.
			Assert.Equal(atk ? Localization.Get("minatk") + " +3" : Localization.Get("hp") + " +50", Harness.Text("T_Info"));
			Assert.Equal(atk ? 3 : 50, atk ? UserData.equipItem.MinAtk(false) : UserData.equipItem.Hp(false));
			Assert.True(PlayerPrefs.HasKey("equipItem"));
		}
		else
		{
			Assert.True(UserData.EnctoDecBool(UserData.charInfo[expected].own));
		}
		Assert.Equal(count + 1, UserData.GachaCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OwnedHeroLevelsUpAndSkipShowsItAtOnce()
	{
		Harness.StartMain();
		UserData.charInfo[1].own = Common.True;
		UserData.charInfo[2].own = Common.True;
		// Heroes 1 and 2 are both owned, so either draw is a level-up. Their one cp overcome shows
		// up as (+5) in the cp label.
		UserData.charInfo[1].overcome.cp = UserData.charInfo[2].overcome.cp = Lock.Encrypt("1");
		UserData.UserGold = 500;
		Harness.Find<MainManager>().OnGacha();
		Engine.Run(2.1f);
		int hero = UserData.EncToDecInt(GachaControl.select);
		// Skip after 2.1 seconds removes the castle at once and shows the level-up popup: level 2,
		// 1 min attack, 1 HP, the whole charInfo saved as JSON and the main buttons switched back
		// on.
		Harness.Find<GachaControl>().Skip();
		Engine.Step();
		Assert.Null(Harness.Find<GachaControl>());
		Assert.Equal(Localization.Get("characterlevelup"), Harness.Text("T_BottomNew"));
		Assert.Equal("LV.2", Harness.Text("T_Level"));
		Assert.Equal(UserData.GetCp(hero).ToString("f1") + "% [00ff00](+5)[-]", Harness.Text("T_Cp"));
		Assert.Equal(1, UserData.charInfo[hero].MinAtk(false));
		Assert.Equal(1, UserData.charInfo[hero].Hp(false));
		Assert.Equal(JsonFx.Json.JsonWriter.Serialize(UserData.charInfo), PlayerPrefs.GetString("charInfo"));
		Assert.True(MainManager.ButtonSwitch);
		Assert.Empty(Engine.Errors);
	}
}
