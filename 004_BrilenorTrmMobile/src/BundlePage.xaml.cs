/*
 * Lists the procedures of one bundle card. On the first appearance it locks portrait orientation,
 * requests the procedures for BundleCarNo from the service and binds them through
 * BundleProcedures. A service error or an exception shows an alert and pops back.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Android.Media;
using System.Collections.ObjectModel;

namespace Brilenor.Trm.Mobile
{
    public partial class BundlePage : ContentPage
    {
        private bool IsLoaded = false;
        private ObservableCollection<BundleProcedure> _BundleProcedures;
        /// <summary>
        /// Read only on the first appearance, so a later change does not reload the list.
        /// </summary>
        public string BundleCarNo = "";
        public BundlePage()
        {
            InitializeComponent();

            BindingContext = this;
            Appearing += BundlePage_Appearing;

        }


        private async void BundlePage_Appearing(object sender, EventArgs e)
        {
            if (IsLoaded) //只加载一次
            {
                return;
            }
            // Set before any await, so an Appearing that fires during the request also returns
            // early.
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
                HttpClient client = new HttpClient();
                string url = Global.ServiceBaseAddress  + "GetBundleProcedures?bundleCardNo=" + this.BundleCarNo;

                // Services above version 1.5 get the V1 endpoint, which also sends the employee
                // number and device id; for example, 1.6 uses it and 1.5 does not.
                if (Global.ServiceVersion > 1.5f)
                {
                    url = Global.ServiceBaseAddress + "GetBundleProcedures_V1?" + "bundleCardNo=" + this.BundleCarNo + "&employeeNo="+Global.EmployeeNo+"&deviceId=" + Global.DeviceId;
                }

                // Awaits the response. Any network or parse error lands in the catch below.
                string ss = await client.GetStringAsync(url);
                BundleProcedureSet result = JsonConvert.DeserializeObject<BundleProcedureSet>(ss);
                if (result.Result.Value == 0)
                {
                    if (result.Result.Message != "")
                        await DisplayAlert("注意", result.Result.Message, "关闭");

                    // A non-empty service message is shown before the list is replaced; the new
                    // collection raises a change notification for the bound list.
                    this.BundleProcedures = new ObservableCollection<BundleProcedure>(result.BundleProcedureList);
                }
                else
                {
                    await DisplayAlert("错误", result.Result.Message, "关闭");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                await Navigation.PopAsync();
            }
        }

        public ObservableCollection<BundleProcedure> BundleProcedures
        {
            get => _BundleProcedures;
            set
            {
                _BundleProcedures = value;
                OnPropertyChanged();
            }
        }
    }
}
