/*
 * Builds the location tab: it writes the facility's address and hosts a MapView whose lifecycle
 * arrives through the four public On methods. When the match has a location, the page requests the
 * map asynchronously and places a marker once it is ready. Reload tries to fetch the travel
 * distance in a background task. distanceLoaded is shared between Reload and that task: it is set
 * before the request starts and cleared again if the request throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using SybeDex.Common.Net;
using SybeDex.Droid.Screens.Base;
using SybeDex.SAL;

namespace SybeDex.Droid.Screens.Match
{
    /// <summary>
    /// Location tab: the facility's address and, when the match has a location, a map marker there
    /// and the distance and travel time from the device, asked of the club service's distance
    /// route. The map needs the host's lifecycle calls, which MatchPagerAdapter forwards.
    /// </summary>
    public class MatchMapPage : LinearLayout
    {
        public Activity ParentActivity;
        private readonly SybeDex.BL.Match match;
        private readonly MapView mapView;
        private readonly TextView distanceText;
        /// <summary>
        /// This flag is set before the request rather than after success, so repeated Reload calls
        /// start only one request. The background task clears it on an exception so that a later
        /// Reload retries.
        /// </summary>
        private bool distanceLoaded;

        public MatchMapPage(Activity context, Bundle bundle, SybeDex.BL.Match match) : base(context)
        {
            this.ParentActivity = context;
            this.match = match;
            LayoutInflater.From(context).Inflate(Resource.Layout.MatchMapPage, this);

            var addressText = this.FindViewById<TextView>(Resource.Id.mapAddress);
            // Empty lines are dropped. A null postcode and city concatenate to " ", which trims to
            // "" and is filtered out. Postcode "1234AB" with no city gives "1234AB".
            addressText.Text = string.Join("\n", new[] { match.FacilityNaam, match.FacilityAdres, (match.FacilityPostcode + " " + match.FacilityStad).Trim() }.Where(line => !string.IsNullOrEmpty(line)));
            addressText.SetTypeface(App.Medium, TypefaceStyle.Normal);
            distanceText = this.FindViewById<TextView>(Resource.Id.mapDistance);
            distanceText.SetTypeface(App.Regular, TypefaceStyle.Normal);

            mapView = this.FindViewById<MapView>(Resource.Id.mapView);
            // MapView needs OnCreate with the host's saved state before any other map call,
            // including GetMapAsync.
            mapView.OnCreate(bundle);
            if (match.HasLocation)
            {
                var mapReady = new MyOnMapReady();
                mapReady.MapReady += OnMapReady;
                mapView.GetMapAsync(mapReady);
                // This is the first attempt at the distance. It returns early without the location
                // permission or a known device position, leaving later Reload calls to try again.
                Reload();
            }
            else
            {
                // Without a location the map is hidden. Reload also returns early for such a
                // match, so no distance is requested.
                mapView.Visibility = ViewStates.Gone;
            }
        }

        private void OnMapReady(object sender, EventArgs e)
        {
            var position = new LatLng(match.Lat, match.Lon);
            var map = ((MyOnMapReady)sender).Map;
            map.AddMarker(new MarkerOptions().SetPosition(position).SetTitle(match.FacilityNaam));
            // Zoom level 15 on the Maps API scale, centred on the marker.
            map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(position, 15));
        }

        /// <summary>
        /// Called again when the tab is shown, as the location permission may have been granted
        /// since. The distance is fetched once it has succeeded.
        /// </summary>
        public void Reload()
        {
            if (distanceLoaded || !match.HasLocation || !((BaseActivity)ParentActivity).HasLocationPermission())
                return;

            var locationManager = (LocationManager)ParentActivity.GetSystemService(Context.LocationService);
            // The last GPS fix is tried first, with the network provider as fallback. Both can be
            // null when no fix is cached; then no request is made and distanceLoaded stays false.
            var location = locationManager.GetLastKnownLocation(LocationManager.GpsProvider) ?? locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
            if (location == null)
                return;

            distanceLoaded = true;
            // The invariant culture keeps '.' as the decimal separator. On a comma-decimal locale,
            // 52.37 would otherwise become 52,37 and break the comma-separated coordinate pair,
            // e.g. origins=52.37,4.89.
            var url = string.Format(CultureInfo.InvariantCulture, "distance?origins={0},{1}&destinations={2},{3}", location.Latitude, location.Longitude, match.Lat, match.Lon);
            Task.Run(() =>
            {
                try
                {
                    string json;
                    using (ApiWebClient wc = new ApiWebClient(30 * 1000))
                    {
                        json = Encoding.UTF8.GetString(wc.DownloadData(ApiParserDWS.GetUri(url)));
                    }
                    // With one origin and one destination the reply holds a single row with a
                    // single element. A missing row or element throws and lands in the catch.
                    var element = JsonConvert.DeserializeObject<DistanceItem>(json).Rows[0].Elements[0];
                    // Any other status leaves the text unchanged and distanceLoaded true, so no
                    // further request is made.
                    if (element.Status == "OK")
                        ParentActivity.RunOnUiThread(() => distanceText.Text = element.Distance.Text + " / " + element.Duration.Text);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("### MATCH MAP DISTANCE : " + ex.Message);
                    // Cleared so that the next Reload, such as when the tab is shown again,
                    // retries the request.
                    distanceLoaded = false;
                }
            });
        }

        /// <summary>
        /// The MapView depends on its host forwarding these lifecycle calls, which is why each one
        /// is passed straight through.
        /// </summary>
        public void OnResume()
        {
            mapView.OnResume();
        }

        public void OnPause()
        {
            mapView.OnPause();
        }

        public void OnDestroy()
        {
            mapView.OnDestroy();
        }

        public void OnLowMemory()
        {
            mapView.OnLowMemory();
        }
    }
}
