/*
 * A modal page that binds to its own properties and reports back to whoever pushed it. Accept sets
 * IsAccepted before popping, and Cancel pops leaving it false, so the caller reads IsAccepted
 * after the page is dismissed. The string properties and the allow-edit toggle raise
 * PropertyChanged so views bound to them refresh, with the toggle's image name kept in step
 * through ImageSrc.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateMOPage : ContentPage
    {
        public bool IsAccepted = false;
        private bool IsAllSelected = false;
        private bool _IsAllowEditMO = false;

        public CreateMOPage()
        {
            InitializeComponent();
            // With the page as its own binding context, the XAML can bind directly to SeriesNo,
            // StyleNo, MONo, Client and ImageSrc.
            this.BindingContext = this;
            this.Appearing += CreateMOPage_Appearing;
        }

        private void CreateMOPage_Appearing(object sender, EventArgs e)
        {
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            // Set before popping, so the caller sees the acceptance once the modal closes; Cancel
            // never sets it.
            IsAccepted = true;
            Navigation.PopModalAsync();
        }

        private void AllowEditMO_Clicked(object sender, EventArgs e)
        {
            this.IsAllowEditMO = !IsAllowEditMO;
            ImageSrc = IsAllowEditMO ? "Image_Checked.png" : "Image_Unchecked.png";
        }

        public bool IsAllowEditMO
        {
            get { return _IsAllowEditMO; }
            // Writing through this setter also swaps ImageSrc between the checked and unchecked
            // image, so the shown picture follows the flag.
            set
            {
                _IsAllowEditMO = value;
                ImageSrc = _IsAllowEditMO ? "Image_Checked.png" : "Image_Unchecked.png";
            }
        }

        private string _ImageSrc = "Image_Unchecked.png";
        public string ImageSrc
        {
            get { return _ImageSrc; }
            set
            {
                _ImageSrc = value;
                // The name passed must match the property exactly, or views bound to ImageSrc will
                // not refresh.
                this.OnPropertyChanged("ImageSrc");
            }
        }

        private void CuttingSheetButton_Clicked(object sender, EventArgs e)
        {
        }

        private string _SeriesNo = "";
        public string SeriesNo
        {
            get { return _SeriesNo; }
            set
            {
                this._SeriesNo = value;
                this.OnPropertyChanged("SeriesNo");
            }
        }

        private string _StyleNo = "";
        public string StyleNo
        {
            get { return _StyleNo; }
            set
            {
                _StyleNo = value;
                this.OnPropertyChanged("StyleNo");
            }
        }

        private string _MONo = "";
        public string MONo
        {
            get { return _MONo; }
            set
            {
                this._MONo = value;
                this.OnPropertyChanged("MONo");
            }
        }

        private string _Client = "";
        public string Client
        {
            get { return _Client; }
            set
            {
                this._Client = value;
                this.OnPropertyChanged("Client");
            }
        }

    }
}
