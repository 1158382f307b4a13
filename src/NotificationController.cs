/*
 * The notifications the game sends to the device. Goal notifications: today's steps beat the
 * average, or yesterday's; each at most once a day and only when its setting is on, sent at once
 * ("as it happens") and/or in the daily digest at its time. Fish notifications: when the app goes
 * to the background, one for each living fish, at the time it will next get worse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.iOS;

public class NotificationController : MonoBehaviour
{
	private readonly List<LocalNotification> fishNotifications = new List<LocalNotification>();

	private static NotificationController instance = null;

	public static NotificationController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<NotificationController>();
			}
			return instance;
		}
	}

	public void CheckGoal(int today, int average, int yesterday)
	{
		string day = Utils.DateTimeToDateStr(DateTime.Now);
		if (GameProgress.settingsNotifyMoreThanAverage && today > average && GameProgress.notifLastMoreThanAverageNotificationDate != day)
		{
			GameProgress.notifLastMoreThanAverageNotificationDate = day;
			Notify("You walked more than your average today: " + today + " steps!");
		}
		if (GameProgress.settingsNotifyMoreThanYesterday && today > yesterday && GameProgress.notifLastMoreThanYesterdayNotificationDate != day)
		{
			GameProgress.notifLastMoreThanYesterdayNotificationDate = day;
			Notify("You walked more than yesterday: " + today + " steps!");
		}
		GameController.Instance.SaveGame();
	}

	private void Notify(string text)
	{
		if (GameProgress.settingsNotifyAsItHappens)
		{
			Schedule(text, DateTime.Now);
		}
		if (GameProgress.settingsNotifyDailyDigest)
		{
			DateTime digest = Utils.MinutesToCurrentDayDateTime(GameProgress.settingsNotifyDailyDigestTime);
			Schedule(text, digest > DateTime.Now ? digest : digest.AddDays(1));
		}
	}

	private LocalNotification Schedule(string text, DateTime when)
	{
		LocalNotification notification = new LocalNotification();
		notification.alertBody = text;
		notification.fireDate = when;
		NotificationServices.ScheduleLocalNotification(notification);
		return notification;
	}

	public void SetFishNotifications()
	{
		foreach (LocalNotification old in fishNotifications)
		{
			NotificationServices.CancelLocalNotification(old);
		}
		fishNotifications.Clear();
		foreach (Fish fish in FindObjectsOfType<Fish>())
		{
			string news = fish.mainState == FishStates.Sick ? "will die" : fish.mainState == FishStates.Hungry ? "will get sick" : "will be hungry";
			if (fish.mainState != FishStates.Dead)
			{
				fishNotifications.Add(Schedule("Your fish " + fish.name + " " + news + "!", DateTime.Now.AddSeconds(fish.mTimeToNextState)));
			}
		}
	}
}
