// Stand-in for the Area730 Android local notifications plugin (Area730.Notifications): scheduled notifications are kept in
// AndroidNotifications.Scheduled (stand-in only) and every call is printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
	public class Notification
	{
		public int Id;
		public string Title, Body;
		public TimeSpan Delay;
		public override string ToString() { return "#" + Id + " \"" + Title + "\" \"" + Body + "\" in " + Delay; }
	}

	public class NotificationBuilder
	{
		readonly Notification n;
		public NotificationBuilder(int id, string title, string body) { n = new Notification { Id = id, Title = title, Body = body }; }
		/// <summary>
		/// The icon and ticker setters ignore their argument here, while the plugin's builder
		/// applies each value to the notification it builds.
		/// </summary>
		public NotificationBuilder setSmallIcon(string icon) { return this; }
		public NotificationBuilder setLargeIcon(string icon) { return this; }
		public NotificationBuilder setTicker(string ticker) { return this; }
		public NotificationBuilder setDelay(TimeSpan delay) { n.Delay = delay; return this; }
		public Notification build() { return n; }
	}

	public static class AndroidNotifications
	{
		public static readonly List<Notification> Scheduled = new List<Notification>();

		public static void scheduleNotification(Notification notification)
		{
			Debug.Log("[Notifications] schedule " + notification);
			Scheduled.RemoveAll(s => s.Id == notification.Id);
			Scheduled.Add(notification);
		}

		public static void cancelNotification(int id) { Scheduled.RemoveAll(s => s.Id == id); }

		public static void clearAll()
		{
			Debug.Log("[Notifications] clearAll");
			Scheduled.Clear();
		}
	}
}
