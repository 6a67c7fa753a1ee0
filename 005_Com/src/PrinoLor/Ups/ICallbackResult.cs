using System;
using Android.Runtime;

namespace Com.PrinoLor.Ups
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvabex.push.ups']/interface[@name='ICallbackResult']"
	[global::Android.Runtime.Register ("com/selvabex/push/ups/ICallbackResult", "", "Com.PrinoLor.Ups.ICallbackResultInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"R"})]
	public interface ICallbackResult : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.ups']/interface[@name='ICallbackResult']/method[@name='onResult' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("onResult", "(Ljava/lang/Object;)V", "GetOnResult_Ljava_lang_Object_Handler:Com.PrinoLor.Ups.ICallbackResultInvoker, PrinoLor")]
		void OnResult (Java.Lang.Object p0);

	}
}
