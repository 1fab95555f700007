/*
 * FreshUsersTest gives each test three new Facebook users, me, Ben and Clara, all friends with
 * each other. It writes them to a temp users file that the game reads through FB_USERS_FILE, and
 * its Dispose puts back the server address a test may change. ShopAndFriendsTests builds on it to
 * check Bank purchases with and without a paid store reply, asking friends for lives or episodes,
 * friend search and check-all, returning players, the unlock dialog and accepting messages. Asked
 * reads back from the server whom me asked, and Friend finds a friend row by first name.
 */
using System;
using System.IO;
using System.Reflection;
using ChartboostSDK;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Fresh Facebook users per test (me, Ben, Clara: friends), the server address put back.
public abstract class FreshUsersTest : GameTest
{
	/// <summary>
	/// Ids grow from 7000 across all instances, so each test's three users have ids that no earlier
	/// test in the process used.
	/// </summary>
	static int nextId = 7000;
	readonly string serverUrl;
	/// <summary>
	/// Field initializers run in order, so me, ben and clara take three consecutive ids.
	/// </summary>
	protected readonly string me = (nextId++).ToString(), ben = (nextId++).ToString(), clara = (nextId++).ToString();

	protected FreshUsersTest()
	{
		// Saved so Dispose can restore it after a test points GAME_SERVER_URL elsewhere.
		serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		// The file name carries the process id, so separate test processes write separate files.
		string path = Path.Combine(Path.GetTempPath(), "fb-users-" + Environment.ProcessId + ".json");
		File.WriteAllText(path, "{\"users\":[" + User(me, "Anna", ben, clara) + "," + User(ben, "Ben", me, clara) + "," + User(clara, "Clara", me, ben) + "]}");
		Environment.SetEnvironmentVariable("FB_USERS_FILE", path);
	}

	static string User(string id, string name, string friend1, string friend2)
	{
		// One user as JSON with a last name made by adding son to the first name, e.g. Ben Benson,
		// and two friend ids.
		return "{\"id\":\"" + id + "\",\"first_name\":\"" + name + "\",\"last_name\":\"" + name + "son\",\"friends\":[\"" + friend1 + "\",\"" + friend2 + "\"]}";
	}

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("FB_USERS_FILE", null);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		base.Dispose();
	}

	static int nextNote = 1000000;

	// A request from a friend to me, as the server holds it.
	protected GameServer.Notification Note(string from, int item)
	{
		// Adds an open request from a friend to me straight to the server list and returns it, so
		// a test can check its state later.
		GameServer.Notification note = new GameServer.Notification { id = nextNote++, sid = from, to = me, item = item, type = 2 };
		Server.notifications.Add(note);
		return note;
	}

	protected static GameObject Buy(int pack)
	{
		// Finds a pack's buy button by its index in the Bank's item list; the tests open the Bank
		// before using it.
		return Bank.Instance.bankItems[pack].transform.FindChild("buttonBuy").gameObject;
	}
}

// The Bank, asking friends, Unlock More Levels and Messages.
public class ShopAndFriendsTests : FreshUsersTest
{
	[Fact]
	public void BankListsPacksAndOnlyAPaidPurchaseAddsCoins()
	{
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		Click("StatusBar/coinsBlock");
		// Eight packs, the last one worth 1000 coins; without PayNextPurchase the store does not
		// pay, so no coins are added or shown.
		Assert.Equal(8, Bank.Instance.bankItems.Count);
		Assert.Equal("1000", Bank.Instance.bankItems[7].tf_count.text);

		Click(Buy(7));
		Assert.Equal(0, Main.user.coins);
		Assert.False(Shown("Bank/coinsBought"));

		// PayNextPurchase makes the next buy succeed, so 1000 coins show in both the dialog and
		// the status bar.
		SoomlaStore.PayNextPurchase();
		Click(Buy(7));
		Assert.Equal(1000, Main.user.coins);
		Assert.Equal("1000", Text("Bank/coinsBought/tf_count"));
		Assert.Equal("1000", Text("StatusBar/coinsBlock/textFieldValue"));
	}

