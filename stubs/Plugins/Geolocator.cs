// Stand-in for the Xam.Plugin.Geolocator package (Plugin.Geolocator): the device's position comes
// from DEVICE_LOCATION ("latitude,longitude"); with none set, location is unavailable.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }

    public class Geolocator
    {
        public double DesiredAccuracy { get; set; }

        /// <summary>
        /// timeout and DesiredAccuracy are ignored here; the plugin waits at most the timeout and
        /// uses the accuracy when asking the device.
        /// </summary>
        public Task<Position> GetPositionAsync(int timeout = -1)
        {
            var location = Environment.GetEnvironmentVariable("DEVICE_LOCATION");
            if (string.IsNullOrEmpty(location))
                throw new InvalidOperationException("Location services are not enabled.");
            var parts = location.Split(',');
            return Task.FromResult(new Position
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
