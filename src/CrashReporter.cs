/*
 * Reads Unity's stored crash reports, joins them into one text block, and uploads that block as a
 * single CrashReports object through Parse. Instance falls back to a scene search until Awake
 * assigns it.
 */
using UnityEngine;
using Parse;
using System;

public class CrashReporter : MonoBehaviour {
    
    [SerializeField]
    private bool testing;
    private static CrashReporter _instance;

    public static CrashReporter Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<CrashReporter>();
            }
            return _instance;
        }
    }
    public void Awake() {
        _instance = this;
    }
    public void GetCrashReports() {
        string stream = String.Empty;
        CrashReport[] reports = CrashReport.reports;
        if (reports != null) {
            Debug.Log("get crash report reports " + reports.Length);
        } else {
            Debug.Log("reports was null");
            return;
        }
        foreach(CrashReport report in reports) {
            Debug.Log("Crash: " + report.time.ToString("yyyy_MM_dd_hh_mm_ss") + "\n");
            Debug.Log(report.text);
            // Each report adds a timestamp line, its text and a blank line. With zero reports,
            // stream stays empty and nothing is sent.
            stream = stream + report.time.ToString("yyyy_MM_dd_hh_mm_ss") + "\n";
            stream = stream + report.text + "\n";
            stream += "\n";
        }

        if (!String.IsNullOrEmpty(stream)) {
            SendCrashRequest(stream);
        }
    }
    private void SendCrashRequest(string stream) {
        var item = new ParseObject("CrashReports");
        item["description"] = stream;

        // The save runs asynchronously. A failure is only logged, so a failed upload is not
        // retried.
        item.SaveAsync().ContinueWith(t => {
            if (t.IsCanceled || t.IsFaulted) {
                Debug.Log("error " + (t.Exception != null ? t.Exception.InnerException.Message : "canceled"));
            }
        });
    }
}
