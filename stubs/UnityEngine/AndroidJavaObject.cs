// Stand-in for the engine's AndroidJavaObject: calls go to a device stand-in registered for the Java class name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		static readonly Dictionary<string, Type> plugins = new Dictionary<string, Type>
		{
			{ "com.sydetix.plugin.Yapee", typeof(NotificationPlugin) }
		};

		readonly object plugin;

		public AndroidJavaObject(string className, params object[] args)
		{
			plugin = Activator.CreateInstance(plugins[className], args);
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return (T)Invoke(methodName, args);
		}

		object Invoke(string methodName, object[] args)
		{
			return plugin.GetType().GetMethod(methodName).Invoke(plugin, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	// The device's local notifications: keeps the schedule (id -> text, due time) and logs it.
	public class NotificationPlugin
	{
		public static readonly Dictionary<int, (string text, DateTime due)> Schedule = new Dictionary<int, (string text, DateTime due)>();

		public string SheduleNotification(int id, string title, string subtitle, string text, int delayMs)
		{
			Schedule[id] = (text, DateTime.Now.AddMilliseconds(delayMs));
			Debug.Log("Notification " + id + " scheduled at " + Schedule[id].due + ": " + text);
			return "ok";
		}

		public void ClearNotification(int id)
		{
			Schedule.Remove(id);
			Debug.Log("Notification " + id + " cleared");
		}
	}
}