	[Fact]
	public void PaidPurchaseWhenLoggedInIsAddedThroughTheServer()
	{
		// Logged in, the paid first pack is credited on the server, and the local balance follows:
		// 29 coins on both sides.
		StartGame();
		LogIn();
		Click("StatusBar/coinsBlock");
		SoomlaStore.PayNextPurchase();
		Click(Buy(0));
		WaitForServer();

		Assert.Equal(29, Server.players[me].coins);
		Assert.Equal(29, Main.user.coins);
		Assert.True(Shown("Bank/coinsBought"));
	}

	[Fact]
	public void AskForLivesSendsTheRequestToServerAndFacebook()
	{
		// The ask reaches both friends as server life requests and as one Facebook request to the
		// same two ids.
		OpenAskForLives();
		Assert.Equal(Localization.t("popup_ask_for_help_title_life"), Text("AskForHelp/tf_title"));
		Click("AskForHelp/buttonSend");
		WaitForServer();

		Assert.Equal(new[] { ben, clara }, Asked(Booster.ITEM_GIFT_LIFE));
		Assert.Equal(new[] { ben, clara }, FB.requests[FB.requests.Count - 1].to);
	}

	[Fact]
	public void AskFromUnlockWhenNotConnectedLogsInThenOpensAskForHelp()
	{
		// Not logged in, asking from the unlock dialog shows the connect prompt; connecting logs
		// in, closes it and opens AskForHelp titled for an episode.
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		CheatsAndHelpers.SetLevelProgress(10);
		Click("Map/level11");
		Click("UnlockMoreLevelsAskFriends/buttonEnter");
		StartServer();
		Click("AskFriendsNotConnect/buttonConnect");
		WaitForServer();

		Assert.True(Main.user.isLoggedOn);
		Assert.False(Shown("AskFriendsNotConnect"));
		Assert.Equal(Localization.t("popup_ask_for_help_title_episode"), Text("AskForHelp/tf_title"));
		Click("AskForHelp/buttonSend");
		WaitForServer();
		Assert.Equal(new[] { ben, clara }, Asked(Booster.ITEM_OPEN_EPISODE));
	}

	[Fact]
	public void SearchAndCheckAllChooseWhoIsAsked()
	{
		OpenAskForLives();
		FriendItem benItem = Friend("Ben"), claraItem = Friend("Clara");
		Button send = Find("AskForHelp/buttonSend").GetComponent<Button>();
		// Typing clara into the search field hides Ben's row after one frame.
		Find("AskForHelp/tf_search").GetComponent<Text>().text = "clara";
		Frames(1);
		Assert.False(benItem.gameObject.activeSelf);
		Assert.True(claraItem.gameObject.activeSelf);

		// Check All acts only on the rows shown: the first click unticks Clara while the hidden
		// Ben stays ticked, and with no shown row ticked Send is disabled; the second click ticks
		// Clara again.
		Click("AskForHelp/buttonCheckAll");
		Assert.False(claraItem.toggleTickIdle.isOn);
		Assert.True(benItem.toggleTickIdle.isOn);
		Assert.False(send.interactable);
		Click("AskForHelp/buttonCheckAll");
		Assert.True(claraItem.toggleTickIdle.isOn);
		Assert.True(send.interactable);

		// With the search cleared, Clara is unticked by hand, so only Ben is asked, and Send is
		// disabled after sending.
		Find("AskForHelp/tf_search").GetComponent<Text>().text = "";
		Frames(1);
		Click(claraItem.toggleTickIdle.gameObject);
		Click("AskForHelp/buttonSend");
		WaitForServer();
		Assert.Equal(new[] { ben }, Asked(Booster.ITEM_GIFT_LIFE));
		Assert.False(send.interactable);
	}

	[Fact]
	public void ReturningPlayerIsConnectedAndSyncedAtStartAndAsksFriends()
	{
		// After one login, a restart connects on its own: Welcome stays closed, the request
		// waiting on the server counts as one message, and Ben is listed to ask.
		StartGame();
		LogIn();
		Note(ben, Booster.ITEM_GIFT_LIFE);
		Restart();
		WaitForServer();
		WaitForServer();
		WaitForServer();

		Assert.False(Shown("Welcome"));
		Assert.Equal("1", Text("StatusBar/messagesBlock/textFieldValue"));
		Click("StatusBar/livesBlock");
		Click("GetMoreLives/buttonAsk");
		Assert.NotNull(Friend("Ben"));
	}

