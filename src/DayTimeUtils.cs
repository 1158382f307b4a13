/*
 * Turns the clock time into a night amount from 0 to 1 by its distance from noon, seconds ignored:
 * 0 within six hours of noon, then rising to 1 over the next 40 minutes on either side.
 */
using System;
using UnityEngine;

public static class DayTimeUtils {
    private const float NIGHT_PERCENTAGE_MULTIPLIER = 9f;
    private const float HOURS_OF_DAY_AND_NIGHT = 24f;
    private const float HOURS_OF_DAY = 12f;
    private const float HOURS_OF_NIGHT = 12f;
    private const float HOURS_OF_DAY_ON_AM_AND_PM = 6f;
    private const float HOURS_OF_NIGHT_ON_AM_AND_PM = 6f;

    public static float CalculateNightPercentage() {
        TimeSpan now = DateTime.Now.TimeOfDay;
        TimeSpan mid = new TimeSpan(12, 0, 0);

        TimeSpan result = now - mid;
        float resultHours = Mathf.Abs(result.Hours) + (Mathf.Abs(result.Minutes) / 60f);

        if(resultHours < HOURS_OF_DAY_ON_AM_AND_PM) {
            return 0;
        }

        resultHours -= HOURS_OF_DAY_ON_AM_AND_PM;

        // At 18:20, 6.33 hours from noon leaves 0.33; 0.33 / 6 × 9 = 0.5, and from 18:40 the
        // result is clamped to 1.
        float percentage = (resultHours / HOURS_OF_NIGHT_ON_AM_AND_PM) * NIGHT_PERCENTAGE_MULTIPLIER;
        if(percentage > 1) {
            percentage = 1;
        }

        return percentage;
    }
}
