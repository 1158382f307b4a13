/// <summary>
/// Handler signatures for events: one receives a CEvent, the other takes no arguments.
/// </summary>
public delegate void DataEventHandlerFunction( CEvent e );
public delegate void EventHandlerFunction();
