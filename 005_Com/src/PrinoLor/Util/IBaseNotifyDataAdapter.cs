/*
 * Managed view of a Java interface that supplies notification data. It has two int getters, a mode
 * chosen per InsideNotificationItem, and an Init that takes a Context. Each member's Register
 * attribute gives the Java name and signature, and names the handler in
 * IBaseNotifyDataAdapterInvoker that routes calls between Java and managed code.
 */
using Android.Runtime;

namespace Com.PrinoLor.Util
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyDataAdapter']"
	[global::Android.Runtime.Register ("com/selvabex/push/util/BaseNotifyDataAdapter", "", "Com.PrinoLor.Util.IBaseNotifyDataAdapterInvoker")]
	public interface IBaseNotifyDataAdapter : IJavaObject {

		/// <summary>
		/// Read-only on both sides: it maps only to getDefaultNotifyIcon with signature ()I, and
		/// there is no setter.
		/// </summary>
		int DefaultNotifyIcon {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='getDefaultNotifyIcon' and count(parameter)=0]"
			[Register ("getDefaultNotifyIcon", "()I", "GetGetDefaultNotifyIconHandler:Com.PrinoLor.Util.IBaseNotifyDataAdapterInvoker, PrinoLor")]
			get;
		}

		/// <summary>
		/// Maps to getDefaultSmallIconId ()I. Like DefaultNotifyIcon, the value is a plain int that
		/// is passed through unchanged.
		/// </summary>
		int DefaultSmallIconId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='getDefaultSmallIconId' and count(parameter)=0]"
			[Register ("getDefaultSmallIconId", "()I", "GetGetDefaultSmallIconIdHandler:Com.PrinoLor.Util.IBaseNotifyDataAdapterInvoker, PrinoLor")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='getNotifyMode' and count(parameter)=1 and parameter[1][@type='com.selvabex.push.model.InsideNotificationItem']]"
		[Register ("getNotifyMode", "(Lcom/selvabex/push/model/InsideNotificationItem;)I", "GetGetNotifyMode_Lcom_prinolor_model_InsideNotificationItem_Handler:Com.PrinoLor.Util.IBaseNotifyDataAdapterInvoker, PrinoLor")]
		int GetNotifyMode (global::Com.PrinoLor.Model.InsideNotificationItem p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='init' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("init", "(Landroid/content/Context;)V", "GetInit_Landroid_content_Context_Handler:Com.PrinoLor.Util.IBaseNotifyDataAdapterInvoker, PrinoLor")]
		void Init (global::Android.Content.Context p0);

	}
}
