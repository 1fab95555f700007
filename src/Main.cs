/*
 * Sets up the game when the scene starts: it initializes subsystems, loads the saved user,
 * schedules notifications and prepares the map. The static user object is shared game-wide state.
 * Start and OnApplicationPause apply the same rule, which unlocks an episode after three days
 * away, and then stamp the login time. GetUnixTime supplies the seconds used for those times.
 */
using UnityEngine;
using Soomla.Store;
using U3DXT.iOS.Native.Internals;
using System;
using Assets.Script.Controller;
using U3DXT.iOS.IAP;
using UnityEngine.EventSystems;


public class Main : MonoBehaviour
{
    public static AppUser user = new AppUser();
    public TextAsset shopData;

    private int frame = 0;

	// Use this for initialization
	void Start () 
	{
        FacebookInterface.Instance.Initialize();

        Booster.Initialize();
        GameEvents.Initialize();
        LevelsData.initialize();

        Scores.Initialize();

        // The session and login-time checks below read user fields, so they run after
        // LocalStorage.Load.
        LocalStorage.Load();

        
        IOSNotifications.EnableLocalNotificationIOS8();
        Notifications.RemoveNotification(Notifications.Type.CONTENT_UNLOCKED);
        Notifications.SetNotification(Notifications.Type.TWO_DAYS_PASSED, 1);
        Notifications.SetNotification(Notifications.Type.FIVE_DAYS_PASSED, 1);

        // A session still flagged active at start-up costs one life, and then the flag is cleared.
        if (user.hasActiveSession)
        {
            
            user.hasActiveSession = false;
            Debug.Log(user.lives);
            user.lives--;
        }
        const int day = 24 * 60 * 60;
        // If levelsHistory.Count equals an entry of episodeEndLevels other than 10, and a non-zero
        // last login is at least 259200 s (3 days) old, episode index + 1 is added if absent; a
        // count at index 1 unlocks episode 2.
        if (GetUnixTime() - user.lastLoginTime >= day * 3 && user.lastLoginTime != 0 && Map.Instance.episodeEndLevels.Contains(user.levelsHistory.Count) && user.levelsHistory.Count!=10)
        {
            int episode = Map.Instance.episodeEndLevels.IndexOf(user.levelsHistory.Count)+1;
            if (!user.unlockedEpisodes.Contains(episode))
            {
                user.unlockedEpisodes.Add(episode);
            }
        }
        // Stamped after the check, so the next check measures from this start.
        user.lastLoginTime = Main.GetUnixTime();
        ShopGoods.Initialize(new JSONObject(shopData.ToString()));
       

        GameEvents.OnFirstConnect += OnFirstConnectHandler;
        GameEvents.OnLocalizationChanged();
        LocalStorage.Save();

        Map.Instance.UpdateLevelChips();
        Map.Instance.UpdateEpisodes();
        Map.Instance.checkDailyBonus();
        Map.Instance.SetFocus(user.levelsHistory.Count);
        Welcome.Instance.InitInfo();

        EventAnalysis.Login();
        EventAnalysis.LoadAd();

        EventSystem.current.SendMessage("Update");

        InitializeAnimators.Initialize();

        RenatusTrackingController.SendEnterGame();
    }

    void OnFirstConnectHandler()
    {
        // The per-user PlayerPrefs key makes the three-lollipop grant happen once per Facebook
        // user on this device.
        if (!PlayerPrefs.HasKey("FirstInstal_" + FB.UserId))
        {
            BoosterLolipop.instance.count += 3;
            BoosterLolipop.instance.UpdateCount();
            PlayerPrefs.SetInt("FirstInstal_" + FB.UserId, 0);
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // Runs only on resume: it repeats the start-up episode unlock rule and stamps a new login
        // time.
        if (paused == false)
        {
            const int day = 24 * 60 * 60;
            if (GetUnixTime() - user.lastLoginTime >= day * 3 && user.lastLoginTime != 0 && Map.Instance.episodeEndLevels.Contains(user.levelsHistory.Count) && user.levelsHistory.Count != 10)
            {
                int episode = Map.Instance.episodeEndLevels.IndexOf(user.levelsHistory.Count) + 1;
                if (!user.unlockedEpisodes.Contains(episode))
                {
                    user.unlockedEpisodes.Add(episode);
                }
            }
            user.lastLoginTime = Main.GetUnixTime();
        }
    }
    
	// Update is called once per frame
	void Update () 
	{
        
         if (Input.GetKeyDown(KeyCode.Escape))
         {
             DialogManager.ShowDialog("ExitGamePopup");
         }      
	}

    public static int GetUnixTime()
    {
        // Whole seconds since 1970-01-01 UTC, truncated to int.
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }
}
