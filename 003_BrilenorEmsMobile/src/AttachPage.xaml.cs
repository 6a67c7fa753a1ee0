/*
 * A modal page for attaching a work record to a product card. On first appearance it posts the
 * employee number, card number and device id to GetAttachWorkRecord and binds the returned record
 * to the page. Tapping a procedure in the list toggles its Selected flag. Accept sends the whole
 * record back to SetAttachWorkRecord, then closes the page, and Cancel only closes it.
 * ProductCardNo is read on first appearance, so callers set it before showing the page.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AttachPage : ContentPage
    {
        /// <summary>
        /// Becomes true only when SetAttachWorkRecord answers with Value 0; it stays false after
        /// cancel, HTTP failure, exception or a non-zero result, so the caller can read it once the
        /// modal closes.
        /// </summary>
        public bool IsAccepted;
        private bool IsLoaded;
        public string ProductCardNo = "";
        private WorkRecord _AttachWorkRecord;
        /// <summary>
        /// Holds the Data string of a successful accept, otherwise stays empty.
        /// </summary>
        public string AttachTex = "";

        public AttachPage()
        {
            InitializeComponent();
            // The page is its own binding source, so XAML bindings reach AttachWorkRecord, whose
            // setter raises the change notification.
            this.BindingContext = this;
            this.Appearing += AttachPage_Appearing;

            ListView.ItemTapped += ListView_ItemTapped;
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem afterwards removes the highlight and lets the same row be
                // tapped again to flip Selected back; any exception here, such as a non-Procedure
                // item, is ignored.
                var procedure = e.Item as Procedure;
                procedure.Selected = !procedure.Selected;
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception)
            {
            }
        }

        private void AttachPage_Appearing(object sender, EventArgs e)
        {
            if (IsLoaded)
            {
                return;
            }
            // Set before the request, so a failed fetch is not retried when the page appears
            // again.
            IsLoaded = true;

            try
            {
                HttpClient Client = new HttpClient();
                Dictionary<string, string> Params = new Dictionary<string, string>();
                Params.Add("employeeNo", Global.EmployeeNo);
                Params.Add("cardNo", ProductCardNo);
                Params.Add("deviceId", Global.DeviceId.ToString());
                StringContent Httpcontent = new StringContent(JsonConvert.SerializeObject(Params));
                Httpcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // Result blocks the calling thread until the service answers.
                var response = Client.PostAsync(Global.ServiceBaseAddress + "GetAttachWorkRecord", Httpcontent).Result;
                if (response.IsSuccessStatusCode)
                {
                    WorkRecord workRecord = JsonConvert.DeserializeObject<WorkRecord>(response.Content.ReadAsStringAsync().Result);
                    // Value 0 means success: the record is bound and any message is shown as a
                    // notice. Any other value leaves the record unbound and shows the message.
                    if (workRecord.Result.Value == 0)
                    {
                        AttachWorkRecord = workRecord;
                        if (workRecord.Result.Message != null && workRecord.Result.Message != "")
                        {
                            this.DisplayAlert("注意", workRecord.Result.Message, "关闭");
                        }
                    }
                    else
                    {
                        this.DisplayAlert("注意", workRecord.Result.Message, "关闭");
                    }
                }
                else
                {
                    this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception)
            {
                // An exception gives the same alert as a non-success status code.
                this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        public WorkRecord AttachWorkRecord
        {
            get => _AttachWorkRecord;
            set
            {
                _AttachWorkRecord = value;
                base.OnPropertyChanged("AttachWorkRecord");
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
                // The Selected flags toggled in the list travel back inside this JSON string,
                // which is then nested as one value in the JSON body.
                string workRecordString = JsonConvert.SerializeObject(AttachWorkRecord);
                HttpClient Client = new HttpClient();
                Dictionary<string, string> Params = new Dictionary<string, string>();
                Params.Add("employeeNo", Global.EmployeeNo);
                Params.Add("cardNo", ProductCardNo);
                Params.Add("deviceId", Global.DeviceId.ToString());
                Params.Add("workRecordString", workRecordString);
                StringContent Httpcontent = new StringContent(JsonConvert.SerializeObject(Params));
                Httpcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var response = Client.PostAsync(Global.ServiceBaseAddress + "SetAttachWorkRecord", Httpcontent).Result;
                if (response.IsSuccessStatusCode)
                {
                    Result result = JsonConvert.DeserializeObject<Result>(response.Content.ReadAsStringAsync().Result);
                    if (result.Value == 0)
                    {
                        AttachTex = result.Data;
                        IsAccepted = true;
                        if (result.Message != null && result.Message != "")
                        {
                            this.DisplayAlert("注意", result.Message, "关闭");
                        }
                    }
                    else
                    {
                        this.DisplayAlert("注意", result.Message, "关闭");
                    }
                }
                else
                {
                    this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception)
            {
                this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            // Runs after success, failure or exception alike; the alerts are not awaited, so the
            // page starts closing straight away.
            this.Navigation.PopModalAsync();
        }
    }
}
