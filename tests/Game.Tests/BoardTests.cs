/*
 * Drives whole levels through the running game. LevelTest starts a level with the tutorials marked
 * done and a chosen number of finished levels, and adds the steps most tests share: spending the
 * last move, buying moves, winning and giving up. Each fact then plays as a player would, with
 * clicks, drags and stepped frames from GameTest, and checks the board, moves, score, coins,
 * boosters and which panels are shown. To reach a case quickly, tests also write the game's static
 * state directly (Level.moves, Scores.current, booster counts, Main.user) between frames, and the
 * frames stepped after a write are the ones that see it.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// A level played from the map with the tutorials done and `done` levels behind the player.
public abstract class LevelTest : GameTest
{
	/// <summary>
	/// The price label on the out-of-moves buy button, read once per purchase by the price test.
	/// </summary>
	protected const string PRICE = "LevelFailedIngame/OutOfMoves/btnPlay/tf_btnPlayPrice";

	/// <summary>
	/// The tutorial flags and history go in after StartGame and before PlayLevel's map click, so
	/// the map and Level Start read them.
	/// </summary>
	protected void Play(int id, int done = 0)
	{
		StartGame();
		Main.user.tutorial.AddRange(new[] { 1, 1, 1, 1, 1 });
		for (int i = 0; i < done; i++)
			Main.user.levelsHistory.Add(100);
		PlayLevel(id);
	}

	/// <summary>
	/// With one move left, the swap MakeMove finds spends the last move; a high score would turn
	/// the same move into a win, as in Win, so callers keep the score low.
	/// </summary>
	protected void OutOfMoves()
	{
		Level.moves = 1;
		MakeMove();
		Assert.True(Shown("LevelFailedIngame/OutOfMoves"));
	}

	/// <summary>
	/// Click already steps 2 frames; the extra 4 let the purchase settle before the caller checks
	/// moves, coins or the Bank.
	/// </summary>
	protected void BuyMoves()
	{
		Click("LevelFailedIngame/OutOfMoves/btnPlay");
		Frames(4);
	}

	// The last move reaches the target: the win banner, then Level Completed.
	protected void Win(long score)
	{
		// The score is set before the move, and the move adds its own points, so the final score
		// is at least the given value.
		Scores.current = score;
		Level.moves = 1;
		MakeMove();
		Assert.True(Shown("LevelEndAnimation/catWin"));
		Wait(3.1f);
		Assert.True(Shown("LevelCompleted"));
	}

	// Exit in the in-game menu, Quit, then the lose banner's time.
	protected void GiveUp()
	{
		// Exit first opens the Quit panel, and only its Quit button ends the level.
		Click("MainGame/menu/buttonExit");
		Click("LevelFailedIngame/Quit/btnQuit");
		Wait(3.1f);
		Assert.True(Shown("LevelFailed"));
	}

	/// <summary>
	/// Valid only on timed levels, level 7 here; any other kind of current task makes the cast
	/// throw InvalidCastException.
	/// </summary>
	protected static TaskReachScoreTime Timed
	{
		get { return (TaskReachScoreTime)TaskManager.currentTask; }
	}
}

// The board, out of moves or time, boosters and the shop, the cheats; the tasks' verdicts.
public class BoardTests : LevelTest
{
	[Fact]
	public void SwapMakingALineClearsScoresRefillsAndSpendsAMoveOtherSwapsGoBack()
	{
		Play(1);
		MakeMove();

		// Level 1 starts with 20 moves, and the line-making swap spends one.
		Assert.Equal(19, Level.moves);
		Assert.True(Scores.current >= 180);
		// Two frames are enough for clearing and refilling to settle into a board with no line
		// left.
		Assert.False(AnyLine());
		for (int x = 0; x < GameConfig.FIELD_SIZE; x++)
			for (int y = 0; y < GameConfig.FIELD_SIZE; y++)
				Assert.True(Cell.GetBall(x, y));

		// Swapping (2,0) with (2,1) makes no line.
		long score = Scores.current;
		// With colour (x + 2y) % 5, the swap puts colour 4 at (2,0) and colour 2 at (2,1), and
		// neither forms a run of three.
		ColourByDiagonals();
		Ball a = Cell.GetBall(2, 0);
		Engine.Drag(a.gameObject, Cell.GetBall(2, 1).gameObject);
		Frames(2);

		// The same ball is back at (2,0), so the swap was undone without spending a move or adding
		// points.
		Assert.Same(a, Cell.GetBall(2, 0));
		Assert.Equal(19, Level.moves);
		Assert.Equal(score, Scores.current);
	}

	[Fact]
	public void InGameExitAsksContinueResumesTheTimerAndQuitGivesUp()
	{
		Play(7, 6);
		Click("MainGame/menu/buttonExit");
		Assert.True(Shown("LevelFailedIngame/Quit"));
		// The timer must not move while the Quit panel is open.
		float left = Timed.timer.leftTime;
		Wait(1);
		Assert.Equal(left, Timed.timer.leftTime);

		Click("LevelFailedIngame/Quit/btnContinue");
		Assert.False(Shown("LevelFailedIngame"));
		Assert.True(Timed.timer.leftTime < left);

		Click("MainGame/menu/buttonExit");
		Click("LevelFailedIngame/Quit/btnQuit");
		Assert.True(Shown("LevelEndAnimation/catLose"));
	}

	[Fact]
	public void OutOfMovesSellsThreeMovesAtAPriceGrowingToTripleTooFewCoinsOpenTheBankAndQuitGivesUp()
	{
		Play(5, 4);
		Main.user.coins = 200;
		// Each purchase raises the price by 20 up to 60: 200 − 20 − 40 − 60 − 60 leaves 20 coins
		// for the fifth try, which costs more than that.
		foreach (int price in new[] { 20, 40, 60, 60 })
		{
			// A zero score stops the last move from winning instead of running out.
			Scores.current = 0;
			int coins = Main.user.coins;
			OutOfMoves();
			Assert.Equal("Out of moves!", Text("LevelFailedIngame/OutOfMoves/tf_title"));
			Assert.Equal(price.ToString(), Text(PRICE));
			BuyMoves();
			Assert.False(Shown("LevelFailedIngame"));
			Assert.Equal(coins - price, Main.user.coins);
			// The last move left 0, and the purchase adds 3.
			Assert.Equal(3, Level.moves);
		}

		OutOfMoves();
		BuyMoves();
		Assert.True(Shown("Bank"));
		Assert.Equal(20, Main.user.coins);
		Assert.Equal(0, Level.moves);
		Click("Bank/buttonClose");
		Click("LevelFailedIngame/OutOfMoves/btnQuit");
		Assert.True(Shown("LevelEndAnimation/catLose"));
	}

	[Fact]
	public void TimedLevelEndsWhenTheTimerRunsOutLostBelowTheTargetWonAtIt()
	{
		Play(7, 6);
		Main.user.coins = 100;
		Ball ball = Cell.GetBall(4, 4);
		// Blowing a ball that carries time adds about 5 seconds to the timer.
		ball.haveTime = true;
		float left = Timed.timer.leftTime;
		Globals.field.Blow(ball);
		Assert.True(Timed.timer.leftTime > left + 4.9f);

		// 0.1 s runs out within the 3 frames of 0.05 s, and the out-of-moves panel opens titled
		// for time.
		Timed.timer.leftTime = 0.1f;
		Frames(3);
		Assert.Equal("Out of time!", Text("LevelFailedIngame/OutOfMoves/tf_title"));
		BuyMoves();
		Assert.Equal(80, Main.user.coins);
		// The purchase gives 15 seconds, minus the few frames stepped since.
		Assert.InRange(Timed.timer.leftTime, 14.5f, 15);

		// 2400 is level 7's target, so the timer running out now wins.
		Scores.current = 2400;
		Timed.timer.leftTime = 0.1f;
		Frames(3);
		Assert.True(Shown("LevelEndAnimation/catWin"));

		// Playing again lets go of the ended level's task.
		TaskReachScoreTime ended = Timed;
		Wait(3.1f);
		Click("LevelCompleted/buttonClose");
		Click("Map/level7");
		Click("LevelStart/buttonPlay");
		// The ended task must not still be subscribed to the start-animation event once the level
		// is played again.
		Assert.All(GameEvents.OnLevelStartAnimationEnd.GetInvocationList(), handler => Assert.NotSame(ended, handler.Target));
	}

	[Fact]
	public void IngredientsAreCollectedAtTheBottomRowAndWinWhenAllAreIn()
	{
		Play(6, 5);
		Main.user.coins = 100;
		// Level 6 needs 100 coins to buy moves later in the test.
		BringDown<BallFish>();
		Assert.Equal(new[] { 0, 1 }, Level.current.ingradients);
		// A collected fish is taken off the board.
		Assert.False(Object.FindObjectOfType<BallFish>());
		OutOfMoves();

		BuyMoves();
		BringDown<BallCoconut>();
		// With every ingredient in, the next move ends the level as won.
		MakeMove();
		Assert.True(Shown("LevelEndAnimation/catWin"));
	}

	[Fact]
	public void GlassesLevelIsWonOnlyWhenEveryGlassIsBroken()
	{
		Play(5, 4);
		Main.user.coins = 100;
		OutOfMoves();

		BuyMoves();
		// Only glasses still present are blown, since a blow can break others beside them.
		foreach (Vector2 cell in Level.current.glasses)
			if (Cell.GetGlass((int)cell.x, (int)cell.y) != null)
				Globals.field.Blow(Cell.GetBall(cell));
		MakeMove();
		Assert.True(Shown("LevelEndAnimation/catWin"));
	}

	[Fact]
	public void BoostersAreBoughtSinglyThroughTheOfferOrInGroupsThroughTheShop()
	{
		StartGame();
		Main.user.levelsHistory.AddRange(new long[] { 100, 100, 100 });
		Main.user.coins = 200;
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level4");
		// Level 4 opens once three levels are in the history; the lollipop icon with no lollipops
		// left opens the offer, which costs 30 coins.
		Click(BoosterLolipop.instance.item.gameObject);
		Click("BoosterOffer/buttonBuy");
		Assert.Equal("Lollipop", Text("BoosterBought/tf_hint"));
		Assert.Equal(170, Main.user.coins);
		Click("BoosterBought/buttonContinue");

		Click("StatusBar/buttonShop");
		// The group costs 150 coins (170 → 20) and adds 3 of each booster to the single lollipop
		// bought before.
		Click("Shop/itemsContainer/group1/buttonBuy");
		Assert.True(Shown("BoosterBought/boosterHolder3"));
		Assert.Equal(20, Main.user.coins);
		Assert.Equal(new[] { 4, 3, 3 }, new[] { BoosterLolipop.instance.count, BoosterAddMoves.instance.count, BoosterAddTime.instance.count });
		// The counts are saved as soon as they are bought.
		Assert.StartsWith("4,3,3", PlayerPrefs.GetString("boostersData"));

		// 20 coins cannot pay for the group, so the Bank opens and no coin is spent.
		Click("Shop/itemsContainer/group1/buttonBuy");
		Assert.True(Shown("Bank"));
		Assert.Equal(20, Main.user.coins);
	}

	[Fact]
	public void LollipopRemovesTheChosenBallAndExtraMovesAddThree()
	{
		Play(4, 5);
		BoosterLolipop.instance.count = 1;
		BoosterAddMoves.instance.count = 1;
		Click(BoosterLolipop.instance.item.gameObject);
		// An active lollipop shades the board until a ball is chosen.
		Assert.True(Shown("FieldBackground/shadow"));

		Ball ball = Cell.GetBall(3, 3);
		// A drag onto the same ball acts as a tap.
		Engine.Drag(ball.gameObject, ball.gameObject);
		Frames(2);
		Assert.False(ball);
		Assert.True(Cell.GetBall(3, 3));
		Assert.True(Scores.current >= 60);
		// The lollipop spends no move: level 4's 22 are left, and extra moves then make 25.
		Assert.Equal(22, Level.moves);
		Assert.False(Shown("FieldBackground/shadow"));
		Assert.Equal(0, BoosterLolipop.instance.count);

		Click(BoosterAddMoves.instance.item.gameObject);
		Frames(4);
		Assert.Equal(25, Level.moves);
		Assert.Equal(0, BoosterAddMoves.instance.count);
	}

	[Fact]
	public void LollipopThatReachesAStarLightsItsPortraitMarker()
	{
		// A portrait screen switches to the vertical HUD, so the lollipop is used through that
		// HUD's icon.
		Screen.SetResolution(640, 1136, false);
		Play(4, 5);
		BoosterLolipop.instance.count = 1;
		// One point below the first star, so any points from the lollipop reach it.
		Scores.current = Level.current.scoresStars[0] - 1;
		Lollipop(Cell.GetBall(3, 3), BoosterLolipop.instance.itemVertical);
		Assert.True(MainGameVertical.Instance.starsList[0].transform.Find("star").gameObject.activeSelf);
	}

	[Fact]
	public void CheatsSetAndResetProgress()
	{
		StartGame();
		// Progress through 16 levels unlocks episode 3 and saves the history as a comma-joined
		// string.
		CheatsAndHelpers.SetLevelProgress(16);
		Assert.Equal(16, Main.user.levelsHistory.Count);
		Assert.Contains(3, Main.user.unlockedEpisodes);
		Assert.Equal(string.Join(",", Main.user.levelsHistory), PlayerPrefs.GetString("levelsHistory"));

		BoosterLolipop.instance.count = 2;
		Main.user.coins = 50;
		CheatsAndHelpers.ResetAllProgress();
		Assert.Empty(Main.user.levelsHistory);
		Assert.Equal(0, BoosterLolipop.instance.count);
		Assert.Equal(Main.user.maxLives, Main.user.lives);
		Assert.Equal(0, PlayerPrefs.GetInt("coins"));
		Assert.Equal("", PlayerPrefs.GetString("levelsHistory"));
	}

	// Blows the ball under an ingredient until the ingredient reaches the bottom row.
	void BringDown<T>() where T : Ball
	{
		T item = Object.FindObjectOfType<T>();
		for (int i = 0; i < GameConfig.FIELD_SIZE && item.y < GameConfig.FIELD_SIZE - 1; i++)
		{
			// The item must still be the ball at its own coordinates before each blow.
			Assert.Same(item, Cell.GetBall(item.x, item.y));
			Globals.field.Blow(Cell.GetBall(item.x, item.y + 1));
		}
		Frames(1);
	}

	static bool AnyLine()
	{
		int n = GameConfig.FIELD_SIZE;
		for (int y = 0; y < n; y++)
			for (int x = 0; x < n; x++)
				foreach ((int dx, int dy) in new[] { (1, 0), (0, 1) })
				{
					// The board must be full here; a cell with a negative colour never starts a
					// line.
					int c = Cell.GetBall(x, y).color;
					// A run starts at (x,y) and goes right or down, so with n = 8, x = 6 going
					// right is never checked because x + 2 = 8 is off the board.
					if (c >= 0 && x + 2 * dx < n && y + 2 * dy < n && Cell.GetBall(x + dx, y + dy).color == c && Cell.GetBall(x + 2 * dx, y + 2 * dy).color == c)
						return true;
				}
		return false;
	}

	// A lollipop used through its in-game icon (the landscape HUD's unless given) on the ball.
	void Lollipop(Ball ball, BoosterIcon icon = null)
	{
		// Without an icon, the landscape HUD's lollipop is used.
		Click((icon ?? BoosterLolipop.instance.item).gameObject);
		Engine.Drag(ball.gameObject, ball.gameObject);
		Frames(2);
	}

	[Fact]
	public void NoLivesSavedOpensGetMoreLivesAtTheFirstStartOfARun()
	{
		StartGame();
		Main.user.lives = 0;
		// The last life time is now, so no life comes back on restart; Restart keeps the saved
		// data.
		Main.user.lastLifeAddedTime = Main.GetUnixTime();
		LocalStorage.Save();
		Restart();
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level1");
		Assert.True(Shown("GetMoreLives"));
	}

	[Fact]
	public void ExtraMovesPickedAtLevelStartAddThreeOnTheFirstPlayOfARun()
	{
		StartGame();
		Main.user.levelsHistory.AddRange(new long[] { 100, 100, 100, 100, 100 });
		Main.user.tutorial.Add(1);
		BoosterAddMoves.instance.count = 1;
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level1");
		Click(BoosterAddMoves.instance.item.gameObject);
		Click("LevelStart/buttonPlay");
		Frames(6);
		// Level 1's 20 moves plus the 3 picked at Level Start.
		Assert.Equal(23, Level.moves);
		Assert.Equal(0, BoosterAddMoves.instance.count);
	}

	[Fact]
	public void LollipopIsSpentOnceAndTheLastGlassItBreaksEndsTheLevel()
	{
		Play(5, 4);
		// 1500, the first star's score, makes the last broken glass end the level without a move.
		BoosterLolipop.instance.count = 9;
		Scores.current = 1500;
		int used = 0;
		foreach (Vector2 cell in Level.current.glasses)
			if (Cell.GetGlass((int)cell.x, (int)cell.y) != null)
			{
				// The icon twice: the second click, while active, spends none.
				Click(BoosterLolipop.instance.item.gameObject);
				Lollipop(Cell.GetBall(cell));
				used++;
			}
		// One lollipop per glass, however many times the icon is clicked.
		Assert.Equal(9 - used, BoosterLolipop.instance.count);
		// Lollipops spend no move, so level 5's 25 stay.
		Assert.Equal(25, Level.moves);
		Assert.True(Shown("LevelEndAnimation/catWin"));
	}

	[Fact]
	public void NoSwapWhileTheQuitPanelIsOpen()
	{
		Play(1);
		Click("MainGame/menu/buttonExit");
		// The drag is ignored while the panel is open, so both moves and score are unchanged.
		MakeMove();
		Assert.Equal(20, Level.moves);
		Assert.Equal(0, Scores.current);
	}

	[Fact]
	public void GlassesLevelIsWonWithTheFirstStarsScoreToo()
	{
		Play(5, 4);
		BoosterLolipop.instance.count = 9;
		foreach (Vector2 cell in Level.current.glasses)
			if (Cell.GetGlass((int)cell.x, (int)cell.y) != null)
			{
				// The score is cleared before each lollipop, so no glass breaks with enough points
				// to win.
				Scores.current = 0;
				Lollipop(Cell.GetBall(cell));
			}
		Scores.current = 0;
		MakeMove();
		// Every glass broken but no points: not yet won.
		Assert.False(Shown("LevelEndAnimation/catWin"));

		Scores.current = 1500;
		MakeMove();
		Assert.True(Shown("LevelEndAnimation/catWin"));
	}
}
