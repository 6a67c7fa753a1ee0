/*
 * Declares the managed HostManager type for the existing Java class, with its two nested Java
 * interfaces and the invoker classes that let managed code call Java implementations of them. When
 * Java hands over an object as IHostManagerFactory or IHttpGet and no managed peer exists, the
 * runtime wraps it in the invoker named in the interface's Register attribute. The invoker checks
 * the object's type, keeps a global reference to its runtime class, and looks up method a there on
 * the first call to A. In the other direction, the n_A callbacks carry Java calls into a managed
 * implementation's A.
 */
using Android.Runtime;
using Java.Interop;

using System;
using Java.Lang;
using Android.Content;
using Org.Json;
namespace Com.Bratelix.Network
{
	[Register("com/bratelix/network/HostManager", DoNotGenerateAcw=true)]
	public partial class HostManager : global::Java.Lang.Object
	{
		/// <summary>
		/// Wraps a Java object that implements HostManager$HostManagerFactory; DoNotGenerateAcw
		/// keeps the build from producing a Java callable wrapper for this class.
		/// </summary>
		[Register("com/bratelix/network/HostManager$HostManagerFactory", DoNotGenerateAcw=true)]
		internal class IHostManagerFactoryInvoker : global::Java.Lang.Object, IHostManagerFactory {
			/// <summary>
			/// Resolved once when the class is initialized and used only by Validate for the
			/// instance check.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/bratelix/network/HostManager$HostManagerFactory");

			/// <summary>
			/// Global reference to the wrapped object's own class, set in the constructor;
			/// ThresholdClass returns it and A resolves its method ID on it.
			/// </summary>
			IntPtr class_ref;

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IHostManagerFactoryInvoker); }
			}

			public static global::Com.Bratelix.Network.HostManager.IHostManagerFactory GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Bratelix.Network.HostManager.IHostManagerFactory> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the base-constructor call, before the wrapper takes the handle, so an
			/// object that is not an instance of the interface raises InvalidCastException naming
			/// its actual class instead of being wrapped.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.bratelix.network.HostManager.HostManagerFactory"));
				return handle;
			}

			/// <summary>
			/// Deletes the class global reference and zeroes the field so a second Dispose does not
			/// delete it again, then lets the base release the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// GetObjectClass yields a local reference that is valid only in the current JNI frame;
			/// it is promoted to a global reference for the wrapper's lifetime and the local one is
			/// deleted.
			/// </summary>
			public IHostManagerFactoryInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			static Delegate cb_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetA_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Handler ()
			{
				if (cb_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_ == null)
					cb_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_A_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_);
				return cb_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_;
			}

			/// <summary>
			/// Java-to-managed path for a managed IHostManagerFactory: the four arguments are
			/// wrapped without taking ownership, and the HostManager returned goes back to Java as
			/// a local reference.
			/// </summary>
			static IntPtr n_A_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, IntPtr native_p3)
			{
				global::Com.Bratelix.Network.HostManager.IHostManagerFactory __this = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Network.HostManager.IHostManagerFactory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
				global::Com.Bratelix.Network.IHostFilter p1 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Network.IHostFilter> (native_p1, JniHandleOwnership.DoNotTransfer);
				global::Com.Bratelix.Network.HostManager.IHttpGet p2 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Network.HostManager.IHttpGet> (native_p2, JniHandleOwnership.DoNotTransfer);
				string p3 = JNIEnv.GetString (native_p3, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.A (p0, p1, p2, p3));
			}
