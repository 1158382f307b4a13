/*
 * Pluggable JSON codec for Socket.IO that encodes a list of objects to a string and decodes a
 * string back into a list.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace BestHTTP.SocketIO.JsonEncoders
{
    public interface IJsonEncoder
    {
        string Encode(List<object> obj);
        List<object> Decode(string json);
    }
}

#pragma warning restore
