public class TaskCollectItems : Task
{
	/// <summary>
	/// Per ingredient (0 fish, 1 coconut): how many are still to come onto the board.
	/// </summary>
	public int[] ingradients;

	/// <summary>
	/// Per ingredient: how many are on the board now.
	/// </summary>
	public int[] ingradientsOnField;

	public TaskCollectItems()
	{
		UpdateCounts();
	}

	private void UpdateCounts()
	{
		int[] remaining = Level.current.ingradients;
		ingradients = new int[remaining.Length];
		ingradientsOnField = new int[remaining.Length];
		for (int k = 0; k < remaining.Length; k++)
		{
			ingradientsOnField[k] = Globals.field.CountIngradients(k);
			ingradients[k] = remaining[k] - ingradientsOnField[k];
		}
	}

	public override void CheckTaskDone()
	{
		base.CheckTaskDone();
		UpdateCounts();
		// The goal and the first star's score, as the banner asks.
		isDone = Scores.current >= scores;
		for (int k = 0; k < Level.current.ingradients.Length; k++)
			if (Level.current.ingradients[k] > 0)
				isDone = false;
	}
}
