/// <summary>
/// The moves are added by MovesTextField's animation events.
/// </summary>
public class BoosterAddMoves : Booster
{
	public static BoosterAddMoves instance;

	public BoosterAddMoves()
	{
		id = 2;
		levelNeed = 5;
		titleKey = "booster_add_moves_title";
	}

	public override bool AllowedOnLevel(TaskManager.Type taskType)
	{
		return taskType != TaskManager.Type.REACH_SCORE_TIME;
	}

	public override void activate()
	{
		base.activate();
		// Next frame: MovesTextField subscribes in its Start, which a HUD just shown has not run yet.
		SimpleTimer.SetTimeout(() => GameEvents.OnAddMovesAnimationPlay(), 0);
	}
}
