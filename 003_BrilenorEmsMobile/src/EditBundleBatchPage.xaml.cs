/*
 * A modal page collects the fields of one bundle batch and records through a public flag whether
 * the user confirmed them. The page is its own binding context, so the XAML binds straight to the
 * string properties, and each setter raises a change notification to refresh the view. The colour
 * and size pickers fill two of those properties from the arrays in MOInfoExtList. Accepting checks
 * two required fields before closing, while cancelling closes at once.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditBundleBatchPage : ContentPage
    {
        /// <summary>
        /// Must be assigned before either picker is tapped: element 1 supplies the colour choices
        /// and element 2 the size choices, so a null or shorter list throws there.
        /// </summary>
        public List<string[]> MOInfoExtList;
        /// <summary>
        /// Becomes true only once accept validation passes, so a cancelled page leaves it false.
        /// </summary>
        public bool IsAccepted = false;
        /// <summary>
        /// Backing fields start as empty strings, so a field the user never touched fails the
        /// accept checks with Length 0.
        /// </summary>
        private string _SeriesNo = "";
        private string _StyleNo = "";
        private string _MONo = "";
        private string _BundleNo = "";
        private string _BundleSize = "";
        private string _BundleColor = "";
        private string _BundleQty = "";
        private string _BundleNo1 = "";
        private string _BundleNo2 = "";

        public EditBundleBatchPage()
        {
            InitializeComponent();
            BindingContext = this;
            this.Appearing += CreateBundlePage_Appearing;
        }

        private void CreateBundlePage_Appearing(object sender, EventArgs e)
        {
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            // Only quantity and starting bundle number are required. Quantity is checked first, so
            // when both are empty just its alert shows.
            if (BundleQty.Length == 0)
            {
                DisplayAlert("错误", "必须录入扎数量", "关闭");
                return;
            }
            if (BundleNo1.Length == 0)
            {
                DisplayAlert("错误", "必须录入起始扎号", "关闭");
                return;
            }

            // The flag is set before the page is popped.
            IsAccepted = true;
            Navigation.PopModalAsync();
            
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Every property follows one pattern: store the value, then notify by name so the bound
        /// control updates.
        /// </summary>
        public string SeriesNo
        {
            get { return _SeriesNo; }
            set { _SeriesNo = value; OnPropertyChanged("SeriesNo"); }
        }

        public string StyleNo
        {
            get { return _StyleNo; }
            set { _StyleNo = value; OnPropertyChanged("StyleNo"); }
        }

        public string MONo
        {
            get { return _MONo; }
            set { _MONo = value; OnPropertyChanged("MONo"); }
        }

        public string BundleNo
        {
            get { return _BundleNo; }
            set { _BundleNo = value; OnPropertyChanged("BundleNo"); }
        }

        public string BundleSize
        {
            get { return _BundleSize; }
            set { _BundleSize = value; OnPropertyChanged("BundleSize"); }
        }

        public string BundleColor
        {
            get { return _BundleColor; }
            set { _BundleColor = value; OnPropertyChanged("BundleColor"); }
        }

        public string BundleQty
        {
            get { return _BundleQty; }
            set { _BundleQty = value; OnPropertyChanged("BundleQty"); }
        }

        public string BundleNo1
        {
            get { return _BundleNo1; }
            set { _BundleNo1 = value; OnPropertyChanged("BundleNo1"); }
        }

        public string BundleNo2
        {
            get { return _BundleNo2; }
            set { _BundleNo2 = value; OnPropertyChanged("BundleNo2"); }
        }

        private async void PickColorButton_Clicked(object sender, EventArgs e)
        {
            string action = await DisplayActionSheet("请选择颜色：", "取消", null, MOInfoExtList[1]);
            // Tapping the cancel entry returns its caption and dismissing the sheet null, which are
            // filtered here so the current colour is kept.
            if (action != null && action != "取消")
                BundleColor = action;
        }

        private async void PickSizeButton_Clicked(object sender, EventArgs e)
        {
            // Filters the cancel caption and null the same way as the colour picker.
            string action = await DisplayActionSheet("请选择尺码：", "取消", null, this.MOInfoExtList[2]);
            if (action != null && action != "取消")
                BundleSize = action;
        }
    }
}
