/// <summary>
/// Nothing on the board makes bombs, so using it only spends it.
/// </summary>
public class BoosterAddBombTime : Booster
{
	public static BoosterAddBombTime instance;

	public BoosterAddBombTime()
	{
		id = 4;
		levelNeed = 12;
		titleKey = "booster_add_bomb_time_title";
	}

	public override bool AllowedOnLevel(TaskManager.Type taskType)
	{
		return taskType == TaskManager.Type.REACH_SCORE_TIME;
	}
}
