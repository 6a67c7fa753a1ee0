/*
 * A modal page that edits the quantity, colour and size of one bundle held in a WorkRecord. When
 * the page appears, it copies the record's order, style, series and bundle numbers into prefixed
 * label properties, and its size, colour and quantity into editable properties. BindingContext is
 * the page itself, so the XAML binds straight to these properties. Colour and size are picked from
 * action sheets filled from ColorAndSizeList. Accept writes the three editable values back into
 * WorkRecord and closes the page, while Cancel closes it without writing.
 */
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateBundlePage : ContentPage
    {
        /// <summary>
        /// Must be assigned before the page appears, because the Appearing handler reads it without
        /// a null check.
        /// </summary>
        public WorkRecord WorkRecord;

        /// <summary>
        /// 颜色尺码集合，第一个是颜色...
        /// </summary>
        public List<string[]> ColorAndSizeList;

        string[] AllBundleColors;
        string[] AllBundleSizes;
        private string _SeriesNo = "";
        private string _StyleNo = "";
        private string _MONo = "";
        private string _BundleNo = "";
        private string _BundleSize = "";
        private string _BundleColor = "";
        private string _BundleQty = "";

        public CreateBundlePage()
        {
            InitializeComponent();
            BindingContext = this;

            // The fields are filled on Appearing rather than in the constructor, so the caller can
            // set WorkRecord and ColorAndSizeList after constructing the page.
            Appearing += CreateBundlePage_Appearing;
        }

        private void CreateBundlePage_Appearing(object sender, EventArgs e)
        {
            MONo = "制 单：" + WorkRecord.ManOrder;
            StyleNo = "款 号：" + WorkRecord.StyleNo;
            SeriesNo = "系 列：" + WorkRecord.SeriesNo;
            BundleNo = "扎 号：" + WorkRecord.BundleNo;
            BundleSize = WorkRecord.BundleSize;
            BundleColor = WorkRecord.BundleColor;
            // A stored quantity of "0" is shown as empty, so "0" becomes "" and "12" stays "12".
            // This forces the user to enter a value before Accept succeeds.
            BundleQty = WorkRecord.BundleQty == "0"?"":WorkRecord.BundleQty;
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            // Only an empty string is rejected; the text is stored as entered, without numeric
            // parsing.
            if(BundleQty.Length == 0)
            {
                DisplayAlert("错误", "必须录入扎数量", "关闭");
                return;
            }
            // The record is changed only after the check passes, so a rejected Accept leaves
            // WorkRecord untouched.
            WorkRecord.BundleQty = BundleQty;
            WorkRecord.BundleColor = BundleColor;
            WorkRecord.BundleSize = BundleSize;


            Navigation.PopModalAsync();
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Nothing is copied back, so any edits made on the page are discarded.
            Navigation.PopModalAsync();
        }

        #region 显示属性
        /// <summary>
        /// Each setter raises PropertyChanged with its own name on every assignment, even when the
        /// value is unchanged, so bound controls always refresh.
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

        #endregion


        private async void PickColorButton_Clicked(object sender, EventArgs e)
        {

            // ColorAndSizeList must hold colours at index 0 and sizes at index 1. The cancel
            // button returns its own text, so the choice is compared with that string; a sheet
            // dismissed without a choice returns null and keeps the colour too.
            var choice = await DisplayActionSheet("请选择颜色：", "取消", null, ColorAndSizeList[0]);
            if (choice != null && choice != "取消")
            {
                BundleColor = choice;
            }
        }

        private async void PickSizeButton_Clicked(object sender, EventArgs e)
        {

            // Index 1 of ColorAndSizeList supplies the sizes. As with colour, cancelling or
            // dismissing the sheet leaves BundleSize unchanged.
            var choice = await DisplayActionSheet("请选择尺码：", "取消", null, ColorAndSizeList[1]);
            if (choice != null && choice != "取消")
            {
                BundleSize = choice;
            }
        }
    }
}
