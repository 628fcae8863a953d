// Stand-in for Android.Locations: the device's location is the host setting Android.Host.Network.Location.
namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }

        public string Provider { get; private set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>
        /// Null while the host has set no location.
        /// </summary>
        public Location GetLastKnownLocation(string provider)
        {
            return Android.Host.Network.Location;
        }
    }
}
