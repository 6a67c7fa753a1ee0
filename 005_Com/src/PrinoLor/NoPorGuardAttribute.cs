/*
 * Marker attribute with no data, exposed to Java as the annotation named in its Annotation
 * attribute, so only its presence on a member counts.
 */
namespace Com.PrinoLor {
    
    /// <summary>
    /// <para>No PorGuard</para>
    /// </summary>
    /// <java-name>com/selvabex/push/NoPorGuard</java-name>
    [global::Android.Runtime.Annotation ("com.selvabex.push.NoPorGuard")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Naming", "CA1711:Identifiers should not have incorrect suffix", Justification="Must match Java annotation name")]
    public class NoPorGuardAttribute : global::System.Attribute {
        
        public NoPorGuardAttribute () {}
    }
}
