/*
 * Wraps a Java push configuration object with three virtual read-write properties: GeoEnable and
 * OpenHmsPush are booleans and Region is a PushChannelRegion. Reads and writes from C# reach the
 * Java getters and setters through cached method IDs. When the instance is a managed subclass,
 * they use a nonvirtual call instead. In the other direction, each accessor's Register attribute
 * names a connector method that lazily builds a delegate. Java calls arrive through the n_
 * callbacks, which find the managed peer for the Java this reference and invoke the C# property,
 * so overrides in C# subclasses are seen by Java.
 */
using System;
using Android.Runtime;
using Com.Bratelix.Push.Service.Module;

namespace Com.Bratelix.Alrinix.Sdk
{
	[global::Android.Runtime.Register("com/bratelix/alrinix/sdk/PushConfiguration", DoNotGenerateAcw = true)]
	public class PushConfiguration : Java.Lang.Object
	{
		/// <summary>
		/// Class reference that FindClass stores in class_ref after its first lookup.
		/// </summary>
		internal static nint java_class_handle;

		private static IntPtr id_ctor;

		/// <summary>
		/// Names the bound Java class; accessors compare GetType() against ThresholdType to choose
		/// between virtual and nonvirtual calls.
		/// </summary>
		protected override nint ThresholdClass => PushConfiguration.class_ref;

		protected override global::System.Type ThresholdType => typeof(PushConfiguration);

		internal static IntPtr class_ref
		{
			get
			{
				return JNIEnv.FindClass("com/bratelix/alrinix/sdk/PushConfiguration", ref java_class_handle);
			}
		}

		/// <summary>
		/// Attaches a wrapper to an existing Java object; transfer says whether the wrapper takes
		/// ownership of javaReference.
		/// </summary>
		protected PushConfiguration(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
		}

		[global::Android.Runtime.Register(".ctor", "()V", "")]
		public PushConfiguration() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object was created first and this peer
			// is being bound to it.
			if (base.Handle != IntPtr.Zero)
			{
				return;
			}

			// A managed subclass needs its own Java type instantiated so that Java calls on it
			// reach the C# overrides through the callbacks below.
			if (base.GetType() != typeof(PushConfiguration))
			{
				SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(base.GetType(), "()V"), JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance(base.Handle, "()V");
				return;
			}

			if (id_ctor == IntPtr.Zero)
			{
				id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
			}
			SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
			global::Android.Runtime.JNIEnv.FinishCreateInstance(base.Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Delegates built on first request and kept in static fields, so the same marshaling
		/// delegate is reused and stays reachable while Java may call it.
		/// </summary>
		private static Delegate cb_getGeoEnable;

		private static Delegate cb_setGeoEnable_Z;

		/// <summary>
		/// Method IDs for the Java getter and setter, cached from class_ref on first use.
		/// </summary>
		private static IntPtr id_getGeoEnable;

		private static IntPtr id_setGeoEnable_Z;

		/// <summary>
		/// Connector named in the getter's Register attribute; the runtime calls it to get the
		/// delegate used when Java invokes getGeoEnable on a managed subclass instance.
		/// </summary>
		private static Delegate GetGetGeoEnableHandler()
		{
			if (cb_getGeoEnable == null)
			{
				cb_getGeoEnable = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, bool>(n_GetGeoEnable));
			}

			return cb_getGeoEnable;
		}

		/// <summary>
		/// Looks up the managed peer for the Java this reference without taking ownership, then
		/// reads its GeoEnable, which may be overridden.
		/// </summary>
		private static bool n_GetGeoEnable(IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<PushConfiguration>(jnienv, native__this, JniHandleOwnership.DoNotTransfer).GeoEnable;
		}

		private static Delegate GetSetGeoEnable_ZHandler()
		{
			if (cb_setGeoEnable_Z == null)
			{
				cb_setGeoEnable_Z = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, bool>(n_SetGeoEnable_Z));
			}

			return cb_setGeoEnable_Z;
		}

		private static void n_SetGeoEnable_Z(IntPtr jnienv, IntPtr native__this, bool p0)
		{
			// Same peer lookup as the getter callback, then assigns through the managed property
			// so a C# override of the setter runs.
			global::Java.Lang.Object.GetObject<PushConfiguration>(jnienv, native__this, JniHandleOwnership.DoNotTransfer).GeoEnable = p0;
		}

