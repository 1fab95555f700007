public class TaskBlowGlasses : Task
{
	public override void CheckTaskDone()
	{
		base.CheckTaskDone();
		isDone = true;
		for (int i = 0; i < GameConfig.FIELD_SIZE; i++)
			for (int j = 0; j < GameConfig.FIELD_SIZE; j++)
				if (Cell.GetGlass(i, j) != null)
					isDone = false;
	}
}
