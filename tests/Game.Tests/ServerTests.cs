/*
 * Tests the Facebook and server paths against a local game server. They cover failure alerts, the
 * sync of scores, coins, episodes, friends and requests at login, the merge of local and server
 * progress, local reminder notifications and interstitial ads. Each test gets fresh user ids from
 * FreshUsersTest and seeds Server.players or notifications before the start. WaitForServer is
 * called once for each round trip the test expects.
 */
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine;
using Xunit;

// Alert, server sync, local notifications and ads.
public class ServerTests : FreshUsersTest
{
	[Fact]
	public void FacebookFailureShowsAlertWhoseRetryLogsIn()
	{
		// With FB_USER at "1" the connect ends in the facebook_error alert with no login; clearing
		// it and starting the server lets Retry log in and register me.
		Environment.SetEnvironmentVariable("FB_USER", "1");
		StartGame();
		Click("Welcome/buttonFBconnectIdle");
		Assert.Equal(Localization.t("facebook_error"), Text("Alert/tf_hint"));
		Assert.False(Main.user.isLoggedOn);

		Environment.SetEnvironmentVariable("FB_USER", null);
		StartServer();
		Click("Alert/buttonRetryIdle");
		WaitForServer();
		Assert.True(Main.user.isLoggedOn);
		Assert.True(Server.players.ContainsKey(me));
	}

	[Fact]
	public void NoConnectionShowsAlertWithoutRetryAndStopsPurchases()
	{
		// No server answers at this address, so login shows no_internet without a Retry button,
		// and a Bank purchase opens the alert instead of buying.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1/api/");
		StartGame();
		LogIn();
		Assert.Equal(Localization.t("no_internet"), Text("Alert/tf_hint"));
		Assert.False(Shown("Alert/buttonRetryIdle"));

		Click("Alert/buttonClose");
		Click("StatusBar/coinsBlock");
		Click(Buy(0));
		Assert.True(Shown("Alert"));
	}

	[Fact]
	public void LoginSyncsProgressBalanceFriendsAndRequests()
	{
		// Ben has two scores and two episodes, and Ben and Clara each sent me a request; locally
		// the user has two scores and 40 coins before login.
		Server.players[ben] = new GameServer.Player { scores = { 900, 800 }, episodes = 2 };
		Note(ben, Booster.ITEM_GIFT_LIFE);
		Note(clara, Booster.ITEM_3_EXTRA_MOVES);
		StartGame();
		Main.user.levelsHistory.AddRange(new long[] { 500, 700 });
		Main.user.coins = 40;
		LogIn();

		// Login uploads the local scores and coins, loads Ben's history, places Ben at the first
		// two gates and leaves the third empty, and counts only Ben's life request as a message.
		Assert.Equal(new long[] { 500, 700 }, Server.players[me].scores);
		Assert.Equal(40, Server.players[me].coins);
		Assert.Equal(new long[] { 900, 800 }, ServerData.GetEntityById(ben).levelsHistory.ConvertAll(l => l.scores));
		Assert.Equal(new[] { ben }, Map.Instance.episodes[0].sids);
		Assert.Equal(new[] { ben }, Map.Instance.episodes[1].sids);
		Assert.Empty(Map.Instance.episodes[2].sids);
		Assert.Equal(1, Main.user.messages);
		Assert.Equal(ben, ServerData.messageEntities[0].sid);
	}

	[Fact]
	public void ServerMergeKeepsHigherScoresAndMoreEpisodes()
	{
		// Local 100,500 against server 300,200,700,0 keeps the higher score per level, 300 and
		// 500, and appends 700, while the trailing 0 adds no level; episode 3 gives unlocked 2 and
		// 3, and coins take the server's 77.
		Assert.Equal(new long[] { 300, 500, 700 }, Merge(new long[] { 100, 500 }, 3, 300, 200, 700, 0));
		Assert.Equal(new[] { 2, 3 }, Main.user.unlockedEpisodes);
		Assert.Equal(77, Main.user.coins);

		// Local episodes beyond the server's are kept, and so is the longer local history's extra
		// 900.
		Main.user.unlockedEpisodes = new List<int> { 2, 3, 4 };
		Assert.Equal(new long[] { 300, 500, 900 }, Merge(new long[] { 100, 500, 900 }, 2, 300));
		Assert.Equal(new[] { 2, 3, 4 }, Main.user.unlockedEpisodes);
	}

