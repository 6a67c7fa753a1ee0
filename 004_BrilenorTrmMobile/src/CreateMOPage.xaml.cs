/*
 * A modal page that binds to itself to show MO, style, series and client fields plus a
 * checkbox-style image for allowing MO edits. Accept sets IsAccepted to true and then closes the
 * modal; Cancel closes it and leaves IsAccepted false. Setting IsAllowEditMO also sets ImageSrc,
 * which raises a change notification so the bound image switches between checked and unchecked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Trm.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateMOPage : ContentPage
	{
		public bool IsAccepted = false;
		bool IsAllSelected = false;
		bool _IsAllowEditMO = false;
		public CreateMOPage()
		{
			InitializeComponent();
			// The page is its own binding context, so XAML bindings resolve against these
			// properties and their OnPropertyChanged calls update the view.
			this.BindingContext = this;
			this.Appearing += CreateMOPage_Appearing;
		}

        private void CreateMOPage_Appearing(object sender, EventArgs e)
        {

        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
			this.Navigation.PopModalAsync();
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
			// The flag is set before popping, so it is already true when the modal closes.
			this.IsAccepted = true;
			this.Navigation.PopModalAsync();
        }

        private void AllowEditMO_Clicked(object sender, EventArgs e)
        {
			this.IsAllowEditMO = !this.IsAllowEditMO;
			this.ImageSrc = this.IsAllowEditMO ? "Image_Checked.png" : "Image_Unchecked.png";
		}
		public bool IsAllowEditMO
		{
			get
			{
				return _IsAllowEditMO;
			}
			set
			{
				_IsAllowEditMO = value;
				// The image is updated whenever the flag is set, from code as well as from a tap.
				ImageSrc = _IsAllowEditMO ? "Image_Checked.png": "Image_Unchecked.png";
			}
		}
		string _ImageSrc = "Image_Unchecked.png";
		public string ImageSrc
        {
			get
            {
				return _ImageSrc;
            }
            set
            {
				_ImageSrc = value;
				// The name passed here must match the binding path used in XAML.
				OnPropertyChanged("ImageSrc");
            }
        }
		private void CuttingSheetButton_Clicked(object sender, EventArgs e)
        {
		}

		string _SeriesNo = "";
		public string SeriesNo
		{
			get
			{
				return _SeriesNo;
			}
			set
			{
				_SeriesNo = value;
				OnPropertyChanged("SeriesNo");
			}
		}
		string _StyleNo = "";
		public string StyleNo
		{
			get
			{
				return _StyleNo;
			}
			set
			{
				_StyleNo = value;
				OnPropertyChanged("StyleNo");
			}
		}
		string _MONo = "";
		public string MONo
		{
			get
			{
				return _MONo;
			}
			set
			{
				_MONo = value;
				OnPropertyChanged("MONo");
			}
		}
		string _Client  = "";
		public string Client
		{
			get
			{
				return _Client;
			}
			set
			{
				_Client = value;
				OnPropertyChanged("Client");
			}
		}
	}
}
