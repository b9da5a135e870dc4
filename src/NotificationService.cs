/*
 * Schedules Android local reminders when the app goes to the background and cancels them at start
 * and on return, using delays from game settings and localized texts. Init copies the timings on
 * injection and Initialize subscribes to pause events. SetLocalNotifications schedules only once
 * the player's notification decision flag is true, giving each reminder its list index as ID so
 * the cancel pass over IDs 0 to 29 reaches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;

public class NotificationService : IInitializable
{
	[Inject(Id = "Root")]
	GameObject root;

	private List<int> m_messageTimings;
    /// <summary>
    /// Caps scheduling because cancellation only walks IDs below this value.
    /// </summary>
    private const int MAX_NOTIFICATIONS = 30;

	[Inject] BaseData Data;
	[Inject] GameSettings settings;
	[Inject] LocalizationService localization;

	[Inject]
	void Init()
	{
		m_messageTimings = settings.NotificationTimings;
	}

	public void Initialize()
	{
		// Going to the background schedules one reminder per timing; the start and coming back cancel them.
		Observable.EveryApplicationPause().StartWith(false).Subscribe(paused => {
			if (paused)
				SetLocalNotifications(m_messageTimings.Select((seconds, i) => new Message(TimeSpan.FromSeconds(seconds), localization.Text("CODE.Notification.Reminder" + i + ".Text"))).ToList());
			else
				CancelLocalNotifications();
		}).AddTo(root);
	}

	public void CancelLocalNotifications () 
	{
		CancelAllAndroidLocalNotifications();
	}

	public void RequestPermissionForNotifications () 
	{
		// Sets the flag SetLocalNotifications checks; until it is true, pausing schedules nothing.
		Data.NotificationDecision.Value = true;
	}

	public void SetLocalNotifications(List<Message> messages)
	{
		if (Data.NotificationDecision.Value)
		{
			// Throws rather than truncating, since IDs past the cap would never be cancelled.
			if (messages.Count() > MAX_NOTIFICATIONS) throw new SystemException("Too many notifications.");

			foreach(var item in messages.Select((message, i) => new { message, i } ))
			{
				var builder = CreateAndroidLocalNotification(item.i, item.message.text, item.message.delay);
				ScheduleAndroidLocalNotification(builder);
			}
		}
	}
	
	Area730.Notifications.NotificationBuilder CreateAndroidLocalNotification(int i, string msg, TimeSpan delay)
    {
        // The index doubles as notification ID, so rescheduling reuses IDs 0 onward.
        var nb = new Area730.Notifications.NotificationBuilder(i, "Build Away!", msg);
        nb.setSmallIcon("notification_small").setLargeIcon("notification_large").setTicker(msg).setDelay(delay);
        return nb;
    }

    void ScheduleAndroidLocalNotification(Area730.Notifications.NotificationBuilder b)
    {
        Area730.Notifications.AndroidNotifications.scheduleNotification(b.build());
    }

    void CancelAllAndroidLocalNotifications()
    {
        Area730.Notifications.AndroidNotifications.clearAll();
        // Cancels each possible ID individually after clearAll.
        Enumerable.Range(0, MAX_NOTIFICATIONS).ToList().ForEach(idx => Area730.Notifications.AndroidNotifications.cancelNotification(idx));
		this.debug(MAX_NOTIFICATIONS + " notifications unscheduled");
    }
}

public class Message
{
	public TimeSpan delay;
	public string text;

	public Message(TimeSpan delay, string text)
	{
		this.delay = delay;
		this.text = text;
	}
}
