/*
 * Runs a modal form that collects a bundle batch's series, style, MO number, bundle number, size,
 * color, quantity and count, with the page itself as the binding source. Each property setter
 * raises a change notification, so bound controls refresh when code assigns a value. The size and
 * color pickers read their choices from MOInfoExtList, so that list must be set before either
 * button is tapped. Accept checks that count and quantity are filled in, then sets IsAccepted and
 * closes the page. Cancel closes it with IsAccepted unchanged, so that flag tells the two outcomes
 * apart.
 */
using System;
using System.Collections.Generic;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateBundleBatchPage : ContentPage
    {
        /// <summary>
        /// Entry 1 supplies the color choices and entry 2 the size choices. The list needs at least
        /// three entries, or a picker tap fails on the index.
        /// </summary>
        public List<string[]> MOInfoExtList;
        /// <summary>
        /// Becomes true only after accept passes its checks. Cancel leaves it false.
        /// </summary>
        public bool IsAccepted = false;
        private string _SeriesNo = "";
        /// <summary>
        /// This setter, like the others below, raises the notification even when the new value
        /// equals the old one.
        /// </summary>
        public string SeriesNo
        {
            get
            {
                return _SeriesNo;  
            }
            set
            { 
                _SeriesNo = value;
                this.OnPropertyChanged("SeriesNo");
            }
        }
        private string _StyleNo = "";
        public string StyleNo
        {
            get
            {
                return _StyleNo;  
            }
            set
            { 
                _StyleNo = value;
                this.OnPropertyChanged("StyleNo");
            }
        }
        private string _MONo = "";
        public string MONo
        {
            get
            {
                return _MONo;  
            }
            set
            { 
                _MONo = value;
                this.OnPropertyChanged("MONo");
            }
        }
        private string _BundleNo = "";
        public string BundleNo
        {
            get
            {
                return _BundleNo;  
            }
            set
            { 
                _BundleNo = value;
                this.OnPropertyChanged("BundleNo");
            }
        }        
        private string _BundleSize = "";
        public string BundleSize
        {
            get
            {
                return _BundleSize;  
            }
            set
            { 
                _BundleSize = value;
                this.OnPropertyChanged("BundleSize");
            }
        }
        private string _BundleColor = "";
        public string BundleColor
        {
            get
            {
                return _BundleColor;  
            }
            set
            { 
                _BundleColor = value;
                this.OnPropertyChanged("BundleColor");
            }
        }
        private string _BundleQty = "";
        public string BundleQty
        {
            get
            {
                return _BundleQty;  
            }
            set
            { 
                _BundleQty = value;
                this.OnPropertyChanged("BundleQty");
            }
        }
        /// <summary>
        /// Starts as an empty string, not null, because accept reads its Length directly. The same
        /// holds for BundleQty.
        /// </summary>
        private string _BundleCount = "";
        public string BundleCount
        {
            get
            {
                return _BundleCount;  
            }
            set
            { 
                _BundleCount = value;
                this.OnPropertyChanged("BundleCount");
            }
        }
        public CreateBundleBatchPage()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this page's properties by name. Each
            // OnPropertyChanged string must therefore match its property name exactly.
            this.BindingContext = this;
            this.Appearing += new EventHandler(CreateBundlePage_Appearing);
        }
        private void CreateBundlePage_Appearing(object sender, EventArgs e)
        {
        }
        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            // Count is checked before quantity, so only the first missing field is reported. For
            // example, if both are empty, only the count alert appears. A value of only spaces
            // passes, because only the length is tested.
            if (this.BundleCount.Length == 0)
            {
                // The alert is not awaited. The handler returns at once and the page stays open
                // for correction.
                this.DisplayAlert("错误", "必须录入扎数", "关闭");
                return;
            }
            if (this.BundleQty.Length == 0)
            {
                this.DisplayAlert("错误", "必须录入装件数量", "关闭");
                return;
            }
            // The flag is set before the pop starts, so it is already true when the page leaves
            // the stack.
            this.IsAccepted = true;
            this.Navigation.PopModalAsync();
        }
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Leaves IsAccepted at whatever value it already holds.
            this.Navigation.PopModalAsync();
        }
        private async void PickColorButton_Clicked(object sender, EventArgs e)
        {
            string ActionSheetTitle = "请选择颜色：";
            string ActionSheetCancel = "取消";
            string ActionSheetDestruction = null;
            // Each string in this entry becomes one action sheet button. The chosen string is
            // returned as shown.
            string[] ActionSheetButtons = this.MOInfoExtList[1];
            string resp = await this.DisplayActionSheet(ActionSheetTitle, ActionSheetCancel, ActionSheetDestruction, ActionSheetButtons);
            // DisplayActionSheet returns the cancel text for cancel and null for a dismissal, which
            // leave the current value unchanged.
            if (resp != null && resp != ActionSheetCancel)
            {
                this.BundleColor = resp;
            }
        }
        private async void PickSizeButton_Clicked(object sender, EventArgs e)
        {
            string ActionSheetTitle = "请选择尺码：";
            string ActionSheetCancel = "取消";
            string ActionSheetDestruction = null;
            // Works like the color picker above, but draws its buttons from entry 2.
            string[] ActionSheetButtons = this.MOInfoExtList[2];
            string resp = await this.DisplayActionSheet(ActionSheetTitle, ActionSheetCancel, ActionSheetDestruction, ActionSheetButtons);
            if (resp != null && resp != ActionSheetCancel)
            {
                this.BundleSize = resp;
            }
        }       
    }
}
