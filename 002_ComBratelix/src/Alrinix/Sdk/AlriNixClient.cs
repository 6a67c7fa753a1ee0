/*
 * Lets C# call the Java client's static registerPush method. The first call looks up the Java
 * class and the method's ID and keeps both in static fields for later calls. Each call turns the
 * two strings into Java strings, puts them with the context's handle into a three-slot argument
 * array, makes the call, and then frees the strings. The runtime uses the protected constructor to
 * wrap Java instances, and the Threshold overrides report the Java class and the managed type.
 */
using System;
using Android.Content;
using Android.Runtime;

namespace Com.Bratelix.Alrinix.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClient']"
	[global::Android.Runtime.Register ("com/bratelix/alrinix/sdk/AlriNixClient", DoNotGenerateAcw=true)]
	public partial class AlriNixClient : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass stores the class reference in java_class_handle on the first call and
				// returns that stored reference after that.
				return JNIEnv.FindClass ("com/bratelix/alrinix/sdk/AlriNixClient", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AlriNixClient); }
		}

		protected AlriNixClient (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_registerPush_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClient']/method[@name='registerPush' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("registerPush", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void RegisterPush (global::Android.Content.Context context, string appId, string appKey)
		{
			// The signature string must match the Java method exactly or the lookup fails; the ID
			// found here is reused by every later call.
			if (id_registerPush_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_registerPush_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "registerPush", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_appId = JNIEnv.NewString (appId);
			IntPtr native_appKey = JNIEnv.NewString (appKey);
			try {
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (context);
				__args [1] = new JValue (native_appId);
				__args [2] = new JValue (native_appKey);
				JNIEnv.CallStaticVoidMethod (class_ref, id_registerPush_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_, __args);
			} finally {
				// This runs even when the Java call throws, so both string references are released
				// in every case.
				JNIEnv.DeleteLocalRef (native_appId);
				JNIEnv.DeleteLocalRef (native_appKey);
				// Keeps the context's managed wrapper alive until the Java call has returned.
				GC.KeepAlive (context);
			}
		}
	}
}
