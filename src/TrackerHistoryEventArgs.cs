/*
 * Pairs a list of history entries with their tracking type. The list is kept by reference, so
 * later changes made by its creator show through TrackedData.
 */
using System;
using System.Collections.Generic;

public class TrackerHistoryEventArgs : EventArgs {
    private List<object> trackedData;
    private TrackingTypeEnum type;
    public TrackerHistoryEventArgs( List<object> trackedDataArg , TrackingTypeEnum typeArg) {
        this.trackedData = trackedDataArg;
        this.type = typeArg;
    }
    public List<object> TrackedData {
        get { return this.trackedData; }
    }
    public TrackingTypeEnum Type {
        get { return this.type; }
    }
}