		//
		// Summary:
		//     是否允许进行GEO定位
		public virtual unsafe bool GeoEnable
		{
			[global::Android.Runtime.Register("getGeoEnable", "()Z", "GetGetGeoEnableHandler")]
			get
			{
				if (id_getGeoEnable == IntPtr.Zero)
				{
					id_getGeoEnable = JNIEnv.GetMethodID(class_ref, "getGeoEnable", "()Z");
				}
				// An instance of exactly this type needs only a virtual call. A subclass gets a
				// nonvirtual call that pins the Java base implementation, because a virtual call
				// would loop back into the subclass callback when a C# override calls
				// base.GeoEnable.
				if (GetType() == ThresholdType)
				{
					return JNIEnv.CallBooleanMethod(base.Handle, id_getGeoEnable);
				}
				else
				{
					// On this path the method ID is looked up on ThresholdClass at every call
					// rather than taken from id_getGeoEnable.
					return JNIEnv.CallNonvirtualBooleanMethod(base.Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getGeoEnable", "()Z"));
				}
			}
			[global::Android.Runtime.Register("setGeoEnable", "(Z)V", "GetSetGeoEnable_ZHandler")]
			set
			{
				if (id_setGeoEnable_Z == IntPtr.Zero)
				{
					id_setGeoEnable_Z = JNIEnv.GetMethodID(class_ref, "setGeoEnable", "(Z)V");
				}
				// A single JValue slot holds the boolean, matching the one Z parameter in (Z)V.
				JValue* ptr = stackalloc JValue[1];
				ptr[0] = new JValue(value);
				if (GetType() == ThresholdType)
				{
					JNIEnv.CallVoidMethod(base.Handle, id_setGeoEnable_Z, ptr);
				}
				else
				{
					JNIEnv.CallNonvirtualVoidMethod(base.Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "setGeoEnable", "(Z)V"), ptr);
				}
			}
		}

		/// <summary>
		/// Same delegate and method-ID caching as for GeoEnable, applied to the getOpenHmsPush and
		/// setOpenHmsPush pair.
		/// </summary>
		private static Delegate cb_getOpenHmsPush;

		private static Delegate cb_setOpenHmsPush_Z;

		private static IntPtr id_getOpenHmsPush;

		private static IntPtr id_setOpenHmsPush_Z;

		private static Delegate GetGetOpenHmsPushHandler()
		{
			if (cb_getOpenHmsPush == null)
			{
				cb_getOpenHmsPush = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, bool>(n_GetOpenHmsPush));
			}