	[Fact]
	public void LoginAsAnotherPlayerTakesTheServerProgress()
	{
		Server.players[me] = new GameServer.Player { scores = { 50 }, episodes = 1 };
		StartGame();
		// The last login id differs from the player logging in, so the local progress is replaced
		// by the server's (score 50, episode 2 only) and the server scores stay as they were.
		Main.user.lastLoginId = ben;
		Main.user.levelsHistory.AddRange(new long[] { 100, 500, 900 });
		Main.user.unlockedEpisodes.AddRange(new[] { 2, 3 });
		LogIn();

		Assert.Equal(new long[] { 50 }, Main.user.levelsHistory);
		Assert.Equal(new[] { 2 }, Main.user.unlockedEpisodes);
		Assert.Equal(new long[] { 50 }, Server.players[me].scores);
	}

	[Fact]
	public void LoginAfterLogoutSyncsAgainAndTheLollipopsComeOnce()
	{
		Note(ben, Booster.ITEM_GIFT_LIFE);
		StartGame();
		LogIn();
		Click("StatusBar/settings/buttonSettings");
		Click("StatusBar/settings/settingsOn/buttonFacebook");
		Click("FacebookLogout/buttonLogout");
		Assert.False(Main.user.isLoggedOn);
		// After the logout the message count is reset, so the single 1 seen after logging in again
		// shows that a fresh sync ran, while the lollipops stay at 3 and are not doubled.
		Main.user.messages = 0;
		Click("StatusBar/settings/buttonSettings");
		Click("StatusBar/settings/settingsOn/buttonFacebook");
		WaitForServer();
		WaitForServer();
		WaitForServer();

		Assert.True(Main.user.isLoggedOn);
		Assert.Equal(1, Main.user.messages);
		Assert.Equal(3, BoosterLolipop.instance.count);
	}

	[Fact]
	public void RemindersAndUnlockNoticeAreScheduledOnTheDevice()
	{
		// A CONTENT_UNLOCKED entry left from a previous run must be cleared at start, while the
		// two- and five-day reminders are scheduled with their localized texts.
		NotificationPlugin.Schedule.Clear();
		NotificationPlugin.Schedule[(int)Notifications.Type.CONTENT_UNLOCKED] = ("left from the last run", DateTime.Now);
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		Assert.False(NotificationPlugin.Schedule.ContainsKey((int)Notifications.Type.CONTENT_UNLOCKED));
		AssertScheduled(Notifications.Type.TWO_DAYS_PASSED, 2, "local_notif_2_days");
		AssertScheduled(Notifications.Type.FIVE_DAYS_PASSED, 5, "local_notif_5_days");

		// Reaching the gate at level 11 schedules the unlock notice three days ahead.
		CheatsAndHelpers.SetLevelProgress(10);
		Click("Map/level11");
		AssertScheduled(Notifications.Type.CONTENT_UNLOCKED, 3, "local_notif_locker");
	}

	[Fact]
	public void StartCachesOneAdAndShowsItOnceCached()
	{
		// The Chartboost stub logs calls in order: the start caches the Default interstitial and
		// shows it only after caching.
		Chartboost.log.Clear();
		StartGame();
		Assert.Equal(new[] { "cacheInterstitial Default", "showInterstitial Default", "didDisplayInterstitial Default" }, Chartboost.log);
	}

