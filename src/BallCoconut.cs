/// <summary>
/// A coconut ingredient ball: ingradient returns 1, so BoosterLolipop won't remove it.
/// </summary>
public class BallCoconut : Ball
{
	public static bool animationPlaying;

	internal override int ingradient
	{
		get { return 1; }
	}
}
