/*
 * Error kinds a Socket.IO connection can report, covering transport, session, handshake, request,
 * server and user-level errors.
 */
namespace BestHTTP.SocketIO
{
    /// <summary>
    /// No values are assigned explicitly, so the numbers follow declaration order starting at zero.
    /// Inserting or reordering members shifts every later value.
    /// </summary>
    public enum SocketIOErrors
    {
        /// <summary>
        /// Unknown transport method is requested.
        /// </summary>
        UnknownTransport,

        /// <summary>
        /// The requested Sid is invalid.
        /// </summary>
        UnknownSid,

        /// <summary>
        /// Only GET method is allowed for handshake requests.
        /// </summary>
        BadHandshakeMethod,

        /// <summary>
        /// Malformed request syntax.
        /// </summary>
        BadRequest,

        /// <summary>
        /// The server encountered an errror while handling the request.
        /// </summary>
        Internal,

        /// <summary>
        /// Generic error, used to encapsulate known errors.
        /// </summary>
        User
    }
}
