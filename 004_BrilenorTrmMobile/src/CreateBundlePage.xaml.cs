/*
 * Modal page that shows a work record's identifiers as labelled text and lets the user set the
 * bundle quantity, colour and size, writing them back to that record on accept. The caller must
 * assign WorkRecord and ColorAndSizeList before the page appears: the Appearing handler reads
 * WorkRecord, and the pickers read ColorAndSizeList[0] for colours and [1] for sizes. The XAML
 * binds to the page's own properties, whose setters raise change notifications.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateBundlePage : ContentPage
    {
        public WorkRecord WorkRecord;
        /// <summary>
        /// Index 0 holds the colour choices and index 1 the size choices, passed as the action
        /// sheet's buttons.
        /// </summary>
        public List<string[]> ColorAndSizeList;
        private string[] AllBundleColors;
        private string[] AllBundleSizes;

        public CreateBundlePage()
        {
            InitializeComponent();

            // The page is its own binding source, so XAML bindings resolve against the properties
            // below.
            BindingContext = this;

            // Appearing can fire again when the page is shown again, and each time the fields are
            // reloaded from WorkRecord, discarding unsaved edits.
            this.Appearing += CreateBundlePage_Appearing;
        }

        private string _SeriesNo = "";
        private string _StyleNo = "";
        private string _MONo = "";
        private string _BundleNo = "";
        private string _BundleSize = "";
        private string _BundleColor = "";
        private string _BundleQty = "";

        private void CreateBundlePage_Appearing(object sender, EventArgs e)
        {
            MONo = "制 单：" + WorkRecord.ManOrder ;
            StyleNo = "款 号：" + WorkRecord.StyleNo ;
            SeriesNo = "系 列：" + WorkRecord.SeriesNo ;
            BundleNo = "扎 号：" + WorkRecord.BundleNo ;
            BundleSize = WorkRecord.BundleSize;
            BundleColor = WorkRecord.BundleColor;
            // A stored quantity of "0" is shown as empty, so Accept rejects it until the user
            // types a value.
            BundleQty = WorkRecord.BundleQty == "0" ? "" : WorkRecord.BundleQty;
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            // Only emptiness is checked; any non-empty text, numeric or not, is accepted.
            if (BundleQty.Length == 0)
            {
                DisplayAlert("错误", "必须录入扎数量", "关闭");
                return;
            }

            // Only these three values are written back; the other fields carry display prefixes
            // and stay read-only.
            WorkRecord.BundleQty = BundleQty;
            WorkRecord.BundleColor = BundleColor;
            WorkRecord.BundleSize = BundleSize;

            // The caller sees the result through the shared WorkRecord object, not through a
            // return value.
            Navigation.PopModalAsync();
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Cancel pops the page without touching WorkRecord.
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Each setter raises a notification even when the value is unchanged, keeping bound
        /// controls in step.
        /// </summary>
        public string SeriesNo
        {
            get { return _SeriesNo; }
            set
            {
                _SeriesNo = value;
                OnPropertyChanged("SeriesNo");
            }
        }

        public string StyleNo
        {
            get { return _StyleNo; }
            set
            {
                _StyleNo = value;
                OnPropertyChanged("StyleNo");
            }
        }

        public string MONo
        {
            get { return _MONo; }
            set
            {
                _MONo = value;
                OnPropertyChanged("MONo");
            }
        }

        public string BundleNo
        {
            get { return _BundleNo; }
            set
            {
                _BundleNo = value;
                OnPropertyChanged("BundleNo");
            }
        }

        public string BundleSize
        {
            get { return _BundleSize; }
            set
            {
                _BundleSize = value;
                OnPropertyChanged("BundleSize");
            }
        }

        public string BundleColor
        {
            get { return _BundleColor; }
            set
            {
                _BundleColor = value;
                OnPropertyChanged("BundleColor");
            }
        }

        public string BundleQty
        {
            get { return _BundleQty; }
            set
            {
                _BundleQty = value;
                OnPropertyChanged("BundleQty");
            }
        }

        private async void PickColorButton_Clicked(object sender, EventArgs e)
        {
            string selectedColor =
               await DisplayActionSheet("请选择颜色：", "取消", null, ColorAndSizeList[0]);

            // The cancel text is compared because DisplayActionSheet returns the tapped button's
            // text, and null when the sheet is dismissed without a choice. A colour named the same
            // as the cancel text could never be picked.
            if (selectedColor != null && selectedColor != "取消")
            {
                BundleColor = selectedColor;
            }
        }

        private async void PickSizeButton_Clicked(object sender, EventArgs e)
        {
            string selectedSize =
               await DisplayActionSheet("请选择尺码：", "取消", null, ColorAndSizeList[1]);

            // Same null and cancel-text check as the colour picker.
            if (selectedSize != null && selectedSize != "取消")
            {
                BundleSize = selectedSize;
            }
        }
    }
}
