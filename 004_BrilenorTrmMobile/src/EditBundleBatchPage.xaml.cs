/*
 * Provides a modal page for editing one bundle batch, with its fields bound to the page itself
 * through properties that raise change notifications. The accept button requires a bundle quantity
 * and a starting bundle number, sets IsAccepted, then pops the modal. Cancel pops the modal
 * without setting IsAccepted. The colour and size buttons offer choices drawn from MOInfoExtList,
 * which must be filled before either button is tapped.
 */
namespace Brilenor.Trm.Mobile {
    using System;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class EditBundleBatchPage : Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Read by position: element 1 gives the colour choices and element 2 the size choices, so
        /// it needs at least three entries before a picker is used.
        /// </summary>
        public System.Collections.Generic.List<string[]> MOInfoExtList;
        
        /// <summary>
        /// Set only by a passing accept, never reset here, so it reads true only once acceptance
        /// has happened.
        /// </summary>
        public bool IsAccepted;
        
        /// <summary>
        /// Backing fields start as empty strings, not null, so the Length checks on accept work
        /// until a binding writes null.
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
        
        public EditBundleBatchPage() {
            this.InitializeComponent();
            // The page is its own binding source, so the XAML binds straight to the properties
            // below and each setter's notification refreshes the bound views.
            this.BindingContext = this;
            this.Appearing += CreateBundlePage_Appearing;
        }
        
        private void CreateBundlePage_Appearing(object sender, EventArgs e) {
        }
        
        /// <summary>
        /// Quantity is checked before the starting number, so only the first missing field is
        /// reported; either alert returns and leaves the page open.
        /// </summary>
        private void AcceptButton_Clicked(object sender, EventArgs e) {
            if ((this.BundleQty.Length == 0)) {
                this.DisplayAlert("错误", "必须录入扎数量", "关闭");
                return;
            }
            if ((this.BundleNo1.Length == 0)) {
                this.DisplayAlert("错误", "必须录入起始扎号", "关闭");
                return;
            }
            // Set before the modal is popped, so it is already true when the page closes.
            this.IsAccepted = true;
            this.Navigation.PopModalAsync();
        }
        
        private void CancelButton_Clicked(object sender, EventArgs e) {
            // Leaves IsAccepted untouched, but any values typed into the fields stay in the
            // properties.
            this.Navigation.PopModalAsync();
        }
        
        public string SeriesNo {
            get {
                return this._SeriesNo;
            }
            set {
                this._SeriesNo = value;
                this.OnPropertyChanged("SeriesNo");
            }
        }
        
        public string StyleNo {
            get {
                return this._StyleNo;
            }
            set {
                this._StyleNo = value;
                this.OnPropertyChanged("StyleNo");
            }
        }
        
        public string MONo {
            get {
                return this._MONo;
            }
            set {
                this._MONo = value;
                this.OnPropertyChanged("MONo");
            }
        }
        
        public string BundleNo {
            get {
                return this._BundleNo;
            }
            set {
                this._BundleNo = value;
                this.OnPropertyChanged("BundleNo");
            }
        }
        
        public string BundleSize {
            get {
                return this._BundleSize;
            }
            set {
                this._BundleSize = value;
                this.OnPropertyChanged("BundleSize");
            }
        }
        
        public string BundleColor {
            get {
                return this._BundleColor;
            }
            set {
                this._BundleColor = value;
                this.OnPropertyChanged("BundleColor");
            }
        }
        
        public string BundleQty {
            get {
                return this._BundleQty;
            }
            set {
                this._BundleQty = value;
                this.OnPropertyChanged("BundleQty");
            }
        }
        
        /// <summary>
        /// The starting bundle number is required on accept, while BundleNo2 is never checked.
        /// </summary>
        public string BundleNo1 {
            get {
                return this._BundleNo1;
            }
            set {
                this._BundleNo1 = value;
                this.OnPropertyChanged("BundleNo1");
            }
        }
        
        public string BundleNo2 {
            get {
                return this._BundleNo2;
            }
            set {
                this._BundleNo2 = value;
                this.OnPropertyChanged("BundleNo2");
            }
        }

        /// <summary>
        /// A chosen option replaces BundleColor through its setter so the bound view updates; with
        /// choices ["Red","Blue"], picking "Blue" sets BundleColor to "Blue".
        /// </summary>
        private async void PickColorButton_Clicked(object sender, EventArgs e) {
            string mstr_result = await DisplayActionSheet("请选择颜色：", "取消", null, this.MOInfoExtList[1]);
            // Tapping outside the sheet returns null, which keeps the colour as cancel does.
            if (mstr_result != null && mstr_result != "取消")
                this.BundleColor = mstr_result;
        }

        private async void PickSizeButton_Clicked(object sender, EventArgs e) {
            // A null result here likewise keeps the size.
            string mstr_result = await DisplayActionSheet("请选择尺码：", "取消", null, this.MOInfoExtList[2]);
            // A result equal to the cancel text is skipped, so an option with exactly that text
            // could not be chosen.
            if (mstr_result != null && mstr_result != "取消")
                this.BundleSize = mstr_result;
        }
    }
}
