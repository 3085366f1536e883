/*
 * Drives the shop through the test harness and checks purchases, product delivery and the saved
 * state. The first test taps purchase twice while loading and expects one purchase record. It then
 * pays a purchase that stays pending until a restore grants the equip bonus. The theory passes
 * each product key through ShopManager.ProductProvide and compares a compact State string with the
 * PlayerPrefs copies. The helpers reach private static ShopManager members by reflection, so
 * Verified sets inappItem before it invokes OnVerificationComplete.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Flags for the private static ShopManager members that Verified and Call look up; with the
	/// wrong flags the lookups return null and the following SetValue or Invoke throws.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;

	[Fact]
	public void ShopBuysUnpaidThenPaidAndRestores()
	{
		Harness.StartMain();
		Harness.Find<MainManager>().OnShop();
		Engine.Step();
		ShopPopup shop = Harness.Find<ShopPopup>();
		Assert.EndsWith(Localization.Get("goldpurchase1info"), Harness.Text("T_GoldInfo"));
		Flip("TG_ItemTab");
		Assert.Equal(Localization.Get("inappEquip"), Harness.Text("T_ItemTitle"));
		// The second tap comes while the loading popup is up; the Single check below expects only
		// one Purchase record from both taps.
		shop.OnPurchase();
		shop.OnPurchase();
		Assert.True(MainManager.loadingPopup);
		Engine.Run(1);
		Assert.False(MainManager.loadingPopup);
		Assert.True(MainManager.ButtonSwitch);
		Assert.Single(Engine.Records, r => r.StartsWith("Purchase:"));
		// The pack purchase must also clear the loading popup and leave the gold label at 0.
		Harness.Find<MainManager>().OnCharacterPack();
		Harness.Find<CharacterPackPopup>().OnBuy();
		Engine.Run(1);
		Assert.False(MainManager.loadingPopup);
		Assert.Equal("0", Harness.Text("T_Gold"));

		// Only this next purchase is paid; after eight seconds the bonus is still unset, the
		// loading popup is still up and no dialog has been recorded.
		AndroidInAppPurchaseManager.PayNextPurchase();
		shop.OnPurchase();
		Engine.Run(8);
		Assert.False(UserData.inapplist.EquipBonus);
		Assert.True(MainManager.loadingPopup);
		Assert.DoesNotContain(Engine.Records, r => r.StartsWith("Dialog:"));

		// Restore must close the popup, save EquipBonus as true into inapplist and record a
		// success dialog.
		ShopManager.Instance.Restore();
		Engine.Step();
		Assert.False(MainManager.loadingPopup);
		Assert.Contains("\"EquipBonus\":true", PlayerPrefs.GetString("inapplist"));
		Assert.Contains("Dialog: " + Localization.Get("restore") + ": " + Localization.Get("restoresuccess"), Engine.Records);
		// Flipping to the gold tab and back rebuilds the item tab, which should now show Equip
		// disabled and Exp as its title.
		Flip("TG_GoldTab");
		Flip("TG_ItemTab");
		Assert.False(GameObject.Find("BT_Equip").GetComponent<UIButton>().isEnabled);
		Assert.Equal(Localization.Get("inappExp"), Harness.Text("T_ItemTitle"));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// Expected strings use the State format: gold, one digit per charInfo entry, the five flags,
	/// then the pending bonus. Character14 sets one character digit, while CharacterPack1 sets four
	/// and leaves 1000 as bonus rather than gold.
	/// </summary>
	[Theory]
	[InlineData("Gold", "5000 10000000000000000 00000 0")]
	[InlineData("Gold_1", "12000 10000000000000000 00000 0")]
	[InlineData("Gold_2", "30000 10000000000000000 00000 0")]
	[InlineData("Equip", "0 10000000000000000 10000 0")]
	[InlineData("Exp", "0 10000000000000000 01000 0")]
	[InlineData("BloodSteal", "0 10000000000000000 00100 0")]
	[InlineData("Continue", "0 10000000000000000 00010 0")]
	[InlineData("Auto", "0 10000000000000000 00001 0")]
	[InlineData("Character14", "0 10000000000000100 00000 0")]
	[InlineData("CharacterPack1", "0 10000000001111000 00000 1000")]
	[InlineData("RaidOneMore", "0 10000000000000000 00000 0")]
	public void ProductProvideGivesEachProductAndSaves(string product, string after)
	{
		Harness.Start();
		ShopManager.ProductProvide(ShopManager.Instance.InAppList[product]);
		Assert.Equal(after, State());
		// Each check compares memory with its saved copy, so a product that changes state without
		// saving fails here.
		Assert.Equal(UserData.UserGold, UserData.EncToDecInt(PlayerPrefs.GetString("UserGold", Common.Zero)));
		Assert.Equal(JsonFx.Json.JsonWriter.Serialize(UserData.charInfo), PlayerPrefs.GetString("charInfo"));
		Assert.Equal(JsonFx.Json.JsonWriter.Serialize(UserData.inapplist), PlayerPrefs.GetString("inapplist"));
	}

	[Fact]
	public void TheBonusIsPaidOnceAfterTheProductIsProvided()
	{
		Harness.StartMain();
		// The pending bonus of 1000 from CharacterPack1 moves into gold within a second, and the
		// label shows it with a thousands separator.
		Verified("CharacterPack1");
		Engine.Run(1);
		Assert.Equal(1000, UserData.UserGold);
		Assert.Equal("1,000", Harness.Text("T_Gold"));
		Assert.Equal(UserData.userGold, PlayerPrefs.GetString("UserGold"));
		// A second verified product must not pay the bonus again: gold stays 1000 and the bonus
		// reads 0.
		Verified("Exp");
		Engine.Run(1);
		Assert.Equal("1000 10000000001111000 01000 0", State());
		Assert.Equal("1,000", Harness.Text("T_Gold"));
	}

	// What WebConnect does when the receipt server answers "1000" for a product kept (not consumed).
	static void Verified(string product)
	{
		// Stores the product through Lock.Encrypt into the private static inappItem, then runs the
		// completion handler.
		typeof(ShopManager).GetField("inappItem", Hidden).SetValue(null, Lock.Encrypt(ShopManager.Instance.InAppList[product]));
		Call("OnVerificationComplete");
	}

	static object Call(string method, params object[] args)
	{
		// The overload is chosen from the runtime types of args, so a null argument would throw in
		// GetType; with no args the parameterless method is found.
		return typeof(ShopManager).GetMethod(method, Hidden, null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(null, args);
	}

	static void Flip(string name)
	{
		UIToggle toggle = GameObject.Find(name).GetComponent<UIToggle>();
		// Inverting the value switches the tab; two flips in a row return to the item tab.
		toggle.value = !toggle.value;
	}

	// Gold, owned characters, the Equip/Exp/BloodSteal/Continue/Auto flags, the pending bonus.
	static string State()
	{
		UserData.InAppList l = UserData.inapplist;
		// EnctoDecBool turns each encrypted own flag into 1 or 0, one digit per charInfo entry in
		// list order.
		return UserData.UserGold + " " + string.Concat(UserData.charInfo.Select(c => UserData.EnctoDecBool(c.own) ? 1 : 0)) + " "
			+ string.Concat(new[] { l.EquipBonus, l.ExpBonus, l.BloodStealBonus, l.ContinueBonus, UserData.InAppAuto }.Select(b => b ? 1 : 0))
			+ " " + Lock.Decrypt(ShopManager.Instance.bonus);
	}
}
