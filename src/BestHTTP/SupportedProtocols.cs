/*
 * Internal kinds of protocol a request can use: plain HTTP or WebSocket.
 */
namespace BestHTTP
{
    internal enum SupportedProtocols
    {
        HTTP,
        WebSocket
    }
}
