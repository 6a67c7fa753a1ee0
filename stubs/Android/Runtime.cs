// Stand-in for Mono.Android: the Android.Runtime and Java.Interop JNI plumbing the bindings call; there is no Java VM, so every JNI call is a no-op returning zero/false/null.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute (string name)
        {
            Name = name;
        }

        public RegisterAttribute (string name, string signature, string connector)
            : this (name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; set; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage (AttributeTargets.Class, AllowMultiple = false)]
    public partial class AnnotationAttribute : Attribute
    {
        public AnnotationAttribute (string javaName)
        {
            JavaName = javaName;
        }

        public string JavaName { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public partial interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    // One JNI jvalue slot: every argument kind is stored in the same 8 bytes.
    public partial struct JValue
    {
        readonly long value;

        public JValue (IntPtr value) { this.value = (long) value; }
        public JValue (IJavaObject value) { this.value = value == null ? 0 : (long) value.Handle; }
        public JValue (bool value) { this.value = value ? 1 : 0; }
        public JValue (int value) { this.value = value; }
        public JValue (long value) { this.value = value; }
    }

    public static partial class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate it was given, unlike Mono.Android, which wraps it so that managed
        /// exceptions are caught before they reach Java.
        /// </summary>
        public static Delegate CreateDelegate (Delegate dlg)
        {
            if (dlg == null)
                throw new ArgumentNullException (nameof (dlg));
            return dlg;
        }
    }

    public partial class JavaList<T>
    {
        /// <summary>
        /// Any non-zero handle gives a new empty list, unlike Mono.Android, which wraps the Java
        /// list and reads its items through JNI. JavaSet and JavaDictionary below do the same with
        /// an empty set or table.
        /// </summary>
        public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
        {
            return handle == IntPtr.Zero ? null : new List<T> ();
        }

        /// <summary>
        /// Always gives zero, unlike Mono.Android, which copies the items into a new Java list.
        /// </summary>
        public static IntPtr ToLocalJniHandle (IList<T> items)
        {
            return IntPtr.Zero;
        }
    }

    public partial class JavaSet<T>
    {
        public static ICollection<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
        {
            return handle == IntPtr.Zero ? null : new HashSet<T> ();
        }

        public static IntPtr ToLocalJniHandle (ICollection<T> items)
        {
            return IntPtr.Zero;
        }
    }

    public partial class JavaDictionary
    {
        public static IDictionary FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
        {
            return handle == IntPtr.Zero ? null : new Hashtable ();
        }

        public static IntPtr ToLocalJniHandle (IDictionary dictionary)
        {
            return IntPtr.Zero;
        }
    }

    public partial class JavaDictionary<K, V>
    {
        public static IDictionary<K, V> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
        {
            return handle == IntPtr.Zero ? null : new Dictionary<K, V> ();
        }
    }

    public partial class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers (string jniPeerTypeName, Type managedPeerType)
            : base (jniPeerTypeName, managedPeerType)
        {
        }
    }

    public static unsafe partial class JNIEnv
    {
        // Classes and references

        public static IntPtr FindClass (string classname) { return IntPtr.Zero; }

        /// <summary>
        /// FindClass above always gives zero, so the cache is never filled and every call looks the
        /// class up again. With Mono.Android the first class found is kept.
        /// </summary>
        public static IntPtr FindClass (string className, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = FindClass (className);
            return cachedJniClassHandle;
        }

        /// <summary>
        /// Here every object counts as an instance of every class, unlike Mono.Android, which asks
        /// the VM.
        /// </summary>
        public static bool IsInstanceOf (IntPtr obj, IntPtr clazz) { return true; }
        public static string GetClassNameFromInstance (IntPtr jobject) { return null; }
        public static IntPtr GetObjectClass (IntPtr jobject) { return IntPtr.Zero; }
        /// <summary>
        /// The handle it was given comes back and deleting does nothing, unlike JNI, where
        /// NewGlobalRef makes a new reference that must be freed.
        /// </summary>
        public static IntPtr NewGlobalRef (IntPtr jobject) { return jobject; }
        public static void DeleteGlobalRef (IntPtr jobject) { }
        public static void DeleteLocalRef (IntPtr jobject) { }

        // Strings and peers

        public static string GetString (IntPtr value, JniHandleOwnership transfer) { return null; }
        public static IntPtr NewString (string text) { return IntPtr.Zero; }
        public static IntPtr ToLocalJniHandle (IJavaObject value) { return value == null ? IntPtr.Zero : value.Handle; }

        // Member IDs

        public static IntPtr GetMethodID (IntPtr kls, string name, string signature) { return IntPtr.Zero; }
        public static IntPtr GetStaticMethodID (IntPtr jclass, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr GetFieldID (IntPtr jclass, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID (IntPtr jclass, string name, string sig) { return IntPtr.Zero; }

        // Fields

        public static IntPtr GetObjectField (IntPtr jobject, IntPtr jfieldID) { return IntPtr.Zero; }
        public static IntPtr GetStaticObjectField (IntPtr jclass, IntPtr jfieldID) { return IntPtr.Zero; }
        public static bool GetStaticBooleanField (IntPtr jclass, IntPtr jfieldID) { return false; }
        public static void SetField (IntPtr jobject, IntPtr jfieldID, IntPtr val) { }
        public static void SetStaticField (IntPtr jclass, IntPtr jfieldID, bool val) { }
        public static void SetStaticField (IntPtr jclass, IntPtr jfieldID, IntPtr val) { }

        // Method calls

        public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod) { return IntPtr.Zero; }
        /// <summary>
        /// No Java method runs: object calls give a zero handle, boolean calls give false and void
        /// calls do nothing, whatever the arguments.
        /// </summary>
        public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { return IntPtr.Zero; }
        public static IntPtr CallNonvirtualObjectMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod) { return IntPtr.Zero; }
        public static IntPtr CallNonvirtualObjectMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) { return IntPtr.Zero; }
        public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod) { }
        public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { }
        public static void CallNonvirtualVoidMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod) { }
        public static void CallNonvirtualVoidMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) { }
        public static bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod) { return false; }
        public static bool CallNonvirtualBooleanMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod) { return false; }
        public static IntPtr CallStaticObjectMethod (IntPtr jclass, IntPtr jmethod) { return IntPtr.Zero; }
        public static void CallStaticVoidMethod (IntPtr jclass, IntPtr jmethod, JValue* parms) { }
        public static bool CallStaticBooleanMethod (IntPtr jclass, IntPtr jmethod, JValue* parms) { return false; }

        // Object creation (allocation, then the constructor call on the new handle)

        public static IntPtr StartCreateInstance (Type type, string jniCtorSignature) { return IntPtr.Zero; }
        /// <summary>
        /// No Java object is made. Every overload gives a zero handle, and FinishCreateInstance
        /// below runs no constructor.
        /// </summary>
        public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, JValue* constructorParameters) { return IntPtr.Zero; }
        public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId) { return IntPtr.Zero; }
        public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) { return IntPtr.Zero; }
        public static IntPtr StartCreateInstance (string jniClassName, string jniCtorSignature, params JValue[] constructorParameters) { return IntPtr.Zero; }

        public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature) { }
        public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, JValue* constructorParameters) { }
        public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) { }
        public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId) { }
        public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) { }
    }
}

