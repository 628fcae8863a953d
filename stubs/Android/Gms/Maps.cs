// Stand-in for Google Play services Maps (Android.Gms.Maps): no map is drawn; markers and camera moves are recorded in GoogleMap.Markers and GoogleMap.Cameras.
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        /// <summary>
        /// Markers added to any map, in order.
        /// </summary>
        public static readonly List<MarkerOptions> Markers = new List<MarkerOptions>();
        /// <summary>
        /// Camera updates of any map, in order.
        /// </summary>
        public static readonly List<CameraUpdate> Cameras = new List<CameraUpdate>();

        internal GoogleMap() { }

        public Marker AddMarker(MarkerOptions options)
        {
            lock (Markers)
                Markers.Add(options);
            // The returned marker keeps neither the position nor the title, while a Play services
            // Marker reports both.
            return new Marker();
        }

        public void MoveCamera(CameraUpdate update)
        {
            lock (Cameras)
                Cameras.Add(update);
        }
    }

    public class MapView : Android.Views.View
    {
        public MapView(Context context) : base(context) { }

        public void OnCreate(Bundle savedInstanceState) { }
        public void OnResume() { }
        public void OnPause() { }
        public void OnDestroy() { }
        public void OnLowMemory() { }

        /// <summary>
        /// Calls back later on the UI thread with a new map.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            // Each call creates a separate GoogleMap, whereas Play services hands the callback the
            // map that belongs to this MapView.
            Android.Host.Device.Post(() => callback.OnMapReady(new GoogleMap()));
        }
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; private set; }
        public float Zoom { get; private set; }
    }

    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) { return new CameraUpdate(latLng, zoom); }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker() { }
    }
}
