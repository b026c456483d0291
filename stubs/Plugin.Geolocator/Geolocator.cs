// Stand-in for Plugin.Geolocator (not served by any registry here): only the members the app
// calls. The device's position is the fixed one the host sets in CrossGeolocator.FixedPosition.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorStandIn Current { get; } = new GeolocatorStandIn();

        /// <summary>The position every request answers; Mexico City unless the host sets another.</summary>
        public static Position FixedPosition { get; set; } = new Position(19.4326, -99.1332);
    }

    public class GeolocatorStandIn
    {
        public Task<Position> GetPositionAsync(TimeSpan timeout) => Task.FromResult(CrossGeolocator.FixedPosition);
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
