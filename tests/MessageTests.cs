/*
 * Opens the not-enough-gold message with a draw at no gold and checks its buttons. It pauses time
 * and offers an ad, which sets the Gold ad situation. Its shop button swaps the message for the
 * shop and puts time scale back to 1.
 */
using UnityEngine;
using Xunit;

public class MessageTests
{
	[Fact]
	public void NotEnoughGoldOffersTheAdAndTheShop()
	{
		Harness.StartMain();
		Harness.Find<MainManager>().OnGacha();
		Engine.Step();
		MessagePopup message = Harness.Find<MessagePopup>();
		Assert.Equal("Not enough gold.", Harness.Text("T_Info"));
		Assert.True(message.buttonTable.activeSelf);
		Assert.Equal(0, Time.timeScale);

		message.OnWatchAD();
		Assert.Equal(WatchAdSituationType.Gold, ADSManager.Situation);
		Assert.Contains("Ad: defaultZone", Engine.Records);

		message.OnShop();
		Engine.Step();
		Assert.NotNull(Harness.Find<ShopPopup>());
		Assert.Null(Harness.Find<MessagePopup>());
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Engine.Errors);
	}
}
