/*
 * Binds a Java statistics client with a static Init and two static Upload overloads. Init takes a
 * Context and a string. Both Upload overloads take two strings, a long and a string, and one also
 * takes a Context. Each returns the Java boolean result. Every call looks up and caches its JNI
 * method ID on first use, turns strings into JNI local references and passes the arguments through
 * a stack-allocated JValue array. A finally block deletes the references. The three PendingReason
 * constants mirror Java string fields and are not read in this class.
 */
namespace Com.Bratelix.Alrinix.Sdk
{
    using Android.Content;
    using Java.Lang;
    using System;
    using Android.Runtime;

    /// <summary>
    /// 统计类，统计内容用于推送系统的改进。
    /// </summary>
    [global::Android.Runtime.Register("com/bratelix/alrinix/sdk/MiTinyDataClient", DoNotGenerateAcw = true)]
    public class MiTinyDataClient : Java.Lang.Object
    {
        //
        // Summary:
        //     当推送中的appId为空时
        [Android.Runtime.Register("PENDING_REASON_APPID")]
        public const string PendingReasonAppid = "com.bratelix.xmpushsdk.tinydataPending.appId";

        //
        // Summary:
        //     当推送中的channel为空时
        [Android.Runtime.Register("PENDING_REASON_CHANNEL")]
        public const string PendingReasonChannel = "com.bratelix.xmpushsdk.tinydataPending.channel";

        //
        // Summary:
        //     当尚未初始化时
        [Android.Runtime.Register("PENDING_REASON_INIT")]
        public const string PendingReasonInit = "com.bratelix.xmpushsdk.tinydataPending.init";
        /// <summary>
        /// Holds the Java class reference once class_ref has resolved it, so later reads return it
        /// without another lookup.
        /// </summary>
        internal static nint java_class_handle;
        private static IntPtr id_ctor;

        /// <summary>
        /// Marks the Java class at the edge of this binding; the runtime uses it together with
        /// ThresholdType.
        /// </summary>
        protected override nint ThresholdClass => MiTinyDataClient.class_ref;

        protected override global::System.Type ThresholdType => typeof(MiTinyDataClient);

        internal static IntPtr class_ref
        {
            get
            {
                return JNIEnv.FindClass("com/bratelix/alrinix/sdk/MiTinyDataClient", ref java_class_handle);
            }
        }

