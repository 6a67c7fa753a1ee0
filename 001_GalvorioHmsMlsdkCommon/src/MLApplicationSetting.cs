/*
 * Wraps a Java settings object and its Factory so .NET code can read and build its values through
 * JNI. Each wrapper class keeps one static JniPeerMembers object that resolves Java methods by a
 * "name.signature" string and invokes them against the peer's handle. Getters call the Java getter
 * and turn the returned local reference into a .NET string, list, dictionary or wrapper, which
 * takes over that reference. Factory setters turn .NET arguments into JNI handles, call the Java
 * setter and release temporary references in a finally block; most return a Factory so calls can
 * be chained before Create produces a setting. FromResource is the static alternative that builds
 * a setting from an Android Context.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Galvorio.Hms.Mlsdk.Common {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']"
	[global::Android.Runtime.Register ("com/galvorio/hms/mlsdk/common/MLApplicationSetting", DoNotGenerateAcw=true)]
	public sealed class MLApplicationSetting : global::Java.Lang.Object {
		/// <summary>
		/// Handle of the Java class behind this wrapper, taken from the shared _members lookup
		/// rather than stored separately.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Routes every instance call of the base Java.Lang.Object through this type's own
		/// _members, so method IDs are looked up on the correct Java class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType both come from _members, so the base class ties this
		/// peer to the registered Java class and to this managed type.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference; transfer decides whether this wrapper takes ownership
		/// of that reference or leaves it with the caller. It is internal and the class sealed, so
		/// only code in this assembly creates instances this way.
		/// </summary>
		internal MLApplicationSetting (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Built once per type from the JNI class name; every __id string below is resolved against
		/// this object, so a class name that does not match the Java class breaks each call on this
		/// type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/hms/mlsdk/common/MLApplicationSetting", typeof (MLApplicationSetting));

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getAcceptHa' and count(parameter)=0]"
		public unsafe global::Java.Lang.Boolean? AcceptHa {
			// The getter returns a Java Boolean object, not a bool, so three states reach the
			// caller: true, false, or null when the Java side returns no object.
			[Register ("getAcceptHa", "()Ljava/lang/Boolean;", "")]
			get {
				const string __id = "getAcceptHa.()Ljava/lang/Boolean;";
				// No arguments are passed (null), and the call is dispatched on this instance
				// through the "name.signature" key in __id.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// TransferLocalRef hands the returned local reference to the wrapper, so the
				// wrapper releases it and the caller does not.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Boolean> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getApiKey' and count(parameter)=0]"
		public unsafe string? ApiKey {
			[Register ("getApiKey", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getApiKey.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// GetString copies the Java string into a .NET string and, because of
				// TransferLocalRef, releases the local reference afterwards.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getAppId' and count(parameter)=0]"
		public unsafe string? AppId {
			[Register ("getAppId", "()Ljava/lang/String;", "")]
			get {
				// Same pattern as ApiKey; the __id text must match the Java method name and
				// signature exactly, because the method is looked up by that string.
				const string __id = "getAppId.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getAppMLKitGrsPolicy' and count(parameter)=0]"
		public unsafe string? AppMLKitGrsPolicy {
			[Register ("getAppMLKitGrsPolicy", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getAppMLKitGrsPolicy.()Ljava/lang/String;";
				// Read with the same string conversion as ApiKey.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getCertFingerprint' and count(parameter)=0]"
		public unsafe string? CertFingerprint {
			[Register ("getCertFingerprint", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getCertFingerprint.()Ljava/lang/String;";
				// Same string getter pattern; the value is read from Java on every access, not
				// cached on the .NET side.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getExtProperties' and count(parameter)=0]"
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object>? ExtProperties {
			[Register ("getExtProperties", "()Ljava/util/Map;", "")]
			get {
				const string __id = "getExtProperties.()Ljava/util/Map;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// FromJniHandle wraps the returned Java map as an IDictionary with string keys and
				// Java.Lang.Object values, taking ownership of the local reference.
				return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getHaConnectorUrls' and count(parameter)=0]"
		public unsafe global::System.Collections.Generic.IList<string> HaConnectorUrls {
			[Register ("getHaConnectorUrls", "()Ljava/util/List;", "")]
			get {
				const string __id = "getHaConnectorUrls.()Ljava/util/List;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// The Java list is wrapped as an IList<string> through JavaList, which takes over
				// the returned local reference.
				return global::Android.Runtime.JavaList<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getMLSdkVersion' and count(parameter)=0]"
		public unsafe string? MLSdkVersion {
			[Register ("getMLSdkVersion", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getMLSdkVersion.()Ljava/lang/String;";
				// Same string getter pattern as the properties above.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getMLServiceUrls' and count(parameter)=0]"
		public unsafe global::System.Collections.Generic.IList<string> MLServiceUrls {
			[Register ("getMLServiceUrls", "()Ljava/util/List;", "")]
			get {
				const string __id = "getMLServiceUrls.()Ljava/util/List;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// Same list wrapping as HaConnectorUrls, reading the Java getMLServiceUrls result.
				return global::Android.Runtime.JavaList<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getPackageName' and count(parameter)=0]"
		public unsafe string? PackageName {
			[Register ("getPackageName", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getPackageName.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// Same string getter pattern; each access crosses JNI again.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getProjectId' and count(parameter)=0]"
		public unsafe string? ProjectId {
			[Register ("getProjectId", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getProjectId.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// Same string getter pattern as ApiKey.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='getRegion' and count(parameter)=0]"
		public unsafe string? Region {
			[Register ("getRegion", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getRegion.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// Same string getter pattern; the Java getter's result is converted to a .NET
				// string or null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting']/method[@name='fromResource' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("fromResource", "(Landroid/content/Context;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting;", "")]
		public static unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting? FromResource (global::Android.Content.Context? context)
		{
			// Static method key: name followed by the full JNI signature, taking a Context and
			// returning the setting class.
			const string __id = "fromResource.(Landroid/content/Context;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting;";
			try {
				// One argument slot on the stack; it lives only for this call and needs no heap
				// allocation.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is passed as a zero handle, so the Java method receives null
				// instead of the call failing on the .NET side.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : context.Handle);
				// Invoked through StaticMethods, so no instance is needed; the result is wrapped
				// as an MLApplicationSetting with ownership of its local reference.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the context wrapper reachable until the Java call returns, so its handle
				// is not released by a collection while Java still uses it.
				GC.KeepAlive (context);
			}
		}

		// This class is MLApplicationSetting.class+$BundleKeyConstants
		[global::Android.Runtime.Register ("com/galvorio/hms/mlsdk/common/MLApplicationSetting$BundleKeyConstants", DoNotGenerateAcw=true)]
		public class BundleKeyConstants : global::Java.Lang.Object {
			/// <summary>
			/// BundleKeyConstants has its own class handle and _members, keyed by the Java
			/// nested-class name with the $ separator.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Same peer plumbing as the outer class, pointing at the nested Java class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Protected rather than internal, and the class is not sealed, so subclasses can also
			/// wrap existing Java references.
			/// </summary>
			protected BundleKeyConstants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			/// <summary>
			/// Separate lookup object for the nested Java class; sharing the outer class's _members
			/// would resolve methods on the wrong class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/hms/mlsdk/common/MLApplicationSetting$BundleKeyConstants", typeof (BundleKeyConstants));

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants']/constructor[@name='MLApplicationSetting.BundleKeyConstants' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe BundleKeyConstants () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The base call starts with a zero handle; if the handle is already set by the
				// time this body runs, the Java object exists and no second one is created.
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "()V";
				// GetType() passes the runtime type, so a subclass is constructed as itself and
				// not as BundleKeyConstants.
				var __o = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
				// The handle must be attached to this peer before FinishCreateInstance, which
				// works on this instance; together the two calls build the Java object through the
				// parameterless constructor.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			}

			// This class is MLApplicationSetting.BundleKeyConstants.class+$AppInfo
			[global::Android.Runtime.Register ("com/galvorio/hms/mlsdk/common/MLApplicationSetting$BundleKeyConstants$AppInfo", DoNotGenerateAcw=true)]
			public sealed class AppInfo : global::Java.Lang.Object {

				// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants.AppInfo']/field[@name='APPID']"
				[Register ("APPID")]
				public const string Appid = "appid";

				// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants.AppInfo']/field[@name='APP_NAME']"
				[Register ("APP_NAME")]
				public const string AppName = "appName";

				// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants.AppInfo']/field[@name='COUNTRY_CODE']"
				[Register ("COUNTRY_CODE")]
				public const string CountryCode = "countryCode";

				// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants.AppInfo']/field[@name='ML_SDK_VERSION']"
				[Register ("ML_SDK_VERSION")]
				public const string MlSdkVersion = "com.galvorio.hms.client.service.name:ml-computer-vision";

				// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants.AppInfo']/field[@name='OPEN_HA']"
				[Register ("OPEN_HA")]
				public const string OpenHa = "openHa";

				// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants.AppInfo']/field[@name='PACKAGE_NAME']"
				[Register ("PACKAGE_NAME")]
				public const string PackageName = "packageName";

				/// <summary>
				/// The string constants above are C# const values, so their text is compiled into
				/// calling code and a changed value only reaches callers after they are rebuilt;
				/// the members from here on are the same peer plumbing as the outer classes.
				/// </summary>
				internal static new IntPtr class_ref {
					get {
						return _members.JniPeerType.PeerReference.Handle;
					}
				}

				[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
				public override global::Java.Interop.JniPeerMembers JniPeerMembers {
					// Instance calls on AppInfo resolve against its own nested Java class.
					get { return _members; }
				}

				[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
				protected override IntPtr ThresholdClass {
					get { return _members.JniPeerType.PeerReference.Handle; }
				}

				[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
				protected override global::System.Type ThresholdType {
					get { return _members.ManagedPeerType; }
				}

				/// <summary>
				/// Internal, with the class sealed, so only this assembly wraps existing AppInfo
				/// references.
				/// </summary>
				internal AppInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
				/// <summary>
				/// Keyed by the doubly nested Java class name, with a $ before each nested part.
				/// </summary>
				static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/hms/mlsdk/common/MLApplicationSetting$BundleKeyConstants$AppInfo", typeof (AppInfo));

				// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.BundleKeyConstants.AppInfo']/constructor[@name='MLApplicationSetting.BundleKeyConstants.AppInfo' and count(parameter)=0]"
				[Register (".ctor", "()V", "")]
				public unsafe AppInfo () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
				{
					// Skips creation when a Java object is already attached, as in the other
					// constructors.
					if (Handle != IntPtr.Zero)
						return;

					const string __id = "()V";
					// Same two-step creation as BundleKeyConstants: start, attach the handle, then
					// finish with the same __id.
					var __o = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
					SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, null);
				}

			}

		}

		// This class is MLApplicationSetting.class+$Factory
		[global::Android.Runtime.Register ("com/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory", DoNotGenerateAcw=true)]
		public sealed class Factory : global::Java.Lang.Object {
			/// <summary>
			/// The Factory's class handle comes from its own _members, not from the outer setting
			/// class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java Factory reference; used when Java returns a Factory, as the
			/// setters do.
			/// </summary>
			internal Factory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			/// <summary>
			/// All Factory setters resolve their methods through this object by their __id keys.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory", typeof (Factory));

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/constructor[@name='MLApplicationSetting.Factory' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe Factory () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Returns early when the peer already has a Java object, so it is not constructed
				// twice.
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "()V";
				// Builds the Java Factory through its parameterless constructor.
				var __o = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/constructor[@name='MLApplicationSetting.Factory' and count(parameter)=1 and parameter[1][@type='com.galvorio.hms.mlsdk.common.MLApplicationSetting']]"
			[Register (".ctor", "(Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting;)V", "")]
			public unsafe Factory (global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting? setting) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Same guard as the parameterless constructor, applied before any argument is
				// converted.
				if (Handle != IntPtr.Zero)
					return;

				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null setting is passed as a zero handle, so the Java constructor receives
					// null.
					__args [0] = new JniArgumentValue ((setting == null) ? IntPtr.Zero : setting.Handle);
					const string __id = "(Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting;)V";
					// The same argument array goes to both StartCreateInstance and
					// FinishCreateInstance, so both steps use the one-argument constructor
					// signature in __id.
					var __o = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					// Keeps the setting wrapper alive until the Java constructor has finished with
					// its handle.
					GC.KeepAlive (setting);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='create' and count(parameter)=0]"
			[Register ("create", "()Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting? Create ()
			{
				// Produces the setting from whatever the setters have stored so far; call it after
				// the setters.
				const string __id = "create.()Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setAcceptHa' and count(parameter)=1 and parameter[1][@type='java.lang.Boolean']]"
			[Register ("setAcceptHa", "(Ljava/lang/Boolean;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetAcceptHa (global::Java.Lang.Boolean? acceptHa)
			{
				// Takes a Java Boolean, so null can be passed as a value separate from true and
				// false.
				const string __id = "setAcceptHa.(Ljava/lang/Boolean;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null Boolean becomes a zero handle, which Java sees as null.
					__args [0] = new JniArgumentValue ((acceptHa == null) ? IntPtr.Zero : acceptHa.Handle);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// The Java setter's return value is wrapped as a Factory, which lets calls be
					// chained such as SetApiKey(...).SetRegion(...).Create().
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the Boolean wrapper alive until Java has read it.
					GC.KeepAlive (acceptHa);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setApiKey' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setApiKey", "(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetApiKey (string? apiKey)
			{
				// NewString creates a Java string local reference that this method owns and must
				// release.
				var native_apiKey = JNIEnv.NewString (apiKey);
				const string __id = "setApiKey.(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_apiKey);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// The returned Factory reference is handed to the wrapper, while native_apiKey
					// stays owned by this method.
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Released in finally so the local reference is freed even if the Java method
					// throws; without it, each call would leave one local reference behind.
					JNIEnv.DeleteLocalRef (native_apiKey);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setAppMLKitGrsPolicy' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setAppMLKitGrsPolicy", "(Ljava/lang/String;)V", "")]
			public unsafe void SetAppMLKitGrsPolicy (string? appMLKitGrsPolicy)
			{
				// This setter returns void, so unlike most others it cannot be chained and has to
				// be called as its own statement.
				var native_appMLKitGrsPolicy = JNIEnv.NewString (appMLKitGrsPolicy);
				const string __id = "setAppMLKitGrsPolicy.(Ljava/lang/String;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_appMLKitGrsPolicy);
					// Void invocation: nothing comes back to wrap, so the only cleanup is the
					// string reference below.
					_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
				} finally {
					// Frees the temporary Java string on every path.
					JNIEnv.DeleteLocalRef (native_appMLKitGrsPolicy);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setApplicationId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setApplicationId", "(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetApplicationId (string? applicationId)
			{
				// Same string setter pattern as SetApiKey; the chained result is the Factory
				// returned by Java.
				var native_applicationId = JNIEnv.NewString (applicationId);
				const string __id = "setApplicationId.(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_applicationId);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the local reference created for applicationId.
					JNIEnv.DeleteLocalRef (native_applicationId);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setCertFingerprint' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setCertFingerprint", "(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetCertFingerprint (string? certFingerprint)
			{
				// Same string setter pattern; the converted string is released in finally.
				var native_certFingerprint = JNIEnv.NewString (certFingerprint);
				const string __id = "setCertFingerprint.(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_certFingerprint);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_certFingerprint);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setExtProperties' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Object']]"
			[Register ("setExtProperties", "(Ljava/lang/String;Ljava/lang/Object;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetExtProperties (string? key, global::Java.Lang.Object? value)
			{
				// Two arguments: the key becomes a new local reference owned here, and the value
				// is passed by its existing handle.
				var native_key = JNIEnv.NewString (key);
				const string __id = "setExtProperties.(Ljava/lang/String;Ljava/lang/Object;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					// Two slots, in the order of the JNI signature: String first, then Object.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (native_key);
					// A null value is sent as a zero handle, so Java receives null for that key.
					__args [1] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Only the key's reference was created here, so only it is deleted; the
					// value's handle stays owned by its wrapper.
					JNIEnv.DeleteLocalRef (native_key);
					// The value wrapper is kept alive instead, until Java has used its handle.
					GC.KeepAlive (value);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setHaCollectorUrls' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;']]"
			[Register ("setHaCollectorUrls", "(Ljava/util/List;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetHaCollectorUrls (global::System.Collections.Generic.IList<string>? haCollectorUrls)
			{
				// ToLocalJniHandle converts the .NET list into a Java list local reference that
				// this method owns.
				var native_haCollectorUrls = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (haCollectorUrls);
				const string __id = "setHaCollectorUrls.(Ljava/util/List;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_haCollectorUrls);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// The converted list reference is deleted after the call, so the Java side
					// only uses it during this call.
					JNIEnv.DeleteLocalRef (native_haCollectorUrls);
					// Keeps the .NET list reachable until the call is complete.
					GC.KeepAlive (haCollectorUrls);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setMLSdkVersion' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setMLSdkVersion", "(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetMLSdkVersion (string? mlSdkVersion)
			{
				// Same string setter pattern as SetApiKey.
				var native_mlSdkVersion = JNIEnv.NewString (mlSdkVersion);
				const string __id = "setMLSdkVersion.(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_mlSdkVersion);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Frees the Java string created for mlSdkVersion.
					JNIEnv.DeleteLocalRef (native_mlSdkVersion);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setMLServiceUrls' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;']]"
			[Register ("setMLServiceUrls", "(Ljava/util/List;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetMLServiceUrls (global::System.Collections.Generic.IList<string>? mlServiceUrls)
			{
				// Same list conversion as SetHaCollectorUrls.
				var native_mlServiceUrls = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (mlServiceUrls);
				const string __id = "setMLServiceUrls.(Ljava/util/List;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_mlServiceUrls);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deletes the temporary Java list and keeps the .NET list alive until the call
					// has returned.
					JNIEnv.DeleteLocalRef (native_mlServiceUrls);
					GC.KeepAlive (mlServiceUrls);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setPackageName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setPackageName", "(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetPackageName (string? packageName)
			{
				// Same string setter pattern; returns the Factory for chaining.
				var native_packageName = JNIEnv.NewString (packageName);
				const string __id = "setPackageName.(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_packageName);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the Java string created for packageName.
					JNIEnv.DeleteLocalRef (native_packageName);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setProjectId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setProjectId", "(Ljava/lang/String;)V", "")]
			public unsafe void SetProjectId (string? projectId)
			{
				// Another void setter, so it breaks a chain the same way SetAppMLKitGrsPolicy
				// does.
				var native_projectId = JNIEnv.NewString (projectId);
				const string __id = "setProjectId.(Ljava/lang/String;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_projectId);
					// Nothing is returned, so there is no result to wrap.
					_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
				} finally {
					// Frees the temporary Java string on every path.
					JNIEnv.DeleteLocalRef (native_projectId);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.mlsdk.common']/class[@name='MLApplicationSetting.Factory']/method[@name='setRegion' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setRegion", "(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;", "")]
			public unsafe global::Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory? SetRegion (string? region)
			{
				// Same string setter pattern as SetApiKey.
				var native_region = JNIEnv.NewString (region);
				const string __id = "setRegion.(Ljava/lang/String;)Lcom/galvorio/hms/mlsdk/common/MLApplicationSetting$Factory;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_region);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Wraps the Factory that Java returns so a chain can continue to Create.
					return global::Java.Lang.Object.GetObject<Galvorio.Hms.Mlsdk.Common.MLApplicationSetting.Factory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the Java string created for region, including when the Java setter
					// throws.
					JNIEnv.DeleteLocalRef (native_region);
				}
			}

		}
	}
}
