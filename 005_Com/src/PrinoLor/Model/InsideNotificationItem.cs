/*
 * Wraps a Java notification-item class for C#, with no bound members; note that its registered
 * Java package differs from the C# namespace.
 */
using System;
using Android.Runtime;

namespace Com.PrinoLor.Model
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvabex.push.model']/class[@name='InsideNotificationItem']"
	[global::Android.Runtime.Register ("com/selvabex/push/model/InsideNotificationItem", DoNotGenerateAcw=true)]
	public partial class InsideNotificationItem : global::Java.Lang.Object {

		protected InsideNotificationItem (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
