public enum GameType
{
    PreGame,
    InGame
}

public enum State
{
    PLAYING,
    WAITING,
    ENDED
}

public class Globals
{
    /// <summary>
    /// The board; Field.Awake sets it.
    /// </summary>
    public static Field field;

    /// <summary>
    /// Price factor of extra moves or time, 1 at level start.
    /// </summary>
    public static int EndLevel = 1;

    public static bool endGameInitialized;

    public static bool ShowAnimation;

    public static bool tutorialTapStep;

    public static GameType gameType = GameType.PreGame;

    public static State state = State.PLAYING;

    public static bool gameStarted;
}
