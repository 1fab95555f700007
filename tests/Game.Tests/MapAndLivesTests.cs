/*
 * Drives the game through its UI: tests start it, click objects named by path, and read texts and
 * shown states. They check the status bar, the lives refill and its scheduled notifications, the
 * map chips and locks, the episode gates, the daily bonus, localized texts and the sound switches.
 * Most tests seed Main.user fields before StartGame so the game loads with that progress. Others
 * change state after the start, then advance frames or restart so the game reacts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The status bar, lives, the map, the daily bonus, texts and sound; the lives and episode rules.
public class MapAndLivesTests : GameTest
{
	/// <summary>
	/// Seconds in a day, 86400, used to move lastLoginTime back by whole days against
	/// Main.GetUnixTime.
	/// </summary>
	const int DAY = 24 * 60 * 60;

	/// <summary>
	/// Builds a levels history of count finished levels, each scored 2000, which the map shows as
	/// one star; e.g. History(10) marks levels 1 to 10 done, so level 11 is next.
	/// </summary>
	static List<long> History(int count)
	{
		List<long> list = new List<long>();
		for (int i = 0; i < count; i++)
			list.Add(2000);
		return list;
	}

	/// <summary>
	/// True when the notification plugin holds a pending entry for the type; its schedule is keyed
	/// by the enum's int value.
	/// </summary>
	static bool Scheduled(Notifications.Type type)
	{
		return NotificationPlugin.Schedule.ContainsKey((int)type);
	}

	[Fact]
	public void StatusBarShowsTheUserAndOpensItsDialogs()
	{
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		// With the Welcome popup closed and lives at the start value, the lives field reads Full
		// instead of a countdown.
		Assert.Equal("Full", Text("StatusBar/livesBlock/textFieldValue"));
		Main.user.coins = 120;
		Main.user.lives = 4;
		// Coins and lives are set directly, and one frame lets the status bar pick them up; below
		// full lives the value field shows the timer as MM:SS.
		Frames(1);
		Assert.Equal("4", Text("StatusBar/livesBlock/textFieldLivesCount"));
		Assert.Equal(Main.user.livesTimer.GetTimeString("MM:SS"), Text("StatusBar/livesBlock/textFieldValue"));
		Assert.Equal("120", Text("StatusBar/coinsBlock/textFieldValue"));

		// Each button opens its dialog and the dialog's close hides it again; the button name is
		// the assertion message, so a failure tells which pair broke.
		foreach ((string button, string dialog) in new[] { ("livesBlock", "GetMoreLives"), ("livesBlock/buttonBuy", "GetMoreLives"),
			("coinsBlock", "Bank"), ("coinsBlock/buttonBuy", "Bank"), ("messagesBlock", "Messages"), ("buttonShop", "Shop") })
		{
			Click("StatusBar/" + button);
			Assert.True(Shown(dialog), button);
			Click(dialog + "/buttonClose");
			Assert.False(Shown(dialog), button);
		}

		// The settings button swaps settingsOff for settingsOn; opening Help leaves the panel
		// open, and only a click on the map folds it back.
		Click("StatusBar/settings/buttonSettings");
		Assert.True(Shown("StatusBar/settings/settingsOn"));
		Assert.False(Shown("StatusBar/settings/settingsOff"));
		Click("StatusBar/settings/settingsOn/buttonHelp");
		Assert.True(Shown("Help"));
		Assert.True(Shown("StatusBar/settings/settingsOn"));
		Click("Map");
		Assert.False(Shown("StatusBar/settings/settingsOn"));
		Assert.True(Shown("StatusBar/settings/settingsOff"));
	}

	[Fact]
	public void LivesComeBackWithTheirNotifications()
	{
		StartGame();
		// Dropping to zero lives schedules both the next-life and the all-lives notifications at
		// once.
		Main.user.lives = 0;
		Assert.True(Scheduled(Notifications.Type.LIFE_RESTORE));
		Assert.True(Scheduled(Notifications.Type.ALL_LIVES_RESTORE));

		// Moving the last life time back one restore period and nearly expiring the timer makes
		// one life due; three frames let the timer fire, after which the next-life notice is gone
		// and the full-refill notice stays.
		Main.user.lastLifeAddedTime -= GameConfig.LIFE_RESTORE_TIME;
		Main.user.livesTimer.leftTime = 0.1f;
		Frames(3);
		Assert.Equal(1, Main.user.lives);
		Assert.False(Scheduled(Notifications.Type.LIFE_RESTORE));
		Assert.True(Scheduled(Notifications.Type.ALL_LIVES_RESTORE));

		// Four more periods back bring lives to 5, which ends the timer (null) and removes the
		// full-refill notice.
		Main.user.lastLifeAddedTime -= 4 * GameConfig.LIFE_RESTORE_TIME;
		Main.user.livesTimer.leftTime = 0.1f;
		Frames(3);
		Assert.Equal(5, Main.user.lives);
		Assert.Null(Main.user.livesTimer);
		Assert.False(Scheduled(Notifications.Type.ALL_LIVES_RESTORE));
	}

	[Fact]
	public void MapChipsFollowProgress()
	{
		// Ten finished levels, the first with 5200 points, so level 1 shows three stars against
		// one star for 2000.
		Main.user.levelsHistory = History(10);
		Main.user.levelsHistory[0] = 5200;
		StartGame();
		Click("Welcome/buttonNothanksIdle");

		// Chips past the progress are still drawn (level 20), but level 11, the first after ten
		// done, carries the lock, as does episode 2.
		Assert.True(Shown("Map/level20"));
		Assert.Equal("3", Text("Map/level1/stars"));
		Assert.Equal("1", Text("Map/level2/stars"));
		Assert.Equal("0", Text("Map/level11/stars"));
		Assert.False(Shown("Map/level10/lock"));
		Assert.True(Shown("Map/level11/lock"));
		Assert.True(Shown("Map/episode2/lock"));

		// A chip past the gate opens nothing, the gate chip opens the unlock dialog, and a
		// finished chip opens LevelStart with its number.
		Click("Map/level12");
		Assert.False(Shown("UnlockMoreLevelsAskFriends"));
		Assert.False(Shown("LevelStart"));
		Click("Map/level11");
		Assert.True(Shown("UnlockMoreLevelsAskFriends"));
		Click("UnlockMoreLevelsAskFriends/buttonClose");
		Click("Map/level3");
		Assert.True(Shown("LevelStart"));
		Assert.Equal("Level 3", Text("LevelStart/tfLevel"));
	}

	// Progress past a gate whose episode is still locked (12 levels, episode 2 locked): only the gate the player stands at locks.
	[Fact]
	public void ProgressPastALockedGateStaysPlayable()
	{
		Main.user.levelsHistory = History(12);
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		// Level 14, one past the next level 13, is the chip that carries the lock, while 13 and
		// the earlier gate level 11 both still open LevelStart.
		Assert.True(Shown("Map/level14/lock"));
		Click("Map/level13");
		Assert.Equal("Level 13", Text("LevelStart/tfLevel"));
		Click("LevelStart/buttonClose");
		Click("Map/level11");
		Assert.Equal("Level 11", Text("LevelStart/tfLevel"));
	}

	// Five levels done: the map opens on level 6, the first chip of the second row.
	[Fact]
	public void MapOpensOnTheNextLevel()
	{
		Main.user.levelsHistory = History(5);
		StartGame();
		// The map scrolls so the next level's chip sits at its origin: the map's y offset is the
		// negative of level 6's local y.
		Assert.Equal(-Find("Map/level6").transform.localPosition.y, Find("Map").transform.localPosition.y);
	}

	// The second gate: with episode 2 open, level 16 waits for episode 3, which coins unlock.
	[Fact]
	public void EpisodeGateLocksAndUnlocksTheMap()
	{
		// Fifteen levels done with episode 2 already unlocked put the player at level 16, the
		// second gate; 100 coins cover the unlock.
		Main.user.levelsHistory = History(15);
		Main.user.unlockedEpisodes.Add(2);
		Main.user.coins = 100;
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		Assert.False(Shown("Map/level15/lock"));
		Assert.True(Shown("Map/level16/lock"));
		Assert.False(Shown("Map/episode2/lock"));
		Assert.True(Shown("Map/episode3/lock"));

		// Buying in the unlock dialog adds episode 3 for 60 coins (100 to 40); the lock moves on
		// to level 17, and level 16 now opens LevelStart.
		Click("Map/level16");
		Click("UnlockMoreLevelsAskFriends/buttonBuyIdle");
		Assert.Contains(3, Main.user.unlockedEpisodes);
		Assert.Equal(40, Main.user.coins);
		Assert.False(Shown("Map/level16/lock"));
		Assert.False(Shown("Map/episode3/lock"));
		Assert.True(Shown("Map/level17/lock"));
		Click("Map/level16");
		Assert.True(Shown("LevelStart"));
	}

	// The restart leftover: 2500 s after the last life, one life is due and the next one 1098 s later (not 2502).
	[Fact]
	public void LivesRestoredAcrossRestartKeepTheLeftover()
	{
		StartGame();
		Main.user.lives = 3;
		Main.user.lastLifeAddedTime = Main.GetUnixTime() - 2500;
		// The saved state holds 3 lives and a last life added 2500 s ago; Restart reloads it, so
		// the refill is worked out from the stored time, not from the running timer.
		LocalStorage.Save();
		Restart();

		Assert.Equal(4, Main.user.lives);
		// The range leaves a few seconds for the time the restart itself takes.
		Assert.InRange(Main.user.livesTimer.leftTime, 1095, 1099);
		Assert.Equal("4", Text("StatusBar/livesBlock/textFieldLivesCount"));
	}

	[Fact]
	public void UnfinishedSessionCostsOneLifeOnce()
	{
		Main.user.tutorial.Add(1);
		StartGame();
		PlayLevel(1);
		Assert.True(Main.user.hasActiveSession);
		// Restarting with an open session costs one life (5 to 4) and clears the flag, so the
		// second restart costs nothing more.
		Restart();
		Assert.Equal(4, Main.user.lives);
		Assert.False(Main.user.hasActiveSession);
		Restart();
		Assert.Equal(4, Main.user.lives);
	}

	// Three days away at the end of episode 2 (level 15) unlock episode 3; at level 10 (and after fewer days) nothing opens.
	[Fact]
	public void ThreeDaysAwayAtAnEpisodeEndUnlockIt()
	{
		Main.user.levelsHistory = History(15);
		Main.user.unlockedEpisodes.Add(2);
		// Last login a little over three days ago, at the end of episode 2: the start itself
		// unlocks episode 3 and opens level 16.
		Main.user.lastLoginTime = Main.GetUnixTime() - 3 * DAY - 10;
		StartGame();
		Assert.Contains(3, Main.user.unlockedEpisodes);
		Assert.False(Shown("Map/level16/lock"));

		// The later runs write straight into PlayerPrefs, which Restart reloads: with episodes
		// cleared, two days away unlock nothing.
		PlayerPrefs.SetString("unlockedEpisodes", "");
		PlayerPrefs.SetInt("lastLoginTime", Main.GetUnixTime() - 2 * DAY);
		Restart();
		Assert.Empty(Main.user.unlockedEpisodes);

		// The history is stored comma-joined; with ten levels done, even four days away open
		// nothing, and level 11 stays locked.
		PlayerPrefs.SetString("levelsHistory", string.Join(",", History(10)));
		PlayerPrefs.SetInt("lastLoginTime", Main.GetUnixTime() - 4 * DAY);
		Restart();
		Assert.Empty(Main.user.unlockedEpisodes);
		Assert.True(Shown("Map/level11/lock"));
	}

	[Fact]
	public void DailyBonusIsCheckedAtStartAndOnResume()
	{
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		// No bonus notice is pending before the bonus is taken; taking it adds BONUS_COINS to a
		// fresh user's zero coins, hides the button and schedules the restored notice.
		Assert.False(Scheduled(Notifications.Type.DAILY_BONUS_RESTORED));
		Click("StatusBar/buttonDaiilyBonusIdle");
		Click("FreeGold/buttonTake");
		Assert.Equal(FreeGold.BONUS_COINS, Main.user.coins);
		Assert.False(Shown("StatusBar/buttonDaiilyBonusIdle"));
		Assert.True(Scheduled(Notifications.Type.DAILY_BONUS_RESTORED));

		// The bonus time goes 16 hours back and a resume is raised; that resume with one frame
		// brings the button back and drops the pending notice.
		Main.user.lastBonusAddedTime -= 16 * 60 * 60;
		Engine.ApplicationPause(false);
		Frames(1);
		Assert.True(Shown("StatusBar/buttonDaiilyBonusIdle"));
		Assert.False(Scheduled(Notifications.Type.DAILY_BONUS_RESTORED));
	}

	[Fact]
	public void TextsRefreshAndSoundFollowsTheSwitches()
	{
		// With sound off at start, no SoundCollection object exists until the sound switch turns
		// it on.
		Main.user.SoundSettings = false;
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		// A label is cleared and the localization event raised to check that labels are refilled
		// from the texts.
		Find("StatusBar/buttonShop/tf_shop").GetComponent<Text>().text = "";
		GameEvents.OnLocalizationChanged();
		Assert.Equal("Shop", Text("StatusBar/buttonShop/tf_shop"));

		Click("StatusBar/settings/buttonSettings");
		Assert.Null(Engine.Find("SoundCollection"));
		Click("StatusBar/settings/settingsOn/buttonSound");
		Assert.True(Main.user.SoundSettings);
		Assert.NotNull(Engine.Find("SoundCollection"));
		Assert.Equal("Sound: on", Text("StatusBar/settings/settingsOn/buttonSound/tf_state"));

		// The music switch stops and restarts playback, and stores 0 in musicSettings while off.
		Click("StatusBar/settings/settingsOn/buttonMusic");
		Assert.False(SoundCollection.music.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("musicSettings"));
		Click("StatusBar/settings/settingsOn/buttonMusic");
		Assert.True(SoundCollection.music.isPlaying);
	}
}
