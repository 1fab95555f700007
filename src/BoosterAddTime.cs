using UnityEngine;

public class BoosterAddTime : Booster
{
	public static BoosterAddTime instance;

	public BoosterAddTime()
	{
		id = 3;
		levelNeed = 7;
		titleKey = "booster_add_time_title";
	}

	public override bool AllowedOnLevel(TaskManager.Type taskType)
	{
		return taskType == TaskManager.Type.REACH_SCORE_TIME;
	}

	public override void activate()
	{
		base.activate();
		// 15 seconds on top of what is left (nothing is left when the time has run out); a timer
		// paused for the start banner stays paused.
		TaskReachScoreTime task = (TaskReachScoreTime)TaskManager.currentTask;
		bool paused = task.timer.OnPause;
		Level.time = Mathf.Max(0, (int)task.timer.leftTime) + 15;
		task.UpdateTimer();
		task.timer.OnPause = paused;
	}
}
