/*
 * Carries a state change's int to event handlers, read-only through P0 once constructed.
 */
namespace Com.PrinoLor {
    
    public class PushActionEventArgs : global::System.EventArgs {
        
        private int p0;
        public PushActionEventArgs(int p0) {
            this.p0 = p0;
        }
        
        public int P0 {
            get {
                return this.p0;
            }
        }
    }
}
