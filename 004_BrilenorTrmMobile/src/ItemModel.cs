/*
 * A bindable model for one station: its name, two camera ids, two GPS strings and a flag for phone
 * camera registration. Each setter except StationId stores the value and raises PropertyChanged
 * with its own name, so bound views refresh on every assignment, even when the value does not
 * change.
 */
using System.Data.Common;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using ZXing;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;

namespace Brilenor.Trm.Mobile
{
    public class ItemModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The backing fields start as empty strings, not null, so bound labels show blank text
        /// before any value is set.
        /// </summary>
        private string _StationName = "";
        private string _StdCamId = "";
        private string _AssCamId = "";
        private string _StdGpsStr = "";
        private string _AssGpsStr = "";
        private bool _AllowPhoneCamReg = false;
        /// <summary>
        /// As an auto-property, StationId raises no change event, so a bound view will not update
        /// if it changes after binding.
        /// </summary>
        public string StationId { get; set; }
        public string StationName          
        {
            get => _StationName;
            set
            {
                _StationName = value;
                OnPropertyChanged();
            }
        }
        public string StdCamId
        {
            get => _StdCamId;
            set
            {
                _StdCamId = value;
                OnPropertyChanged();
            }
        }
        public string AssCamId
        {
            get => _AssCamId;
            set
            {
                _AssCamId = value;
                OnPropertyChanged();
            }
        }
        public string StdGpsStr
        {
            get => _StdGpsStr;
            set
            {
                _StdGpsStr = value;
                OnPropertyChanged();
            }
        }
        public string AssGpsStr
        {
            get => _AssGpsStr;
            set
            {
                _AssGpsStr = value;
                OnPropertyChanged();
            }
        }
        public bool AllowPhoneCamReg
        {
            get => _AllowPhoneCamReg;
            set
            {
                _AllowPhoneCamReg = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter calls this with no
        /// argument.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if( PropertyChanged != null )
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
