/*
 * Holds the player's saved state: coins, messages, lives with timed regeneration, sound and music
 * switches, unlocked episodes, level history, tutorial and booster data. The lives setter does
 * most of the regeneration work. It clamps the value and adds lives earned since
 * lastLifeAddedTime, keeping the remainder toward the next life. It then schedules
 * LivesTimerElapsed for when that life is due and updates the restore notifications. Setting coins,
 * messages or lives saves through LocalStorage, and the sound setters raise OnSoundSettingsChanged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class AppUser {

    private Int32 _messages;
    private Int32 _coins;

    // отбой жизни
    public Int32 lastLifeAddedTime;
    public Int32 lastBonusAddedTime;

    public Int32 lastLoginTime;

    public Int32 sid;

    public Boolean hasActiveSession;

    public Boolean isLoggedOn;

    /// <summary>
    /// Gets or sets the messages.
    /// </summary>
    /// <value>The messages.</value>
    public Int32 messages
    {
        get
        {
            return _messages;
        }
        set
        {
            _messages = value;

            LocalStorage.Save();
        }
    }

    /// <summary>
    /// Gets or sets the coins.
    /// </summary>
    /// <value>The coins.</value>
    public Int32 coins
    {
        get
        {
            return _coins;
        }
        set
        {
            // Every assignment triggers a LocalStorage save.
            _coins = value;

            LocalStorage.Save();
        }
    }

    public SimpleTimer livesTimer;

    public Int32 maxLives = 5;

    private Int32 _lives = 5;

    /// <summary>
    /// Gets or sets the lives.
    /// </summary>
    /// <value>The lives.</value>
    public Int32 lives
    {
        get
        {
            return _lives;
        }
        set
        {
            // Spending from a full stock starts the restore clock at that moment.
            if (_lives == maxLives && value < _lives)
            {
                lastLifeAddedTime = Main.GetUnixTime();
            }

            _lives = Mathf.Clamp(value, 0, maxLives);

            if (_lives < maxLives)
            {
                if(livesTimer != null)
                {
                    SimpleTimer.RemoveTimer(livesTimer);
                }

                if(lastLifeAddedTime == 0)
                {
                    lastLifeAddedTime = Main.GetUnixTime();
                }

                // Adds one life per whole restore interval since lastLifeAddedTime and moves that
                // time forward only by whole intervals, so the leftover is kept; e.g. with an 1800
                // s interval, 3 lives and 3000 s elapsed, lives becomes 4, lastLifeAddedTime
                // becomes now minus 1200 and the timer fires in 600 s.
                _lives = Mathf.Clamp(_lives + (Main.GetUnixTime() - lastLifeAddedTime) / GameConfig.LIFE_RESTORE_TIME, 0, maxLives);

                if( (Main.GetUnixTime() - lastLifeAddedTime ) / GameConfig.LIFE_RESTORE_TIME > 0)
                {
                    lastLifeAddedTime = Main.GetUnixTime() - (Main.GetUnixTime() - lastLifeAddedTime) % GameConfig.LIFE_RESTORE_TIME;
                }

                livesTimer = SimpleTimer.SetTimeout(LivesTimerElapsed, GameConfig.LIFE_RESTORE_TIME - (Main.GetUnixTime() - lastLifeAddedTime) % GameConfig.LIFE_RESTORE_TIME);

                livesTimer.IsGlobal = true;
            }

            // At full lives no timer is kept.
            if (_lives == maxLives)
            {
                SimpleTimer.RemoveTimer(livesTimer);
                livesTimer = null;
            }

            if (lives <= 0)
            {
                Notifications.SetNotification(Notifications.Type.LIFE_RESTORE, 1 - (GameConfig.LIFE_RESTORE_TIME - livesTimer.leftTime) / GameConfig.LIFE_RESTORE_TIME);
            }
            else
            {
                Notifications.RemoveNotification(Notifications.Type.LIFE_RESTORE);
            }

            if (lives == maxLives)
            {
                Notifications.RemoveNotification(Notifications.Type.ALL_LIVES_RESTORE);
            }
            else
            {
                Notifications.SetNotification(Notifications.Type.ALL_LIVES_RESTORE, ((maxLives - lives) + (1 - (GameConfig.LIFE_RESTORE_TIME - livesTimer.leftTime) / GameConfig.LIFE_RESTORE_TIME)) - 1);
            }

            LocalStorage.Save();
        }
    }

    public void setLivesFromLocalStorage(Int32 livesFromStorage)
    {
        _lives = livesFromStorage;
        // The extra 2 seconds lets a life that is due within two seconds count. Adding through
        // lives runs the full setter, which also reschedules the timer and notifications.
        Int32 livesToAdd = (Main.GetUnixTime() + 2 - lastLifeAddedTime) / GameConfig.LIFE_RESTORE_TIME;
        if (livesToAdd != 0)
        {
            lastLifeAddedTime = Main.GetUnixTime() - (Main.GetUnixTime() + 2 - lastLifeAddedTime) % GameConfig.LIFE_RESTORE_TIME;
        }
        lives += livesToAdd;
    }

    private Boolean soundSettings = true;
    private Boolean musicSettings = true;

    public Boolean MusicSettings
    {
        get
        {
            return musicSettings;
        }
        set
        {
            musicSettings = value;

            if (musicSettings)
            {
                // Turning music back on restarts the last track.
                SoundCollection.PlayMusic(SoundCollection.lastMusic);
            }
            else
            {
                SoundCollection.StopMusic();
            }
            GameEvents.OnSoundSettingsChanged();
        }
    }

    public Boolean SoundSettings
    {
        get
        {
            return soundSettings;
        }
        set
        {
            soundSettings = value;

            GameEvents.OnSoundSettingsChanged();
        }
    }

    public List<Int32> unlockedEpisodes = new List<Int32> ();

    public List<long> levelsHistory = new List<long> ();

    public List<Int32> tutorial = new List<Int32> ();

    public List<Int32> boostersData = new List<Int32> ();

    /// <summary>
    /// Read by Welcome.InitInfo to choose the first-connect layout.
    /// </summary>
    public Boolean firstConnect = true;

    private void LivesTimerElapsed()
    {
        // Uses the same 2-second slack so a timer that fires slightly early still yields a life;
        // going through lives schedules the next one.
        Int32 livesToAdd = (Main.GetUnixTime() + 2 - lastLifeAddedTime) / GameConfig.LIFE_RESTORE_TIME;
        Debug.Log ("delta=" + ((Main.GetUnixTime() + 2 - lastLifeAddedTime) / GameConfig.LIFE_RESTORE_TIME));
        lastLifeAddedTime += livesToAdd * GameConfig.LIFE_RESTORE_TIME;
        lives += livesToAdd;

        LocalStorage.Save();
    }

    /// <summary>
    /// Holds string.Empty until set; UnlockMoreLevelsAskFriends syncs coins with the server only
    /// when it is non-empty.
    /// </summary>
    internal String lastLoginId = string.Empty;
}
