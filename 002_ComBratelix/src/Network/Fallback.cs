/*
 * Names a Java network class for C#, with no members, so the runtime can wrap existing Java
 * objects of it.
 */
using System;
using Android.Runtime;

namespace Com.Bratelix.Network
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.bratelix.network']/class[@name='Fallback']"
	[global::Android.Runtime.Register ("com/bratelix/network/Fallback", DoNotGenerateAcw=true)]
	public partial class Fallback : global::Java.Lang.Object {

		protected Fallback (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
