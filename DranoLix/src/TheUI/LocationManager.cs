/*
 * Holds a timestamp, latitude and longitude behind getter methods. Construction calls InitLocation
 * and refresh calls asyncInitLocation, both async void, so callers never wait for them to finish.
 */
using System;
using Plugin.Permissions;

namespace TheUI
{
    public class LocationManager
    {
        private DateTimeOffset timestamp;
        private double latitude;
        private double longitude;

        public LocationManager()
        {
            InitLocation();
        }

        async void InitLocation ()
        {
        }
    
        async void asyncInitLocation()
        {
        }

        public DateTimeOffset getTimestamp()
        {
            return this.timestamp;
        }

        public double getLatitude()
        {
            return this.latitude;
        }

        public double getLongitude ()
        {
            return this.longitude;
        }

        public void refresh()
        {
            asyncInitLocation();
        }
    }
}
