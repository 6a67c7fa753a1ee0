// Stand-in for the phone itself: the state that Android keeps outside the app (data folder, brand,
// API level, intents started, the process being killed). The device program and tests set and read it.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class Phone
    {
        static string dataDir = Path.Combine(Path.GetTempPath(), "brilenor-phone");
        /// <summary>The folder that holds the app's preferences and the external storage.</summary>
        public static string DataDir
        {
            get { Directory.CreateDirectory(dataDir); return dataDir; }
            set { dataDir = Path.GetFullPath(value); }
        }
        /// <summary>The installed package, as its AndroidManifest.xml names it.</summary>
        public static string PackageName = "com.brilenor.mobile";
        public static string VersionName = "1.0";
        public static int VersionCode = 1;
        public static string Brand = "generic";
        public static int SdkInt = 30;
        /// <summary>Intents the app started (install requests, views, launches).</summary>
        public static readonly List<string> Intents = new List<string>();
        public static event Action<string> IntentStarted;
        /// <summary>What the phone shows besides the app's screens (intents started, notification channels).</summary>
        public static event Action<string> Noticed;
        public static void Notice(string text) { Noticed?.Invoke(text); }
        /// <summary>Raised when the app kills its own process.</summary>
        public static event Action Killed;

        public static void StartIntent(string text)
        {
            lock (Intents) Intents.Add(text);
            IntentStarted?.Invoke(text);
            Notice("started: " + text);
        }
        public static void Kill() { Killed?.Invoke(); }
        /// <summary>Gives the file a user picks in a chooser (the device's placeholder photo).</summary>
        public static Func<string> PickFile;
    }
}
