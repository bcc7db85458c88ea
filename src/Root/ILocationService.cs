/*
 * RequestInfo reports success through its callback, and GetCountryCode then returns the code
 * LocationModule stored, lowercased.
 */
using System;

namespace Root
{
    public interface ILocationService
    {
        void RequestInfo(Action<bool> callback);

        string GetCountryCode();
    }
}
