/*
 * Immutable pair of a numeric error code and a message for a failed tracker call. Neither value is
 * checked, so the message may be null.
 */
using System;

public class TrackerFailureArgs : EventArgs {
    private int _ErrorCode;
    private string _ErrorMessage;
    public TrackerFailureArgs( int errorCode, string errorMessage ){
        this._ErrorCode = errorCode;
        this._ErrorMessage = errorMessage;
    }
    public int ErrorCode {
        get { return this._ErrorCode; }
    }
    public string ErrorMessage {
        get { return this._ErrorMessage; }
    }
}
