/*
 * Lets managed code call a Java configuration object, and lets Java reach managed overrides of it.
 * Each getter or method calls the Java method named by its __id string through _members and
 * converts the JNI result into a managed value. Each static n_ method works the other way: it
 * finds the managed peer for native__this, calls the virtual member, and converts the result back
 * to a JNI handle. Each Get...Handler method builds the delegate for one n_ method and caches it
 * in a cb_ field; the Register attribute on the member names that handler. Instances come from
 * GetInstance(Context) or from the protected handle constructor.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.PrinoLor.Cache
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']"
	[global::Android.Runtime.Register ("com/selvabex/push/cache/ClientConfigManagerImpl", DoNotGenerateAcw=true)]
	public class ClientConfigManagerImpl : global::Java.Lang.Object {
		/// <summary>
		/// One peer-member table per Java class; every __id string below is resolved against
		/// "com/selvabex/push/cache/ClientConfigManagerImpl", so a renamed Java class breaks every
		/// call at run time, not at build.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/selvabex/push/cache/ClientConfigManagerImpl", typeof (ClientConfigManagerImpl));

		/// <summary>
		/// Each cb_ field stays null until its handler is first asked for, then holds the wrapped
		/// n_ delegate. The static field also keeps the delegate reachable while Java may still
		/// call it. The marshal type's suffix must match the JNI signature: _PP_L is no arguments
		/// returning an object, _PP_Z returns a boolean, _PP_V returns void.
		/// </summary>
		static Delegate cb_getBlackEventList;
		static Delegate cb_isCancleBroadcastReceiver;
		static Delegate cb_isDebug;
		static Delegate cb_isEnablePush;
		static Delegate cb_getSuitTag;
		static Delegate cb_getWhiteLogList;
		static Delegate cb_clearPush;
		static Delegate cb_getValueByKey_Ljava_lang_String_;
		static Delegate cb_isDebug_I;
		static Delegate cb_isInBlackList_J;

		/// <summary>
		/// Handle of the Java class object that every __id below is looked up on.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returns the same table as class_ref, so the runtime and this class's own calls
			// resolve method ids against one Java class.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// ThresholdClass and ThresholdType both read from _members, so they always name the
			// same Java class and managed type.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java reference that already exists; transfer says whether this wrapper now owns
		/// the handle or only borrows it.
		/// </summary>
		protected ClientConfigManagerImpl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The null check means the delegate is built on first use and the same instance is
		/// returned afterwards.
		/// </summary>
		static Delegate GetGetBlackEventListHandler ()
		{
			if (cb_getBlackEventList == null)
				cb_getBlackEventList = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetBlackEventList);
			return cb_getBlackEventList;
		}

		/// <summary>
		/// Entry point when Java calls getBlackEventList on a managed subclass. DoNotTransfer is
		/// used because the reference to this object belongs to the Java caller.
		/// </summary>
		static IntPtr n_GetBlackEventList (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the managed collection into a new Java Set and returns it to Java as a local
			// reference.
			return global::Android.Runtime.JavaSet<string>.ToLocalJniHandle (__this.BlackEventList);
		}

		public virtual unsafe global::System.Collections.Generic.ICollection<string> BlackEventList {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='getBlackEventList' and count(parameter)=0]"
			[Register ("getBlackEventList", "()Ljava/util/Set;", "GetGetBlackEventListHandler")]
			get {
				// The id is the Java method name, a dot, then its JNI signature; both parts must
				// match the Java class exactly or the lookup fails at run time.
				const string __id = "getBlackEventList.()Ljava/util/Set;";
		
				// null is passed for the argument block because the Java method takes no
				// parameters.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef gives the returned local reference to the wrapper, so the
				// caller does not delete it.
				return global::Android.Runtime.JavaSet<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetIsCancleBroadcastReceiverHandler ()
		{
			if (cb_isCancleBroadcastReceiver == null)
				cb_isCancleBroadcastReceiver = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsCancleBroadcastReceiver);
			return cb_isCancleBroadcastReceiver;
		}

		static bool n_IsCancleBroadcastReceiver (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A boolean crosses JNI as-is, so no conversion is needed in either direction.
			return __this.IsCancleBroadcastReceiver;
		}

		public virtual unsafe bool IsCancleBroadcastReceiver {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='isCancleBroadcastReceiver' and count(parameter)=0]"
			[Register ("isCancleBroadcastReceiver", "()Z", "GetIsCancleBroadcastReceiverHandler")]
			get {
				const string __id = "isCancleBroadcastReceiver.()Z";
		
				// Virtual dispatch, so a Java subclass's override of isCancleBroadcastReceiver is
				// the one that runs.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		static Delegate GetIsDebugHandler ()
		{
			if (cb_isDebug == null)
				cb_isDebug = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsDebug);
			return cb_isDebug;
		}

		static bool n_IsDebug (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsDebug;
		}

		public virtual unsafe bool IsDebug {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='isDebug' and count(parameter)=0]"
			[Register ("isDebug", "()Z", "GetIsDebugHandler")]
			get {
				// Same Java name as isDebug(I)Z further down. The signature in the id is what
				// tells the two overloads apart.
				const string __id = "isDebug.()Z";
		
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		static Delegate GetIsEnablePushHandler ()
		{
			if (cb_isEnablePush == null)
				cb_isEnablePush = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsEnablePush);
			return cb_isEnablePush;
		}

		static bool n_IsEnablePush (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsEnablePush;
		}

		public virtual unsafe bool IsEnablePush {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='isEnablePush' and count(parameter)=0]"
			[Register ("isEnablePush", "()Z", "GetIsEnablePushHandler")]
			get {
				const string __id = "isEnablePush.()Z";
		
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		static Delegate GetGetSuitTagHandler ()
		{
			if (cb_getSuitTag == null)
				cb_getSuitTag = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSuitTag);
			return cb_getSuitTag;
		}

		static IntPtr n_GetSuitTag (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Builds a Java string from the managed value and returns it as a new local reference.
			return JNIEnv.NewString (__this.SuitTag);
		}

		public virtual unsafe string SuitTag {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='getSuitTag' and count(parameter)=0]"
			[Register ("getSuitTag", "()Ljava/lang/String;", "GetGetSuitTagHandler")]
			get {
				const string __id = "getSuitTag.()Ljava/lang/String;";
		
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts the returned Java string to a managed string and takes ownership of the
				// local reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetWhiteLogListHandler ()
		{
			if (cb_getWhiteLogList == null)
				cb_getWhiteLogList = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetWhiteLogList);
			return cb_getWhiteLogList;
		}

		static IntPtr n_GetWhiteLogList (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The elements are boxed Java.Lang.Long objects, not managed long values, because Java
			// sets only hold objects.
			return global::Android.Runtime.JavaSet<global::Java.Lang.Long>.ToLocalJniHandle (__this.WhiteLogList);
		}

		public virtual unsafe global::System.Collections.Generic.ICollection<global::Java.Lang.Long> WhiteLogList {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='getWhiteLogList' and count(parameter)=0]"
			[Register ("getWhiteLogList", "()Ljava/util/Set;", "GetGetWhiteLogListHandler")]
			get {
				const string __id = "getWhiteLogList.()Ljava/util/Set;";
		
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Same ownership rule as BlackEventList: the returned local reference passes to
				// the set wrapper.
				return global::Android.Runtime.JavaSet<global::Java.Lang.Long>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetClearPushHandler ()
		{
			if (cb_clearPush == null)
				cb_clearPush = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ClearPush);
			return cb_clearPush;
		}

		static void n_ClearPush (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Nothing is returned to Java; the managed override only runs for its effect.
			__this.ClearPush ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='clearPush' and count(parameter)=0]"
		[Register ("clearPush", "()V", "GetClearPushHandler")]
		public virtual unsafe void ClearPush ()
		{
			const string __id = "clearPush.()V";
			
			// void call with no argument block, since clearPush()V takes no parameters.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='getInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInstance", "(Landroid/content/Context;)Lcom/selvabex/push/cache/ClientConfigManagerImpl;", "")]
		public static unsafe global::Com.PrinoLor.Cache.ClientConfigManagerImpl GetInstance (global::Android.Content.Context context)
		{
			// The handler name in Register is empty, so Java has no route back to managed code for
			// this static factory.
			const string __id = "getInstance.(Landroid/content/Context;)Lcom/selvabex/push/cache/ClientConfigManagerImpl;";
			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null context is sent as IntPtr.Zero, which Java receives as null.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : context.Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// Wraps the returned Java object as a ClientConfigManagerImpl and takes ownership
				// of its local reference.
				return global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps context reachable until the Java call has returned, so its handle stays
				// valid for the whole call.
				GC.KeepAlive (context);
			}
		}

		static Delegate GetGetValueByKey_Ljava_lang_String_Handler ()
		{
			if (cb_getValueByKey_Ljava_lang_String_ == null)
				cb_getValueByKey_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetValueByKey_Ljava_lang_String_);
			return cb_getValueByKey_Ljava_lang_String_;
		}

		static IntPtr n_GetValueByKey_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The key's reference belongs to the Java caller, so it is read with DoNotTransfer and
			// not deleted here.
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.GetValueByKey (key));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='getValueByKey' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getValueByKey", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetValueByKey_Ljava_lang_String_Handler")]
		public virtual unsafe string GetValueByKey (string key)
		{
			const string __id = "getValueByKey.(Ljava/lang/String;)Ljava/lang/String;";
			// Created before the try block so that finally always deletes it, even if the call
			// throws.
			IntPtr native_key = JNIEnv.NewString (key);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_key);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Frees the local reference made for key, so repeated calls do not build up local
				// references.
				JNIEnv.DeleteLocalRef (native_key);
			}
		}

		/// <summary>
		/// The managed name is InvokeIsDebug because C# does not allow a method and the IsDebug
		/// property to share a name.
		/// </summary>
		static Delegate GetInvokeIsDebug_IHandler ()
		{
			if (cb_isDebug_I == null)
				cb_isDebug_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_Z) n_InvokeIsDebug_I);
			return cb_isDebug_I;
		}

		static bool n_InvokeIsDebug_I (IntPtr jnienv, IntPtr native__this, int mode)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.InvokeIsDebug (mode);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='isDebug' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("isDebug", "(I)Z", "GetInvokeIsDebug_IHandler")]
		public virtual unsafe bool InvokeIsDebug (int mode)
		{
			const string __id = "isDebug.(I)Z";
			
			var __args = stackalloc JniArgumentValue [1];
			// One int argument goes in slot 0 of a one-slot block allocated on the stack.
			__args [0] = new JniArgumentValue (mode);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			return __rm;
		}

		static Delegate GetIsInBlackList_JHandler ()
		{
			if (cb_isInBlackList_J == null)
				cb_isInBlackList_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_Z) n_IsInBlackList_J);
			return cb_isInBlackList_J;
		}

		/// <summary>
		/// pushVersion arrives as a 64-bit long, the J in the isInBlackList(J)Z signature.
		/// </summary>
		static bool n_IsInBlackList_J (IntPtr jnienv, IntPtr native__this, long pushVersion)
		{
			global::Com.PrinoLor.Cache.ClientConfigManagerImpl __this = global::Java.Lang.Object.GetObject<global::Com.PrinoLor.Cache.ClientConfigManagerImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsInBlackList (pushVersion);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.cache']/class[@name='ClientConfigManagerImpl']/method[@name='isInBlackList' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("isInBlackList", "(J)Z", "GetIsInBlackList_JHandler")]
		public virtual unsafe bool IsInBlackList (long pushVersion)
		{
			const string __id = "isInBlackList.(J)Z";
			
			var __args = stackalloc JniArgumentValue [1];
			// long is passed straight through; no boxing is needed for a primitive JNI argument.
			__args [0] = new JniArgumentValue (pushVersion);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			return __rm;
		}
	}
}
