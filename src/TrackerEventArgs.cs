/*
 * Immutable carrier for one tracked count and its tracking type, both set once in the constructor.
 * The count is whatever number the caller passed.
 */
using System;

public class TrackerEventArgs : EventArgs {
    private int _TotalStepsForToday;
    private TrackingTypeEnum _TrackingType;
    public TrackerEventArgs( int trackedDataArg, TrackingTypeEnum typeArg ){
        this._TotalStepsForToday = trackedDataArg;
        this._TrackingType = typeArg;
    }
    public int TotalStepsForToday {
        get { return this._TotalStepsForToday; }
    }
    public TrackingTypeEnum Type {
        get { return this._TrackingType; }
    }
}
