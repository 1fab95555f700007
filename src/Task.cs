/// <summary>
/// The goal of the level. TaskManager asks CheckTaskDone at the end of each move.
/// </summary>
public class Task
{
	public long scores;
	public bool isDone;

	public virtual void CheckTaskDone()
	{
	}

	internal virtual void DestroyObject()
	{
	}
}
