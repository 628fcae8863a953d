/*
 * Stores the map in Map when it is ready, then raises MapReady so handlers can read Map; with no
 * handlers, only the store happens.
 */
using System;
using Android.Gms.Maps;
using Java.Lang;

namespace SybeDex
{
    public class MyOnMapReady : Java.Lang.Object, IOnMapReadyCallback
    {
        public GoogleMap Map { get; private set; }
        public event EventHandler MapReady;
        public void OnMapReady(GoogleMap googleMap)
        {
            Map = googleMap;
            var handler = MapReady;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
