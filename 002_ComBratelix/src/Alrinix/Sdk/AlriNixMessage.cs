/*
 * Binds a Java message class by name only: no methods are exposed, and instances come solely from
 * handles that the runtime wraps.
 */
using System;
using Android.Runtime;

namespace Com.Bratelix.Alrinix.Sdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.bratelix.alrinix.sdk']/class[@name='AlriNixMessage']"
	[global::Android.Runtime.Register ("com/bratelix/alrinix/sdk/AlriNixMessage", DoNotGenerateAcw=true)]
	public partial class AlriNixMessage : global::Java.Lang.Object {

		protected AlriNixMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
