/*
 * Plays level 1, 3 and 7 to their end through LevelTest's helpers and checks what follows: the
 * Level Completed panel with score, stars and the saved best, and the Level Failed panel with the
 * life spent, the goal and the way back to Level Start. Best scores go into
 * Main.user.levelsHistory and PlayerPrefs, and the tests read both after each win.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The end of a level, won or lost, and the level's goal; stars and best scores.
public class EndOfLevelTests : LevelTest
{
	[Fact]
	public void WinShowsLevelCompletedWithScoreStarsSavedBestAndNextOpensTheNextLevel()
	{
		Play(1);
		Win(1820);
		long score = Scores.current;
		Assert.Equal(score.ToString(), Text("LevelCompleted/textFieldTarget"));
		Wait(1.6f);
		// After 1.6 s, the count of lit stars matches what Level.GetStarsCount gives for the
		// score.
		Assert.Equal(Level.GetStarsCount(score), new[] { 1, 2, 3 }.Count(i => Shown("LevelCompleted/star" + i)));
		Assert.Equal(new[] { score }, Main.user.levelsHistory);
		Assert.Equal(score.ToString(), PlayerPrefs.GetString("levelsHistory"));

		Click("LevelCompleted/buttonNextIdle");
		Wait(0.6f);
		Assert.True(Shown("LevelStart"));
		Assert.Equal(2, Level.current.id);
	}

	[Fact]
	public void LossCostsALifeShowsTheGoalAndRetryOpensLevelStart()
	{
		Play(1);
		GiveUp();
		// The loss takes one life.
		Assert.Equal(4, Main.user.lives);
		Assert.Equal("Level 1 failed", Text("LevelFailed/tf_title"));
		Assert.Equal("You needed 2000 points.", Text("LevelFailed/tf_hint"));
		Assert.Equal(Scores.current.ToString(), Text("LevelFailed/tf_target"));

		Click("LevelFailed/buttonScoresIdle");
		Assert.True(Shown("LevelDescription"));
		Click("LevelDescription/popupBG");
		Click("LevelFailed/buttonRetryIdle");
		Assert.True(Shown("LevelStart"));
		Assert.Equal(1, Level.current.id);
	}

	[Fact]
	public void RetryAtOneLifeLeftOpensBoosterHelpThenLevelStart()
	{
		Play(1);
		// After the loss, one life is left, so Retry opens Booster Help before Level Start.
		Main.user.lives = 2;
		GiveUp();
		Click("LevelFailed/buttonRetryIdle");
		Assert.True(Shown("BoosterHelp"));
		Assert.False(Shown("LevelStart"));
		Click("BoosterHelp/buttonContinue");
		Assert.True(Shown("LevelStart"));
	}

	[Fact]
	public void LevelDescriptionShowsTheGoalAndIconOfTheLevel()
	{
		Play(7, 6);
		// Level 7 runs out of time; Quit from that panel leads to Level Failed.
		Timed.timer.leftTime = 0.1f;
		Frames(3);
		Click("LevelFailedIngame/OutOfMoves/btnQuit");
		Wait(3.1f);
		Click("LevelFailed/buttonScoresTimeIdle");

		Assert.Equal("Beat the clock", Text("LevelDescription/tfIntro"));
		Assert.StartsWith("Score 2400 points in 60 seconds.", Text("LevelDescription/tfDescription"));
		Assert.True(Shown("LevelDescription/typeReachScoreTime"));
		Assert.False(Shown("LevelDescription/typeReachScore"));
	}

	[Fact]
	public void ReplayKeepsTheBestScore()
	{
		Play(1, 1);
		// A stored best of 5000 is above the score of about 1820, so the win keeps it; the later
		// win at 5100 or more replaces it.
		Main.user.levelsHistory[0] = 5000;
		Win(1820);
		Assert.Equal(new long[] { 5000 }, Main.user.levelsHistory);

		Click("LevelCompleted/buttonClose");
		Click("Map/level1");
		Click("LevelStart/buttonPlay");
		Wait(3.5f);
		Win(5100);
		Assert.Equal(new[] { Scores.current }, Main.user.levelsHistory);
		Assert.Equal(Scores.current.ToString(), PlayerPrefs.GetString("levelsHistory"));
	}

	[Fact]
	public void WinOfTheLevelABoosterNeedsShowsBoosterUnlocked()
	{
		// Winning level 3 unlocks the lollipop.
		Play(3, 2);
		Win(1820);
		Assert.True(Shown("BoosterUnlocked"));
		Assert.Equal("Lollipop is unlocked!", Text("BoosterUnlocked/tf_hint"));
	}
}