	/// <summary>
	/// Builds a start reply with currency 77, the given episode and one history entry per server
	/// score, each with one star, then applies it over the local history and returns the merged
	/// list.
	/// </summary>
	static List<long> Merge(long[] local, int episode, params long[] server)
	{
		Main.user.levelsHistory = new List<long>(local);
		string history = string.Join(",", Array.ConvertAll(server, s => "{\"scores\":" + s + ",\"stars\":1}"));
		ServerData.StartGame(new JSONObject("{\"success\":true,\"game\":{\"currency\":77,\"episode\":" + episode + "},\"history\":[" + history + "]}"));
		return Main.user.levelsHistory;
	}

	/// <summary>
	/// Checks text and due time; the 10-second window allows for the time between scheduling and
	/// the check, e.g. 2 days must fall 172790 to 172800 s ahead.
	/// </summary>
	static void AssertScheduled(Notifications.Type type, int days, string key)
	{
		(string text, DateTime due) = NotificationPlugin.Schedule[(int)type];
		Assert.Equal(Localization.t(key), text);
		Assert.InRange((due - DateTime.Now).TotalSeconds, days * 86400 - 10, days * 86400);
	}

	[Fact]
	public void SpendingAllCoinsLeavesZeroOnBothSides()
	{
		StartGame();
		// The 150 coins are uploaded at login; buying the first shop group spends them all, so
		// both sides reach 0.
		Main.user.coins = 150;
		LogIn();
		Click("StatusBar/buttonShop");
		Click("Shop/itemsContainer/group1/buttonBuy");
		WaitForServer();
		Assert.True(Shown("BoosterBought"));
		Assert.Equal(0, Server.players[me].coins);
		Assert.Equal(0, Main.user.coins);
	}

	[Fact]
	public void AcceptedRequestsComeBackToTheAskerAsGifts()
	{
		StartGame();
		LogIn();
		// Me asks friends for a life, then at the level 11 gate for an episode; Ben accepts both,
		// then me accepts what comes back.
		Click("StatusBar/livesBlock");
		Click("GetMoreLives/buttonAsk");
		Click("AskForHelp/buttonSend");
		Click("AskForHelp/buttonClose");
		CheatsAndHelpers.SetLevelProgress(10);
		Click("Map/level11");
		Click("UnlockMoreLevelsAskFriends/buttonEnter");
		Click("AskForHelp/buttonSend");
		WaitForServer();

		// Ben sees Anna (me) asking for a life; accepting keeps his lives at 3 and his episodes at
		// 0.
		Assert.Equal(Localization.t("popup_messages_ask_life", "Anna"), AcceptBothMessagesAs(ben));
		Assert.Equal(3, Main.user.lives);
		Assert.Equal(0, Server.players[ben].episodes);

		// Back as me, the gifts from Ben add one life and unlock episode 2, which clears the
		// episode 2 lock.
		Assert.Equal(Localization.t("popup_messages_life", "Ben"), AcceptBothMessagesAs(me));
		Assert.Equal(4, Main.user.lives);
		Assert.Equal(new[] { 2 }, Main.user.unlockedEpisodes);
		Assert.False(Shown("Map/episode2/lock"));
	}

	// Starts as the player on a device of his own with 3 lives and accepts the two messages; answers the first one's text.
	string AcceptBothMessagesAs(string player)
	{
		// Switching the Facebook user, wiping PlayerPrefs and logging out before the restart give
		// that player a fresh start.
		Environment.SetEnvironmentVariable("FB_USER", player);
		PlayerPrefs.DeleteAll();
		FB.Logout();
		Restart();
		LogIn();
		// Lives are set below full after login, so a life gift has room to show.
		Main.user.lives = 3;
		Click("StatusBar/messagesBlock");
		string text = Text("Messages/itemsContainer/message0/tf_text");
		Click("Messages/itemsContainer/message0/buttonAccept");
		WaitForServer();
		Click("Messages/itemsContainer/message1/buttonAccept");
		WaitForServer();
		return text;
	}
}
