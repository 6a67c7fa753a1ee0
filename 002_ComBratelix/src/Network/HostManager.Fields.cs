/*
 * Exposes five fields of the Java HostManager class as managed properties that read and write the
 * Java object directly over JNI, with no managed copy kept. Each accessor resolves its field ID on
 * first use and stores it in a static, so later calls skip the lookup. Static fields are reached
 * through class_ref and instance fields through this wrapper's Handle, so the instance properties
 * need a bound Java object. Object values become wrappers on read and temporary local references
 * on write, and each setter deletes its temporary reference before it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Java.Interop;

using Android.Runtime;
using Android.Content;
using Org.Json;

namespace Com.Bratelix.Network
{
    public partial class HostManager
    {
        /// <summary>
        /// Maps the static Java boolean field hostLoaded, JNI signature "Z"; because the value is a
        /// primitive, neither accessor creates a JNI reference that would need releasing.
        /// </summary>
        [Register ("hostLoaded")]
        protected static bool HostLoaded {
            get {
                // A zero ID means the lookup has not happened yet; the getter and setter share one
                // cached ID, so whichever runs first resolves it for both.
                if (hostLoaded_jfieldId == IntPtr.Zero)
                    hostLoaded_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "hostLoaded", "Z");
                try {

                    return JNIEnv.GetStaticBooleanField  (class_ref, hostLoaded_jfieldId);
                } finally {
                }
            }
            set {
                if (hostLoaded_jfieldId == IntPtr.Zero)
                    hostLoaded_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "hostLoaded", "Z");
                try {
                    JNIEnv.SetStaticField (class_ref, hostLoaded_jfieldId, value);
                } finally {
                }
            }
        }

        static IntPtr hostLoaded_jfieldId;
        /// <summary>
        /// Instance field of type java.util.Map, read through Handle; the local reference from
        /// GetObjectField is handed to the JavaDictionary wrapper with TransferLocalRef, so the
        /// wrapper becomes responsible for deleting it.
        /// </summary>
        [Register ("mHostsMapping")]
        protected IDictionary MHostsMapping {
            get {
                if (mHostsMapping_jfieldId == IntPtr.Zero)
                    mHostsMapping_jfieldId = JNIEnv.GetFieldID (class_ref, "mHostsMapping", "Ljava/util/Map;");
                try {
                    return JavaDictionary.FromJniHandle (JNIEnv.GetObjectField (Handle, mHostsMapping_jfieldId), JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            set {
                if (mHostsMapping_jfieldId == IntPtr.Zero)
                    mHostsMapping_jfieldId = JNIEnv.GetFieldID (class_ref, "mHostsMapping", "Ljava/util/Map;");
                // The dictionary becomes a local reference only for the duration of SetField; the
                // finally block deletes it even if the store throws, while the Java field holds
                // its own reference to the stored map.
                IntPtr native_value = JavaDictionary.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetField (Handle, mHostsMapping_jfieldId, native_value);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }

        static IntPtr mHostsMapping_jfieldId;
        [Register ("sAppContext")]
        protected static Context SAppContext {
            get {
                if (sAppContext_jfieldId == IntPtr.Zero)
                    sAppContext_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "sAppContext", "Landroid/content/Context;");
                try {

                    // GetObject returns the managed peer already registered for this Java object
                    // or creates a new Context wrapper; with TransferLocalRef the conversion, not
                    // this getter, releases the local reference.
                    return Java.Lang.Object.GetObject<Android.Content.Context> (JNIEnv.GetStaticObjectField(class_ref, sAppContext_jfieldId), JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            set {
                if (sAppContext_jfieldId == IntPtr.Zero)
                    sAppContext_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "sAppContext", "Landroid/content/Context;");
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetStaticField (class_ref, sAppContext_jfieldId, native_value);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }

        static IntPtr sAppContext_jfieldId;
        /// <summary>
        /// Typed as the nested Java interface HostManager$HttpGet; it is resolved with GetFieldID
        /// and accessed through Handle, so each bound HostManager object has its own value.
        /// </summary>
        [Register ("sHttpGetter")]
        protected IHttpGet SHttpGetter {
            get {
                if (sHttpGetter_jfieldId == IntPtr.Zero)
                    sHttpGetter_jfieldId = JNIEnv.GetFieldID (class_ref, "sHttpGetter", "Lcom/bratelix/network/HostManager$HttpGet;");
                try {

                    return Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager.IHttpGet> (JNIEnv.GetObjectField(Handle, sHttpGetter_jfieldId), JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            set {
                if (sHttpGetter_jfieldId == IntPtr.Zero)
                    sHttpGetter_jfieldId = JNIEnv.GetFieldID (class_ref, "sHttpGetter", "Lcom/bratelix/network/HostManager$HttpGet;");
                IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetField (Handle, sHttpGetter_jfieldId, native_value);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }

        static IntPtr sHttpGetter_jfieldId;
        /// <summary>
        /// Static Map field using the same conversion pattern as MHostsMapping, but read and
        /// written through class_ref, so no HostManager instance is needed.
        /// </summary>
        [Register ("sReservedHosts")]
        protected static IDictionary SReservedHosts {
            get {
                if (sReservedHosts_jfieldId == IntPtr.Zero)
                    sReservedHosts_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "sReservedHosts", "Ljava/util/Map;");
                try {
                    return JavaDictionary.FromJniHandle (JNIEnv.GetStaticObjectField (class_ref, sReservedHosts_jfieldId), JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            set {
                if (sReservedHosts_jfieldId == IntPtr.Zero)
                    sReservedHosts_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "sReservedHosts", "Ljava/util/Map;");
                IntPtr native_value = JavaDictionary.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetStaticField (class_ref, sReservedHosts_jfieldId, native_value);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }

        static IntPtr sReservedHosts_jfieldId;
    }
}
