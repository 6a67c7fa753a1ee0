/*
 * Shows the signed-in employee an authorization barcode fetched from the service. Each time the
 * page appears, a user who is not logged in is sent to LoginPage or SettingPage. Otherwise the
 * page locks portrait orientation and requests a fresh code, and the refresh button repeats that
 * request. GetAuthorizeCode posts the employee number, card number and device id from Global. The
 * barcode view ends up visible only when the service answers with a zero result value.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace Brilenor.Ems.Mobile
{
    public partial class AuthorizeCodePage : ContentPage
    {
        public AuthorizeCodePage()
        {
            InitializeComponent();
            this.BindingContext = this;
            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;
            // Appends " V", the version name, "." and the version code to the title set in XAML.
            this.Title += " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();
            // Exceptions from the barcode view are swallowed here and in GetAuthorizeCode, so a
            // rendering failure leaves the rest of the page working.
            try
            {
                BarcodeImage.BarcodeOptions.Height = 30;
                BarcodeImage.BarcodeOptions.Width = 100;
                BarcodeImage.BarcodeValue = "000000";
            }
            catch (Exception)
            {
            }
        }
        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// There is no once-only guard here, so every return to this page fetches a new code after
        /// login.
        /// </summary>
        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            // When not logged in, public devices go to LoginPage and other devices go to
            // SettingPage. The return skips the fetch, which then happens on the next appearance.
            if (Global.IsLogin == false)
            {
                Page page;

                if (Global.IsPublicDevice == true)
                {
                    page = new LoginPage();
                }
                else
                {
                    page = new SettingPage();
                }
                await Navigation.PushAsync(page);
                return;
            }

            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }
            await GetAuthorizeCode();

        }

        async Task GetAuthorizeCode()
        {
            // Starts false, so every failure path ends with the barcode hidden: a non-success
            // status, a nonzero Value, or an exception.
            bool visible = false;
            
            try
            {
                var client = new HttpClient();
                Dictionary<string, string> dataset = new Dictionary<string, string>();
                dataset.Add("employeeNo", Global.EmployeeNo);
                dataset.Add("password", Global.CardNo);
                dataset.Add("deviceId", Global.DeviceId.ToString());
                // The body is a JSON object with the keys employeeNo, password and deviceId, and
                // password carries Global.CardNo.
                StringContent content = new StringContent(JsonConvert.SerializeObject(dataset));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var response = await client.PostAsync(Global.ServiceBaseAddress + "GetAuthorizeCode", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonString = await response.Content.ReadAsStringAsync();
                    Result result = JsonConvert.DeserializeObject<Result>(jsonString);
                    // A zero Value means success and Data holds the barcode text. A non-empty
                    // Message is still shown as a notice after the code is set.
                    if (result.Value == 0)
                    {
                        try
                        {
                            visible = true;
                            BarcodeImage.BarcodeOptions.Height = 30;
                            BarcodeImage.BarcodeOptions.Width = 100;
                            BarcodeImage.BarcodeValue = result.Data;
                        }
                        catch (Exception)
                        {
                        }

                        if (result.Message != null && result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }

                    }
                    else
                    {
                        // Any other Value shows the service message and leaves the barcode hidden.
                        await DisplayAlert("注意", result.Message, "关闭");
                    }
                }
                else
                {
                    // A non-success HTTP status and any thrown exception (network or JSON) get the
                    // same connectivity alert.
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            BarcodeImage.IsVisible = visible;
        }
        private async void RefreshButton_Clicked(object sender, EventArgs e)
        {
            await GetAuthorizeCode();
        }
    }
}
