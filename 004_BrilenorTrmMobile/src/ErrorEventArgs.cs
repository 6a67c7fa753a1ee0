/*
 * Holds the message text that an error event passes to its handlers.
 */
namespace Brilenor.Trm.Mobile
{
    public class ErrorEventArgs
    {
        private string _Msg;
        public string Msg { get { return _Msg; } }

        public ErrorEventArgs(string msg)
        {
            _Msg = msg;
        }

    }
}
