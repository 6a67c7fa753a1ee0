/*
 * Binds a Java pass-through message class by name only, so Java instances of it can appear in C#
 * as this type.
 */
using System;
using Android.Runtime;

namespace Com.PrinoLor.Model
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.selvabex.push.model']/class[@name='UnvarnishedMessage']"
	[global::Android.Runtime.Register ("com/selvabex/push/model/UnvarnishedMessage", DoNotGenerateAcw=true)]
	public partial class UnvarnishedMessage : global::Java.Lang.Object {

		protected UnvarnishedMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
