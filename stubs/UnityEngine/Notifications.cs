/*
 * Stand-in for the engine's local notifications (UnityEngine.iOS): the device shows a scheduled
 * notification; here it is printed with the time it is due.
 */
using System;

namespace UnityEngine.iOS
{
	public class LocalNotification
	{
		public DateTime fireDate;
		public string alertBody;
	}

	public static class NotificationServices
	{
		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			Debug.Log("[notification] " + notification.fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + notification.alertBody);
		}

		public static void CancelLocalNotification(LocalNotification notification) { }
	}
}