        /// <summary>
        /// Used when a Java object already exists and only needs a managed wrapper; transfer
        /// decides whether the wrapper owns the reference.
        /// </summary>
        protected MiTinyDataClient(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [global::Android.Runtime.Register(".ctor", "()V", "")]
        public MiTinyDataClient() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Already bound, for example when Java created the object and the runtime attached
            // this peer; allocating again would create a second Java object.
            if (base.Handle != IntPtr.Zero)
            {
                return;
            }

            // Subclasses are created through their own Java type, derived from GetType(), so they
            // never use the constructor ID cached below, which belongs to this class.
            if (GetType() != typeof(MiTinyDataClient))
            {
                SetHandle(
                    global::Android.Runtime.JNIEnv.StartCreateInstance(
                        GetType(), "()V"),
                        JniHandleOwnership.TransferLocalRef);
                global::Android.Runtime.JNIEnv.FinishCreateInstance(base.Handle, "()V");
                return;
            }

            // Cached after the first direct construction, and each later instance reuses it.
            if (id_ctor == IntPtr.Zero)
            {
                id_ctor = JNIEnv.GetMethodID(class_ref, "<init>", "()V");
            }

            SetHandle(
                global::Android.Runtime.JNIEnv.StartCreateInstance(class_ref, id_ctor),
                JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance(base.Handle, class_ref, id_ctor);
        }

        /// <summary>
        /// Static method IDs, one per Java overload, each zero until its method is first called.
        /// </summary>
        private static IntPtr id_init_Landroid_content_Context_Ljava_lang_String_;
        private static IntPtr id_upload_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_;
        private static IntPtr id_upload_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_;

        //
        // Summary:
        //     初始化统计类
        [Android.Runtime.Register("init", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
        public static unsafe void Init(Context p0, string p1)
        {
            // The signature string must match the Java declaration exactly, including the void
            // return V.
            if (id_init_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
                id_init_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "init", "(Landroid/content/Context;Ljava/lang/String;)V");
            // p1 becomes a Java string local reference, while p0 is passed as its existing handle.
            IntPtr intPtr = JNIEnv.NewString(p1);
            try
            {
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(p0);
                __args[1] = new JValue(intPtr);
                JNIEnv.CallStaticVoidMethod(class_ref, id_init_Landroid_content_Context_Ljava_lang_String_, __args);
            }
            finally
            {
                // Released in finally, so the string is freed even if Java throws; KeepAlive holds
                // p0 until the call has finished.
                JNIEnv.DeleteLocalRef(intPtr);
                GC.KeepAlive(p0);
            }
        }

        //
        // Summary:
        //     上传统计数据
        [Android.Runtime.Register("upload", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;JLjava/lang/String;)Z", "")]
        public static unsafe bool Upload(
            Context p0,
            string p1,
            string p2,
            long p3,
            string p4)
        {
            // The signature ends in Z, so the Java method returns a boolean and is invoked with
            // CallStaticBooleanMethod.
            if (id_upload_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_ == IntPtr.Zero)
                id_upload_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "upload", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;JLjava/lang/String;)Z");
            IntPtr intPtr1 = JNIEnv.NewString(p1);
            IntPtr intPtr2 = JNIEnv.NewString(p2);
            IntPtr native_p4 = JNIEnv.NewString(p4);
            // Declared outside try because the result is returned only after the finally block and
            // the KeepAlive below have run.
            bool result;
            try
            {
                JValue* __args = stackalloc JValue[5];
                __args[0] = new JValue(p0);
                __args[1] = new JValue(intPtr1);
                __args[2] = new JValue(intPtr2);
                // p3 goes in as a Java long, matching the J between the second string and the last
                // one in the signature.
                __args[3] = new JValue(p3);
                __args[4] = new JValue(native_p4);
                result = JNIEnv.CallStaticBooleanMethod(class_ref, id_upload_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(intPtr1);
                JNIEnv.DeleteLocalRef(intPtr2);
                JNIEnv.DeleteLocalRef(native_p4);
            }
            // Follows the finally block rather than sitting inside it, so it runs only when the
            // Java call returned normally.
            GC.KeepAlive(p0);
            return result;
        }

        //
        // Summary:
        //     上传统计数据
        [Android.Runtime.Register("upload", "(Ljava/lang/String;Ljava/lang/String;JLjava/lang/String;)Z", "")]
        public static unsafe bool Upload(string p0, string p1, long p2, string p3)
        {
            if (id_upload_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_ == IntPtr.Zero)
                id_upload_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "upload", "(Ljava/lang/String;Ljava/lang/String;JLjava/lang/String;)Z");
            // This overload takes no Context, so all four arguments are plain values: three string
            // local references and one long.
            IntPtr intPtr1 = JNIEnv.NewString(p0);
            IntPtr intPtr2 = JNIEnv.NewString(p1);
            IntPtr native_p3 = JNIEnv.NewString(p3);
            try
            {
                JValue* __args = stackalloc JValue[4];
                __args[0] = new JValue(intPtr1);
                __args[1] = new JValue(intPtr2);
                __args[2] = new JValue(p2);
                __args[3] = new JValue(native_p3);
                // Returning from inside try still runs the finally block, so the three local
                // references are freed after the result has been read.
                return JNIEnv.CallStaticBooleanMethod(class_ref, id_upload_Ljava_lang_String_Ljava_lang_String_JLjava_lang_String_, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(intPtr1);
                JNIEnv.DeleteLocalRef(intPtr2);
                JNIEnv.DeleteLocalRef(native_p3);
            }
        }
    }
}
