/*
 * Binds the Java HostManager class for managed code through a cached class handle, two
 * constructors, static entry points and virtual instance methods that forward to Java. Each call
 * resolves and caches a JNI method ID, packs the arguments into a stack-allocated JValue array
 * with strings and lists turned into local references, invokes Java, wraps the result, and deletes
 * the temporary references in a finally block. Each overridable member also has a static n_
 * callback and a handler factory named in its Register attribute, so Java calls on a managed
 * subclass's peer reach the managed override. All instances share the static ID and delegate
 * caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Java.Interop;
using Android.Runtime;
using Android.Content;
using Org.Json;

namespace Com.Bratelix.Network
{
    public partial class HostManager : global::Java.Lang.Object
    {
        /// <summary>
        /// Holds the class handle that JNIEnv.FindClass fills on the first class_ref access and
        /// returns on later ones, so the lookup by class name happens only once.
        /// </summary>
        internal static IntPtr java_class_handle;
        /// <summary>
        /// Every method ID lookup, static call and constructor in this class goes through this
        /// reference; the name "com/bratelix/network/HostManager" has to match the Java class
        /// exactly for those lookups to succeed.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/bratelix/network/HostManager", ref java_class_handle);
            }
        }

        /// <summary>
        /// Passed to the base class and used as the declaring class in the nonvirtual calls below,
        /// so those calls run HostManager's own Java implementation.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        /// <summary>
        /// Each virtual member compares GetType() with this value: equal means a plain HostManager
        /// wrapper, anything else means a managed subclass whose Java peer may override the method.
        /// </summary>
        protected override global::System.Type ThresholdType {
            get { return typeof (HostManager); }
        }

        /// <summary>
        /// Used by the runtime to wrap a Java object that already exists; transfer decides whether
        /// this wrapper takes over javaReference and later deletes it, or leaves it with the
        /// caller.
        /// </summary>
        protected HostManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Constructor method IDs are cached per JNI signature, one field for the four-argument
        /// form and one for the six-argument form; each starts at zero and is filled on first use.
        /// </summary>
        static IntPtr id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_;
        static IntPtr id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
        /// <summary>
        /// Creates a new Java HostManager through its four-argument constructor; the base call
        /// passes IntPtr.Zero, so no Java object is bound until SetHandle below.
        /// </summary>
        [Register (".ctor", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;)V", "")]
        protected unsafe HostManager (Android.Content.Context p0, IHostFilter p1, Com.Bratelix.Network.HostManager.IHttpGet p2, string p3) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A non-zero Handle means a Java object is already bound to this wrapper, so the body
            // returns rather than create and bind a second one.
            if (Handle != IntPtr.Zero)
                return;

            // The string becomes a local reference before the try block so the finally can delete
            // it on every path, including the early return taken for subclasses.
            IntPtr native_p3 = JNIEnv.NewString (p3);
            try {
                // Slots follow the order of the JNI signature: Context, HostFilter, HttpGet,
                // String; the first three pass the handles of their Java peers.
                JValue* __args = stackalloc JValue [4];
                __args [0] = new JValue (p0);
                __args [1] = new JValue (p1);
                __args [2] = new JValue (p2);
                __args [3] = new JValue (native_p3);
                // For a managed subclass, creation goes by managed type and signature string, so
                // the object built is the subclass's Java type and Java virtual calls on it can
                // reach the managed overrides; the cached ID is skipped because it belongs to the
                // HostManager class itself.
                if (GetType () != typeof (HostManager)) {
                    SetHandle (
                        JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                    // StartCreateInstance allocates the object and SetHandle registers it before
                    // FinishCreateInstance runs the Java constructor, so callbacks made during
                    // construction already find this managed peer.
                    JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;)V", __args);
                    return;
                }

                // Exact HostManager type: the constructor ID is resolved on class_ref the first
                // time and reused afterwards.
                if (id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_ == IntPtr.Zero)
                    id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;)V");
                SetHandle (
                    JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_, __args),
                    JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_, __args);
            } finally {
                // Runs whether construction succeeded or threw; KeepAlive keeps p0, p1 and p2
                // reachable until the JNI call has returned, so their finalizers cannot release
                // handles the JValue array still points to.
                JNIEnv.DeleteLocalRef (native_p3);
                GC.KeepAlive (p0);
                GC.KeepAlive (p1);
                GC.KeepAlive (p2);
            }
        }

        /// <summary>
        /// Six-argument form with the same flow as the four-argument constructor; p4 and p5 travel
        /// as two further Java strings and are released in the same finally block.
        /// </summary>
        [Register (".ctor", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
        protected unsafe HostManager (Android.Content.Context p0, IHostFilter p1, Com.Bratelix.Network.HostManager.IHttpGet p2, string p3, string p4, string p5) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            IntPtr native_p3 = JNIEnv.NewString (p3);
            IntPtr native_p4 = JNIEnv.NewString (p4);
            IntPtr native_p5 = JNIEnv.NewString (p5);
            try {
                // Six slots: Context, HostFilter, HttpGet, then the three strings in the order p3,
                // p4, p5.
                JValue* __args = stackalloc JValue [6];
                __args [0] = new JValue (p0);
                __args [1] = new JValue (p1);
                __args [2] = new JValue (p2);
                __args [3] = new JValue (native_p3);
                __args [4] = new JValue (native_p4);
                __args [5] = new JValue (native_p5);
                if (GetType () != typeof (HostManager)) {
                    SetHandle (
                        JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", __args);
                    return;
                }

                if (id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
                    id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
                SetHandle (
                    JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_, __args),
                    JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_p3);
                JNIEnv.DeleteLocalRef (native_p4);
                JNIEnv.DeleteLocalRef (native_p5);
                GC.KeepAlive (p0);
                GC.KeepAlive (p1);
                GC.KeepAlive (p2);
            }
        }

        /// <summary>
        /// Cached in a static so the delegate is created once and stays referenced for as long as
        /// Java may call through it.
        /// </summary>
        static Delegate cb_getHost;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute on Host; the runtime calls it when it registers native
        /// methods for a managed subclass, and the delegate it returns becomes the native
        /// implementation of getHost on that subclass's Java type.
        /// </summary>
        static Delegate GetGetHostHandler ()
        {
            if (cb_getHost == null)
                cb_getHost = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetHost);
            return cb_getHost;
        }

        /// <summary>
        /// Entry point from Java: native__this is a local reference owned by the JNI call, hence
        /// DoNotTransfer; the managed Host value goes back as a new Java string, a local reference
        /// released when the native method returns.
        /// </summary>
        static IntPtr n_GetHost (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (__this.Host);
        }
#pragma warning restore 0169

        static IntPtr id_getHost;
        /// <summary>
        /// Overridable by subclasses; the getter calls Java getHost on the bound object, so it
        /// needs a non-zero Handle.
        /// </summary>
        protected virtual string Host {
            [Register ("getHost", "()Ljava/lang/String;", "GetGetHostHandler")]
            get {
                if (id_getHost == IntPtr.Zero)
                    id_getHost = JNIEnv.GetMethodID (class_ref, "getHost", "()Ljava/lang/String;");
                // Plain wrapper: an ordinary virtual call. Subclass: a nonvirtual call on
                // ThresholdClass so HostManager's Java getHost runs, because a virtual call would
                // dispatch to the subclass's Java override, which calls n_GetHost and reruns this
                // getter whenever the override calls base. On this path the method ID is looked up
                // on each call.
                if (GetType () == ThresholdType)
                    return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getHost), JniHandleOwnership.TransferLocalRef);
                else
                    return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getHost", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static IntPtr id_getInstance;
        /// <summary>
        /// Static, so no HostManager instance is needed; GetObject wraps the object returned by
        /// Java getInstance, reuses an existing managed peer if one is registered, and takes over
        /// the local reference with TransferLocalRef.
        /// </summary>
        public static Com.Bratelix.Network.HostManager Instance {
            [Register ("getInstance", "()Lcom/bratelix/network/HostManager;", "GetGetInstanceHandler")]
            get {
                if (id_getInstance == IntPtr.Zero)
                    id_getInstance = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "()Lcom/bratelix/network/HostManager;");
                try {
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (JNIEnv.CallStaticObjectMethod(class_ref, id_getInstance), JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
        }

        static Delegate cb_getProcessName;
#pragma warning disable 0169
        /// <summary>
        /// Handler factory for ProcessName, built and cached the same way as the one for Host.
        /// </summary>
        static Delegate GetGetProcessNameHandler ()
        {
            if (cb_getProcessName == null)
                cb_getProcessName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetProcessName);
            return cb_getProcessName;
        }

        /// <summary>
        /// Forwards a Java call of getProcessName on a subclass peer to the managed ProcessName and
        /// returns the result as a new Java string.
        /// </summary>
        static IntPtr n_GetProcessName (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (__this.ProcessName);
        }
#pragma warning restore 0169

        static IntPtr id_getProcessName;
        /// <summary>
        /// Same dispatch rule as Host: a virtual call for a plain wrapper and a nonvirtual call to
        /// HostManager's Java getProcessName for subclasses.
        /// </summary>
        protected virtual string ProcessName {
            [Register ("getProcessName", "()Ljava/lang/String;", "GetGetProcessNameHandler")]
            get {
                if (id_getProcessName == IntPtr.Zero)
                    id_getProcessName = JNIEnv.GetMethodID (class_ref, "getProcessName", "()Ljava/lang/String;");
                if (GetType () == ThresholdType)
                    return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getProcessName), JniHandleOwnership.TransferLocalRef);
                else
                    return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getProcessName", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            }
        }

        static IntPtr id_addReservedHost_Ljava_lang_String_Ljava_lang_String_;
        /// <summary>
        /// Static and registered without a handler, so it cannot be overridden and has no
        /// Java-to-managed callback; both strings are local references for this call only, and the
        /// finally deletes them even when the Java method throws.
        /// </summary>
        [Register ("addReservedHost", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
        public static unsafe void AddReservedHost (string p0, string p1)
        {
            if (id_addReservedHost_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
                id_addReservedHost_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "addReservedHost", "(Ljava/lang/String;Ljava/lang/String;)V");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            IntPtr native_p1 = JNIEnv.NewString (p1);
            try {
                JValue* __args = stackalloc JValue [2];
                __args [0] = new JValue (native_p0);
                __args [1] = new JValue (native_p1);
                JNIEnv.CallStaticVoidMethod  (class_ref, id_addReservedHost_Ljava_lang_String_Ljava_lang_String_, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
                JNIEnv.DeleteLocalRef (native_p1);
            }
        }

        static Delegate cb_checkHostMapping;
#pragma warning disable 0169
        static Delegate GetCheckHostMappingHandler ()
        {
            if (cb_checkHostMapping == null)
                cb_checkHostMapping = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_CheckHostMapping);
            return cb_checkHostMapping;
        }

        /// <summary>
        /// The boolean from CheckHostMapping goes back to Java as it is, since a JNI boolean needs
        /// no reference handling.
        /// </summary>
        static bool n_CheckHostMapping (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.CheckHostMapping ();
        }
#pragma warning restore 0169

        static IntPtr id_checkHostMapping;
        /// <summary>
        /// Returns the result of Java checkHostMapping; on the subclass path the method ID is
        /// resolved on ThresholdClass on each call instead of coming from id_checkHostMapping.
        /// </summary>
        [Register ("checkHostMapping", "()Z", "GetCheckHostMappingHandler")]
        protected virtual bool CheckHostMapping ()
        {
            if (id_checkHostMapping == IntPtr.Zero)
                id_checkHostMapping = JNIEnv.GetMethodID (class_ref, "checkHostMapping", "()Z");
            if (GetType () == ThresholdType)
                return JNIEnv.CallBooleanMethod  (Handle, id_checkHostMapping);
            else
                return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "checkHostMapping", "()Z"));
        }

        static Delegate cb_clear;
#pragma warning disable 0169
        static Delegate GetClearHandler ()
        {
            if (cb_clear == null)
                cb_clear = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Clear);
            return cb_clear;
        }

        /// <summary>
        /// Java callback for a subclass peer: finds the managed object without taking ownership of
        /// native__this and runs its Clear.
        /// </summary>
        static void n_Clear (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Clear ();
        }
#pragma warning restore 0169

        static IntPtr id_clear;
        /// <summary>
        /// Calls Java clear with no arguments, so there is nothing to marshal or release; only the
        /// dispatch choice differs between plain wrappers and subclasses.
        /// </summary>
        [Register ("clear", "()V", "GetClearHandler")]
        public virtual void Clear ()
        {
            if (id_clear == IntPtr.Zero)
                id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod  (Handle, id_clear);
            else
                JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "clear", "()V"));
        }

        static Delegate cb_fromJSON_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetFromJSON_Ljava_lang_String_Handler ()
        {
            if (cb_fromJSON_Ljava_lang_String_ == null)
                cb_fromJSON_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_FromJSON_Ljava_lang_String_);
            return cb_fromJSON_Ljava_lang_String_;
        }

        /// <summary>
        /// The incoming string is read with DoNotTransfer because JNI owns that local reference for
        /// the duration of the callback; the managed string p0 is what reaches the override.
        /// </summary>
        static void n_FromJSON_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.FromJSON (p0);
        }
#pragma warning restore 0169

        static IntPtr id_fromJSON_Ljava_lang_String_;
        /// <summary>
        /// Passes one string to Java fromJSON; the finally deletes its local reference whichever
        /// dispatch path ran.
        /// </summary>
        [Register ("fromJSON", "(Ljava/lang/String;)V", "GetFromJSON_Ljava_lang_String_Handler")]
        protected virtual unsafe void FromJSON (string p0)
        {
            if (id_fromJSON_Ljava_lang_String_ == IntPtr.Zero)
                id_fromJSON_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "fromJSON", "(Ljava/lang/String;)V");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_fromJSON_Ljava_lang_String_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "fromJSON", "(Ljava/lang/String;)V"), __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static Delegate cb_getFallbacksByHost_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetGetFallbacksByHost_Ljava_lang_String_Handler ()
        {
            if (cb_getFallbacksByHost_Ljava_lang_String_ == null)
                cb_getFallbacksByHost_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetFallbacksByHost_Ljava_lang_String_);
            return cb_getFallbacksByHost_Ljava_lang_String_;
        }

        /// <summary>
        /// The managed Fallback result is turned back into a local reference with ToLocalJniHandle,
        /// which Java receives as the method's return value.
        /// </summary>
        static IntPtr n_GetFallbacksByHost_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.GetFallbacksByHost (p0));
        }
#pragma warning restore 0169

        static IntPtr id_getFallbacksByHost_Ljava_lang_String_;
        /// <summary>
        /// Looks up fallbacks for one host string; GetObject wraps the returned Java Fallback with
        /// TransferLocalRef, so the wrapper owns that reference and only the argument string is
        /// released here.
        /// </summary>
        [Register ("getFallbacksByHost", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;", "GetGetFallbacksByHost_Ljava_lang_String_Handler")]
        public virtual unsafe Com.Bratelix.Network.Fallback GetFallbacksByHost (string p0)
        {
            if (id_getFallbacksByHost_Ljava_lang_String_ == IntPtr.Zero)
                id_getFallbacksByHost_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getFallbacksByHost", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallObjectMethod  (Handle, id_getFallbacksByHost_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFallbacksByHost", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;"), __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        /// <summary>
        /// Overloads with one Java name get separate delegate, callback and ID fields, told apart
        /// by their JNI signatures; this set serves (String, boolean).
        /// </summary>
        static Delegate cb_getFallbacksByHost_Ljava_lang_String_Z;
#pragma warning disable 0169
        static Delegate GetGetFallbacksByHost_Ljava_lang_String_ZHandler ()
        {
            if (cb_getFallbacksByHost_Ljava_lang_String_Z == null)
                cb_getFallbacksByHost_Ljava_lang_String_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool, IntPtr>) n_GetFallbacksByHost_Ljava_lang_String_Z);
            return cb_getFallbacksByHost_Ljava_lang_String_Z;
        }

        static IntPtr n_GetFallbacksByHost_Ljava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.GetFallbacksByHost (p0, p1));
        }
#pragma warning restore 0169

        static IntPtr id_getFallbacksByHost_Ljava_lang_String_Z;
        /// <summary>
        /// Same as the one-argument overload plus a boolean passed by value in the second JValue
        /// slot, which needs no release.
        /// </summary>
        [Register ("getFallbacksByHost", "(Ljava/lang/String;Z)Lcom/bratelix/network/Fallback;", "GetGetFallbacksByHost_Ljava_lang_String_ZHandler")]
        public virtual unsafe Com.Bratelix.Network.Fallback GetFallbacksByHost (string p0, bool p1)
        {
            if (id_getFallbacksByHost_Ljava_lang_String_Z == IntPtr.Zero)
                id_getFallbacksByHost_Ljava_lang_String_Z = JNIEnv.GetMethodID (class_ref, "getFallbacksByHost", "(Ljava/lang/String;Z)Lcom/bratelix/network/Fallback;");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [2];
                __args [0] = new JValue (native_p0);
                __args [1] = new JValue (p1);
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallObjectMethod  (Handle, id_getFallbacksByHost_Ljava_lang_String_Z, __args), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFallbacksByHost", "(Ljava/lang/String;Z)Lcom/bratelix/network/Fallback;"), __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static Delegate cb_getFallbacksByURL_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetGetFallbacksByURL_Ljava_lang_String_Handler ()
        {
            if (cb_getFallbacksByURL_Ljava_lang_String_ == null)
                cb_getFallbacksByURL_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetFallbacksByURL_Ljava_lang_String_);
            return cb_getFallbacksByURL_Ljava_lang_String_;
        }

        /// <summary>
        /// Callback for getFallbacksByURL; converts its argument and result exactly as the
        /// getFallbacksByHost callback does.
        /// </summary>
        static IntPtr n_GetFallbacksByURL_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.GetFallbacksByURL (p0));
        }
#pragma warning restore 0169

        static IntPtr id_getFallbacksByURL_Ljava_lang_String_;
        /// <summary>
        /// Takes one string and returns a wrapped Fallback, with the same marshalling and dispatch
        /// as GetFallbacksByHost(string).
        /// </summary>
        [Register ("getFallbacksByURL", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;", "GetGetFallbacksByURL_Ljava_lang_String_Handler")]
        public virtual unsafe Com.Bratelix.Network.Fallback GetFallbacksByURL (string p0)
        {
            if (id_getFallbacksByURL_Ljava_lang_String_ == IntPtr.Zero)
                id_getFallbacksByURL_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getFallbacksByURL", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallObjectMethod  (Handle, id_getFallbacksByURL_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFallbacksByURL", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;"), __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static Delegate cb_getLocalFallback_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetGetLocalFallback_Ljava_lang_String_Handler ()
        {
            if (cb_getLocalFallback_Ljava_lang_String_ == null)
                cb_getLocalFallback_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetLocalFallback_Ljava_lang_String_);
            return cb_getLocalFallback_Ljava_lang_String_;
        }

        static IntPtr n_GetLocalFallback_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.GetLocalFallback (p0));
        }
#pragma warning restore 0169

        static IntPtr id_getLocalFallback_Ljava_lang_String_;
        /// <summary>
        /// Protected and overridable; one string in and one Fallback out, marshalled like
        /// GetFallbacksByHost.
        /// </summary>
        [Register ("getLocalFallback", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;", "GetGetLocalFallback_Ljava_lang_String_Handler")]
        protected virtual unsafe Com.Bratelix.Network.Fallback GetLocalFallback (string p0)
        {
            if (id_getLocalFallback_Ljava_lang_String_ == IntPtr.Zero)
                id_getLocalFallback_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getLocalFallback", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallObjectMethod  (Handle, id_getLocalFallback_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getLocalFallback", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;"), __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static Delegate cb_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z;
#pragma warning disable 0169
        static Delegate GetGetRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_ZHandler ()
        {
            if (cb_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z == null)
                cb_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, bool, IntPtr>) n_GetRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z);
            return cb_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z;
        }

        /// <summary>
        /// The Java ArrayList argument is wrapped as a JavaList&lt;string&gt; with DoNotTransfer,
        /// so the callback does not delete the caller's reference; the two strings and the boolean
        /// are converted separately before the override runs.
        /// </summary>
        static IntPtr n_GetRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, bool p3)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::System.Collections.Generic.IList<string> p0 = global::Android.Runtime.JavaList<string>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
            string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
            string p2 = JNIEnv.GetString (native_p2, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (__this.GetRemoteFallbackJSON (p0, p1, p2, p3));
        }
#pragma warning restore 0169

        static IntPtr id_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z;
        /// <summary>
        /// Four arguments in signature order: list, two strings, boolean; GetString consumes the
        /// returned Java string with TransferLocalRef and yields a managed string.
        /// </summary>
        [Register ("getRemoteFallbackJSON", "(Ljava/util/ArrayList;Ljava/lang/String;Ljava/lang/String;Z)Ljava/lang/String;", "GetGetRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_ZHandler")]
        protected virtual unsafe string GetRemoteFallbackJSON (global::System.Collections.Generic.IList<string> p0, string p1, string p2, bool p3)
        {
            if (id_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z == IntPtr.Zero)
                id_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z = JNIEnv.GetMethodID (class_ref, "getRemoteFallbackJSON", "(Ljava/util/ArrayList;Ljava/lang/String;Ljava/lang/String;Z)Ljava/lang/String;");
            // The list becomes a local reference that stands for the java.util.ArrayList in the
            // signature; like the two strings it is created before the try, so the finally can
            // delete all three.
            IntPtr native_p0 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (p0);
            IntPtr native_p1 = JNIEnv.NewString (p1);
            IntPtr native_p2 = JNIEnv.NewString (p2);
            try {
                JValue* __args = stackalloc JValue [4];
                __args [0] = new JValue (native_p0);
                __args [1] = new JValue (native_p1);
                __args [2] = new JValue (native_p2);
                __args [3] = new JValue (p3);
                if (GetType () == ThresholdType)
                    return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getRemoteFallbackJSON_Ljava_util_ArrayList_Ljava_lang_String_Ljava_lang_String_Z, __args), JniHandleOwnership.TransferLocalRef);
                else
                    return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRemoteFallbackJSON", "(Ljava/util/ArrayList;Ljava/lang/String;Ljava/lang/String;Z)Ljava/lang/String;"), __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
                JNIEnv.DeleteLocalRef (native_p1);
                JNIEnv.DeleteLocalRef (native_p2);
                // Keeps the managed list reachable until the Java call has finished with the
                // reference made from it.
                GC.KeepAlive (p0);
            }
        }

        static IntPtr id_init_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
        /// <summary>
        /// Static counterpart of the six-argument constructor with the same argument list; it calls
        /// Java init on the class and creates no managed HostManager.
        /// </summary>
        [Register ("init", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
        public static unsafe void Init (Android.Content.Context p0, IHostFilter p1, Com.Bratelix.Network.HostManager.IHttpGet p2, string p3, string p4, string p5)
        {
            if (id_init_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
                id_init_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "init", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
            IntPtr native_p3 = JNIEnv.NewString (p3);
            IntPtr native_p4 = JNIEnv.NewString (p4);
            IntPtr native_p5 = JNIEnv.NewString (p5);
            try {
                JValue* __args = stackalloc JValue [6];
                __args [0] = new JValue (p0);
                __args [1] = new JValue (p1);
                __args [2] = new JValue (p2);
                __args [3] = new JValue (native_p3);
                __args [4] = new JValue (native_p4);
                __args [5] = new JValue (native_p5);
                JNIEnv.CallStaticVoidMethod  (class_ref, id_init_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_p3);
                JNIEnv.DeleteLocalRef (native_p4);
                JNIEnv.DeleteLocalRef (native_p5);
                GC.KeepAlive (p0);
                GC.KeepAlive (p1);
                GC.KeepAlive (p2);
            }
        }

        static Delegate cb_loadHosts;
#pragma warning disable 0169
        static Delegate GetLoadHostsHandler ()
        {
            if (cb_loadHosts == null)
                cb_loadHosts = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_LoadHosts);
            return cb_loadHosts;
        }

        /// <summary>
        /// Returns the string from the managed LoadHosts override to Java as a new string
        /// reference.
        /// </summary>
        static IntPtr n_LoadHosts (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (__this.LoadHosts ());
        }
#pragma warning restore 0169

        static IntPtr id_loadHosts;
        /// <summary>
        /// Calls Java loadHosts and returns its string; GetString consumes the returned local
        /// reference through TransferLocalRef.
        /// </summary>
        [Register ("loadHosts", "()Ljava/lang/String;", "GetLoadHostsHandler")]
        protected virtual string LoadHosts ()
        {
            if (id_loadHosts == IntPtr.Zero)
                id_loadHosts = JNIEnv.GetMethodID (class_ref, "loadHosts", "()Ljava/lang/String;");
            if (GetType () == ThresholdType)
                return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_loadHosts), JniHandleOwnership.TransferLocalRef);
            else
                return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "loadHosts", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
        }

        static Delegate cb_persist;
#pragma warning disable 0169
        static Delegate GetPersistHandler ()
        {
            if (cb_persist == null)
                cb_persist = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Persist);
            return cb_persist;
        }

        /// <summary>
        /// Callback that lets Java reach a managed override of Persist on a subclass peer.
        /// </summary>
        static void n_Persist (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Persist ();
        }
#pragma warning restore 0169

        static IntPtr id_persist;
        /// <summary>
        /// Calls Java persist; like clear, purge and refreshFallbacks it takes no arguments and
        /// returns nothing, so only the virtual or nonvirtual choice matters.
        /// </summary>
        [Register ("persist", "()V", "GetPersistHandler")]
        public virtual void Persist ()
        {
            if (id_persist == IntPtr.Zero)
                id_persist = JNIEnv.GetMethodID (class_ref, "persist", "()V");
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod  (Handle, id_persist);
            else
                JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "persist", "()V"));
        }

        static Delegate cb_purge;
#pragma warning disable 0169
        static Delegate GetPurgeHandler ()
        {
            if (cb_purge == null)
                cb_purge = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Purge);
            return cb_purge;
        }

        /// <summary>
        /// Callback that runs the managed Purge of the subclass peer named by native__this.
        /// </summary>
        static void n_Purge (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Purge ();
        }
#pragma warning restore 0169

        static IntPtr id_purge;
        /// <summary>
        /// Calls Java purge on the bound object: virtual for plain wrappers, nonvirtual into
        /// HostManager's own purge for subclasses.
        /// </summary>
        [Register ("purge", "()V", "GetPurgeHandler")]
        public virtual void Purge ()
        {
            if (id_purge == IntPtr.Zero)
                id_purge = JNIEnv.GetMethodID (class_ref, "purge", "()V");
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod  (Handle, id_purge);
            else
                JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "purge", "()V"));
        }

        static Delegate cb_refreshFallbacks;
#pragma warning disable 0169
        static Delegate GetRefreshFallbacksHandler ()
        {
            if (cb_refreshFallbacks == null)
                cb_refreshFallbacks = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_RefreshFallbacks);
            return cb_refreshFallbacks;
        }

        static void n_RefreshFallbacks (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.RefreshFallbacks ();
        }
#pragma warning restore 0169

        static IntPtr id_refreshFallbacks;
        /// <summary>
        /// Calls Java refreshFallbacks; a managed subclass that overrides it is reached from Java
        /// through n_RefreshFallbacks.
        /// </summary>
        [Register ("refreshFallbacks", "()V", "GetRefreshFallbacksHandler")]
        public virtual void RefreshFallbacks ()
        {
            if (id_refreshFallbacks == IntPtr.Zero)
                id_refreshFallbacks = JNIEnv.GetMethodID (class_ref, "refreshFallbacks", "()V");
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod  (Handle, id_refreshFallbacks);
            else
                JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "refreshFallbacks", "()V"));
        }

        static Delegate cb_requestRemoteFallback_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetRequestRemoteFallback_Ljava_lang_String_Handler ()
        {
            if (cb_requestRemoteFallback_Ljava_lang_String_ == null)
                cb_requestRemoteFallback_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_RequestRemoteFallback_Ljava_lang_String_);
            return cb_requestRemoteFallback_Ljava_lang_String_;
        }

        /// <summary>
        /// Converts the string argument, runs the managed override and returns its Fallback to Java
        /// as a local reference.
        /// </summary>
        static IntPtr n_RequestRemoteFallback_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.RequestRemoteFallback (p0));
        }
#pragma warning restore 0169

        static IntPtr id_requestRemoteFallback_Ljava_lang_String_;
        /// <summary>
        /// Protected and overridable; sends one string to Java requestRemoteFallback and wraps the
        /// Fallback it returns, owning the returned reference.
        /// </summary>
        [Register ("requestRemoteFallback", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;", "GetRequestRemoteFallback_Ljava_lang_String_Handler")]
        protected virtual unsafe Com.Bratelix.Network.Fallback RequestRemoteFallback (string p0)
        {
            if (id_requestRemoteFallback_Ljava_lang_String_ == IntPtr.Zero)
                id_requestRemoteFallback_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "requestRemoteFallback", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallObjectMethod  (Handle, id_requestRemoteFallback_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "requestRemoteFallback", "(Ljava/lang/String;)Lcom/bratelix/network/Fallback;"), __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static Delegate cb_setCurrentISP_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetSetCurrentISP_Ljava_lang_String_Handler ()
        {
            if (cb_setCurrentISP_Ljava_lang_String_ == null)
                cb_setCurrentISP_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetCurrentISP_Ljava_lang_String_);
            return cb_setCurrentISP_Ljava_lang_String_;
        }

        /// <summary>
        /// Reads the string argument without taking ownership and passes it to the managed
        /// SetCurrentISP.
        /// </summary>
        static void n_SetCurrentISP_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.SetCurrentISP (p0);
        }
#pragma warning restore 0169

        static IntPtr id_setCurrentISP_Ljava_lang_String_;
        /// <summary>
        /// Sends one string to Java setCurrentISP; the finally deletes its local reference on both
        /// dispatch paths.
        /// </summary>
        [Register ("setCurrentISP", "(Ljava/lang/String;)V", "GetSetCurrentISP_Ljava_lang_String_Handler")]
        public virtual unsafe void SetCurrentISP (string p0)
        {
            if (id_setCurrentISP_Ljava_lang_String_ == IntPtr.Zero)
                id_setCurrentISP_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setCurrentISP", "(Ljava/lang/String;)V");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_setCurrentISP_Ljava_lang_String_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setCurrentISP", "(Ljava/lang/String;)V"), __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        static IntPtr id_setHostManagerFactory_Lcom_bratelix_network_HostManager_HostManagerFactory_;
        /// <summary>
        /// Static and without a handler; the factory travels as the Handle of its Java peer, and
        /// KeepAlive holds the managed object until the Java call has returned.
        /// </summary>
        [Register ("setHostManagerFactory", "(Lcom/bratelix/network/HostManager$HostManagerFactory;)V", "")]
        public static unsafe void SetHostManagerFactory (Com.Bratelix.Network.HostManager.IHostManagerFactory p0)
        {
            if (id_setHostManagerFactory_Lcom_bratelix_network_HostManager_HostManagerFactory_ == IntPtr.Zero)
                id_setHostManagerFactory_Lcom_bratelix_network_HostManager_HostManagerFactory_ = JNIEnv.GetStaticMethodID (class_ref, "setHostManagerFactory", "(Lcom/bratelix/network/HostManager$HostManagerFactory;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (p0);
            JNIEnv.CallStaticVoidMethod  (class_ref, id_setHostManagerFactory_Lcom_bratelix_network_HostManager_HostManagerFactory_, __args);
            GC.KeepAlive (p0);
        }

        static Delegate cb_toJSON;
#pragma warning disable 0169
        static Delegate GetToJSONHandler ()
        {
            if (cb_toJSON == null)
                cb_toJSON = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ToJSON);
            return cb_toJSON;
        }

        /// <summary>
        /// The JSONObject produced by a managed override goes back to Java as a local reference.
        /// </summary>
        static IntPtr n_ToJSON (IntPtr jnienv, IntPtr native__this)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.ToJSON ());
        }
#pragma warning restore 0169

        static IntPtr id_toJSON;
        /// <summary>
        /// Returns the result of Java toJSON as an Org.Json.JSONObject wrapper that owns the
        /// returned local reference.
        /// </summary>
        [Register ("toJSON", "()Lorg/json/JSONObject;", "GetToJSONHandler")]
        protected virtual Org.Json.JSONObject ToJSON ()
        {
            if (id_toJSON == IntPtr.Zero)
                id_toJSON = JNIEnv.GetMethodID (class_ref, "toJSON", "()Lorg/json/JSONObject;");
            if (GetType () == ThresholdType)
                return global::Java.Lang.Object.GetObject<Org.Json.JSONObject> (JNIEnv.CallObjectMethod  (Handle, id_toJSON), JniHandleOwnership.TransferLocalRef);
            else
                return global::Java.Lang.Object.GetObject<Org.Json.JSONObject> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "toJSON", "()Lorg/json/JSONObject;")), JniHandleOwnership.TransferLocalRef);
        }

        static Delegate cb_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_;
#pragma warning disable 0169
        static Delegate GetUpdateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_Handler ()
        {
            if (cb_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_ == null)
                cb_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_UpdateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_);
            return cb_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_;
        }

        /// <summary>
        /// Both arguments arrive as references owned by the JNI call, so the string and the
        /// Fallback wrapper are obtained with DoNotTransfer.
        /// </summary>
        static void n_UpdateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
        {
            Com.Bratelix.Network.HostManager __this = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            Com.Bratelix.Network.Fallback p1 = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.Fallback> (native_p1, JniHandleOwnership.DoNotTransfer);
            __this.UpdateFallbacks (p0, p1);
        }
#pragma warning restore 0169

        static IntPtr id_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_;
        /// <summary>
        /// The string needs a local reference that the finally deletes; the Fallback is passed by
        /// its handle and kept alive until Java has returned.
        /// </summary>
        [Register ("updateFallbacks", "(Ljava/lang/String;Lcom/bratelix/network/Fallback;)V", "GetUpdateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_Handler")]
        public virtual unsafe void UpdateFallbacks (string p0, Com.Bratelix.Network.Fallback p1)
        {
            if (id_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_ == IntPtr.Zero)
                id_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_ = JNIEnv.GetMethodID (class_ref, "updateFallbacks", "(Ljava/lang/String;Lcom/bratelix/network/Fallback;)V");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [2];
                __args [0] = new JValue (native_p0);
                __args [1] = new JValue (p1);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_updateFallbacks_Ljava_lang_String_Lcom_bratelix_network_Fallback_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "updateFallbacks", "(Ljava/lang/String;Lcom/bratelix/network/Fallback;)V"), __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
                GC.KeepAlive (p1);
            }
        }
    }
}
