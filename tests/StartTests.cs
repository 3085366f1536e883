using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void IntroShowsTheWarningThenMainShowsTheGold()
	{
		Harness.Start();
		Engine.Step();
		Assert.Equal("Intro", Application.loadedLevelName);
		Assert.Equal(Localization.Get("warningnotsave"), Harness.Text("T_WarningInfo"));
		Assert.Equal(Engine.ApplicationIdentifier, Common.packageName);
		Assert.NotNull(UserData.time);

		Engine.Run(3);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal("0", Harness.Text("T_Gold"));
		Assert.Empty(Engine.Errors);
	}
}
