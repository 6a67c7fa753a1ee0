// Stand-in for Xamarin.Forms' Android platform (Forms.Init, FormsAppCompatActivity, WebViewRenderer):
// there is no renderer, so it gives Xamarin.Forms a main-thread queue, timers and resources, and
// hands the loaded application to StandIn.Screen, which plays the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            IsInitialized = true;
            Device.PlatformServices = new StandIn.PlatformServices();
            Device.Info = new StandIn.PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, StandIn.SystemResources>();
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>Registers a renderer for a Xamarin.Forms view type on this platform.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { View = handler; Renderer = target; }
        public Type View { get; }
        public Type Renderer { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public partial class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            // Nothing is rendered: the application goes to StandIn.Screen, where the real activity
            // builds Android views for its main page.
            StandIn.Screen.Load(application);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public partial class WebViewRenderer
    {
        public WebViewRenderer(Context context) { }
        public global::Android.Webkit.WebView Control { get; } = new global::Android.Webkit.WebView();
        public Xamarin.Forms.WebView Element { get; private set; }
        protected virtual void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e) { }
        /// <summary>Attaches the renderer to its view, as the platform does when the view is shown.</summary>
        public void SetElement(Xamarin.Forms.WebView element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<Xamarin.Forms.WebView>(old, element));
        }
    }
}

namespace StandIn
{
    /// <summary>The phone's main thread: one thread that runs posted work in order.</summary>
    public sealed class MainLoop : SynchronizationContext
    {
        public static readonly MainLoop Instance = new MainLoop();
        readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new System.Collections.Concurrent.BlockingCollection<Action>();
        readonly Thread thread;
        /// <summary>Raised on the main thread after each piece of work that left the queue empty.</summary>
        public event Action Idle;
        /// <summary>An exception that escaped the app's code on the main thread.</summary>
        public event Action<Exception> Crashed;

        MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread { get { return Thread.CurrentThread == thread; } }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (Action work in queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception ex) { Crashed?.Invoke(ex); }
                if (queue.Count == 0)
                {
                    try { Idle?.Invoke(); }
                    catch (Exception ex) { Crashed?.Invoke(ex); }
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) { queue.Add(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state) { Invoke(() => d(state)); }
        public override SynchronizationContext CreateCopy() { return this; }

        public void Post(Action action) { queue.Add(action); }

        /// <summary>Runs the action on the main thread and waits for it (the next idle refresh included).</summary>
        public void Invoke(Action action)
        {
            if (IsMainThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() => { try { action(); } catch (Exception ex) { error = ex; } });
                queue.Add(() => done.Set());
                done.Wait();
            }
            if (error != null) throw new AggregateException(error);
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }
    }

    public sealed class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired { get { return !MainLoop.Instance.IsMainThread; } }
        /// <summary>
        /// The theme is always Light here, whereas the real Android services follow the system's
        /// night mode.
        /// </summary>
        public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }
        public string RuntimePlatform { get { return Xamarin.Forms.Device.Android; } }
        public void BeginInvokeOnMainThread(Action action) { MainLoop.Instance.Post(action); }
        public Ticker CreateTicker() { return new PhoneTicker(); }
        public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
        public string GetHash(string input) { return GetMD5Hash(input); }
        public string GetMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }
        /// <summary>
        /// Every color name gives Color.Default in this stub; on Android, named platform colors are
        /// looked up.
        /// </summary>
        public Color GetNamedColor(string name) { return Color.Default; }
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }
        /// <summary>
        /// Isolated storage always throws here, while the real Android platform services return a
        /// store for the app.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() { throw new NotSupportedException(); }
        public void OpenUriAction(Uri uri) { Phone.StartIntent("Intent android.intent.action.VIEW " + uri); }
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainLoop.Instance.Post(() =>
            {
                if (!callback()) timer.Dispose();
                else timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
        public void QuitApplication() { Phone.Kill(); }
        /// <summary>
        /// Every native view measures as a fixed 100 by 40 here, whatever the view and constraints,
        /// whereas the real platform measures the Android view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) { return new SizeRequest(new Size(100, 40)); }
    }

    sealed class PhoneTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer()
        {
            timer = new Timer(_ => MainLoop.Instance.Post(() => SendSignals()), null, 16, 16);
        }
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    public sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 at scale 3, not read from the device's display
        /// metrics as on Android.
        /// </summary>
        public override Size PixelScreenSize { get { return new Size(1080, 1920); } }
        public override Size ScaledScreenSize { get { return new Size(360, 640); } }
        public override double ScalingFactor { get { return 3; } }
    }

    public sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary is returned here, whereas the Android provider fills it with the
        /// platform text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
    }
}
