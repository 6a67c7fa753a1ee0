/*
 * A modal form that collects the values for a batch of bundles: style and order details, colour,
 * size, per-bundle quantity and bundle count. The page binds to itself, so each property below
 * feeds its XAML controls directly. The colour and size pickers read their choices from
 * MOInfoExtList. Accept checks that count and quantity are filled in, sets IsAccepted and closes
 * the page, while Cancel closes it with IsAccepted unchanged.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateBundleBatchPage : ContentPage
    {
        /// <summary>
        /// Entry 1 supplies the colour choices and entry 2 the size choices, so the list needs at
        /// least three entries before either picker button is pressed.
        /// </summary>
        public List<string[]> MOInfoExtList;
        /// <summary>
        /// Becomes true only after both required fields pass the checks in AcceptButton_Clicked.
        /// </summary>
        public bool IsAccepted;
        private string _SeriesNo = "";      // 系列号
        private string _StyleNo = "";       // 款号
        private string _MONo = "";          // 生产令
        private string _BundleNo = "";      // 扎号      
        private string _BundleSize = "";    // 尺码
        private string _BundleColor = "";   // 颜色      
        private string _BundleQty = "";     // 装件数量
        private string _BundleCount = "";   // 扎数

        public CreateBundleBatchPage()
        {
            InitializeComponent();

            // 启用数据绑定
            BindingContext = this;
            
            Appearing += CreateBundlePage_Appearing;
            
        }

        /// <summary>
        /// 当控件显示的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateBundlePage_Appearing(object sender, EventArgs e)
        {
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            // Count is checked before quantity, so only the first missing value is reported;
            // neither value is checked as a number.
            if (BundleCount.Length == 0)
            {
                DisplayAlert("错误", "必须录入扎数", "关闭");
                return;
            }
            if (BundleQty.Length == 0)
            {
                DisplayAlert("错误", "必须录入装件数量", "关闭");
                return;
            }
            IsAccepted = true;
            // Not awaited; IsAccepted is already set before the page starts closing.
            Navigation.PopModalAsync();
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }


        // ☆将所有视图用到的都独立出来★
        public string SeriesNo { get { return _SeriesNo; } set { _SeriesNo = value; OnPropertyChanged(nameof(SeriesNo)); } }

        /// <summary>
        /// Each setter raises OnPropertyChanged so bound controls refresh when a value is set in
        /// code, as the pickers below do.
        /// </summary>
        public string StyleNo { get { return _StyleNo; } set { _StyleNo = value; OnPropertyChanged(nameof(StyleNo)); } }

        public string MONo { get { return _MONo; } set { _MONo = value; OnPropertyChanged(nameof(MONo)); } }

        public string BundleNo { get { return _BundleNo; } set { _BundleNo = value; OnPropertyChanged(nameof(BundleNo)); } }

        public string BundleSize { get { return _BundleSize; } set { _BundleSize = value; OnPropertyChanged(nameof(BundleSize)); } }

        public string BundleColor { get { return _BundleColor; } set { _BundleColor = value; OnPropertyChanged(nameof(BundleColor)); } }
        
        public string BundleQty { get { return _BundleQty; } set { _BundleQty = value; OnPropertyChanged(nameof(BundleQty)); } }
        
        public string BundleCount { get { return _BundleCount; } set { _BundleCount = value; OnPropertyChanged(nameof(BundleCount)); } }


        private async void PickColorButton_Clicked(object sender, EventArgs e)
        {
            // 弹出颜色选择单
            var action = await DisplayActionSheet("请选择颜色：", "取消", null, MOInfoExtList[1]);
            // The action sheet returns the cancel text when cancelled, so this comparison keeps
            // the current colour.
            if (action != "取消")
            {
                BundleColor = action;
            }
        }

        private async void PickSizeButton_Clicked(object sender, EventArgs e)
        {
            // 弹出尺码选择单
            var action = await DisplayActionSheet("请选择尺码：", "取消", null, MOInfoExtList[2]);
            // Same cancel check as the colour picker, keeping the current size.
            if (action != "取消")
            {
                BundleSize = action;
            }
        }


    }
}
