// Stand-in for Xamarin.Essentials on the phone: its net10.0 build throws for every device call, so
// these members do the device's part here (permissions granted, launches recorded, GPS from StandIn.Gps).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException { }
    public class FeatureNotEnabledException : InvalidOperationException { }
    public class PermissionException : UnauthorizedAccessException { }
    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }
    public enum DistanceUnits { Kilometers, Miles }
    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            /// <summary>
            /// This reports Granted even before any request, while Xamarin.Essentials reports the
            /// device's actual status.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() { return Task.FromResult(PermissionStatus.Granted); }
            public virtual Task<PermissionStatus> RequestAsync() { return Task.FromResult(PermissionStatus.Granted); }
        }
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions { get { return new (string, bool)[0]; } }
            /// <summary>The stand-in device grants what is asked, once each permission is named, and shows it.</summary>
            public override Task<PermissionStatus> RequestAsync()
            {
                foreach (var p in RequiredPermissions) StandIn.Permissions.Granted.Add(p.androidPermission);
                StandIn.Phone.Notice("permissions granted: " + string.Join(", ", Array.ConvertAll(RequiredPermissions, p => p.androidPermission)));
                return Task.FromResult(PermissionStatus.Granted);
            }
        }
        public class Camera : BasePlatformPermission { public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.CAMERA", true) }; }
        public class StorageWrite : BasePlatformPermission { public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.WRITE_EXTERNAL_STORAGE", true) }; }
        public class LocationWhenInUse : BasePlatformPermission { public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.ACCESS_FINE_LOCATION", true) }; }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() { return new TPermission().CheckStatusAsync(); }
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() { return new TPermission().RequestAsync(); }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) { StandIn.Phone.StartIntent("Intent android.intent.action.VIEW " + uri); return Task.CompletedTask; }
        public static Task OpenAsync(Uri uri) { return OpenAsync(uri.ToString()); }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get { return Xamarin.Forms.Forms.Context as Android.App.Activity; } }
    }

    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public double? Altitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>Great-circle distance (haversine).</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            const double earthRadiusKm = 6371;
            double dLat = (latitudeEnd - latitudeStart) * Math.PI / 180, dLon = (longitudeEnd - longitudeStart) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(latitudeStart * Math.PI / 180) * Math.Cos(latitudeEnd * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double km = earthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Kilometers ? km : km * 0.621371;
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>The next position fed to the stand-in GPS, or null when none comes before the timeout.</summary>
        public static async Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            var next = new TaskCompletionSource<Plugin.Geolocator.Abstractions.Position>();
            Action<Plugin.Geolocator.Abstractions.Position> fed = p => next.TrySetResult(p);
            StandIn.Gps.Fed += fed;
            try
            {
                var done = await Task.WhenAny(next.Task, Task.Delay(request.Timeout, cancelToken));
                if (done != next.Task) return null;
                var p = next.Task.Result;
                return new Location(p.Latitude, p.Longitude) { Accuracy = p.Accuracy, Timestamp = p.Timestamp };
            }
            finally { StandIn.Gps.Fed -= fed; }
        }
    }

    public class ScreenshotResult
    {
        /// <summary>
        /// This is always the same placeholder image, not what is on the screen.
        /// </summary>
        public Task<Stream> OpenReadAsync() { return Task.FromResult<Stream>(new MemoryStream(StandIn.Placeholder.Jpeg())); }
    }

    public static class Screenshot
    {
        public static Task<ScreenshotResult> CaptureAsync() { return Task.FromResult(new ScreenshotResult()); }
    }
}

namespace StandIn
{
    public static class Permissions
    {
        public static readonly System.Collections.Generic.HashSet<string> Granted = new System.Collections.Generic.HashSet<string>();
    }
}
