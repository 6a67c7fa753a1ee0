/*
 * Shows the signed-in employee's authorization code as a barcode. Each time the page appears it
 * checks the login first: without one it pushes LoginPage on a public device or SettingPage
 * otherwise, and stops there. With a login it locks portrait orientation and fetches the code from
 * the service; the refresh button repeats that fetch. The barcode image stays visible only after a
 * fetch that succeeds.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Collections.Generic;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;

namespace Brilenor.Trm.Mobile
{
    public partial class AuthorizeCodePage : ContentPage
    {
        public AuthorizeCodePage()
        {
            InitializeComponent();

            BindingContext = this;
            Appearing += MainPage_Appearing;
            Disappearing += MainPage_Disappearing;
            // The title becomes the XAML title followed by " V", the version name, a dot and the
            // version code.
            Title = Title + " V" + Global.AppVersion.GetVersionName() +"."+ Global.AppVersion.GetVersionCode();
            try
            {
                BarcodeImage.BarcodeOptions.Height = 30;
                BarcodeImage.BarcodeOptions.Width = 100;
                // Gives the barcode view its size and a fixed value before the first fetch; any
                // exception raised here is swallowed.
                BarcodeImage.BarcodeValue = "000000";
            }
            catch (Exception)
            {
            }

        }

        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }

        private async void MainPage_Appearing(object sender, EventArgs e)
        {

            // Without a login the fetch is skipped, and this handler runs again when the pushed
            // page is popped and this page reappears.
            if (!Global.IsLogin)
            {
                Page page;
                if (Global.IsPublicDevice)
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

        private async Task GetAuthorizeCode()
        {
            // Becomes true only once a code has been placed in the barcode, so every failure path
            // below ends with the image hidden.
            bool visible = false;
            try
            {
                HttpClient client = new HttpClient();
                Dictionary<string, string> obj = new Dictionary<string, string>();
                obj.Add("employeeNo", Global.EmployeeNo);
                // The card number goes in the password field of the JSON body, next to the
                // employee number and device id.
                obj.Add("password", Global.CardNo);
                obj.Add("deviceId", Global.DeviceId.ToString());
                StringContent stringContents = new StringContent(JsonConvert.SerializeObject(obj));
                stringContents.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                HttpResponseMessage response = client.PostAsync(Global.ServiceBaseAddress + "GetAuthorizeCode", stringContents).Result;
                if (response.IsSuccessStatusCode)
                {
                   Result result = JsonConvert.DeserializeObject<Result>(response.Content.ReadAsStringAsync().Result);
                    // A Value of 0 means success, with the code in Data; any other value shows the
                    // service message instead.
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
                            await DisplayAlert("注意", result.Message, "关闭");
                    }
                    else
                    {
                        await DisplayAlert("注意", result.Message, "关闭");
                    }
                }
                else
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception ex)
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
