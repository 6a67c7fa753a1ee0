/*
 * This modal form collects either a card number, or an order number plus a bundle number. The
 * order number is prefilled from Global.ManOrder. On accept it stores the chosen value in
 * ProductCardNo and closes itself. The caller reads ProductCardNo after the modal is gone, and it
 * stays empty on cancel.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    public partial class ManualInputPage : ContentPage
    {
        public string ProductCardNo = "";
        public ManualInputPage()
        {
            InitializeComponent();
            this.BindingContext = this;
            MONo = Global.ManOrder;
        }

        string _CardNo = "";
        string _MONo = "";
        string _BundleNo = "";

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            // Input passes when CardNo is filled, or when both MONo and BundleNo are filled.
            if ((MONo.Length <= 0 || BundleNo.Length <= 0) && CardNo.Length <= 0)
            {
                DisplayAlert("错误", "必须录入单号和扎号或者条码号。", "关闭");
                return;
            }

            // A card number takes priority; otherwise MONo "M1" and BundleNo "7" give "M1,7".
            if(CardNo.Length>0)
            {
                ProductCardNo= CardNo;
            }
            else if(BundleNo.Length>0)
            {
                ProductCardNo = MONo + ","+BundleNo;
            }
            this.Navigation.PopModalAsync(); 
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync(); 
        }

        public string CardNo { 
            get { return _CardNo; }
            set { 
                _CardNo = value; OnPropertyChanged("CardNo"); }
        }
        public string MONo { 
            get { return _MONo; }
            set { _MONo = value; OnPropertyChanged("MONo"); }
        }
        public string BundleNo { 
            get { return _BundleNo; }
            set { _BundleNo = value; OnPropertyChanged("BundleNo"); }
        }
    }
}
