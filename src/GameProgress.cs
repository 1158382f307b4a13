/*
 * Static, process-wide settings and notification bookkeeping with their defaults: every
 * notification and data-sharing toggle starts off, the two last-notification date strings start
 * empty, and items is a six-slot int array initialised to zeros.
 */
using UnityEngine;

public static class GameProgress {

	// Settings Menu
	public static bool settingsNotifyMoreThanYesterday = false;
	public static bool settingsNotifyMoreThanAverage = false;
	public static bool settingsNotifyAsItHappens = false;
	public static bool settingsNotifyDailyDigest = false;
	public static int settingsNotifyDailyDigestTime = 10*60;
	public static bool settingsAllowPedometerData = false;
	public static bool settingsAllowLocationData = false;
	public static bool settingsFriendsCanView = false;

	public static string notifLastMoreThanAverageNotificationDate = string.Empty;
	public static string notifLastMoreThanYesterdayNotificationDate = string.Empty;

	public static int[] items = new int[6];
}
