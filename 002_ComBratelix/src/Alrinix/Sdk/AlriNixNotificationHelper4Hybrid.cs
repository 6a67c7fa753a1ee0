/*
 * Calls three static Java notification methods from C#. Two overloads clear the app's shown
 * notifications by package name, and one of them also takes an id. A third posts a notification
 * built from a title, description, package name, icon and message. Each method resolves the Java
 * class through class_ref and caches its JNI method ID on first use. It then copies the strings
 * into JNI local references, packs every argument into a stack JValue array and makes the static
 * call. A finally block frees the string references and keeps the passed wrappers alive, even when
 * the Java call throws.
 */
using System;
using Android.Content;
using Android.Graphics;
using Com.Bratelix.Alrinix.Sdk;
using Java.IO;
using Java.Lang;
using Android.Runtime;

namespace Com.Bratelix.Alrinix.Sdk
{
	//
	// Summary:
	//     和hybrid结合的工具类，提供显示通知栏功能，hybrid中插件推送使用
	[global::Android.Runtime.Register("com/bratelix/alrinix/sdk/AlriNixNotificationHelper4Hybrid", DoNotGenerateAcw = true)]
	public class AlriNixNotificationHelper4Hybrid : Java.Lang.Object
	{
		/// <summary>
		/// Holds the JNI class reference once class_ref's first FindClass call has filled it in, so
		/// later reads skip the lookup.
		/// </summary>
		internal static nint java_class_handle;

		/// <summary>
		/// Method ID of the Java no-argument constructor. The public constructor looks it up only
		/// when it builds this exact type.
		/// </summary>
		private static IntPtr id_ctor;

		/// <summary>
		/// The runtime compares an instance's type against ThresholdType to tell direct instances
		/// of this binding from managed subclasses.
		/// </summary>
		protected override nint ThresholdClass => AlriNixNotificationHelper4Hybrid.class_ref;

		protected override global::System.Type ThresholdType => typeof(AlriNixNotificationHelper4Hybrid);

