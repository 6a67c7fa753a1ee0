/*
 * Wraps the shared Plugin.Geolocator instance to offer a one-off position lookup and continuous
 * tracking. Init hooks the plugin's events once, and StartListening then makes the plugin deliver
 * updates to PositionChanged, which filters them and raises them again through the static
 * PositionChange event. Both GetCurrentPosition and StartListening set DesiredAccuracy on the
 * shared instance, so the value from the most recent call is the one in effect.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Threading.Tasks;


namespace Brilenor.Trm.Mobile
{
    public class TsfGps
    {
        public delegate void EventHandle(object sender, PositionEventArgs e);

        public static event EventHandle PositionChange;

        /// <summary>
        /// True only when the plugin is supported on this platform and the device reports location
        /// as both available and enabled.
        /// </summary>
        public static bool IsLocationAvailable
        {
            get
            {
                return CrossGeolocator.IsSupported && CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled;
            }
        }

        private static bool IsInit = false;

        /// <summary>
        /// The IsInit flag stops repeated calls from attaching the handlers twice, which would
        /// deliver each update twice.
        /// </summary>
        public static void Init()
        {
            if (!IsInit)
            {
                CrossGeolocator.Current.PositionChanged += PositionChanged;
                CrossGeolocator.Current.PositionError += PositionError;
                IsInit = true;
            }
        }

        public static async Task StopListening()
        {
            if (!CrossGeolocator.Current.IsListening)
            {
                return;
            }

            await CrossGeolocator.Current.StopListeningAsync();
        }

        private static void PositionError(object sender, PositionErrorEventArgs e)
        {
        }

        private static Position OldLocation = null;

        /// <summary>
        /// Prefers the cached last known location, which may be old, and requests a fresh fix only
        /// when there is none, waiting up to 20 seconds with heading included. Returns null when
        /// location is unavailable or disabled, on timeout, or on any error.
        /// </summary>
        public static async Task<Position> GetCurrentPosition()
        {
            Position position = null;
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 100;
                position = await locator.GetLastKnownLocationAsync();
                if (position != null)
                    return position;

                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    //Not available or enabled
                    return null;
                }

                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20), null, true);
            }
            catch (Exception)
            {
                //Unable to get location
            }

            if (position == null)
                return null;

            return position;
        }

        /// <summary>
        /// Asks for updates at most once a second and after at least one metre of movement, with
        /// heading. A call made while already listening does nothing, so new settings take effect
        /// only after StopListening.
        /// </summary>
        public static async Task StartListening()
        {
            if (CrossGeolocator.Current.IsListening)
                return;

            CrossGeolocator.Current.DesiredAccuracy = 1;

            await CrossGeolocator.Current.StartListeningAsync(
                TimeSpan.FromSeconds(1), 1, true, null);
        }

        private static void PositionChanged(object sender, PositionEventArgs e)
        {
            var position = e.Position;

            // filter 
            if (PositionChange != null && position.Accuracy != 20 && position.Accuracy != 30)
            {
                PositionChange(null, new PositionEventArgs(position));
            }
            OldLocation = position;
        }
    }
}
