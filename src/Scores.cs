/// <summary>
/// Holds the level's score and raises OnScoresChange only when a set changes it; Initialize resets
/// it to 0, with no event if it is already 0.
/// </summary>
public class Scores
{
    private static long _current;

    public static long current
    {
        get
        {
            return _current;
        }
        set
        {
            if (_current != value)
            {
                _current = value;
                GameEvents.OnScoresChange();
            }
        }
    }

    public static void Initialize()
    {
        current = 0;
    }
}
