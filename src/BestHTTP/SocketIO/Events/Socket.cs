/*
 * Callback signatures for Socket.IO events and acknowledgements; both take the socket, the packet
 * and extra arguments.
 */
#pragma warning disable 1591

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}

#pragma warning restore
