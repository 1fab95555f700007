/// <summary>
/// Builds the level's task from Level.current.taskType and sets its target to the first entry of
/// Level.current.scoresStars. After each move, OnMoveEnd asks the task whether it is done and ends
/// the level by a win or by running out of moves. It sets Globals.endGameInitialized so that later
/// moves do nothing. OnGameWin and OnGiveUp record the outcome in win, and after the end animation
/// OnAnimationEnd opens the completed or failed dialog.
/// </summary>
public static class TaskManager
{
	public enum Type { REACH_SCORE, REACH_SCORE_TIME, COLLECT_ITEMS, BLOW_ALL_GLASSES }

	public static Task currentTask;

	/// <summary>
	/// Whether the level ended in a win; OnAnimationEnd opens the dialog that goes with it.
	/// </summary>
	private static bool win;

	public static void Initialize()
	{
		long scores = Level.current.scoresStars[0];
		switch (Level.current.taskType)
		{
			case Type.REACH_SCORE_TIME:
				TaskReachScoreTime task = new TaskReachScoreTime();
				task.Initialize(scores);
				currentTask = task;
				break;
			case Type.COLLECT_ITEMS:
				currentTask = new TaskCollectItems();
				break;
			case Type.BLOW_ALL_GLASSES:
				currentTask = new TaskBlowGlasses();
				break;
			default:
				currentTask = new TaskReachScore();
				break;
		}
		currentTask.scores = scores;

		// Removing the handler first keeps repeated Initialize calls from subscribing OnMoveEnd
		// twice.
		GameEvents.OnMoveEnd -= OnMoveEnd;
		GameEvents.OnMoveEnd += OnMoveEnd;
	}

	/// <summary>
	/// Timed levels end by their timer inside TaskReachScoreTime, the others here.
	/// </summary>
	private static void OnMoveEnd()
	{
		if (currentTask == null || currentTask is TaskReachScoreTime || Globals.endGameInitialized)
			return;

		currentTask.CheckTaskDone();
		if (currentTask.isDone)
		{
			Globals.endGameInitialized = true;
			OnGameWin();
		}
		else if (Level.moves <= 0)
		{
			Globals.endGameInitialized = true;
			OnGameLoose();
		}
	}

	public static void OnGameWin()
	{
		win = true;
		LevelEndAnimation.Instance.InitInfo(true);
	}

	public static void OnGameLoose()
	{
		LevelFailedIngame.Instance.InitInfo();
	}

	public static void OnGiveUp()
	{
		win = false;
		LevelEndAnimation.Instance.InitInfo(false);
	}

	public static void OnAnimationEnd()
	{
		if (win)
			LevelCompleted.Instance.InitInfo();
		else
			LevelFailed.Instance.InitInfo();
	}
}