	[Fact]
	public void SendWithNoShownFriendTickedSendsNothing()
	{
		OpenAskForLives();
		// No friend matches nobody, so Send makes no Facebook request and the dialog stays open.
		Find("AskForHelp/tf_search").GetComponent<Text>().text = "nobody";
		Frames(1);
		Click("AskForHelp/buttonSend");

		Assert.Empty(FB.requests);
		Assert.True(Shown("AskForHelp"));
	}

	[Fact]
	public void SecondLoginLeavesEachGateItsFriendsOnce()
	{
		// Ben and Clara, both at episode 1, stand at the first gate; logging in a second time must
		// still list each of them there once.
		Server.players[ben] = new GameServer.Player { episodes = 1 };
		Server.players[clara] = new GameServer.Player { episodes = 1 };
		StartGame();
		LogIn();
		Click("StatusBar/settings/buttonSettings");
		Click("StatusBar/settings/settingsOn/buttonFacebook");
		Click("FacebookLogout/buttonLogout");
		Click("StatusBar/settings/buttonSettings");
		Click("StatusBar/settings/settingsOn/buttonFacebook");
		WaitForServer();
		WaitForServer();
		WaitForServer();
		CheatsAndHelpers.SetLevelProgress(10);
		Click("Map/level11");

		Assert.Equal(new[] { ben, clara }, Map.Instance.episodes[0].sids);
		Assert.True(Shown("UnlockMoreLevelsAskFriends"));
	}

	[Fact]
	public void UnlockShowsPriceAndAvatarsAndBuysWithServerCoins()
	{
		// Ben at episode 1 becomes the gate's first avatar, its sprite named by his id; coins are
		// given on the server after login, so the price of 60 comes off the server balance, 100 to
		// 40 on both sides.
		Server.players[ben] = new GameServer.Player { episodes = 1 };
		StartGame();
		LogIn();
		CheatsAndHelpers.SetLevelProgress(10);
		Server.players[me].coins = 100;
		Click("Map/level11");
		Assert.Equal("60", Text("UnlockMoreLevelsAskFriends/textFieldPrice"));
		Assert.True(Shown("Map/episode2/avatar1"));
		Assert.Equal(ben, UnlockMoreLevelsAskFriends.Instance.avatars[0].sprite.name);

		Click("UnlockMoreLevelsAskFriends/buttonBuyIdle");
		WaitForServer();
		WaitForServer();
		Assert.Equal(40, Main.user.coins);
		Assert.Equal(40, Server.players[me].coins);
		Assert.Contains(2, Main.user.unlockedEpisodes);
		Assert.False(Shown("Map/level11/lock"));
		Assert.False(Shown("UnlockMoreLevelsAskFriends"));
	}

	[Fact]
	public void MessagesListRequestsFromServerAndAcceptCallsAcceptGift()
	{
		// The note is kept so the test can see the server close it; accepting a life request
		// leaves me at 3 lives and drops the message count to 0.
		GameServer.Notification note = Note(ben, Booster.ITEM_GIFT_LIFE);
		StartGame();
		LogIn();
		Main.user.lives = 3;
		Click("StatusBar/messagesBlock");
		Assert.Equal(Localization.t("popup_messages_ask_life", "Ben"), Text("Messages/itemsContainer/message0/tf_text"));

		Click("Messages/itemsContainer/message0/buttonAccept");
		WaitForServer();
		Assert.False(note.open);
		Assert.Equal(3, Main.user.lives);
		Assert.Equal("0", Text("StatusBar/messagesBlock/textFieldValue"));
	}

	/// <summary>
	/// Starts, logs in and opens AskForHelp through the ask button of the lives dialog.
	/// </summary>
	void OpenAskForLives()
	{
		StartGame();
		LogIn();
		Click("StatusBar/livesBlock");
		Click("GetMoreLives/buttonAsk");
	}

	string[] Asked(int item)
	{
		// Lists the receivers of me's requests for the item in server order, e.g. ben then clara.
		return Server.notifications.FindAll(n => n.sid == me && n.item == item).ConvertAll(n => n.to).ToArray();
	}

	static FriendItem Friend(string firstName)
	{
		// Finds the FriendItem whose first-name label matches, or null when none does.
		return Array.Find(UnityEngine.Object.FindObjectsOfType<FriendItem>(), f => f.tf_firstName.text == firstName);
	}
}
