// Stand-in for Mono.Android's Android.* namespaces: only the members the apps call. OS pieces that
// hold state do it for real (preferences in a file, external storage as a folder, intents recorded).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
        }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public partial class Activity : Context
    {
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            StandIn.Phone.StartIntent("for result " + requestCode + ": " + intent);
            // A chooser is answered with the file the phone's user picks (its placeholder photo).
            if (intent.Action == Intent.ActionChooser && StandIn.Phone.PickFile != null)
            {
                var picked = new Intent(Intent.ActionGetContent).SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(StandIn.Phone.PickFile())), "image/jpeg");
                // Android would start the chosen app and report whatever the user does there,
                // Canceled included; this stub answers a chooser itself, through the main loop,
                // with Ok and its own file.
                StandIn.MainLoop.Instance.Post(() => OnActivityResult(requestCode, Result.Ok, picked));
            }
        }
        /// <summary>Lets the device deliver a result to the activity, as Android does.</summary>
        public void DeliverResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
        /// <summary>Lets the device create the activity, as Android does.</summary>
        public void Create(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
    }

    public partial class Service : Context { }

    public static class Application
    {
        static readonly Context context = new Context();
        public static Context Context { get { return context; } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { public bool Exported { get; set; } public string Name { get; set; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; } public string Theme { get; set; } public bool MainLauncher { get; set; }
        public bool Exported { get; set; } public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { Actions = actions; } public string[] Actions { get; } public string[] Categories { get; set; } }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; } public string Name { get; } public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }
    public partial class NotificationManager : Java.Lang.Object
    {
        public static readonly List<NotificationChannel> Channels = new List<NotificationChannel>();
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Channels) Channels.Add(channel);
            // Creating a channel whose ID already exists adds a second entry here, whereas Android
            // updates the existing channel.
            StandIn.Phone.Notice("notification channel " + channel.Id + " (" + channel.Name + ")");
        }
    }
}

namespace Android.Content
{
    using Android.OS;
    public enum FileCreationMode { Private = 0 }
    [Flags] public enum ActivityFlags { NewTask = 0x10000000, GrantReadUriPermission = 1, ClearTop = 0x4000000 }

    public partial class Context
    {
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public virtual string PackageName { get { return StandIn.Phone.PackageName; } }
        public virtual Context ApplicationContext { get { return Android.App.Application.Context; } }
        public Android.Content.Res.AssetManager Assets { get { return new Android.Content.Res.AssetManager(); } }
        public PackageManager PackageManager { get { return new PackageManager(); } }
        /// <summary>The stand-in device grants every permission.</summary>
        public Permission CheckCallingOrSelfPermission(string permission) { return Permission.Granted; }
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == NotificationService) return new Android.App.NotificationManager();
            if (name == TelephonyService) return new Android.Telephony.TelephonyManager();
            return null;
        }
        public virtual void StartActivity(Intent intent) { StandIn.Phone.StartIntent(intent.ToString()); }
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return SharedPreferences.Open(name); }
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Intent(string action) { Action = action; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>
        /// The category is dropped, unlike Android, which adds it to the intent's categories.
        /// </summary>
        public Intent AddCategory(string category) { return this; }
        public Intent PutExtra(string name, IParcelable value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable[] value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) { return extras.TryGetValue(name, out object v) ? v as string : null; }
        public Java.Lang.Object GetParcelableExtra(string name) { return extras.TryGetValue(name, out object v) ? v as Java.Lang.Object : null; }
        /// <summary>
        /// The title is ignored and the target is kept under a plain key, whereas Android stores
        /// both as the EXTRA_INTENT and EXTRA_TITLE extras.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) { var i = new Intent(ActionChooser); i.extras["target"] = target; return i; }
        public override string ToString() { return "Intent " + Action + (Data != null ? " " + Data : "") + (Type != null ? " (" + Type + ")" : ""); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { public bool Exported { get; set; } public bool Enabled { get; set; } }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }
    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    /// <summary>Shared preferences kept in a JSON-free line file under the phone's data folder, so a
    /// second start sees what the first stored.</summary>
    sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        SharedPreferences(string path)
        {
            this.path = path;
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                }
        }

        public static SharedPreferences Open(string name)
        {
            string path = Path.Combine(StandIn.Phone.DataDir, "shared_prefs", name + ".txt");
            lock (open)
            {
                if (!open.TryGetValue(path, out SharedPreferences p)) open[path] = p = new SharedPreferences(path);
                return p;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (values) return values.TryGetValue(key, out string v) ? v : defValue;
        }
        public ISharedPreferencesEditor Edit() { return this; }
        /// <summary>
        /// Edits take effect at once, even if Apply or Commit is never called; on Android they stay
        /// pending until then, and putting null removes the key, while here null is saved as an
        /// empty string.
        /// </summary>
        public ISharedPreferencesEditor PutString(string key, string value) { lock (values) values[key] = value; return this; }
        public ISharedPreferencesEditor Remove(string key) { lock (values) values.Remove(key); return this; }
        /// <summary>
        /// Writes the file before returning, unlike Android's Apply, which updates memory and
        /// writes to disk in the background.
        /// </summary>
        public void Apply() { Commit(); }
        public bool Commit()
        {
            lock (values)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var lines = new List<string>();
                foreach (var kv in values) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
                File.WriteAllLines(path, lines);
            }
            return true;
        }
        static string Escape(string s) { return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, ReversePortrait = 9 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, UiMode = 512, ScreenLayout = 256, SmallestScreenSize = 2048 }
    [Flags] public enum PackageInfoFlags { Signatures = 64 }
    public partial class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Any package name gives this phone's info; Android throws NameNotFoundException for a
        /// package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) { return new PackageInfo(); }
    }
    public partial class PackageInfo : Java.Lang.Object
    {
        /// <summary>
        /// This is filled whatever flags are passed, while Android fills signatures only when the
        /// Signatures flag is given.
        /// </summary>
        public IList<Signature> Signatures { get; } = new List<Signature> { new Signature() };
        public string VersionName { get { return StandIn.Phone.VersionName; } }
        public long LongVersionCode { get { return StandIn.Phone.VersionCode; } }
    }
    public partial class Signature : Java.Lang.Object
    {
        public byte[] ToByteArray() { return System.Text.Encoding.ASCII.GetBytes(StandIn.Phone.PackageName); }
    }
}

