/// <summary>
/// A fish ingredient ball: ingradient returns 0, so BoosterLolipop won't remove it.
/// </summary>
public class BallFish : Ball
{
	public static bool animationPlaying;

	internal override int ingradient
	{
		get { return 0; }
	}
}
