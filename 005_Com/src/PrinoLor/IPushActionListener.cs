using Android.Runtime;

namespace Com.PrinoLor
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvabex.push']/interface[@name='IPushActionListener']"
	[global::Android.Runtime.Register ("com/selvabex/push/IPushActionListener", "", "Com.PrinoLor.IPushActionListenerInvoker")]
	public interface IPushActionListener : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push']/interface[@name='IPushActionListener']/method[@name='onStateChanged' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onStateChanged", "(I)V", "GetOnStateChanged_IHandler:Com.PrinoLor.IPushActionListenerInvoker, PrinoLor")]
		void OnStateChanged (int p0);

	}
}
