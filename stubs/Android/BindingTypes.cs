// Stand-in for Mono.Android: the Android/Java framework classes the bindings use only as types (Context, BroadcastReceiver, Intent, Bundle, IInterface, Bitmap, JSONObject, Java.IO).
using System;
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/Context", DoNotGenerateAcw = true)]
    public partial class Context : Java.Lang.Object
    {
        /// <summary>
        /// Context here is a concrete class with a public parameterless constructor, while in
        /// Mono.Android Context is abstract and only its subclasses are created.
        /// </summary>
        public Context () { }
        public Context (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }

    [Register ("android/content/Intent", DoNotGenerateAcw = true)]
    public partial class Intent : Java.Lang.Object
    {
        public Intent () { }
        public Intent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }

    [Register ("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        public BroadcastReceiver () { }
        protected BroadcastReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public abstract void OnReceive (Context context, Intent intent);
    }
}

namespace Android.OS
{
    [Register ("android/os/Bundle", DoNotGenerateAcw = true)]
    public partial class Bundle : Java.Lang.Object
    {
        public Bundle () { }
        public Bundle (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }

    [Register ("android/os/IInterface")]
    public partial interface IInterface : IJavaObject, IDisposable, Java.Interop.IJavaPeerable
    {
    }
}

namespace Android.Graphics
{
    [Register ("android/graphics/Bitmap", DoNotGenerateAcw = true)]
    public partial class Bitmap : Java.Lang.Object
    {
        public Bitmap (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }
}

namespace Org.Json
{
    [Register ("org/json/JSONObject", DoNotGenerateAcw = true)]
    public partial class JSONObject : Java.Lang.Object
    {
        public JSONObject (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }
}

namespace Java.IO
{
    // Only here so that `using Java.IO;` in the bindings names an existing namespace.
    [Register ("java/io/File", DoNotGenerateAcw = true)]
    public partial class File : Java.Lang.Object
    {
        public File (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }
}
