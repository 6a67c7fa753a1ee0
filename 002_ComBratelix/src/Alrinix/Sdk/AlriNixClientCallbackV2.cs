/*
 * Lets managed code receive six Java callbacks (notification arrived, clicked, pass-through,
 * command result, register result and unregister result) by subclassing this wrapper, and also
 * lets it call the Java implementations of those callbacks. Each callback has three parts: a
 * cached delegate getter, a static n_ marshaller that Java enters, and a public virtual method
 * that calls out to Java. Incoming calls turn raw JNI handles into a managed string and a message
 * wrapper, then make a virtual call so that a subclass override runs. Outgoing calls look up and
 * cache a JNI method ID on first use, then pick a virtual or nonvirtual JNI call depending on
 * whether the instance is a subclass. All caches are static and shared by every instance.
 */
using System;
using Android.Runtime;

namespace Com.Bratelix.Alrinix.Sdk
{
	/// <summary>
	/// 实现该类来接收push得消息和指令相应。
	/// </summary>
	[global::Android.Runtime.Register ("com/bratelix/alrinix/sdk/AlriNixClientCallbackV2", DoNotGenerateAcw=true)]
	public class AlriNixClientCallbackV2 : global::Java.Lang.Object {
		/// <summary>
		/// Global class reference that FindClass fills in on the first read of class_ref. It stays
		/// zero until then and is reused by every later lookup.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Resolves the Java class by name once. Later reads return the handle already stored in
		/// java_class_handle instead of searching again.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/bratelix/alrinix/sdk/AlriNixClientCallbackV2", ref java_class_handle);
			}
		}

		/// <summary>
		/// Java.Lang.Object uses this class, together with ThresholdType, to tell an instance of
		/// this exact binding apart from a managed subclass that needs nonvirtual calls.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// The callback methods compare this with GetType(). Equality means no managed override can
		/// exist, so an ordinary virtual JNI call is enough.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (AlriNixClientCallbackV2); }
		}

		/// <summary>
		/// Used when the runtime wraps a Java object that already exists. The transfer value says
		/// whether this wrapper takes over the JNI reference or leaves it with the caller.
		/// </summary>
		protected AlriNixClientCallbackV2 (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached JNI ID of the no-argument Java constructor. It is looked up only on the path that
		/// creates this exact type, not a subclass.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClientCallbackV2']/constructor[@name='AlriNixClientCallbackV2' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe AlriNixClientCallbackV2 () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, for example when Java
			// created it and is activating its managed peer. Creating a second Java object is
			// therefore skipped.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass has its own Java peer class, so the object is created from the
			// derived type instead of this base Java class. Otherwise Java calls to the overridden
			// callbacks would never reach the subclass.
			if (GetType () != typeof (AlriNixClientCallbackV2)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// Example: the first new AlriNixClientCallbackV2() looks up "<init>" and stores the
			// ID, and every later construction of the exact type reuses it.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// TransferLocalRef gives the new local reference to the wrapper, which takes ownership
			// of it, so no explicit DeleteLocalRef follows.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			// Runs the Java constructor on the object that StartCreateInstance allocated. The two
			// calls must stay in this order.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Holds the marshalling delegate for onCommandResult so it is built once and stays
		/// referenced after the runtime has registered it as the native entry point.
		/// </summary>
		static Delegate cb_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on OnCommandResult names this method as a string, so the runtime
		/// finds it by that name. The name and the attribute text must stay in step.
		/// </summary>
		static Delegate GetOnCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_Handler ()
		{
			if (cb_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ == null)
				cb_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_);
			return cb_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
		}

		/// <summary>
		/// Java reaches this method when onCommandResult runs on an object whose managed peer is
		/// this type or a subclass. It converts the arguments and makes a virtual call, so any
		/// override receives them.
		/// </summary>
		static void n_OnCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			// DoNotTransfer is used because these references belong to the JNI caller's frame, and
			// the wrapper must not delete them.
			AlriNixClientCallbackV2 __this = global::Java.Lang.Object.GetObject<AlriNixClientCallbackV2> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the Java string into a managed string. The raw reference itself is left
			// untouched.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage p1 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnCommandResult (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for the virtual-call path, cached after its first lookup against class_ref.
		/// </summary>
		static IntPtr id_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClientCallbackV2']/method[@name='onCommandResult' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.bratelix.alrinix.sdk.AlriNixCommandMessage']]"
		[global::Android.Runtime.Register ("onCommandResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V", "GetOnCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_Handler")]
		public virtual unsafe void OnCommandResult (string? p0, global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage? p1)
		{
			// The lookup happens lazily on the first outgoing call, and the result is shared by
			// all instances afterwards.
			if (id_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ == IntPtr.Zero)
				id_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ = JNIEnv.GetMethodID (class_ref, "onCommandResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V");
			// Copies the managed string into a new Java string local reference. This method owns
			// that reference and must release it.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// Two slots, filled in the order of the Java signature: the string first, then the
				// handle of the message object.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				// For the exact type a virtual call is correct. For a subclass, the Java peer
				// overrides onCommandResult and would call straight back into the managed
				// override, so a nonvirtual call reaches the Java base implementation instead.
				// This is why base.OnCommandResult(...) inside an override ends in Java rather
				// than recursing.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onCommandResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onCommandResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V"), __args);
			} finally {
				// Runs even if the Java call throws, so the string reference created above is
				// released within the current JNI frame.
				JNIEnv.DeleteLocalRef (native_p0);
				// Keeps p1 reachable until the call returns. Only its raw handle sits in __args,
				// so without this the wrapper could be collected and its handle released while
				// Java is still using it.
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Uses the same caching scheme as onCommandResult, here for onNotificationMessageArrived,
		/// whose second argument is an AlriNixMessage rather than an AlriNixCommandMessage.
		/// </summary>
		static Delegate cb_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
#pragma warning disable 0169
		static Delegate GetOnNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_Handler ()
		{
			if (cb_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ == null)
				cb_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_);
			return cb_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
		}

		/// <summary>
		/// Java-to-managed dispatch for onNotificationMessageArrived. The second handle is wrapped
		/// as AlriNixMessage and passed, together with the converted string, to the overridable
		/// method.
		/// </summary>
		static void n_OnNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			// Looks up the managed peer that already exists for native__this rather than building
			// a new one, so state kept in a subclass instance is visible to the override.
			AlriNixClientCallbackV2 __this = global::Java.Lang.Object.GetObject<AlriNixClientCallbackV2> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage p1 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnNotificationMessageArrived (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached only for the exact-type path. The subclass path below resolves its ID from
		/// ThresholdClass on every call.
		/// </summary>
		static IntPtr id_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClientCallbackV2']/method[@name='onNotificationMessageArrived' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.bratelix.alrinix.sdk.AlriNixMessage']]"
		[global::Android.Runtime.Register ("onNotificationMessageArrived", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V", "GetOnNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_Handler")]
		public virtual unsafe void OnNotificationMessageArrived (string? p0, global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage? p1)
		{
			if (id_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ == IntPtr.Zero)
				id_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ = JNIEnv.GetMethodID (class_ref, "onNotificationMessageArrived", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				// If a subclass overrides this method and calls the base version, GetType()
				// differs from ThresholdType and the nonvirtual branch runs. That branch prevents
				// a loop between the Java peer and the managed override.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onNotificationMessageArrived_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onNotificationMessageArrived", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V"), __args);
			} finally {
				// The Java string is deleted here, but p1 is not, because its reference is owned
				// by its managed wrapper.
				JNIEnv.DeleteLocalRef (native_p0);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate cache for onNotificationMessageClicked. It is null until the runtime first asks
		/// for the handler, and it is built once after that.
		/// </summary>
		static Delegate cb_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
#pragma warning disable 0169
		static Delegate GetOnNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_Handler ()
		{
			if (cb_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ == null)
				cb_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_);
			return cb_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
		}

		/// <summary>
		/// Java enters here for onNotificationMessageClicked. The method only converts its
		/// arguments and forwards them, doing no work of its own.
		/// </summary>
		static void n_OnNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			AlriNixClientCallbackV2 __this = global::Java.Lang.Object.GetObject<AlriNixClientCallbackV2> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// The message reference is borrowed from the caller, so it is wrapped with
			// DoNotTransfer and never deleted here.
			global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage p1 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnNotificationMessageClicked (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Zero until the first outgoing call, after which it holds the ID for
		/// onNotificationMessageClicked with the string-and-AlriNixMessage signature.
		/// </summary>
		static IntPtr id_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClientCallbackV2']/method[@name='onNotificationMessageClicked' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.bratelix.alrinix.sdk.AlriNixMessage']]"
		[global::Android.Runtime.Register ("onNotificationMessageClicked", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V", "GetOnNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_Handler")]
		public virtual unsafe void OnNotificationMessageClicked (string? p0, global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage? p1)
		{
			if (id_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ == IntPtr.Zero)
				id_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ = JNIEnv.GetMethodID (class_ref, "onNotificationMessageClicked", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				// Same dispatch choice as the other callbacks. The nonvirtual branch resolves its
				// method ID against ThresholdClass on each call instead of caching it.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onNotificationMessageClicked_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onNotificationMessageClicked", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				// Holds the message wrapper alive through the JNI call, because the stack array
				// holds only its handle.
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate cache for onReceivePassThroughMessage, which takes a string and an
		/// AlriNixMessage like the two notification callbacks.
		/// </summary>
		static Delegate cb_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
#pragma warning disable 0169
		static Delegate GetOnReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_Handler ()
		{
			if (cb_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ == null)
				cb_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_);
			return cb_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
		}

		/// <summary>
		/// Entry from Java for onReceivePassThroughMessage. Any exception from a managed override
		/// passes through the wrapper that JNINativeWrapper.CreateDelegate built in the getter
		/// above.
		/// </summary>
		static void n_OnReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			AlriNixClientCallbackV2 __this = global::Java.Lang.Object.GetObject<AlriNixClientCallbackV2> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage p1 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnReceivePassThroughMessage (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for onReceivePassThroughMessage, filled on the first outgoing call and reused
		/// afterwards.
		/// </summary>
		static IntPtr id_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClientCallbackV2']/method[@name='onReceivePassThroughMessage' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.bratelix.alrinix.sdk.AlriNixMessage']]"
		[global::Android.Runtime.Register ("onReceivePassThroughMessage", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V", "GetOnReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_Handler")]
		public virtual unsafe void OnReceivePassThroughMessage (string? p0, global::Com.Bratelix.Alrinix.Sdk.AlriNixMessage? p1)
		{
			if (id_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ == IntPtr.Zero)
				id_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ = JNIEnv.GetMethodID (class_ref, "onReceivePassThroughMessage", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				// A plain instance of this class makes a virtual JNI call. A subclass instance
				// calls the Java base method nonvirtually, so its own override is not re-entered.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onReceivePassThroughMessage_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixMessage_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onReceivePassThroughMessage", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V"), __args);
			} finally {
				// The finally block releases the string even when the Java method throws, so
				// repeated failing calls do not pile up local references.
				JNIEnv.DeleteLocalRef (native_p0);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Cached delegate for onReceiveRegisterResult, which, like onCommandResult, carries an
		/// AlriNixCommandMessage as its second argument.
		/// </summary>
		static Delegate cb_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
#pragma warning disable 0169
		static Delegate GetOnReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_Handler ()
		{
			if (cb_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ == null)
				cb_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_);
			return cb_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
		}

		/// <summary>
		/// Entry for onReceiveRegisterResult. Both argument references are borrowed from the JNI
		/// caller, so neither is deleted here.
		/// </summary>
		static void n_OnReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			AlriNixClientCallbackV2 __this = global::Java.Lang.Object.GetObject<AlriNixClientCallbackV2> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Wraps the second handle as AlriNixCommandMessage to match the Java signature string
			// registered for this callback.
			global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage p1 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnReceiveRegisterResult (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for onReceiveRegisterResult, resolved against class_ref rather than a
		/// subclass's Java peer.
		/// </summary>
		static IntPtr id_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClientCallbackV2']/method[@name='onReceiveRegisterResult' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.bratelix.alrinix.sdk.AlriNixCommandMessage']]"
		[global::Android.Runtime.Register ("onReceiveRegisterResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V", "GetOnReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_Handler")]
		public virtual unsafe void OnReceiveRegisterResult (string? p0, global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage? p1)
		{
			if (id_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ == IntPtr.Zero)
				id_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ = JNIEnv.GetMethodID (class_ref, "onReceiveRegisterResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				// Chooses between the virtual and nonvirtual JNI call by comparing the runtime
				// type with ThresholdType, as in the other five callbacks.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onReceiveRegisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onReceiveRegisterResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Cached delegate for onReceiveUnregisterResult, the last of the six callbacks handled by
		/// this class.
		/// </summary>
		static Delegate cb_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
#pragma warning disable 0169
		static Delegate GetOnReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_Handler ()
		{
			if (cb_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ == null)
				cb_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_);
			return cb_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
		}

		/// <summary>
		/// Entry for onReceiveUnregisterResult. It resolves the managed peer, converts the string
		/// and the AlriNixCommandMessage, and forwards both to the virtual method.
		/// </summary>
		static void n_OnReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			AlriNixClientCallbackV2 __this = global::Java.Lang.Object.GetObject<AlriNixClientCallbackV2> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage p1 = global::Java.Lang.Object.GetObject<global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnReceiveUnregisterResult (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Zero until OnReceiveUnregisterResult is first called on an instance of the exact type.
		/// </summary>
		static IntPtr id_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixClientCallbackV2']/method[@name='onReceiveUnregisterResult' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.bratelix.alrinix.sdk.AlriNixCommandMessage']]"
		[global::Android.Runtime.Register ("onReceiveUnregisterResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V", "GetOnReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_Handler")]
		public virtual unsafe void OnReceiveUnregisterResult (string? p0, global::Com.Bratelix.Alrinix.Sdk.AlriNixCommandMessage? p1)
		{
			if (id_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ == IntPtr.Zero)
				id_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_ = JNIEnv.GetMethodID (class_ref, "onReceiveUnregisterResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V");
			// The string reference created here is owned by this call and must be released in the
			// finally block below.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				// When a subclass calls the base version, this nonvirtual path calls the Java
				// implementation directly, keeping control from returning to the override.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onReceiveUnregisterResult_Ljava_lang_String_Lcom_bratelix_alrinix_sdk_AlriNixCommandMessage_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onReceiveUnregisterResult", "(Ljava/lang/String;Lcom/bratelix/alrinix/sdk/AlriNixCommandMessage;)V"), __args);
			} finally {
				// Releases the string whatever the outcome of the call. The message reference
				// stays with its wrapper, which GC.KeepAlive below holds until the call has
				// finished.
				JNIEnv.DeleteLocalRef (native_p0);
				GC.KeepAlive (p1);
			}
		}

	}
}
