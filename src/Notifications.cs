/*
 * Schedules local Android notifications through a Java plugin. A static table maps each Type to
 * its delay, repeat count and localization key. SetNotification first clears any pending
 * notification of that type, then schedules repeatCount entries spaced by the delay scaled by
 * multiplier. OnApplicationPause triggers the map's daily-bonus check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Notifications : MonoBehaviour
{

	public static Dictionary<Type, Notify> notificationsList;
	
	
	public enum Type
	{
		Test = 0,
		LIFE_RESTORE = 1,
		ALL_LIVES_RESTORE,
		TWO_DAYS_PASSED,
		FIVE_DAYS_PASSED,
		CONTENT_UNLOCKED,
		DAILY_BONUS_RESTORED,
	}

	/// <summary>
	/// Delays are in seconds; the two life entries use GameConfig.LIFE_RESTORE_TIME and the other
	/// entries are fixed values.
	/// </summary>
	static Notifications ()
	{
		Dictionary<Type, Notify> nl = new Dictionary<Type, Notify>();
		nl.Add(Type.LIFE_RESTORE, new Notify{delaySeconds = GameConfig.LIFE_RESTORE_TIME, repeatCount = 1, alertMessage = "local_notif_life_restored", type = Type.LIFE_RESTORE, notifId = "LIFE_RESTORE"});
		nl.Add(Type.ALL_LIVES_RESTORE, new Notify{delaySeconds = GameConfig.LIFE_RESTORE_TIME, repeatCount = 1, alertMessage = "local_notif_lives_restored", type = Type.ALL_LIVES_RESTORE, notifId = "ALL_LIVES_RESTORE"});
		nl.Add(Type.TWO_DAYS_PASSED, new Notify{delaySeconds = 172800, repeatCount = 1, alertMessage = "local_notif_2_days", type = Type.TWO_DAYS_PASSED, notifId = "TWO_DAYS_PASSED"});
		nl.Add(Type.FIVE_DAYS_PASSED, new Notify{delaySeconds = 432000, repeatCount = 1, alertMessage = "local_notif_5_days", type = Type.FIVE_DAYS_PASSED, notifId = "FIVE_DAYS_PASSED"});
		nl.Add(Type.CONTENT_UNLOCKED, new Notify{delaySeconds = 259200, repeatCount = 1, alertMessage = "local_notif_locker", type = Type.CONTENT_UNLOCKED, notifId = "CONTENT_UNLOCKED"});
		nl.Add(Type.DAILY_BONUS_RESTORED, new Notify{delaySeconds = 57600, repeatCount = 1, alertMessage = "local_notif_bonus", type = Type.DAILY_BONUS_RESTORED, notifId = "DAILY_BONUS_RESTORED"});

		notificationsList = nl;

	}



	public static void SetNotification(Type type, float multiplier = 1)
	{

		RemoveNotification(type);

		string text;
		DateTime time; 
		for (int i = 0; i < notificationsList[type].repeatCount; i++) 
		{

			// Entry i fires after (i+1) delays; with delay 57600 and multiplier 0.5, the first
			// fires 28800 seconds from now, and fractional seconds are truncated.
			time = DateTime.Now.AddSeconds((int)((i + 1) * notificationsList[type].delaySeconds * multiplier));
			TimeSpan delay = time - System.DateTime.Now;

			// For the five-day entry, repeats 1 to 3 use the numbered keys local_notif_every_5_1
			// to _3; with a repeatCount of 1, only the base key is used.
			if (notificationsList[type].alertMessage == "local_notif_5_days" && i > 0 && i < 4)
			{
				text = Localization.t("local_notif_every_5_" + i);
			} 
			else
			{
				text = Localization.t (notificationsList [type].alertMessage);
			}

			AndroidJavaObject plugin = new AndroidJavaObject ("com.sydetix.plugin.Yapee");
			// The plugin receives the delay in milliseconds; the int cast truncates TotalSeconds
			// before the multiplication by 1000.
			plugin.Call<string> ("SheduleNotification", (int)type, "Juicy Mix Up", "Juicy Mix Up", text, (int)delay.TotalSeconds * 1000);

		}
	}

	public static void RemoveNotification(Type type)
	{
		Debug.Log ("Removing Notification = " + type);
		AndroidJavaObject plugin = new AndroidJavaObject("com.sydetix.plugin.Yapee");
		// The Type's integer value is the same id used when scheduling, so this targets that
		// notification.
		plugin.Call("ClearNotification", (int)type);
	}

	void OnApplicationPause(bool paused) 
	{
		Map.Instance.checkDailyBonus();
	}

	static void RemovePreviousNotifications(Type type)
	{
	}


}
