/*
 * Loads and lists the procedures of one bundle card. BundleCarNo must be set before the page first
 * appears. The first Appearing locks portrait orientation, asks the service for the card's
 * procedures and fills the bound BundleProcedures collection. A service error or exception shows
 * an alert and pops the page. Later appearances do nothing, because IsLoaded is set before the
 * request.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    public partial class BundlePage : ContentPage
    {
        private bool IsLoaded = false;
        public string BundleCarNo = "";
        public BundlePage()
        {
            InitializeComponent();
            this.BindingContext = this;
            this.Appearing += BundlePage_Appearing;
        }
        private async void BundlePage_Appearing(object sender, EventArgs e)
        {
            if (IsLoaded)
            {
                return;
            }
            IsLoaded = true;
            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }
            try
            {
                var client = new HttpClient();
                // Services newer than 1.5 get the V1 endpoint, which also takes the employee
                // number and device id. For example, version 1.5 uses the plain endpoint and 1.6
                // uses V1.
                string queryString = Global.ServiceBaseAddress + "GetBundleProcedures?bundleCardNo=" + BundleCarNo ;
                if (Global.ServiceVersion > 1.5f)
                {
                    queryString = Global.ServiceBaseAddress + "GetBundleProcedures_V1?bundleCardNo=" + BundleCarNo+"&employeeNo="+Global.EmployeeNo + "&deviceId=" + Global.DeviceId;
                }
                string jsonString = await client.GetStringAsync(queryString);
                BundleProcedureSet set = JsonConvert.DeserializeObject<BundleProcedureSet>(jsonString);
                // A nonzero Value is a refusal: the message is shown and the page is left.
                if (set.Result.Value != 0)
                {
                    await DisplayAlert("错误", set.Result.Message, "关闭");
                    await Navigation.PopAsync();
                    return;
                }
                // A successful answer can still carry a message, which is shown before the list
                // fills.
                if (set.Result.Message != "")
                {
                    await DisplayAlert("注意", set.Result.Message, "关闭");
                }
                // Replacing the whole collection raises the property change, so the bound list
                // picks up the new items.
                BundleProcedures = new ObservableCollection<BundleProcedure>(set.BundleProcedureList);
            }
            catch (Exception)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                await Navigation.PopAsync();
            }
        }
        private ObservableCollection<BundleProcedure> _BundleProcedures;
        public ObservableCollection<BundleProcedure> BundleProcedures
        {
            get
            {
                return _BundleProcedures;
            }
            set
            {
                _BundleProcedures = value;
                OnPropertyChanged("BundleProcedures");
            }
        }
    }
}
