using System.Collections.Generic;
using UnityEngine;

public class Level
{
    public static Level current;

    private static int _moves;

    public static int moves
    {
        get
        {
            return _moves;
        }
        set
        {
            _moves = value;
            GameEvents.OnMovesChanged();
        }
    }

    /// <summary>
    /// Seconds of the timed level being played.
    /// </summary>
    public static int time;

    public int id;

    /// <summary>
    /// 1 score, 2 glasses, 3 ingredients, 4 score in time.
    /// </summary>
    public int taskId;

    public TaskManager.Type taskType;

    public long[] scoresStars;

    public int movesCount;

    public int timeCount;

    public int colorsCount;

    /// <summary>
    /// Remaining per ingredient: [0] fish, [1] coconut.
    /// </summary>
    public int[] ingradients;

    public List<Vector2> glasses;

    /// <summary>
    /// The start board: rows from the top, one character a ball (a colour digit, 'f' fish, 'c' coconut); null for a random one.
    /// </summary>
    public List<string> board;

    public bool firstTime;

    public static void Initialize(int id)
    {
        current = LevelsData.GetLevel(id).Copy();
        moves = current.movesCount;
        time = current.timeCount;
    }

    /// <summary>
    /// The number of thresholds the score reaches, 0 to 3.
    /// </summary>
    public static int GetStarsCount(long score, Level level = null)
    {
        if (level == null)
            level = current;

        int stars = 0;
        foreach (long threshold in level.scoresStars)
        {
            if (score >= threshold)
                stars++;
        }
        return stars;
    }

    private Level Copy()
    {
        Level level = (Level)MemberwiseClone();
        level.scoresStars = (long[])scoresStars.Clone();
        level.ingradients = (int[])ingradients.Clone();
        level.glasses = new List<Vector2>(glasses);
        return level;
    }
}

public class LevelsData
{
    public static List<Level> levels = new List<Level>();

    /// <summary>
    /// Task ids in order: the task type of id n is at n - 1.
    /// </summary>
    private static TaskManager.Type[] taskTypes =
    {
        TaskManager.Type.REACH_SCORE,
        TaskManager.Type.BLOW_ALL_GLASSES,
        TaskManager.Type.COLLECT_ITEMS,
        TaskManager.Type.REACH_SCORE_TIME
    };

    public static void initialize()
    {
        levels = new List<Level>();
        JSONObject json = new JSONObject(Resources.Load<TextAsset>("Levels").text);

        foreach (JSONObject item in json["levels"].list)
        {
            Level level = new Level();
            level.id = (int)item["id"].n;
            level.taskId = (int)item["taskId"].n;
            level.taskType = taskTypes[level.taskId - 1];
            level.movesCount = (int)item["moves"].n;
            level.timeCount = (int)item["time"].n;
            level.colorsCount = (int)item["colors"].n;
            level.scoresStars = item["stars"].list.ConvertAll(star => (long)star.n).ToArray();
            level.ingradients = item["ingradients"].list.ConvertAll(count => (int)count.n).ToArray();
            level.glasses = item["glasses"].list.ConvertAll(cell => new Vector2(cell[0].n, cell[1].n));
            if (item.HasField("board"))
                level.board = item["board"].list.ConvertAll(row => row.str);
            levels.Add(level);
        }
        // Held until a level is initialized, so Level.current is never null.
        Level.current = levels[0];
    }

    public static Level GetLevel(int id)
    {
        return levels.Find(level => level.id == id);
    }
}
