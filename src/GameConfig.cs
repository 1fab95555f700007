/*
 * Holds fixed game constants and prefab references loaded from Resources when the class is first
 * used.
 */
using UnityEngine;

public class GameConfig
{
    public const int LIFE_RESTORE_TIME = 1800;

    /// <summary>
    /// Field builds cells[x, y] with x and y from 0 to 7.
    /// </summary>
    public const int FIELD_SIZE = 8;

    public const int LEVELS_COUNT = 20;

    public static readonly GameObject BOOSTER_LOLIPOP_ANIMATION = Resources.Load<GameObject>("Animations/BoosterLolipop");

    public static readonly GameObject BOOSTER_SWAP_ANIMATION = Resources.Load<GameObject>("Animations/BoosterSwap");

    public static readonly GameObject BOOSTER_TEETH_ANIM = Resources.Load<GameObject>("Animations/BoosterTeeth");

    public static readonly GameObject BALL_SIMPLE_GRAPHIC = Resources.Load<GameObject>("Balls/BallSimple");
}
