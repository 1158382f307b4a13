/*
 * Static helpers that turn a minute count into an hh:mm string or into a DateTime for today. They
 * also build a compact date string and apply a layer to an object and all its descendants.
 */
using System;
using UnityEngine;

public static class Utils
{
	//Return the string in hh:mm
	public static string MinutesToTimeStr(int timeInMinutes)
    {
		// Example: 125 minutes gives hour 2 and minute 5, so the result is 02:05. Hours of 100 or
		// more print in full.
		int hour = Mathf.FloorToInt (timeInMinutes / 60);
		int minutes = timeInMinutes % 60;
		
		//Add a 0 to the front and convert to string the 
		//min and hour
		string hourS = (hour < 10) ? "0" + hour : hour.ToString ();
		string minS = (minutes < 10) ? "0" + minutes : minutes.ToString ();

		string result = hourS + ":" + minS;

		return result;
	}	

	//Convert minutes to a DataTime with the
	//current date and the respective hours and minutes as the input
	public static DateTime MinutesToCurrentDayDateTime(int timeInMinutes)
	{
		int hour = Mathf.FloorToInt (timeInMinutes / 60);
		int minutes = timeInMinutes % 60;

		DateTime result = DateTime.Now;
		// A value of 1440 or more makes the hour above 23, which the DateTime constructor rejects
		// with an exception.
		result= new DateTime (result.Year,result.Month,result.Day,hour,minutes,0);

        return result;
	}

    public static string DateTimeToDateStr(DateTime dateTime)
    {
        // The parts are not padded, so month 1 day 11 and month 11 day 1 give the same digits.
        string result = dateTime.Year.ToString() + dateTime.Month.ToString() + dateTime.Day.ToString();

        return result;
    }

    public static void SetLayerRecursively(GameObject obj, string newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = LayerMask.NameToLayer(newLayer);

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
