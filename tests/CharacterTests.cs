/*
 * Drives the character screen from the main menu: it scrolls through the heroes with wraparound,
 * selects an owned hero and pays gold to overcome it. It then checks the overcome price and the
 * stat bonuses that LimitOverCome computes from its encrypted per-stat counts. The first test sets
 * the static UserData before the screen opens. It calls Engine.Seed just before the overcome so
 * the random stat roll is fixed.
 */
using UnityEngine;
using Xunit;

public class CharacterTests
{
	[Fact]
	public void CharacterScreenBrowsesSelectsAndOvercomes()
	{
		Harness.StartMain();
		UserData.charInfo[2].own = Common.True;
		UserData.UserGold = 150;
		Harness.Find<MainManager>().OnCharacter();
		Engine.Step();
		Assert.Equal(Localization.Get("charname0"), Harness.Text("T_Name"));

		SelectCharacterScrolling scrolling = Harness.Find<SelectCharacterScrolling>();
		// Prev from the first hero wraps to hero 16, which shows no overcome button, and selecting
		// it leaves UserData.SelectCharacter at 0.
		scrolling.OnPrev();
		Assert.Equal(Localization.Get("charname16"), Harness.Text("T_Name"));
		Assert.Null(GameObject.Find("BT_OverCome"));
		scrolling.SelectCharacter();
		Assert.Equal(0, UserData.SelectCharacter);

		// Three Next steps from 16 wrap through 0 and 1 to hero 2, the one marked owned above.
		scrolling.OnNext();
		scrolling.OnNext();
		scrolling.OnNext();
		Assert.Equal(Localization.Get("charname2"), Harness.Text("T_Name"));
		scrolling.SelectCharacter();
		// The selection is saved encrypted in PlayerPrefs, so it is decoded before the comparison.
		Assert.Equal("2", PlayerPrefs.GetString("selectCharacter").EncToDecInt().ToString());
		Assert.Null(GameObject.Find("BT_Select"));

		Engine.Seed(0);
		Harness.Find<CharacterPopup>().OnOverCome();
		// The first overcome costs 100 (the all-zero row of OvercomePriceAndBonuses), so 150 gold
		// drops to 50, and T_Price then shows the next price, 150.
		Assert.Equal("50", Harness.Text("T_Gold"));
		Assert.Equal("150", Harness.Text("T_Price"));
		Assert.Equal(1, UserData.charInfo[2].overcome.TotalOverComeCount());
		Assert.Equal("165.0% [00ff00](+5)[-]", Harness.Text("T_Cp"));

		// The second overcome would cost 150 with only 50 left, so it is refused and gold and
		// count stay as they were.
		Harness.Find<CharacterPopup>().OnOverCome();
		Engine.Step();
		Assert.Equal(Localization.Get("notenoughgold"), Harness.Text("T_Info"));
		Assert.Equal(50, UserData.UserGold);
		Assert.Equal(1, UserData.charInfo[2].overcome.TotalOverComeCount());
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(0, 0, 0, 0, 0, 100, 0, 0, 0, 0, 0)]
	[InlineData(3, 2, 1, 4, 5, 850, 45, 250, 2, 20, 5)]
	public void OvercomePriceAndBonuses(int atk, int hp, int cri, int cp, int evs, int price, int bAtk, int bHp, int bCri, int bCp, int bEvs)
	{
		Harness.Start();
		LimitOverCome oc = new LimitOverCome();
		// Counts are stored as encrypted strings, so each number is turned into text before
		// encrypting.
		oc.atk = Lock.Encrypt(atk + "");
		oc.hp = Lock.Encrypt(hp + "");
		oc.cri = Lock.Encrypt(cri + "");
		oc.cp = Lock.Encrypt(cp + "");
		oc.evs = Lock.Encrypt(evs + "");
		Assert.Equal(new[] { price, bAtk, bHp, bCri, bCp, bEvs }, new[] { oc.Price(), oc.Atk(0), oc.Hp(0), oc.Cri(0), oc.Cp(0), oc.Evs(0) });
		// Passing the count straight to Atk or Hp on an empty LimitOverCome gives the same bonus
		// as storing it, e.g. 3 gives 45 attack.
		Assert.Equal(new[] { bAtk, bHp }, new[] { new LimitOverCome().Atk(atk), new LimitOverCome().Hp(hp) });
	}
}
