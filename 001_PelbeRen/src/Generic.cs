/*
 * Asks the device geolocator for a position, waiting at most ten seconds. If one comes back, its
 * coordinates are stored in App's static fields.
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator;

namespace PelbeRen
{
    internal static class Generic
    {
        /// <summary>
        /// Returns true only when a non-null position was received and stored.
        /// </summary>
        public static async Task<bool> GetPositionAsync()
        {
            try
            {
                var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));

                if (null != position)
                {
                    App.CurrentLocationLat = position.Latitude;
                    App.CurrentLocationLong = position.Longitude;
                    return true;
                }
                return false;
            }
            catch (System.Exception)
            {
                // A null position or any exception leaves App.CurrentLocationLat and
                // App.CurrentLocationLong unchanged, so they can still hold an older fix.
                return false;
            }
        }
    }
}