		internal static IntPtr class_ref
		{
			get
			{
				return JNIEnv.FindClass("com/bratelix/alrinix/sdk/AlriNixNotificationHelper4Hybrid", ref java_class_handle);
			}
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether this wrapper takes over
		/// the given reference or only borrows it.
		/// </summary>
		protected AlriNixNotificationHelper4Hybrid(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
		}

		[global::Android.Runtime.Register(".ctor", "()V", "")]
		public AlriNixNotificationHelper4Hybrid() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means the Java object already exists and the managed peer is being
			// attached to it, so creating another would duplicate it.
			if (base.Handle != IntPtr.Zero)
			{
				return;
			}

			// A managed subclass must have its own Java type instantiated, resolved from
			// GetType(), rather than this class, so Java can reach its overrides.
			if (GetType() != typeof(AlriNixNotificationHelper4Hybrid))
			{
				// TransferLocalRef lets SetHandle take over the local reference from
				// StartCreateInstance; FinishCreateInstance then runs the Java constructor.
				SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(GetType(), "()V"), JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance(base.Handle, "()V");
				return;
			}

			// Resolved on the first direct construction and reused for every later instance.
			if (id_ctor == IntPtr.Zero)
			{
				id_ctor = JNIEnv.GetMethodID(class_ref, "<init>", "()V");
			}
			SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance(base.Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// One cached method ID per Java overload, zero until first looked up; the names carry the
		/// JNI signature so the two clearNotification overloads stay distinct.
		/// </summary>
		private static IntPtr id_clearNotification_Landroid_content_Context_Ljava_lang_String_;

		private static IntPtr id_clearNotification_Landroid_content_Context_Ljava_lang_String_I;

		private static IntPtr id_notifyPushMessage_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Landroid_graphics_Bitmap_Lcom_bratelix_alrinix_sdk_AlriNixMessage_;

		//
		// Summary:
		//     the key of the notification category
		[Android.Runtime.Register("KEY_PKGNAME")]
		public const string KeyPkgname = "miui.category";
		//
		// Summary:
		//     the key of the notification substName
		[Android.Runtime.Register("KEY_TITLE")]
		public const string KeyTitle = "miui.substName";

		//
		// Summary:
		//     根据app包名，title清除通知栏中此应用正在显示的通知，只能清除应用自己的通知，无法清除其他应用或者xmsf的通知
		//
		// Parameters:
		//   context:
		//     context
		//
		//   notifyPkg:
		//     notyfyPkg 模拟通知的包名
		[Register("clearNotification", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static unsafe void ClearNotification(Context context, string notifyPkg)
		{
			// The first call fetches the static method ID by name and signature, and the signature
			// must match the Java method exactly for the lookup to succeed.
			if (id_clearNotification_Landroid_content_Context_Ljava_lang_String_ == (IntPtr)0)
			{
				id_clearNotification_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "clearNotification", "(Landroid/content/Context;Ljava/lang/String;)V");
			}
			// Copies the C# string into a new Java string held as a JNI local reference, which
			// must be released below.
			IntPtr intPtr = JNIEnv.NewString(notifyPkg);
			try
			{
				// Slot order follows the signature: the Context handle first, then the package
				// string.
				JValue* ptr = stackalloc JValue[2];
				ptr[0] = new JValue(context);
				ptr[1] = new JValue(intPtr);
				JNIEnv.CallStaticVoidMethod(class_ref, id_clearNotification_Landroid_content_Context_Ljava_lang_String_, ptr);
			}
			finally
			{
				// Deleting the local reference keeps the JNI local table from growing on repeated
				// calls; KeepAlive stops context from being collected, and its Java handle
				// released, before the call returns.
				JNIEnv.DeleteLocalRef(intPtr);
				GC.KeepAlive(context);
			}
		}

		//
		// Summary:
		//     根据app包名，title清除通知栏中此应用正在显示的通知，
		//     只能清除应用自己的通知，无法清除其他应用或者xmsf的通知
		//
		// Parameters:
		//   context:
		//     context
		//
		//   notifyPkg:
		//     notyfyPkg 模拟通知的包名
		//
		//   notifyId:
		//     notifyId 模拟通知的id仅用于clear
		[Register("clearNotification", "(Landroid/content/Context;Ljava/lang/String;I)V", "")]
		public static unsafe void ClearNotification(Context context, string notifyPkg, int notifyId)
		{
			if (id_clearNotification_Landroid_content_Context_Ljava_lang_String_I == (IntPtr)0)
			{
				id_clearNotification_Landroid_content_Context_Ljava_lang_String_I = JNIEnv.GetStaticMethodID(class_ref, "clearNotification", "(Landroid/content/Context;Ljava/lang/String;I)V");
			}
			IntPtr intPtr = JNIEnv.NewString(notifyPkg);
			try
			{
				JValue* ptr = stackalloc JValue[3];
				ptr[0] = new JValue(context);
				ptr[1] = new JValue(intPtr);
				ptr[2] = new JValue(notifyId);
				JNIEnv.CallStaticVoidMethod(class_ref, id_clearNotification_Landroid_content_Context_Ljava_lang_String_I, ptr);
			}
			finally
			{
				JNIEnv.DeleteLocalRef(intPtr);
				GC.KeepAlive(context);
			}
		}

		//
		// Summary:
		//     显示通知栏推送，模拟系统通知
		//
		// Parameters:
		//   context:
		//     context
		//
		//   title:
		//     标题
		//
		//   description:
		//     描述
		//
		//   pkgName:
		//     包名
		//
		//   iconBitmap:
		//     用于显示的icon图标，若为空则使用默认图标进行模拟
		//
		//   message:
		//     实际服务端推送的message
		[Register("notifyPushMessage", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Landroid/graphics/Bitmap;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V", "")]
		public static unsafe void NotifyPushMessage(Context context, string title, string description, string pkgName, Bitmap iconBitmap, AlriNixMessage message)
		{
			if (id_notifyPushMessage_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Landroid_graphics_Bitmap_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ == (IntPtr)0)
			{
				id_notifyPushMessage_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Landroid_graphics_Bitmap_Lcom_bratelix_alrinix_sdk_AlriNixMessage_ = JNIEnv.GetStaticMethodID(class_ref, "notifyPushMessage", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Landroid/graphics/Bitmap;Lcom/bratelix/alrinix/sdk/AlriNixMessage;)V");
			}
			// Three strings become three local references, and each one is deleted in the finally
			// block.
			IntPtr intPtr = JNIEnv.NewString(title);
			IntPtr intPtr2 = JNIEnv.NewString(description);
			IntPtr intPtr3 = JNIEnv.NewString(pkgName);
			try
			{
				JValue* ptr = stackalloc JValue[6];
				ptr[0] = new JValue(context);
				ptr[1] = new JValue(intPtr);
				ptr[2] = new JValue(intPtr2);
				ptr[3] = new JValue(intPtr3);
				// The bitmap and message go in as their existing Java handles, so they need no
				// conversion or deletion, only KeepAlive until the call ends.
				ptr[4] = new JValue(iconBitmap);
				ptr[5] = new JValue(message);
				JNIEnv.CallStaticVoidMethod(class_ref, id_notifyPushMessage_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Landroid_graphics_Bitmap_Lcom_bratelix_alrinix_sdk_AlriNixMessage_, ptr);
			}
			finally
			{
				JNIEnv.DeleteLocalRef(intPtr);
				JNIEnv.DeleteLocalRef(intPtr2);
				JNIEnv.DeleteLocalRef(intPtr3);
				GC.KeepAlive(context);
				GC.KeepAlive(iconBitmap);
				GC.KeepAlive(message);
			}
		}
	}
}
