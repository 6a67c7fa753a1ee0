/*
 * A modal page that loads one work record for a product card from a web service, lets the user
 * toggle the record's procedures, and posts the edited record back. ProductCardNo must be set
 * before the page first appears, because the load on Appearing sends it as cardNo. Both calls post
 * employee number, card number and device id as a JSON object and wait for the reply
 * synchronously. The caller reads IsAccepted and AttachTex after the page pops, and AttachTex is
 * only set when IsAccepted is true.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachPage : ContentPage
    {
        /// <summary>
        /// Set to true only after the service accepts the submitted record; it is never reset to
        /// false here.
        /// </summary>
        public bool IsAccepted;

        bool IsLoaded = false;
        public string ProductCardNo = "";
        public string AttachTex = "";

        public AttachPage()
        {
            InitializeComponent();
            // The XAML binds against this page itself, so AttachWorkRecord changes reach the list
            // through OnPropertyChanged.
            this.BindingContext = this;
            this.Appearing += AttachPage_Appearing;
            ListView.ItemTapped += ListView_ItemTapped;
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                Procedure item = e.Item as Procedure;
                // Toggling the tapped Procedure in place edits the same object held in
                // AttachWorkRecord, so the change is carried into the JSON that
                // AcceptButton_Clicked submits.
                item.Selected = !item.Selected;
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
            }
        }

        private void AttachPage_Appearing(object sender, EventArgs e)
        {
            // Appearing fires again whenever the page returns to the foreground, and this flag
            // limits the fetch to the first time.
            if( IsLoaded) return;
            IsLoaded = true;
            try
            {
                HttpClient httpClient = new HttpClient();
                Dictionary<string, string> apiData = new Dictionary<string, string>();
                apiData.Add("employeeNo", Global.EmployeeNo);
                apiData.Add("cardNo", ProductCardNo);
                apiData.Add("deviceId", Global.DeviceId.ToString());
                var content = new StringContent(JsonConvert.SerializeObject(apiData));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var response = httpClient.PostAsync(Global.ServiceBaseAddress + "GetAttachWorkRecord", content).Result;
                if (response.IsSuccessStatusCode)
                {
                    var body = response.Content.ReadAsStringAsync().Result;
                    WorkRecord workRecord = JsonConvert.DeserializeObject<WorkRecord>(body);
                    // A Result.Value of 0 means success; any other value leaves AttachWorkRecord
                    // unset and shows the server's message.
                    if (workRecord.Result.Value == 0)
                    {
                        AttachWorkRecord = workRecord;
                        // A successful reply may still carry a notice, which is shown without
                        // blocking the bind.
                        if (workRecord.Result.Message != null && workRecord.Result.Message != "")
                        {
                            DisplayAlert("注意", workRecord.Result.Message, "关闭");
                        }
                    }
                    else
                    {
                        DisplayAlert("注意", workRecord.Result.Message, "关闭");
                    }
                }
                else
                {
                    DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a JSON parse failure or a null Result, gets the same
                // network alert.
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        private WorkRecord _AttachWorkRecord;
        public WorkRecord AttachWorkRecord
        {
            get
            {
                return _AttachWorkRecord;
            }
            set
            {
                _AttachWorkRecord = value;
                OnPropertyChanged("AttachWorkRecord");
            }
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync();
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The whole bound record, with the user's Selected toggles, is sent as one JSON
                // string inside the outer JSON object.
                string data1 = JsonConvert.SerializeObject(AttachWorkRecord);
                HttpClient httpClient = new HttpClient();
                Dictionary<string, string> apiData = new Dictionary<string, string>();
                apiData.Add("employeeNo", Global.EmployeeNo);
                apiData.Add("cardNo", ProductCardNo);
                apiData.Add("deviceId", Global.DeviceId.ToString());
                apiData.Add("workRecordString", data1);

                var content = new StringContent(JsonConvert.SerializeObject(apiData));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var response = httpClient.PostAsync(Global.ServiceBaseAddress + "SetAttachWorkRecord", content).Result;
                if (response.IsSuccessStatusCode)
                {
                    var body = response.Content.ReadAsStringAsync().Result;
                    Result result = JsonConvert.DeserializeObject<Result>(body);
                    if (result.Value == 0)
                    {
                        // The server's Data text is kept for the caller to read after the modal
                        // closes.
                        AttachTex = result.Data;
                        IsAccepted = true;
                        if (result.Message != null && result.Message != "")
                        {
                            DisplayAlert("注意", result.Message, "关闭");
                        }
                    }
                    else
                    {
                        DisplayAlert("注意", result.Message, "关闭");
                    }
                }
                else
                {
                    DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            // The page closes whether the submit succeeded, was rejected or threw, so callers must
            // check IsAccepted.
            this.Navigation.PopModalAsync();
        }
    }
}
