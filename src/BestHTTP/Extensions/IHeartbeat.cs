/*
 * Contract for objects that receive periodic update calls carrying a TimeSpan.
 */
using System;

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
