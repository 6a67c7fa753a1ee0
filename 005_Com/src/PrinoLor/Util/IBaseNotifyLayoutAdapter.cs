using Android.Runtime;

namespace Com.PrinoLor.Util
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyLayoutAdapter']"
	[global::Android.Runtime.Register ("com/selvabex/push/util/BaseNotifyLayoutAdapter", "", "Com.PrinoLor.Util.IBaseNotifyLayoutAdapterInvoker")]
	public interface IBaseNotifyLayoutAdapter : IJavaObject {

		/// <summary>
		/// A layout resource ID used to build the notification view; it must exist in the app's
		/// resources or inflating it fails.
		/// </summary>
		int NotificationLayout {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='getNotificationLayout' and count(parameter)=0]"
			[Register ("getNotificationLayout", "()I", "GetGetNotificationLayoutHandler:Com.PrinoLor.Util.IBaseNotifyLayoutAdapterInvoker, PrinoLor")]
			get;
		}

		int SuitIconId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='getSuitIconId' and count(parameter)=0]"
			[Register ("getSuitIconId", "()I", "GetGetSuitIconIdHandler:Com.PrinoLor.Util.IBaseNotifyLayoutAdapterInvoker, PrinoLor")]
			get;
		}

		/// <summary>
		/// A color as an Android int, packed ARGB, for example 0xFF000000 for opaque black; the
		/// interface does not limit the range.
		/// </summary>
		int TitleColor {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='getTitleColor' and count(parameter)=0]"
			[Register ("getTitleColor", "()I", "GetGetTitleColorHandler:Com.PrinoLor.Util.IBaseNotifyLayoutAdapterInvoker, PrinoLor")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='init' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("init", "(Landroid/content/Context;)V", "GetInit_Landroid_content_Context_Handler:Com.PrinoLor.Util.IBaseNotifyLayoutAdapterInvoker, PrinoLor")]
		void Init (global::Android.Content.Context p0);

	}
}
