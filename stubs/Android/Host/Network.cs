// Stand-in host settings (no Android counterpart): what the stand-in's network and location types report; set by the runner or a test.
using System;
using System.Collections.Generic;
using Android.Locations;
using Android.Net;

namespace Android.Host
{
    public static class Network
    {
        /// <summary>
        /// Host name to an address on this machine, e.g. "google.com" to "127.0.0.1:5005"; a port in
        /// the value replaces the requested one. Socket connects only to hosts listed here.
        /// </summary>
        public static Dictionary<string, string> HostMap { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Type of ConnectivityManager.ActiveNetworkInfo; null means no active network.
        /// </summary>
        public static ConnectivityType? Type { get; set; } = ConnectivityType.Wifi;

        /// <summary>
        /// The device's location for LocationManager; null means unknown.
        /// </summary>
        public static Location Location { get; set; }

        /// <summary>
        /// Applies HostMap to host and port; throws unless the result is this machine (and, when
        /// mappedOnly, the host is listed).
        /// </summary>
        internal static string Resolve(string host, ref int port, bool mappedOnly)
        {
            string address;
            if (HostMap.TryGetValue(host, out address))
            {
                int colon = address.LastIndexOf(':');
                if (colon >= 0)
                {
                    port = int.Parse(address.Substring(colon + 1));
                    address = address.Substring(0, colon);
                }
            }
            else
            {
                address = mappedOnly ? null : host;
            }

            if (address != "127.0.0.1" && address != "localhost")
                throw new Java.IO.IOException("Unable to resolve host \"" + host + "\": not mapped to this machine");
            return address;
        }
    }
}
