using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.PrinoLor.Sdk
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']"
	[global::Android.Runtime.Register ("com/selvabex/push/sdk/PushMessageCallback", "", "Com.PrinoLor.Sdk.IPushMessageCallbackInvoker")]
	public interface IPushMessageCallback : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='isAllowNet' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("isAllowNet", "(Landroid/content/Context;)Z", "GetIsAllowNet_Landroid_content_Context_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		bool IsAllowNet (global::Android.Content.Context p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onBind' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register ("onBind", "(Landroid/content/Context;ILjava/lang/String;)V", "GetOnBind_Landroid_content_Context_ILjava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnBind (global::Android.Content.Context p0, int p1, string p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onDelAlias' and count(parameter)=5 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[4][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[5][@type='java.lang.String']]"
		[Register ("onDelAlias", "(Landroid/content/Context;ILjava/util/List;Ljava/util/List;Ljava/lang/String;)V", "GetOnDelAlias_Landroid_content_Context_ILjava_util_List_Ljava_util_List_Ljava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnDelAlias (global::Android.Content.Context p0, int p1, IList<string> p2, IList<string> p3, string p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onDelTags' and count(parameter)=5 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[4][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[5][@type='java.lang.String']]"
		[Register ("onDelTags", "(Landroid/content/Context;ILjava/util/List;Ljava/util/List;Ljava/lang/String;)V", "GetOnDelTags_Landroid_content_Context_ILjava_util_List_Ljava_util_List_Ljava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnDelTags (global::Android.Content.Context p0, int p1, IList<string> p2, IList<string> p3, string p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onListTags' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[4][@type='java.lang.String']]"
		[Register ("onListTags", "(Landroid/content/Context;ILjava/util/List;Ljava/lang/String;)V", "GetOnListTags_Landroid_content_Context_ILjava_util_List_Ljava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnListTags (global::Android.Content.Context p0, int p1, IList<string> p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onLog' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int'] and parameter[4][@type='boolean']]"
		[Register ("onLog", "(Landroid/content/Context;Ljava/lang/String;IZ)V", "GetOnLog_Landroid_content_Context_Ljava_lang_String_IZHandler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnLog (global::Android.Content.Context p0, string p1, int p2, bool p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onNotificationMessageArrived' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.selvabex.push.model.UPSNotificationMessage']]"
		[Register ("onNotificationMessageArrived", "(Landroid/content/Context;Lcom/selvabex/push/model/UPSNotificationMessage;)Z", "GetOnNotificationMessageArrived_Landroid_content_Context_Lcom_prinolor_model_UPSNotificationMessage_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		bool OnNotificationMessageArrived (global::Android.Content.Context p0, global::Com.PrinoLor.Model.UPSNotificationMessage p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onNotificationMessageClicked' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.selvabex.push.model.UPSNotificationMessage']]"
		[Register ("onNotificationMessageClicked", "(Landroid/content/Context;Lcom/selvabex/push/model/UPSNotificationMessage;)V", "GetOnNotificationMessageClicked_Landroid_content_Context_Lcom_prinolor_model_UPSNotificationMessage_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnNotificationMessageClicked (global::Android.Content.Context p0, global::Com.PrinoLor.Model.UPSNotificationMessage p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onPublish' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register ("onPublish", "(Landroid/content/Context;ILjava/lang/String;)V", "GetOnPublish_Landroid_content_Context_ILjava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnPublish (global::Android.Content.Context p0, int p1, string p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onReceiveRegId' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[Register ("onReceiveRegId", "(Landroid/content/Context;Ljava/lang/String;)V", "GetOnReceiveRegId_Landroid_content_Context_Ljava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnReceiveRegId (global::Android.Content.Context p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onSetAlias' and count(parameter)=5 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[4][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[5][@type='java.lang.String']]"
		[Register ("onSetAlias", "(Landroid/content/Context;ILjava/util/List;Ljava/util/List;Ljava/lang/String;)V", "GetOnSetAlias_Landroid_content_Context_ILjava_util_List_Ljava_util_List_Ljava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnSetAlias (global::Android.Content.Context p0, int p1, IList<string> p2, IList<string> p3, string p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onSetTags' and count(parameter)=5 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[4][@type='java.util.List&lt;java.lang.String&gt;'] and parameter[5][@type='java.lang.String']]"
		[Register ("onSetTags", "(Landroid/content/Context;ILjava/util/List;Ljava/util/List;Ljava/lang/String;)V", "GetOnSetTags_Landroid_content_Context_ILjava_util_List_Ljava_util_List_Ljava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnSetTags (global::Android.Content.Context p0, int p1, IList<string> p2, IList<string> p3, string p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onTransmissionMessage' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.selvabex.push.model.UnvarnishedMessage']]"
		[Register ("onTransmissionMessage", "(Landroid/content/Context;Lcom/selvabex/push/model/UnvarnishedMessage;)V", "GetOnTransmissionMessage_Landroid_content_Context_Lcom_prinolor_model_UnvarnishedMessage_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnTransmissionMessage (global::Android.Content.Context p0, global::Com.PrinoLor.Model.UnvarnishedMessage p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selvabex.push.sdk']/interface[@name='PushMessageCallback']/method[@name='onUnBind' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register ("onUnBind", "(Landroid/content/Context;ILjava/lang/String;)V", "GetOnUnBind_Landroid_content_Context_ILjava_lang_String_Handler:Com.PrinoLor.Sdk.IPushMessageCallbackInvoker, PrinoLor")]
		void OnUnBind (global::Android.Content.Context p0, int p1, string p2);

	}
}
