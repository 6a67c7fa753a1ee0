/*
 * Wraps a Procedure for data binding. ImageSrc holds a checked or unchecked image name that
 * follows the Selected flag, and PropertyChanged is raised each time the image is set.
 */
using System.ComponentModel;

namespace Brilenor.Ems.Mobile
{
    public class MyProcedure : Procedure, INotifyPropertyChanged
    {
        private string _ImageSrc;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ImageSrc
        {
            get
            {
                return _ImageSrc;
            }
            set
            {
                _ImageSrc = value;
                OnPropertyChanged("ImageSrc");
            }
        }

        /// <summary>
        /// This property hides the base property rather than overriding it, so only writes made
        /// through a MyProcedure reference update ImageSrc.
        /// </summary>
        public new bool Selected
        {
            get { return base.Selected; }
            set
            {
                base.Selected = value;
                this.ImageSrc = value? "Image_Checked.png" : "Image_Unchecked.png";
            }
        }

        public MyProcedure(Procedure p) : base(p.ProcedureNo, p.ProcedureName, p.Selected)
        {
            this.ImageSrc = p.Selected ? "Image_Checked.png" : "Image_Unchecked.png";
        }

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means the null check and the call use the same handler
            // list.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
