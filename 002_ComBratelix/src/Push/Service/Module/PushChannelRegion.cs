/*
 * Gives C# a member-less type for a Java push-region class; existing Java instances are wrapped
 * through the protected handle constructor.
 */
using System;
using Android.Runtime;

namespace Com.Bratelix.Push.Service.Module
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.bratelix.push.service.module']/class[@name='PushChannelRegion']"
	[global::Android.Runtime.Register ("com/bratelix/push/service/module/PushChannelRegion", DoNotGenerateAcw=true)]
	public partial class PushChannelRegion : global::Java.Lang.Object {

		protected PushChannelRegion (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
