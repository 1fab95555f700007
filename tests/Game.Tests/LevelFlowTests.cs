/*
 * Follows a level from the map to the board: Level Start with its stars and booster icons, the
 * in-game HUD, the start banner, and level 1's tutorial, which limits which balls can be touched
 * and which swaps are allowed. Other facts change the screen's resolution to move between the
 * landscape and portrait layouts, and press the back key. Each test builds the game through
 * GameTest and steps frames after every action before it checks what is shown.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Level Start, the in-game HUDs, the start banner and the tutorial, screen changes, the back key.
public class LevelFlowTests : GameTest
{
	/// <summary>
	/// The tutorial disables the colliders of balls the player may not touch.
	/// </summary>
	static bool Touchable(int x, int y)
	{
		return Cell.GetBall(x, y).GetComponent<BoxCollider2D>().enabled;
	}

	[Fact]
	public void LevelStartShowsLevelAndBoostersAndPlays()
	{
		// Set before StartGame so the map reads them: 3600 on level 2 gives two stars, and 2
		// lollipops are in stock.
		Main.user.levelsHistory = new List<long> { 2000, 3600, 2000, 2000, 2000, 2000, 2000 };
		Main.user.boostersData = new List<int> { 2, 0, 0, 0 };
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level2");
		Assert.Equal("Level 2", Text("LevelStart/tfLevel"));
		Assert.True(Shown("LevelStart/star2"));
		Assert.False(Shown("LevelStart/star3"));

		// An unlocked icon is at full colour, while a locked one is dimmed to 0.4.
		Assert.Equal(1f, BoosterLolipop.instance.item.transform.Find("icon").GetComponent<Image>().color.r);
		Assert.Equal(0.4f, BoosterAddTime.instance.item.transform.Find("icon").GetComponent<Image>().color.r);
		// The fourth icon, alone in the second row, is centred like the first row.
		Assert.Equal(0f, BoosterAddBombTime.instance.item.GetComponent<RectTransform>().anchoredPosition.x);
		Click(BoosterAddTime.instance.item.gameObject);
		Assert.True(Shown("BoosterBlocked"));
		Assert.Equal(Localization.t("boosterBlocked_hint"), Text("BoosterBlocked/tf_hint"));
		Click(BoosterAddBombTime.instance.item.gameObject);
		// Boosters unlocked by a level state that level instead of the general hint.
		Assert.Equal("This booster unlocks at level 12.", Text("BoosterBlocked/tf_hint"));
		Click("BoosterBlocked/buttonClose");
		// Extra moves are unlocked but none are in stock, so the offer opens.
		Click(BoosterAddMoves.instance.item.gameObject);
		Assert.True(Shown("BoosterOffer"));
		Click("BoosterOffer/buttonClose");

		Click(BoosterLolipop.instance.item.gameObject);
		Assert.Contains(BoosterLolipop.instance, LevelStart.Instance.selectedBoosters);
		Click("LevelStart/buttonPlay");
		Assert.Equal(2, Level.current.id);
		Assert.NotNull(Cell.GetBall(7, 7));
		// Starting the level spends the selected lollipop: 2 → 1.
		Assert.Equal(1, BoosterLolipop.instance.count);
		Assert.True(BoosterLolipop.instance.isActive);
	}

	[Fact]
	public void NoLivesOpensGetMoreLivesInsteadOfLevelStart()
	{
		StartGame();
		// Lives are set to 0 after StartGame, so the map click sees none.
		Main.user.lives = 0;
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level1");
		Assert.True(Shown("GetMoreLives"));
		Assert.False(Shown("LevelStart"));
	}

	[Fact]
	public void HudShowsScoreMovesAndTarget()
	{
		Main.user.tutorial.Add(1);
		StartGame();
		PlayLevel(1);
		Assert.True(Shown("MainGame"));
		// The default landscape screen shows only the landscape HUD.
		Assert.False(Shown("MainGameVertical"));
		Assert.Equal("2000", Text("MainGame/info/targetScore/tfTargetNum"));
		Assert.Equal("20", Text("MainGame/info/moves/tfMovesNum"));

		MakeMove();
		Assert.Equal("19", Text("MainGame/info/moves/tfMovesNum"));
		Assert.True(Scores.current > 0);
		Assert.Equal(Scores.current.ToString(), Text("MainGame/info/tfScoreNum"));
		// The progress bar reads the score divided by 5200, to 3 decimals.
		Assert.Equal((float)Scores.current / 5200, Find("MainGame/info/progress").GetComponent<Slider>().value, 3);
	}

	[Fact]
	public void BannerThenTutorialThatRunsOnce()
	{
		// With no tutorial done, level 1 runs its tutorial after the banner.
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level1");
		Click("LevelStart/buttonPlay");
		Assert.True(Shown("LevelStartAnimation"));
		Assert.Equal("Level 1", Text("LevelStartAnimation/BG/tf_title"));
		Assert.Equal("Score 2000 points", Text("LevelStartAnimation/BG/tf_task1"));
		Assert.False(Globals.gameStarted);

		Wait(3.5f);
		Assert.True(Globals.gameStarted);
		Assert.False(Shown("LevelStartAnimation"));
		Assert.True(Shown("Tutorial/tutorial1_1"));
		// Only the two balls of the shown swap take input, and every other cell is shaded.
		Assert.True(Touchable(5, 5) && Touchable(3, 5));
		Assert.False(Touchable(0, 0));
		Assert.False(Cell.GetCell(5, 4).graphic.shadowOn);
		Assert.True(Cell.GetCell(0, 0).graphic.shadowOn);

		Engine.Drag(Cell.GetBall(5, 5).gameObject, Cell.GetBall(5, 4).gameObject);
		Frames(2);
		Assert.True(Shown("Tutorial/tutorial1_2"));
		Click("Tutorial/buttonSkip");
		Assert.False(Shown("Tutorial"));
		// Skipping marks the tutorial as done once, and Restart keeps it, so it does not return.
		Assert.Single(Main.user.tutorial);
		Assert.True(Touchable(0, 0));

		Restart();
		PlayLevel(1);
		Assert.False(Shown("Tutorial"));
		Assert.Single(Main.user.tutorial);
	}

	// A swap step lets only its own swap through; a tap step holds the board until the tap.
	[Fact]
	public void TutorialStepsAllowOnlyTheShownSwap()
	{
		StartGame();
		PlayLevel(1);
		int swaps = 0;
		GameEvents.OnBallSwapEnd += (x, y) => swaps++;
		Ball a = Cell.GetBall(4, 5), b = Cell.GetBall(5, 5);
		Engine.Drag(a.gameObject, b.gameObject);
		Frames(2);
		// A swap outside the shown one does nothing: no swap event, same ball, no move spent.
		Assert.Equal(0, swaps);
		Assert.Same(a, Cell.GetBall(4, 5));
		Assert.Equal(20, Level.moves);
		Assert.True(Shown("Tutorial/tutorial1_1"));

		Engine.Drag(b.gameObject, Cell.GetBall(5, 4).gameObject);
		Frames(2);
		Assert.True(Globals.tutorialTapStep);
		// During the tap step, the board holds even the swap that was allowed.
		Engine.Drag(Cell.GetBall(5, 5).gameObject, Cell.GetBall(5, 4).gameObject);
		Assert.Equal(1, swaps);

		Click("Tutorial/popupBG");
		Assert.True(Shown("Tutorial/tutorial1_3"));
		Assert.Equal(2, Globals.field.allowedSwitches.Count);
		Assert.Same(Cell.GetBall(5, 4), Globals.field.allowedSwitches[0]);
	}

	// Level 1's tutorial played with only its shown swaps and a tap: each swap clears a line, then it ends by itself.
	[Fact]
	public void TutorialPlayedWithItsShownSwapsClearsALineAtEachSwapStep()
	{
		StartGame();
		PlayLevel(1);
		foreach (TutorialStep step in Tutorial.Instance.steps[0])
		{
			Assert.True(step.gameObject.activeSelf);
			if (step.tapStep)
			{
				Click("Tutorial/popupBG");
				continue;
			}
			long score = Scores.current;
			Ball a = Cell.GetBall(step.allowedSwitch[0]), b = Cell.GetBall(step.allowedSwitch[1]);
			Engine.Drag(a.gameObject, b.gameObject);
			Frames(2);
			// A swap that makes a line clears at least one of the two balls.
			Assert.True(!a || !b);
			Assert.True(Scores.current > score);
		}
		Assert.False(Shown("Tutorial"));
		Assert.Single(Main.user.tutorial);
	}

	// The shown swap that makes no line goes back, and its step waits on.
	[Fact]
	public void TutorialSwapThatGoesBackDoesNotEndTheStep()
	{
		StartGame();
		PlayLevel(1);
		// No line anywhere, so the shown swap goes back.
		ColourByDiagonals();
		Ball a = Cell.GetBall(5, 5);
		Engine.Drag(a.gameObject, Cell.GetBall(5, 4).gameObject);
		Frames(2);
		Assert.Same(a, Cell.GetBall(5, 5));
		Assert.True(Shown("Tutorial/tutorial1_1"));
	}

	// Skipping on a tap step ends the tutorial for good: its 5 s timeout must not bring it back.
	[Fact]
	public void SkipOnATapStepLeavesTheBoardFree()
	{
		StartGame();
		PlayLevel(1);
		Engine.Drag(Cell.GetBall(5, 5).gameObject, Cell.GetBall(5, 4).gameObject);
		Frames(2);
		Assert.True(Globals.tutorialTapStep);

		Click("Tutorial/buttonSkip");
		// 6 s is past the tap step's 5 s timeout.
		Wait(6);
		Assert.False(Globals.tutorialTapStep);
		Assert.False(Shown("Tutorial"));
		Assert.Empty(Globals.field.allowedSwitches);
	}

	[Fact]
	public void ScreenChangeRelayoutsDialogsAndSwitchesHuds()
	{
		Main.user.tutorial.Add(1);
		StartGame();
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level1");
		Assert.True(Shown("LevelStart/HighScores"));
		Vector3 scale = Find("LevelStart").transform.localScale;

		Screen.SetResolution(640, 1136, false);
		Frames(1);
		// The dialog is scaled again on the first frame after the change.
		Assert.NotEqual(scale.x, Find("LevelStart").transform.localScale.x);
		Assert.True(Shown("LevelStart/HighScoresVertical"));
		Assert.False(Shown("LevelStart/HighScores"));

		Click("LevelStart/buttonPlay");
		Wait(3.5f);
		Assert.True(Shown("MainGameVertical"));
		Assert.False(Shown("MainGame"));
		Assert.Equal("20", Text("MainGameVertical/info/moves/tfMovesNum"));
		Assert.Equal("2000", Text("MainGameVertical/boosters/targetScore/tfTargetNum"));

		// Landscape again switches back to the landscape HUD.
		Screen.SetResolution(1136, 640, false);
		Frames(1);
		Assert.True(Shown("MainGame"));
		Assert.False(Shown("MainGameVertical"));
	}

	[Fact]
	public void EscapeOpensExitGamePopup()
	{
		StartGame();
		Engine.KeyDown(KeyCode.Escape);
		Frames(1);
		Assert.True(Shown("ExitGamePopup"));
		Click("ExitGamePopup/buttonNo");
		Assert.False(Shown("ExitGamePopup"));
		// No closes the popup without asking the engine to quit.
		Assert.False(Engine.QuitRequested);

		Engine.KeyDown(KeyCode.Escape);
		Frames(1);
		Click("ExitGamePopup/buttonYes");
		Assert.True(Engine.QuitRequested);
	}
}
