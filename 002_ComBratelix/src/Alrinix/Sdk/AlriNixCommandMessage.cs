/*
 * Gives C# a type for a Java message class that has no bound members; the runtime wraps instances
 * only through the protected handle constructor.
 */
using System;
using Android.Runtime;

namespace Com.Bratelix.Alrinix.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixCommandMessage']"
	[global::Android.Runtime.Register ("com/bratelix/alrinix/sdk/AlriNixCommandMessage", DoNotGenerateAcw=true)]
	public partial class AlriNixCommandMessage : global::Java.Lang.Object {

		protected AlriNixCommandMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