			return cb_getOpenHmsPush;
		}

		/// <summary>
		/// Reads the managed OpenHmsPush of the peer behind native__this, so a C# override answers
		/// Java's call.
		/// </summary>
		private static bool n_GetOpenHmsPush(IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<PushConfiguration>(jnienv, native__this, JniHandleOwnership.DoNotTransfer).OpenHmsPush;
		}

		private static Delegate GetSetOpenHmsPush_ZHandler()
		{
			if (cb_setOpenHmsPush_Z == null)
			{
				cb_setOpenHmsPush_Z = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, bool>(n_SetOpenHmsPush_Z));
			}

			return cb_setOpenHmsPush_Z;
		}

		private static void n_SetOpenHmsPush_Z(IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Java.Lang.Object.GetObject<PushConfiguration>(jnienv, native__this, JniHandleOwnership.DoNotTransfer).OpenHmsPush = p0;
		}

		//
		// Summary:
		//     是否允许使用 HMS 推送
		public virtual unsafe bool OpenHmsPush
		{
			[global::Android.Runtime.Register("getOpenHmsPush", "()Z", "GetGetOpenHmsPushHandler")]
			get
			{
				if (id_getOpenHmsPush == IntPtr.Zero)
				{
					id_getOpenHmsPush = JNIEnv.GetMethodID(class_ref, "getOpenHmsPush", "()Z");
				}
				// Exact type gets a virtual call; a subclass gets a nonvirtual call to the Java
				// base, so a C# override that calls base does not re-enter itself.
				if (GetType() == ThresholdType)
				{
					return JNIEnv.CallBooleanMethod(base.Handle, id_getOpenHmsPush);
				}
				else
				{
					return JNIEnv.CallNonvirtualBooleanMethod(base.Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getOpenHmsPush", "()Z"));
				}
			}
			[global::Android.Runtime.Register("setOpenHmsPush", "(Z)V", "GetSetOpenHmsPush_ZHandler")]
			set
			{
				if (id_setOpenHmsPush_Z == IntPtr.Zero)
				{
					id_setOpenHmsPush_Z = JNIEnv.GetMethodID(class_ref, "setOpenHmsPush", "(Z)V");
				}
				JValue* ptr = stackalloc JValue[1];
				ptr[0] = new JValue(value);
				// Same split as the getter: a subclass writes through the Java base setter to
				// avoid calling back into its own override.
				if (GetType() == ThresholdType)
				{
					JNIEnv.CallVoidMethod(base.Handle, id_setOpenHmsPush_Z, ptr);
				}
				else
				{
					JNIEnv.CallNonvirtualVoidMethod(base.Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "setOpenHmsPush", "(Z)V"), ptr);
				}
			}
		}

		/// <summary>
		/// Cache fields for the Region accessors; the getter delegate returns IntPtr because the
		/// value crosses back to Java as an object reference.
		/// </summary>
		private static Delegate cb_getRegion;

		private static Delegate cb_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_;

		private static IntPtr id_getRegion;

		private static IntPtr id_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_;

		private static Delegate GetGetRegionHandler()
		{
			if (cb_getRegion == null)
			{
				cb_getRegion = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetRegion));
			}

			return cb_getRegion;
		}

		/// <summary>
		/// ToLocalJniHandle gives Java a new local reference to the managed Region's Java object,
		/// which becomes the native method's return value.
		/// </summary>
		private static IntPtr n_GetRegion(IntPtr jnienv, IntPtr native__this)
		{
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle(global::Java.Lang.Object.GetObject<PushConfiguration>(jnienv, native__this, JniHandleOwnership.DoNotTransfer).Region);
		}

		private static Delegate GetSetRegion_Lcom_bratelix_push_service_module_PushChannelRegion_Handler()
		{
			if (cb_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_ == null)
			{
				cb_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_ = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_SetRegion_Lcom_bratelix_push_service_module_PushChannelRegion_));
			}

			return cb_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_;
		}

		private static void n_SetRegion_Lcom_bratelix_push_service_module_PushChannelRegion_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// The incoming region reference belongs to the Java caller, so it is wrapped with
			// DoNotTransfer and not released here.
			global::Java.Lang.Object.GetObject<PushConfiguration>(jnienv, native__this, JniHandleOwnership.DoNotTransfer).Region = global::Java.Lang.Object.GetObject<PushChannelRegion>(native_p0, JniHandleOwnership.DoNotTransfer);
		}

		//
		// Summary:
		//     节点区域
		public virtual unsafe PushChannelRegion Region
		{
			[global::Android.Runtime.Register("getRegion", "()Lcom/bratelix/push/service/module/PushChannelRegion;", "GetGetRegionHandler")]
			get
			{
				if (id_getRegion == IntPtr.Zero)
				{
					id_getRegion = JNIEnv.GetMethodID(class_ref, "getRegion", "()Lcom/bratelix/push/service/module/PushChannelRegion;");
				}
				if (GetType() == ThresholdType)
				{
					// The wrapper takes over the local reference returned by the Java getter
					// through TransferLocalRef, so no explicit DeleteLocalRef is needed.
					return global::Java.Lang.Object.GetObject<PushChannelRegion>(JNIEnv.CallObjectMethod(base.Handle, id_getRegion), JniHandleOwnership.TransferLocalRef);
				}
				else
				{
					return global::Java.Lang.Object.GetObject<PushChannelRegion>(JNIEnv.CallNonvirtualObjectMethod(base.Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getRegion", "()Lcom/bratelix/push/service/module/PushChannelRegion;")), JniHandleOwnership.TransferLocalRef);
				}
			}
			[global::Android.Runtime.Register("setRegion", "(Lcom/bratelix/push/service/module/PushChannelRegion;)V", "GetSetRegion_Lcom_bratelix_push_service_module_PushChannelRegion_Handler")]
			set
			{
				if (id_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_ == IntPtr.Zero)
				{
					id_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_ = JNIEnv.GetMethodID(class_ref, "setRegion", "(Lcom/bratelix/push/service/module/PushChannelRegion;)V");
				}
				JValue* ptr = stackalloc JValue[1];
				// JValue carries the wrapper's existing Java handle, so no new reference is
				// created or freed here.
				ptr[0] = new JValue(value);
				if (GetType() == ThresholdType)
				{
					JNIEnv.CallVoidMethod(base.Handle, id_setRegion_Lcom_bratelix_push_service_module_PushChannelRegion_, ptr);
				}
				else
				{
					JNIEnv.CallNonvirtualVoidMethod(base.Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "setRegion", "(Lcom/bratelix/push/service/module/PushChannelRegion;)V"), ptr);
				}
				// Keeps the region wrapper, and so its Java handle, from being collected before
				// the Java setter has returned.
				GC.KeepAlive(value);
			}
		}
	}
}