#pragma warning restore 0169

			/// <summary>
			/// An instance field, unlike the static IDs in HostManager, because each invoker
			/// resolves it on its own object's class.
			/// </summary>
			IntPtr id_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_;
			/// <summary>
			/// Calls Java method a with the four arguments and wraps the HostManager it returns,
			/// reusing a registered managed peer where one exists; the string's local reference is
			/// deleted after the call.
			/// </summary>
			public unsafe global::Com.Bratelix.Network.HostManager A (global::Android.Content.Context p0, global::Com.Bratelix.Network.IHostFilter p1, global::Com.Bratelix.Network.HostManager.IHttpGet p2, string p3)
			{
				if (id_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_ == IntPtr.Zero)
					id_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "a", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;)Lcom/bratelix/network/HostManager;");
				IntPtr native_p3 = JNIEnv.NewString (p3);
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (p2);
				__args [3] = new JValue (native_p3);
				global::Com.Bratelix.Network.HostManager __ret = global::Java.Lang.Object.GetObject<Com.Bratelix.Network.HostManager> (JNIEnv.CallObjectMethod  (Handle, id_a_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p3);
				return __ret;
			}
		}

		/// <summary>
		/// The third argument names the invoker type that the runtime uses to wrap Java
		/// implementations of this interface.
		/// </summary>
		[Register ("com/bratelix/network/HostManager$HostManagerFactory", "", "Com.Bratelix.Network.HostManager/IHostManagerFactoryInvoker")]
		public interface IHostManagerFactory : IJavaObject, IDisposable
		{

			/// <summary>
			/// The connector string directs the runtime to the handler in the invoker class when a
			/// managed type implements this interface.
			/// </summary>
			[Register ("a", "(Landroid/content/Context;Lcom/bratelix/network/HostFilter;Lcom/bratelix/network/HostManager$HttpGet;Ljava/lang/String;)Lcom/bratelix/network/HostManager;", "GetA_Landroid_content_Context_Lcom_bratelix_network_HostFilter_Lcom_bratelix_network_HostManager_HttpGet_Ljava_lang_String_Handler:Com.Bratelix.Network.HostManager/IHostManagerFactoryInvoker, AlriNix.SDK.Client")]
			global::Com.Bratelix.Network.HostManager A (global::Android.Content.Context p0, global::Com.Bratelix.Network.IHostFilter p1, global::Com.Bratelix.Network.HostManager.IHttpGet p2, string p3);
		}

		/// <summary>
		/// Same structure as the factory invoker, for HostManager$HttpGet: type validation, a
		/// per-instance class reference and a cached method ID for a.
		/// </summary>
		[Register("com/bratelix/network/HostManager$HttpGet", DoNotGenerateAcw=true)]
		internal class IHttpGetInvoker : global::Java.Lang.Object, IHttpGet {
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/bratelix/network/HostManager$HttpGet");

			IntPtr class_ref;

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IHttpGetInvoker); }
			}

			public static new global::Com.Bratelix.Network.HostManager.IHttpGet GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Bratelix.Network.HostManager.IHttpGet> (handle, transfer);
			}

			/// <summary>
			/// Rejects a handle that is not an instance of HostManager$HttpGet before the base
			/// constructor takes it over.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.bratelix.network.HostManager.HttpGet"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IHttpGetInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			static Delegate cb_a_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetA_Ljava_lang_String_Handler ()
			{
				if (cb_a_Ljava_lang_String_ == null)
					cb_a_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_A_Ljava_lang_String_);
				return cb_a_Ljava_lang_String_;
			}

			/// <summary>
			/// Java callback into a managed IHttpGet: the string argument is read without taking
			/// ownership and the managed result goes back as a new Java string.
			/// </summary>
			static IntPtr n_A_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Bratelix.Network.HostManager.IHttpGet __this = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Network.HostManager.IHttpGet> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.NewString (__this.A (p0));
			}
#pragma warning restore 0169

			IntPtr id_a_Ljava_lang_String_;
			/// <summary>
			/// Sends one string to Java method a and returns its string result; GetString consumes
			/// the returned local reference and the argument's is deleted afterwards.
			/// </summary>
			public unsafe string A (string p0)
			{
				if (id_a_Ljava_lang_String_ == IntPtr.Zero)
					id_a_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "a", "(Ljava/lang/String;)Ljava/lang/String;");
				IntPtr native_p0 = JNIEnv.NewString (p0);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				string __ret = JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_a_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}
		}

		/// <summary>
		/// Links the managed interface to the Java interface and to the invoker used when Java
		/// supplies the implementation.
		/// </summary>
		[Register ("com/bratelix/network/HostManager$HttpGet", "", "Com.Bratelix.Network.HostManager/IHttpGetInvoker")]
		public interface IHttpGet : IJavaObject, IDisposable
		{

			[Register ("a", "(Ljava/lang/String;)Ljava/lang/String;", "GetA_Ljava_lang_String_Handler:Com.Bratelix.Network.HostManager/IHttpGetInvoker, AlriNix.SDK.Client")]
			string A (string p0);
		}
	}
}
