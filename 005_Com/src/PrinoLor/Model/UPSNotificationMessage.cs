/*
 * Gives C# a member-less type for a Java notification-message class, which the runtime wraps from
 * existing handles through the protected constructor.
 */
using System;
using Android.Runtime;

namespace Com.PrinoLor.Model
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvabex.push.model']/class[@name='UPSNotificationMessage']"
	[global::Android.Runtime.Register ("com/selvabex/push/model/UPSNotificationMessage", DoNotGenerateAcw=true)]
	public partial class UPSNotificationMessage : global::Java.Lang.Object {

		protected UPSNotificationMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
