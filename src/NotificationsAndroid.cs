using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stands in for the device's local notification service, which is not rebuilt: nothing is shown.
/// The notifications waiting to fire are kept in g_scheduled by ID; scheduling an ID again
/// replaces it, and cancelling removes it (cancelling an unknown ID is allowed).
/// </summary>
public static class NotificationsAndroid
{
	public class Notification
	{
		public int m_id;
		public string m_title;
		public string m_appName;
		public string m_text;
		public int m_delaySeconds;
	}

	public static Dictionary<int, Notification> g_scheduled = new Dictionary<int, Notification>();

	public static void SetupNotification(int id, string title, string appName, string text, int delaySeconds)
	{
		Notification notification = new Notification();
		notification.m_id = id;
		notification.m_title = title;
		notification.m_appName = appName;
		notification.m_text = text;
		notification.m_delaySeconds = delaySeconds;
		g_scheduled[id] = notification;

		Debug.Log("NotificationsAndroid: " + id + " \"" + title + "\" in " + delaySeconds + "s");
	}

	public static void CancelNotification(int id)
	{
		g_scheduled.Remove(id);
	}
}
