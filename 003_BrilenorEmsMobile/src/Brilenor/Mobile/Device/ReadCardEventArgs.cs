/*
 * Carries one read-only string to event handlers: a card id, a device name or a MAC.
 */
namespace Brilenor.Mobile.Device
{
    public class ReadCardEventArgs
    {
        private string _CardNo;
        public string CardNo
        {
            get { return _CardNo; }
        }

        public ReadCardEventArgs(string cardNo)
        {
            _CardNo = cardNo;
        }
    }
}
