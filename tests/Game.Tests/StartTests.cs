/*
 * Checks the first start: the map and Welcome show, lives are full, the five-day reminder is
 * scheduled and a lollipop costs 30. Connecting logs in as user 1001, syncs and gives 3 lollipops,
 * while Play only closes Welcome.
 */
using UnityEngine;
using Xunit;

// The start and the Welcome popup.
public class StartTests : GameTest
{
	[Fact]
	public void StartLoadsShowsMapAndWelcome()
	{
		StartGame();

		Assert.True(Shown("Welcome/buttonFBconnectIdle"));
		Assert.True(Shown("Map/level1"));
		Assert.Equal(Main.user.maxLives, Main.user.lives);
		Assert.True(NotificationPlugin.Schedule.ContainsKey((int)Notifications.Type.FIVE_DAYS_PASSED));
		Assert.Equal(30, ShopGoods.GetItemPrice(BoosterLolipop.instance.id));
	}

	[Fact]
	public void ConnectLogsInSyncsAndGivesLollipops()
	{
		StartGame();
		LogIn();

		Assert.False(Shown("Welcome"));
		Assert.True(Main.user.isLoggedOn);
		Assert.Equal("1001", Main.user.lastLoginId);
		Assert.Equal(3, BoosterLolipop.instance.count);
		Assert.True(Server.players.ContainsKey("1001"));
	}

	[Fact]
	public void PlayClosesWelcome()
	{
		StartGame();
		Click("Welcome/buttonNothanksIdle");

		Assert.False(Shown("Welcome"));
		Assert.False(Main.user.isLoggedOn);
	}
}
