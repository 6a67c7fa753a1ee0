using System;
using Android.Runtime;

namespace Com.Bratelix.Network
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.bratelix.network']/interface[@name='HostFilter']"
	[Register ("com/bratelix/network/HostFilter", "", "Com.Bratelix.Network.IHostFilterInvoker")]
	public partial interface IHostFilter : IJavaObject, IDisposable {
	}
}
