/// <summary>
/// Removes the next ball the player presses; the board refills and no move is spent.
/// </summary>
public class BoosterLolipop : Booster
{
	public static BoosterLolipop instance;

	/// <summary>
	/// True from activate until a ball is pressed.
	/// </summary>
	internal bool isActive;

	public BoosterLolipop()
	{
		id = 1;
		levelNeed = 3;
		titleKey = "booster_lolipop_title";
	}

	public override void activate()
	{
		if (isActive)
			return;
		base.activate();
		isActive = true;
		MainGame.Instance.SetActivatedBooster(this);
		MainGame.Instance.SetBoosterInfo(true, Localization.t("booster_lolipop_hint"));
	}

	internal void Use(Ball ball)
	{
		// Ingredients are only collected, never eaten.
		if (ball.ingradient >= 0)
			return;
		isActive = false;
		MainGame.Instance.UnsetActivatedBooster(this);
		MainGame.Instance.SetBoosterInfo(false);
		Globals.field.Blow(ball);
	}
}
