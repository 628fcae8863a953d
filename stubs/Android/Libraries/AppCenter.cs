// Stand-in for the App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes): records what it is given, sends nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Services passed to Start, in order.
        /// </summary>
        public static readonly List<Type> Services = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            Services.AddRange(services);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// Errors passed to TrackError, in order.
        /// </summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (Errors)
                Errors.Add(exception);
        }
    }
}
