/*
 * Sends gameplay events through FlurryController and starts an ad controller. Login, EnterGame and
 * LevelFailed each log a named event with string parameters such as the next level number, the
 * login flag or lives; LoadAd creates a ChartboostController and caches an interstitial.
 * FlurryController turns alternating keys and values into a dictionary for
 * Analytics.FlurryAgent.LogEvent.
 */
using System.Collections.Generic;

public class EventAnalysis
{
    public const string _Ask_life = "Ask_life";
    public const string _Ask_life_received = "Ask_life_received";
    public const string _Ask_unlock = "Ask_unlock";
    public const string _Ask_unlock_received = "Ask_unlock_received";
    public const string _Coins_bank_open = "Coins_bank_open";
    public const string _Content_Lock_Coins = "Content_Lock_Coins";
    public const string _Content_Lock_Complete = "Content_Lock_Complete";
    public const string _FBConnect_Click = "FBConnect_Click";
    public const string _NoLives = "NoLives";
    public const string _PlayOn = "PlayOn";
    public const string _Play_Level = "Play_Level";
    public const string _Unic_Play_Level = "Unic_Play_Level";
    public const string _Login = "Login";
    public const string _Enter_Game = "Enter_Game";
    public const string _Level_Failed = "Level_Failed";

    /// <summary>
    /// One shared controller used by every event method.
    /// </summary>
    public static FlurryController flurryController = new FlurryController();

    public static void Login()
    {
        // The level is the levelsHistory count plus one: 4 entries report "5".
        flurryController.Events(_Login,
            "level", (Main.user.levelsHistory.Count + 1).ToString(),
            "facebook", Main.user.isLoggedOn.ToString());
    }

    /// <summary>
    /// Starts the ad controller and caches an interstitial, which the controller shows once it is
    /// cached.
    /// </summary>
    public static void LoadAd()
    {
        ChartboostController controller = new ChartboostController();
        controller.InitiateController();
        controller.CacheInterstitial();
    }

    public static void EnterGame()
    {
        flurryController.Events(_Enter_Game, "level", (Main.user.levelsHistory.Count + 1).ToString());
    }

    public static void LevelFailed(int id)
    {
        flurryController.Events(_Level_Failed, "level", id.ToString(), "lives", Main.user.lives.ToString());
    }
}

public class FlurryController
{
    /// <summary>
    /// keysAndValues alternate, e.g. "level", "5", "place", "InGame".
    /// </summary>
    public void Events(string name, params string[] keysAndValues)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Pairs are read two at a time; an odd last key without a value is dropped, and a repeated
        // key keeps its last value.
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
        {
            parameters[keysAndValues[i]] = keysAndValues[i + 1];
        }
        Analytics.FlurryAgent.LogEvent(name, parameters);
    }

    public void SimpleEvent(string name)
    {
        // Logs the event with an empty parameter dictionary.
        Events(name);
    }
}
