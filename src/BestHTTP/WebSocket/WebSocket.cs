/*
 * Handler signatures for a WebSocket closing with a code and message, or receiving bytes.
 */
using System;

using BestHTTP.Extensions;


namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
}
