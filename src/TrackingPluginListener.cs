/*
 * Scene-wide listener whose public methods are entry points for native code. Each method forwards
 * its payload unchanged to a matching Action that other scripts assign. As an SA_Singleton, it is
 * found or created on first access and kept across scene loads.
 */
using System;
using UnityEngine;

public class TrackingPluginListener : SA_Singleton<TrackingPluginListener> {

    /// <summary>
    /// These default to empty delegates, so a native callback with no subscriber does nothing
    /// instead of throwing.
    /// </summary>
    public Action NativeLoginComplete = delegate { };
    public Action<string> NativeLoginFailed = delegate { };
    public Action<string> NativeStepsTodayCallback = delegate { };
    public Action<string> NativeDailyStepHistoryCallback = delegate { };
    public Action<string> NativeHourlyStepHistoryCallback = delegate { };

    // this is what the native code calls
    public void LoginComplete () {
        NativeLoginComplete();        
    }

    public void LoginFailed (string message) {
        NativeLoginFailed(message);
    }

    public void StepsTodayCallback (string data) {
        NativeStepsTodayCallback (data);
    }

    public void DailyStepHistoryCallback (string data) {
        NativeDailyStepHistoryCallback (data);
    }

    public void HourlyStepHistoryCallback (string data) {
        NativeHourlyStepHistoryCallback (data);
    }
}