namespace Java.Interop
{
    public partial interface IJavaPeerable
    {
    }

    public partial struct JniObjectReference
    {
        public JniObjectReference (IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    public partial struct JniArgumentValue
    {
        readonly long value;

        public JniArgumentValue (IntPtr value) { this.value = (long) value; }
        public JniArgumentValue (int value) { this.value = value; }
        public JniArgumentValue (long value) { this.value = value; }
    }

    public partial class JniType
    {
        public JniType (string classname)
        {
            Name = classname;
        }

        public string Name { get; }

        // No VM: the class is never loaded, so the reference stays null.
        public JniObjectReference PeerReference { get; }
    }

    public partial class JniPeerMembers
    {
        public JniPeerMembers (string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType (jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods (this);
            StaticMethods = new JniStaticMethods (this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }

        public unsafe partial class JniInstanceMethods
        {
            internal JniInstanceMethods (JniPeerMembers members)
            {
                Members = members;
            }

            internal JniPeerMembers Members { get; }

            /// <summary>
            /// Gives a default reference with a zero handle instead of allocating the Java object.
            /// </summary>
            public JniObjectReference StartCreateInstance (string constructorSignature, Type declaringType, JniArgumentValue* parameters) { return default; }
            public void FinishCreateInstance (string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }

            public JniObjectReference InvokeAbstractObjectMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return default; }
            public JniObjectReference InvokeVirtualObjectMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return default; }
            public void InvokeAbstractVoidMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
            public void InvokeVirtualVoidMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
            public bool InvokeVirtualBooleanMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return false; }
        }

        public unsafe partial class JniStaticMethods
        {
            internal JniStaticMethods (JniPeerMembers members)
            {
                Members = members;
            }

            internal JniPeerMembers Members { get; }

            public JniObjectReference InvokeObjectMethod (string encodedMember, JniArgumentValue* parameters) { return default; }
        }
    }

    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
    public partial class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute (string [] typeParameters)
        {
            TypeParameters = typeParameters;
        }

        public string [] TypeParameters { get; }
    }

    [AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public partial class ExportAttribute : Attribute
    {
        public ExportAttribute () { }
    }
}
