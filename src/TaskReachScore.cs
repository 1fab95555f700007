/// <summary>
/// Done when Scores.current reaches the task's scores target.
/// </summary>
public class TaskReachScore : Task
{
	public override void CheckTaskDone()
	{
		base.CheckTaskDone();
		isDone = Scores.current >= scores;
	}
}
