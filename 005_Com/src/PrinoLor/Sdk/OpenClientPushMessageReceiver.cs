/*
 * Wraps a Java broadcast-receiver class so that C# can create or subclass it. The public
 * constructor builds the Java object in steps through the static peer table. StartCreateInstance
 * makes a Java instance for the object's actual C# type, SetHandle binds it to this wrapper, and
 * FinishCreateInstance runs the Java no-argument constructor. The protected constructor wraps
 * receivers that already exist in Java.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.PrinoLor.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvabex.push.sdk']/class[@name='OpenClientPushMessageReceiver']"
	[global::Android.Runtime.Register ("com/selvabex/push/sdk/OpenClientPushMessageReceiver", DoNotGenerateAcw=true)]
	public partial class OpenClientPushMessageReceiver : global::Android.Content.BroadcastReceiver {
		/// <summary>
		/// A peer table keyed by the receiver's Java class, used by the constructor and both
		/// Threshold overrides.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/selvabex/push/sdk/OpenClientPushMessageReceiver", typeof (OpenClientPushMessageReceiver));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected OpenClientPushMessageReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.selvabex.push.sdk']/class[@name='OpenClientPushMessageReceiver']/constructor[@name='OpenClientPushMessageReceiver' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe OpenClientPushMessageReceiver () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";

			// A handle is already set when the object is being created from the Java side;
			// returning here avoids making a second Java instance.
			if (Handle != IntPtr.Zero)
				return;

			// Uses GetType() and not the bound type, so a C# subclass gets a Java object of its
			// own registered class.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			// The wrapper takes ownership of the new local reference before the constructor is run
			// on it.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/class[@name='OpenClientPushMessageReceiver']/method[@name='onReceive' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.content.Intent']]"
		[Register ("onReceive", "(Landroid/content/Context;Landroid/content/Intent;)V", "")]
		public override void OnReceive (global::Android.Content.Context context, global::Android.Content.Intent intent)
		{
		}
	}
}
