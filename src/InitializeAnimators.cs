/*
 * Initialize creates one CustomAnimation at position zero for each of three booster animations and
 * for the simple ball's blow animation.
 */
using UnityEngine;

public class InitializeAnimators {

	public InitializeAnimators () {}

	public static void Initialize() {
		CustomAnimation.Create(0f, 0f, GameConfig.BOOSTER_LOLIPOP_ANIMATION);
		CustomAnimation.Create(0f, 0f, GameConfig.BOOSTER_SWAP_ANIMATION);
		CustomAnimation.Create(0f, 0f, GameConfig.BOOSTER_TEETH_ANIM);
		CustomAnimation.Create(0f, 0f, GameConfig.BALL_SIMPLE_GRAPHIC.GetComponent<Ball>().blowAnimation);
	}
}
