/*
 * Provides fake tracker data that needs no device. Login completes at once, IsLoggedIn is always
 * true, and step totals come from a static running count that grows by random or fixed amounts.
 * Polling runs a coroutine that reports the total every updateTime seconds while KeepPolling stays
 * true. History queries build random timestamped values for each day and always label them as
 * steps, whatever type was requested. All results reach listeners through the base class's
 * completion methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Random=UnityEngine.Random;
using System;

public class TestApiController : BaseDataController {

    /// <summary>
    /// Because this is static, the total is shared by all instances and kept for the life of the
    /// process. It only ever grows.
    /// </summary>
    private static int testSteps = 0;

    public override TrackingTypeEnum TrackingCapabilities {
        get {
            return TrackingTypeEnum.step | TrackingTypeEnum.calorie | TrackingTypeEnum.sleep;
        }
    }

    public override void Login ()
    {
        OnLoginComplete ();
    }

    public override void QueryForUserData (){}

    public override void QueryForTrackingData (TrackingTypeEnum type)
    {
    }

    public override void QueryForHistoricalTrackingData (TrackingTypeEnum type, int numDays)
    {
        QueryHistoricalData(type, numDays);
    }

    public override void StartPollingForTrackingData (TrackingTypeEnum type, int updateTime)
    {
        StopPolling();
        KeepPolling = true;
        TrackingType = type;
        PollingRoutine = MainThreadProcessQueue.Current.StartCoroutine(PollForActivityData(updateTime));
    }
    public override void StopPolling ()
    {
        KeepPolling = false;
        // The loop is stopped at once, even in its wait, so a later start runs only its own loop.
        IsPolling = false;
        if (PollingRoutine != null) MainThreadProcessQueue.Current.StopCoroutine(PollingRoutine);
    }

    public override bool IsLoggedIn ()
    {
        return true;
    }

    public override Sprite GetIcon (){
        return Resources.Load<Sprite>("TestIcon");
    }

    private void RequestActivityData (string startTime = "", string endTime = "", string callback = "", int steps = 0){
        // Zero means "random": the integer Range adds 0 to 99. For example, a total of 250 plus a
        // roll of 37 reports 287.
        if (steps == 0) {
            testSteps += UnityEngine.Random.Range (0, 100);
        } else {
            testSteps += steps;
        }
        OnDataFetchComplete(new TrackerEventArgs(testSteps, TrackingType));
    }

    private IEnumerator PollForActivityData(int pollingTime = 5){
        while (KeepPolling) {
            IsPolling = true;
			string endTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
			string startTime = GetBeginningOfDay(0);
            // Only the step type triggers a report. For any other type the loop still waits and
            // repeats but reports nothing.
            switch( TrackingType ) {
                case TrackingTypeEnum.step :
                    RequestActivityData(startTime, endTime);
                    break;
            }
            yield return new WaitForSeconds(pollingTime);
            IsPolling = false;
        }
    }

    public override void AddManualSteps(){
        base.AddManualSteps();
		string endTime = System.DateTime.Now.ToString ("yyyy-MM-ddTHH:mm:ss.fffZ");
		string startTime = GetBeginningOfDay(0);
		// Passing 100 adds exactly 100 to the running total instead of a random amount.
		RequestActivityData (startTime, endTime, string.Empty, 100);
    }

    private void QueryHistoricalData( TrackingTypeEnum type, int numDaysBack = 4){
        
        int numDaysArg = numDaysBack;
        
        // A value of -1 picks a random look-back of 4 to 99 days, since the integer Range excludes
        // its maximum.
        if (numDaysBack == -1) {
            numDaysArg = UnityEngine.Random.Range (4, 100);
        }
        
        var historyList = new List<object>();
        // Counting down from numDaysArg to 0 covers numDaysArg + 1 days, ending with today. For
        // example, the default of 4 gives 5 days.
        for (int i = numDaysArg; i >= 0; i--) {
            // The bound is redrawn on every check and is at least 1, so j values 0 and 1 always
            // pass. Each day therefore gets at least two entries.
            for (var j = 0; j <= Random.Range (1, 100); j++) {
                var date    = DateTime.Now.AddDays (-i);
                // Hours fall in 1 to 23 and minutes and seconds in 1 to 59, so midnight and zero
                // minutes or seconds never appear.
                var dateAdj = new DateTime (date.Year, date.Month, date.Day, Random.Range (1, 24), Random.Range (1, 60), Random.Range (1, 60), 0);
                // ToString with no format uses the current culture, so the date text differs
                // between device locales.
                var str     = dateAdj.ToString ();
                var val     = Random.Range (0, 1000);
                var current = new Dictionary<string, object> {
                    {"dateTime", str},
                    {"value", val}
                };
                historyList.Add (current);
            }
        }
        OnHistoryDataFetchComplete( new TrackerHistoryEventArgs(historyList, TrackingTypeEnum.step));
    }
}