namespace Android.Content.Res
{
    public partial class AssetManager : Java.Lang.Object
    {
        /// <summary>The app ships no assets in the stand-in: opening one fails as Android does.</summary>
        public Stream Open(string fileName) { throw new Java.IO.IOException(fileName); }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Lollipop = 21, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static string Brand { get { return StandIn.Phone.Brand; } }
        public static string Model { get { return "StandIn"; } }
        public static string Manufacturer { get { return StandIn.Phone.Brand; } }
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get { return (BuildVersionCodes)StandIn.Phone.SdkInt; } }
            /// <summary>
            /// Gives the API level as text, for example "30", where Android gives the release name,
            /// "11".
            /// </summary>
            public static string Release { get { return StandIn.Phone.SdkInt.ToString(); } }
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var f = new Java.IO.File(Path.Combine(StandIn.Phone.DataDir, "external", type));
            // The folder is created on every call; Android returns the path without creating it.
            f.Mkdirs();
            return f;
        }
    }

    public static class Process
    {
        public static int MyPid() { return System.Environment.ProcessId; }
        /// <summary>
        /// The pid is ignored and the whole phone stops, where Android kills only the given
        /// process.
        /// </summary>
        public static void KillProcess(int pid) { StandIn.Phone.Kill(); }
    }

    public interface IParcelable : Android.Runtime.IJavaObject { }
}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public static Uri FromFile(Java.IO.File file) { return new Uri("file://" + file.AbsolutePath); }
        public string Path { get { return new System.Uri(text).LocalPath; } }
        public override string ToString() { return text; }
    }
}

namespace Android.Graphics { }

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Telephony
{
    public partial class TelephonyManager : Java.Lang.Object
    {
        public string NetworkOperatorName { get { return "StandIn"; } }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Returns 0, where Android returns the number of bytes written.
        /// </summary>
        public static int Error(string tag, string msg) { Console.Error.WriteLine("E/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Views
{
    public partial class View : Java.Lang.Object { }
}

namespace Android.Renderscripts
{
    public partial class ScriptIntrinsicYuvToRGB : Java.Lang.Object { }
}

namespace Android.Webkit
{
    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }
    public interface IValueCallback : Android.Runtime.IJavaObject { void OnReceiveValue(Java.Lang.Object value); }
    public partial class WebSettings : Java.Lang.Object
    {
        public enum PluginState { On, OnDemand, Off }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android) StandIn";
        public void SetSupportZoom(bool support) { }
        public void SetPluginState(PluginState state) { }
    }
    public partial class WebView : Java.Lang.Object
    {
        public WebSettings Settings { get; } = new WebSettings();
        public WebChromeClient ChromeClient { get; private set; }
        public void SetWebChromeClient(WebChromeClient client) { ChromeClient = client; }
    }
    public partial class WebChromeClient : Java.Lang.Object
    {
        public abstract partial class FileChooserParams : Java.Lang.Object { }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) { return false; }
    }
}

// Types of namespaces that the apps name only in using lines.
namespace Android.Media { public partial class MediaPlayer : Java.Lang.Object { } }
namespace Android.Net.Wifi { public partial class WifiManager : Java.Lang.Object { } }
namespace Android.Print { public partial class PrintManager : Java.Lang.Object { } }
namespace Java.Nio.Channels { public partial class FileChannel : Java.Lang.Object { } }
namespace AndroidX.Core.App { public partial class NotificationCompat : Java.Lang.Object { } }

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed at build time here: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}
