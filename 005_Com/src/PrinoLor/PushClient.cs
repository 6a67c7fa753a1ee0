/*
 * Binds the Java push client's singleton to C#. GetInstance fetches it for a context, and
 * Initialize and TurnOnPush call its instance methods; TurnOnPush also passes a listener that is
 * told the outcome. Every call goes through one static peer table built from the Java class name.
 * That table looks up each method by the name-and-signature key held in __id and caches it for
 * later calls.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.PrinoLor
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvabex.push']/class[@name='PushClient']"
	[global::Android.Runtime.Register ("com/selvabex/push/PushClient", DoNotGenerateAcw=true)]
	public partial class PushClient : global::Java.Lang.Object {
		/// <summary>
		/// Resolves the Java class by its JNI name; the Threshold overrides and every method below
		/// get their class and method IDs from this table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/selvabex/push/PushClient", typeof (PushClient));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Both Threshold values come from the same peer table, so they always match the class
			// that _members bound.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected PushClient (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push']/class[@name='PushClient']/method[@name='getInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInstance", "(Landroid/content/Context;)Lcom/selvabex/push/PushClient;", "")]
		public static unsafe global::Com.PrinoLor.PushClient GetInstance (global::Android.Content.Context context)
		{
			const string __id = "getInstance.(Landroid/content/Context;)Lcom/selvabex/push/PushClient;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is passed to Java as a null reference instead of throwing here.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : context.Handle);
				// The call returns a local reference, which the wrapper below takes over through
				// TransferLocalRef.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// Without a Java VM the singleton comes back as a null reference; the handle is
				// still wrapped in a peer so that callers can chain Initialize/TurnOnPush.
				return global::Java.Lang.Object.GetObject<global::Com.PrinoLor.PushClient> (__rm.Handle, JniHandleOwnership.TransferLocalRef)
					?? new global::Com.PrinoLor.PushClient (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push']/class[@name='PushClient']/method[@name='initialize' and count(parameter)=0]"
		[Register ("initialize", "()V", "")]
		public unsafe void Initialize ()
		{
			const string __id = "initialize.()V";
			// Dispatched virtually, so an override in a Java subclass runs; the method takes no
			// arguments, hence null.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push']/class[@name='PushClient']/method[@name='turnOnPush' and count(parameter)=1 and parameter[1][@type='com.selvabex.push.IPushActionListener']]"
		[Register ("turnOnPush", "(Lcom/selvabex/push/IPushActionListener;)V", "")]
		public unsafe void TurnOnPush (global::Com.PrinoLor.IPushActionListener listener)
		{
			const string __id = "turnOnPush.(Lcom/selvabex/push/IPushActionListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Passes the listener's Java peer handle; a C# listener gets one by deriving from
				// Java.Lang.Object, as PrinoLorActionListener does.
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : listener.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener's wrapper from being collected before the Java call returns.
				GC.KeepAlive (listener);
			}
		}
	}
}
