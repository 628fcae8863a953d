// Stand-in for Google Play services Analytics (Android.Gms.Analytics): records the screen hits in Tracker.Sent, sends nothing.
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
    public sealed class GoogleAnalytics : Java.Lang.Object
    {
        private static readonly GoogleAnalytics instance = new GoogleAnalytics();

        public static GoogleAnalytics GetInstance(Context context) { return instance; }

        public Tracker NewTracker(string trackingId) { return new Tracker(); }
    }

    public class Tracker : Java.Lang.Object
    {
        /// <summary>
        /// Screen names of the hits sent, by all trackers, in order.
        /// </summary>
        public static readonly List<string> Sent = new List<string>();

        private string screenName;

        internal Tracker() { }

        public void EnableAutoActivityTracking(bool enabled) { }

        public void SetSessionTimeout(long sessionTimeout) { }

        public void SetScreenName(string screenName) { this.screenName = screenName; }

        public void Send(IDictionary<string, string> @params)
        {
            lock (Sent)
                Sent.Add(screenName);
        }
    }

    public class HitBuilders : Java.Lang.Object
    {
        public class ScreenViewBuilder : Java.Lang.Object
        {
            public IDictionary<string, string> Build() { return new Dictionary<string, string>(); }
        }
    }
}
