#pragma warning disable 1591

namespace BestHTTP.SocketIO.Transports
{
    /// <summary>
    /// Possible state of the transport layer.
    /// </summary>
    public enum TransportStates
    {
        // No connection has yet to be established. Transport is not usable in this state.
        Connecting,

        // Connection is yet to be opened, probing phase.
        Opening,

        // Connection is established. Regular open state.
        Open,

        // Connection has been closed. Transport is not usable in this state.
        Closed,

        // Connection is temporarily not used, packet sending are buffered.
        // Polling uses it when a POST request is sent or receives data.
        // WebSockets uses it while it upgrades from Polling transport to WebSocket.
        Paused
    }
}

#pragma warning restore
