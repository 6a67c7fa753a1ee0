// Stand-ins for Plugin.Media, Plugin.Geolocator, Plugin.Permissions, Plugin.SimpleAudioPlayer and
// Plugin.CurrentActivity: the camera gives an image file, the GPS the positions fed to StandIn.Gps,
// permissions are granted and sound plays nowhere (it is only recorded).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.CurrentActivity { public static class CrossCurrentActivity { } }

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }
    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }
    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() { return File.OpenRead(Path); }
        public void Dispose() { }
    }
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PhoneMedia();
        sealed class PhoneMedia : IMedia
        {
            public Task<bool> Initialize() { return Task.FromResult(true); }
            public bool IsCameraAvailable { get { return true; } }
            public bool IsTakePhotoSupported { get { return true; } }
            public bool IsPickPhotoSupported { get { return true; } }
            /// <summary>
            /// Only the file name is used here; size, quality and directory are ignored. The result
            /// is never null, while Plugin.Media gives null when the user cancels.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) { return Task.FromResult(new MediaFile(StandIn.Camera.TakePhoto(options?.Name))); }
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) { return Task.FromResult(new MediaFile(StandIn.Camera.TakePhoto("picked.jpg"))); }
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position() { }
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
        public double Speed { get; set; }
        public double Altitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }
    public enum GeolocationError { PositionUnavailable, Unauthorized }
    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error) { Error = error; }
        public GeolocationError Error { get; }
    }
    public class ListenerSettings { }
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        event EventHandler<PositionErrorEventArgs> PositionError;
        event EventHandler<PositionEventArgs> PositionChanged;
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;
    public static class CrossGeolocator
    {
        public static bool IsSupported { get { return true; } }
        public static IGeolocator Current { get; } = new PhoneGeolocator();

        sealed class PhoneGeolocator : IGeolocator
        {
            public PhoneGeolocator() { StandIn.Gps.Fed += p => { if (IsListening) PositionChanged?.Invoke(this, new PositionEventArgs(p)); }; }
            public double DesiredAccuracy { get; set; } = 100;
            public bool IsListening { get; private set; }
            public bool IsGeolocationAvailable { get { return true; } }
            public bool IsGeolocationEnabled { get { return true; } }
            public event EventHandler<PositionErrorEventArgs> PositionError;
            public event EventHandler<PositionEventArgs> PositionChanged;
            public Task<Position> GetLastKnownLocationAsync() { return Task.FromResult(StandIn.Gps.Last); }
            public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                var next = new TaskCompletionSource<Position>();
                Action<Position> fed = p => next.TrySetResult(p);
                StandIn.Gps.Fed += fed;
                try
                {
                    var done = await Task.WhenAny(next.Task, Task.Delay(timeout ?? TimeSpan.FromSeconds(30), token ?? CancellationToken.None));
                    if (done != next.Task) throw new TaskCanceledException();
                    return next.Task.Result;
                }
                finally { StandIn.Gps.Fed -= fed; }
            }
            /// <summary>
            /// Every fed position is raised regardless of minimumTime and minimumDistance, which
            /// Plugin.Geolocator uses to throttle updates.
            /// </summary>
            public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null) { IsListening = true; return Task.FromResult(true); }
            public Task<bool> StopListeningAsync() { IsListening = false; return Task.FromResult(true); }
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;
    public abstract class BasePermission { public abstract string Name { get; } }
    public class CameraPermission : BasePermission { public override string Name => "android.permission.CAMERA"; }
    public class LocationWhenInUsePermission : BasePermission { public override string Name => "android.permission.ACCESS_FINE_LOCATION"; }
    public class StoragePermission : BasePermission { public override string Name => "android.permission.WRITE_EXTERNAL_STORAGE"; }
    public interface IPermissions { Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new(); }
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PhonePermissions();
        sealed class PhonePermissions : IPermissions
        {
            /// <summary>
            /// This always grants, while Plugin.Permissions returns the user's answer.
            /// </summary>
            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
            {
                StandIn.Permissions.Granted.Add(new T().Name);
                return Task.FromResult(PermissionStatus.Granted);
            }
        }
    }
}

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(string fileName);
        void Play();
    }
    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new Silent();
        sealed class Silent : ISimpleAudioPlayer
        {
            string loaded;
            public bool Load(string fileName) { loaded = fileName; return true; }
            public void Play() { lock (StandIn.Camera.Sounds) StandIn.Camera.Sounds.Add(loaded); }
        }
    }
}
