// Stand-in for Mono.Android: the Java.Lang peer classes (Object, Boolean, Long, String); there is no Java VM, so handles are plain numbers.
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    [Register ("java/lang/Object", DoNotGenerateAcw = true)]
    public partial class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Object", typeof (Object));

        public Object () { }

        public Object (IntPtr handle, JniHandleOwnership transfer)
        {
            // The handle is only stored and the transfer ownership is ignored; Mono.Android takes
            // or copies a JNI reference according to it.
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        public virtual JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected virtual IntPtr ThresholdClass {
            get { return IntPtr.Zero; }
        }

        protected virtual Type ThresholdType {
            get { return typeof (Object); }
        }

        protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
        }

        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        protected virtual void Dispose (bool disposing)
        {
            // Disposing only clears the handle; Mono.Android also releases the Java reference it
            // holds.
            Handle = IntPtr.Zero;
        }

        public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero)
                return null;
            return (T) CreatePeer (typeof (T), handle, transfer);
        }

        public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T> (handle, transfer);
        }

        // Without a VM there is no runtime type to look up, so the peer is built from T itself:
        // a concrete class through its (IntPtr, JniHandleOwnership) ctor, an interface or abstract
        // class through the invoker type its Register attribute names (or "<T>Invoker").
        static object CreatePeer (Type type, IntPtr handle, JniHandleOwnership transfer)
        {
            Type peer = type;
            if (type.IsInterface || type.IsAbstract) {
                peer = null;
                var reg = type.GetCustomAttribute<RegisterAttribute> (false);
                if (reg != null && !string.IsNullOrEmpty (reg.Connector))
                    peer = type.Assembly.GetType (reg.Connector.Replace ('/', '+'));
                if (peer == null)
                    peer = type.Assembly.GetType (type.FullName + "Invoker");
                if (peer == null)
                    throw new InvalidCastException (string.Format ("No peer type found to wrap a handle as '{0}'.", type.FullName));
            }
            var ctor = peer.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new [] { typeof (IntPtr), typeof (JniHandleOwnership) }, null);
            if (ctor == null)
                throw new NotSupportedException (string.Format ("Type '{0}' has no (IntPtr, JniHandleOwnership) constructor.", peer.FullName));
            return ctor.Invoke (new object [] { handle, transfer });
        }
    }

    [Register ("java/lang/Boolean", DoNotGenerateAcw = true)]
    public partial class Boolean : Object
    {
        public Boolean (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) { }
    }

    [Register ("java/lang/Long", DoNotGenerateAcw = true)]
    public partial class Long : Object
    {
        public Long (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) { }
    }

    [Register ("java/lang/String", DoNotGenerateAcw = true)]
    public partial class String : Object
    {
        public String (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) { }
    }
}
