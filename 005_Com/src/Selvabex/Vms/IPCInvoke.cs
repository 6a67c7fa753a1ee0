using Android.OS;
using Android.Runtime;

namespace Com.Selvabex.Vms {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvabex.vms']/interface[@name='IPCInvoke']"
	[Register ("com/selvabex/vms/IPCInvoke", "", "Com.Selvabex.Vms.IPCInvokeInvoker")]
	public interface IPCInvoke : IInterface {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.vms']/interface[@name='IPCInvoke']/method[@name='asyncCall' and count(parameter)=2 and parameter[1][@type='android.os.Bundle'] and parameter[2][@type='com.selvabex.vms.IPCCallback']]"
		[Register ("asyncCall", "(Landroid/os/Bundle;Lcom/selvabex/vms/IPCCallback;)Landroid/os/Bundle;", "GetAsyncCall_Landroid_os_Bundle_Lcom_selvabex_vms_IPCCallback_Handler:Com.Selvabex.Vms.IPCInvokeInvoker, PrinoLor")]
		Bundle AsyncCall (global::Android.OS.Bundle p0, global::Com.Selvabex.Vms.IPCCallback p1);
	}
}
