/*
 * Turns a Java-side listener callback into a .NET event. The constructor creates the matching Java
 * peer object through JNI and stores a sender. Each OnStateChanged call then raises Handler with
 * that sender and a PushActionEventArgs wrapping the received int.
 */
namespace Com.PrinoLor {
    
    /// <summary>
    /// <para>A helper class to implement IPushActionListener functionality</para>
    /// </summary>
    [global::Android.Runtime.Register("mono/com/selvabex/push/IPushActionListenerImplementor")]
    internal sealed class IPushActionListenerImplementor : global::Java.Lang.Object, global::Com.PrinoLor.IPushActionListener {
        
        /// <summary>
        /// Passed unchanged as the sender argument of every Handler call.
        /// </summary>
        private object sender;
        
        public IPushActionListenerImplementor (object sender) : 
                base (
                    Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/selvabex/push/IPushActionListenerImplementor", "()V", new Android.Runtime.JValue[0]), 
                    Android.Runtime.JniHandleOwnership.TransferLocalRef) {
            // Completes the Java construction begun in the base call, using the same no-argument
            // signature.
            Android.Runtime.JNIEnv.FinishCreateInstance(base.Handle, "()V", new Android.Runtime.JValue[0]);
            this.sender = sender;
        }
        
        public global::System.EventHandler<global::Com.PrinoLor.PushActionEventArgs> Handler;
        public void OnStateChanged(int p0) {
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a null invocation.
            global::System.EventHandler<global::Com.PrinoLor.PushActionEventArgs> __h = Handler;
            if (__h != null)
                __h (sender, new global::Com.PrinoLor.PushActionEventArgs (p0));
        }
        
        /// <summary>
        /// Reads Handler without checking value, so callers must pass a non-null instance.
        /// </summary>
        internal static bool __IsEmpty (global::Com.PrinoLor.IPushActionListenerImplementor value)
        {
            return value.Handler == null;
        }
    }
}
