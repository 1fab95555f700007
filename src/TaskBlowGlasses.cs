public class TaskBlowGlasses : Task
{
	public override void CheckTaskDone()
	{
		base.CheckTaskDone();
		// The goal and the first star's score, as the banner asks.
		isDone = Scores.current >= scores;
		for (int i = 0; i < GameConfig.FIELD_SIZE; i++)
			for (int j = 0; j < GameConfig.FIELD_SIZE; j++)
				if (Cell.GetGlass(i, j) != null)
					isDone = false;
	}
}
