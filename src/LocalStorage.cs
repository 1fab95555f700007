/*
 * Keeps Main.user in PlayerPrefs: Save writes every field, with lists joined by commas, and Load
 * reads them back, parsing the lists through GetList. Load raises the loading flag so that the
 * saves fired by the user's setters are skipped until the user is whole, then drops it before the
 * lives are restored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalStorage
{
    /// <summary>
    /// Set while Load fills Main.user: the user's setters call Save, which must not store a
    /// half-loaded user.
    /// </summary>
    private static bool loading;

    public static void Save()
    {
        if (loading)
            return;

        AppUser user = Main.user;
        PlayerPrefs.SetInt("coins", user.coins);
        PlayerPrefs.SetInt("messages", user.messages);
        PlayerPrefs.SetInt("lives", user.lives);
        PlayerPrefs.SetInt("lastLifeAddedTime", user.lastLifeAddedTime);
        PlayerPrefs.SetInt("lastBonusAddedTime", user.lastBonusAddedTime);
        PlayerPrefs.SetInt("lastLoginTime", user.lastLoginTime);
        PlayerPrefs.SetInt("sid", user.sid);
        PlayerPrefs.SetInt("hasActiveSession", user.hasActiveSession ? 1 : 0);
        PlayerPrefs.SetInt("isLoggedOn", user.isLoggedOn ? 1 : 0);
        PlayerPrefs.SetInt("soundSettings", user.SoundSettings ? 1 : 0);
        PlayerPrefs.SetInt("musicSettings", user.MusicSettings ? 1 : 0);
        // An empty list is stored as an empty string, and a list such as [2, 3] as "2,3".
        PlayerPrefs.SetString("unlockedEpisodes", string.Join(",", user.unlockedEpisodes));
        PlayerPrefs.SetString("levelsHistory", string.Join(",", user.levelsHistory));
        PlayerPrefs.SetString("tutorial", string.Join(",", user.tutorial));
        PlayerPrefs.SetString("boostersData", string.Join(",", user.boostersData));
        PlayerPrefs.SetInt("firstConnect", user.firstConnect ? 1 : 0);
        PlayerPrefs.SetString("lastLoginId", user.lastLoginId);
        // Writes the keys to disk now rather than when the application quits.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Keeps the new user's defaults when nothing was saved yet. Lives come last, through
    /// setLivesFromLocalStorage, which adds the lives restored since lastLifeAddedTime and saves.
    /// </summary>
    public static void Load()
    {
        // Only the lives key is checked; any other key missing from a save is read with GetInt's
        // default of 0, or with the defaults given below.
        if (!PlayerPrefs.HasKey("lives"))
            return;

        AppUser user = Main.user;
        loading = true;
        user.coins = PlayerPrefs.GetInt("coins");
        user.messages = PlayerPrefs.GetInt("messages");
        user.lastLifeAddedTime = PlayerPrefs.GetInt("lastLifeAddedTime");
        user.lastBonusAddedTime = PlayerPrefs.GetInt("lastBonusAddedTime");
        user.lastLoginTime = PlayerPrefs.GetInt("lastLoginTime");
        user.sid = PlayerPrefs.GetInt("sid");
        user.hasActiveSession = PlayerPrefs.GetInt("hasActiveSession") == 1;
        user.isLoggedOn = PlayerPrefs.GetInt("isLoggedOn") == 1;

        // The switches are set only when they differ, so loading starts no music.
        bool sound = PlayerPrefs.GetInt("soundSettings", 1) == 1;
        if (user.SoundSettings != sound)
            user.SoundSettings = sound;
        bool music = PlayerPrefs.GetInt("musicSettings", 1) == 1;
        if (user.MusicSettings != music)
            user.MusicSettings = music;

        user.unlockedEpisodes = GetList("unlockedEpisodes", int.Parse);
        user.levelsHistory = GetList("levelsHistory", long.Parse);
        user.tutorial = GetList("tutorial", int.Parse);
        user.boostersData = GetList("boostersData", int.Parse);
        user.firstConnect = PlayerPrefs.GetInt("firstConnect", 1) == 1;
        user.lastLoginId = PlayerPrefs.GetString("lastLoginId", string.Empty);
        // Cleared before the lives are set, so the save that setLivesFromLocalStorage makes stores
        // the whole user.
        loading = false;

        user.setLivesFromLocalStorage(PlayerPrefs.GetInt("lives"));
    }

    /// <summary>
    /// Splits the stored string on commas and parses each non-empty piece: "2,3" gives [2, 3], and
    /// "" gives an empty list rather than a parse of the one empty piece that Split returns.
    /// </summary>
    private static List<T> GetList<T>(string key, Converter<string, T> parse)
    {
        List<T> list = new List<T>();
        foreach (string item in PlayerPrefs.GetString(key, string.Empty).Split(','))
        {
            if (item != string.Empty)
                list.Add(parse(item));
        }
        return list;
    }
}
