/*
 * Looks up an MO by keyword through a web service, shows its header fields and a table in the
 * page's list view, and lets the user create or edit the MO and add or edit its bundles through
 * modal dialogs. The page is its own binding context, so the bound properties below feed the XAML
 * and each setter raises a change notification. Each server call builds a URI or JSON body from
 * Global.EmployeeNo and Global.DeviceId. It reads a reply whose Result carries Value, Message and
 * Data, and treats any nonzero Value as an error. MOInfoExtList is the shared state: a load, a
 * bundle change or a new MO replaces it, and the bundle dialogs receive it. Most actions first
 * check that an MO is loaded, through MOInfoExtList or an empty MONo.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditMOBundlesPage : ContentPage
    {
        /// <summary>
        /// Rows of strings taken from the server's Data field. Row 0 holds style, MO, series,
        /// client and the allow-edit flag, in that order, and is read by index. It stays null until
        /// a load or a new MO succeeds, which EditMOButton_Clicked checks.
        /// </summary>
        List<string[]> MOInfoExtList;
        bool _IsAllowEditMO;
        /// <summary>
        /// Starts unchecked to match IsAllowEditMO's default of false.
        /// </summary>
        string _ImageSrc = "Image_Unchecked.png";
        /// <summary>
        /// These start empty rather than null; the bundle and procedure handlers treat an empty
        /// MONo as no order loaded.
        /// </summary>
        string _SeriesNo = "";
        string _StyleNo = "";
        string _MONo = "";
        string _Keyword = "";
        string _Client = "";
        
        public EditMOBundlesPage()
		{
			InitializeComponent ();
			// Binding to the page itself lets the XAML bind directly to the properties here, and
			// each setter's OnPropertyChanged refreshes the view.
			BindingContext = this;
		}

        public bool IsAllowEditMO
        {
            get { return _IsAllowEditMO; }
            set
            {
                _IsAllowEditMO = value;
                // The view sees this flag through ImageSrc: setting it picks the checked or
                // unchecked image name, and that setter raises the notification.
                ImageSrc = _IsAllowEditMO ? "Image_Checked.png" : "Image_Unchecked.png";
            }
        }

        public string ImageSrc
        {
            get { return _ImageSrc; }
            set
            {
                _ImageSrc = value;
                OnPropertyChanged("ImageSrc");
            }
        }

        public string SeriesNo
        {
            get { return _SeriesNo; }
            set
            {
                _SeriesNo = value;
                OnPropertyChanged("SeriesNo");
            }
        }

        public string StyleNo
        {
            get { return _StyleNo; }
            set
            {
                _StyleNo = value;
                OnPropertyChanged("StyleNo");
            }
        }

        public string MONo
        {
            get { return _MONo; }
            set
            {
                _MONo = value;
                OnPropertyChanged("MONo");
            }
        }

        public string Keyword
        {
            get { return _Keyword; }
            set
            {
                _Keyword = value;
                OnPropertyChanged("Keyword");
            }
        }

        public string Client
        {
            get { return _Client; }
            set
            {
                _Client = value;
                OnPropertyChanged("Client");
            }
        }

        private async void QueryButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                HttpClient httpClient = new HttpClient();

                // Keyword is escaped, and a null keyword is sent as empty; employee and device
                // identify the caller on each request.
                string RequestUri = Global.ServiceBaseAddress + "GetMOList?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() + "&keyword=" + Uri.EscapeDataString(this.Keyword ?? "");

                // The reply is awaited; any HTTP or socket failure lands in the catch and is
                // reported as a network problem.
                string JsonResult = await httpClient.GetStringAsync(RequestUri);

                // A Value other than 0 means the server refused. With Value 0, a nonempty Message
                // is a notice shown before continuing.
                Result result = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(JsonResult);
                
                if (result != null)
                {
                    if (result.Value != 0)
                    {
                        await DisplayAlert("错误", result.Message, "关闭");
                        return;
                    }

                    if (result.Message != "")
                    {
                        await DisplayAlert("注意", result.Message, "关闭");
                    }

                    // Data is itself a JSON string, so it is deserialized a second time into the
                    // list of matching MO numbers.
                    List<string> MOList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(result.Data);

                    if (MOList != null)
                    {
                        string strMO = "";

                        // Zero matches alerts and loads nothing, and exactly one match is loaded
                        // without asking. Two or more go through an action sheet; for example,
                        // matches A and B give a sheet with A, B and the cancel button.
                        if (MOList.Count == 0)
                        {
                            await DisplayAlert("注意", "没有找到匹配的制单。", "关闭");
                        }
                        else if (MOList.Count == 1)
                        {
                            strMO = MOList[0];
                        }
                        else
                        {
                            string strR = await DisplayActionSheet("请选择制单：", "取消", null, MOList.ToArray());

                            // A sheet dismissed without a choice returns null, which leaves strMO
                            // empty as "取消" does.
                            if (strR != null && strR != "取消")
                            {
                                strMO = strR;
                            }
                        }

                        // An empty strMO means no match or a cancelled choice, so nothing is
                        // fetched.
                        if (strMO != "")
                        {
                            await GetMOInfo(strMO);
                        }
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Fetches one MO and fills the page: the header properties come from row 0 of Data, and
        /// the list view from the first table of the reply.
        /// </summary>
        private async Task GetMOInfo(string strMO)
        {
            try
            {
                HttpClient httpClient = new HttpClient();

                string RequestUri = Global.ServiceBaseAddress + "GetMOInfo?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() + "&mo=" + Uri.EscapeDataString(strMO ?? "");

                string JsonResult = await httpClient.GetStringAsync(RequestUri);

                MobileDataSet mds = Newtonsoft.Json.JsonConvert.DeserializeObject<MobileDataSet>(JsonResult);

                if (mds != null)
                {
                    // The same Value and Message rules as the query apply, here read from the data
                    // set's Result.
                    if (mds.Result.Value != 0)
                    {
                        await DisplayAlert("错误", mds.Result.Message, "关闭");
                        return;
                    }

                    if (mds.Result.Message != "")
                    {
                        await DisplayAlert("注意", mds.Result.Message, "关闭");
                    }
                    
                    // Replaces the shared list, so dialogs opened later see this MO's rows.
                    MOInfoExtList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);

                    this.StyleNo = MOInfoExtList[0][0];
                    this.MONo = MOInfoExtList[0][1];
                    this.SeriesNo = MOInfoExtList[0][2];
                    this.Client = MOInfoExtList[0][3];
                    // bool.Parse accepts only "True" or "False", ignoring case. Any other text, a
                    // missing row or an array shorter than five throws, and the catch reports it
                    // as a network error.
                    this.IsAllowEditMO = bool.Parse(MOInfoExtList[0][4]);

                    Global.PushDataTableToListView(ListView, mds.Tables[0]);
                }
            }
            catch (Exception)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Reopens the MO dialog pre-filled with the loaded values; nothing happens until an MO has
        /// been loaded.
        /// </summary>
        private async void EditMOButton_Clicked(object sender, EventArgs e)
        {
            if (MOInfoExtList == null) return;

            CreateMOPage dataPage = new CreateMOPage();

            dataPage.StyleNo = StyleNo;
            dataPage.MONo = MONo;
            dataPage.SeriesNo = SeriesNo;
            dataPage.Client = Client;
            dataPage.IsAllowEditMO = IsAllowEditMO;

            // IsAccepted is read only after ShowModal's task completes.
            await Global.ShowModal(this, dataPage);

            if (dataPage.IsAccepted)
            {
                // The bool result is not used here, since SetMOInfo shows its own alerts and
                // updates the properties itself.
                await SetMOInfo(dataPage.StyleNo, dataPage.MONo, dataPage.SeriesNo, dataPage.Client, dataPage.IsAllowEditMO);
            }
        }

        /// <summary>
        /// Returns true only when the POST succeeded and the reply's Value is 0; only then does it
        /// copy the saved values to the bound properties. MOInfoExtList is left unchanged by this
        /// method.
        /// </summary>
        private async Task<bool> SetMOInfo(string styleNo, string moNo, string seriesNo, string client, bool isAllowEditMO)
        {
            try
            {
                // The five values go in the same order row 0 uses, with the flag as
                // bool.ToString() "True" or "False", which bool.Parse reads back. The resulting
                // JSON array text is then placed as a string inside the outer JSON body, so it is
                // encoded twice.
                var moInfoString = Newtonsoft.Json.JsonConvert.SerializeObject(new string[] { styleNo, moNo, seriesNo, client, isAllowEditMO.ToString() });

                HttpClient httpClient = new HttpClient();
                Dictionary<string, string> jsonDictionary = new Dictionary<string, string>();
                jsonDictionary.Add("employeeNo", Global.EmployeeNo);
                jsonDictionary.Add("deviceId", Global.DeviceId.ToString());
                jsonDictionary.Add("moInfoString", moInfoString);
                
                StringContent Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(jsonDictionary));
                Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                // Unlike the queries, this is a JSON POST. A non-success status gets the network
                // alert and a false result.
                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetMOInfo", Content);
                
                if (response.IsSuccessStatusCode == true)
                {
                    // A body that deserializes to null throws on result.Value and ends in the
                    // catch, returning false.
                    Result result = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(await response.Content.ReadAsStringAsync());
                    if (result.Value == 0)
                    {
                        this.StyleNo = styleNo;
                        this.MONo = moNo;
                        this.SeriesNo = seriesNo;
                        this.Client = client;
                        this.IsAllowEditMO = isAllowEditMO;
                        return true;
                    }
                    else
                    {
                        await DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                else
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            // Reached on every failure path, each after an alert.
            return false;
        }
        
        /// <summary>
        /// Opens the same dialog blank with the flag off, so a save creates a new MO from nothing.
        /// </summary>
        private async void NewMOButton_Clicked(object sender, EventArgs e)
        {
            CreateMOPage dataPage = new CreateMOPage();

            dataPage.StyleNo = "";
            dataPage.MONo = "";
            dataPage.SeriesNo = "";
            dataPage.Client = "";
            dataPage.IsAllowEditMO = false;

            await Global.ShowModal(this, dataPage);

            if (dataPage.IsAccepted)
            {
                // The local cache is rebuilt from the dialog values only once the save succeeded;
                // on failure SetMOInfo has shown an alert and the loaded order stays as it was.
                if (!await SetMOInfo(dataPage.StyleNo, dataPage.MONo, dataPage.SeriesNo, dataPage.Client, dataPage.IsAllowEditMO)) return;

                // Rebuilds the list locally instead of refetching. Row 0 comes from the dialog in
                // the server's order, two empty rows give the list three entries, and an empty
                // table clears the list view.
                MOInfoExtList = new List<string[]>();
                MOInfoExtList.Add(new string[] { dataPage.StyleNo, dataPage.MONo, dataPage.SeriesNo, dataPage.Client, dataPage.IsAllowEditMO.ToString() });
                MOInfoExtList.Add(new string[0]);
                MOInfoExtList.Add(new string[0]);
                Global.PushDataTableToListView(ListView, new MobileDataTable());
            }
        }

        private async void AddBundlesButton_Clicked(object sender, EventArgs e)
        {
            // Needs a loaded MO; MONo stays empty until a load, a save or a new MO sets it.
            if (MONo == "") return;
            
            CreateBundleBatchPage dataPage = new CreateBundleBatchPage();
            // The dialog gets the same list object, not a copy.
            dataPage.MOInfoExtList = this.MOInfoExtList;

            await Global.ShowModal(this, dataPage);

            if (dataPage.IsAccepted)
            {
                try
                {
                    // Color, size, count and quantity are sent as one JSON array string under
                    // moBundlesString, with the MO in its own field.
                    var moBundlesArray = Newtonsoft.Json.JsonConvert.SerializeObject(new string[] { dataPage.BundleColor, dataPage.BundleSize, dataPage.BundleCount, dataPage.BundleQty });

                    HttpClient httpClient = new HttpClient();
                    string strResult = "";

                    Dictionary<string, string> jsonDictionary = new Dictionary<string, string>();
                    jsonDictionary.Add("employeeNo", Global.EmployeeNo);
                    jsonDictionary.Add("deviceId", Global.DeviceId.ToString());
                    jsonDictionary.Add("mo", this.MONo);
                    jsonDictionary.Add("moBundlesString", moBundlesArray);
                    
                    StringContent Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(jsonDictionary));
                    Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetMOBundles", Content);

                    if (response.IsSuccessStatusCode == true)
                    {
                        strResult = await response.Content.ReadAsStringAsync();
                        
                        MobileDataSet mds = Newtonsoft.Json.JsonConvert.DeserializeObject<MobileDataSet>(strResult);

                        if (mds != null)
                        {
                            if (mds.Result.Value != 0)
                            {
                                await DisplayAlert("错误", mds.Result.Message, "关闭");
                                return;
                            }

                            if (mds.Result.Message != "")
                            {
                                await DisplayAlert("注意", mds.Result.Message, "关闭");
                            }
                            
                            // The reply carries the refreshed MO rows and table, so the page
                            // reloads from it as GetMOInfo does, with the same parse rules for row
                            // 0.
                            MOInfoExtList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);

                            this.StyleNo = MOInfoExtList[0][0];
                            this.MONo = MOInfoExtList[0][1];
                            this.SeriesNo = MOInfoExtList[0][2];
                            this.Client = MOInfoExtList[0][3];
                            this.IsAllowEditMO = bool.Parse(MOInfoExtList[0][4]);

                            Global.PushDataTableToListView(ListView, mds.Tables[0]);
                        }
                    }
                    else
                    {
                        await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
        }

        /// <summary>
        /// Follows the same round trip as AddBundlesButton_Clicked, but posts two bundle numbers,
        /// color, size and quantity to EditMOBundles.
        /// </summary>
        private async void EditBundlesButton_Clicked(object sender, EventArgs e)
        {
            if (MONo == "") return;

            EditBundleBatchPage batchPage = new EditBundleBatchPage();
            batchPage.MOInfoExtList = this.MOInfoExtList;

            await Global.ShowModal(this, batchPage);

            // A dismissed or declined dialog sends nothing and leaves the page as it was.
            if (!batchPage.IsAccepted) return;

            try
            {
                var bundlesJson = Newtonsoft.Json.JsonConvert.SerializeObject(new string[] { batchPage.BundleNo1, batchPage.BundleNo2, batchPage.BundleColor, batchPage.BundleSize, batchPage.BundleQty });

                HttpClient httpClient = new HttpClient();

                Dictionary<string, string> requestFields = new Dictionary<string, string>();
                requestFields.Add("employeeNo", Global.EmployeeNo);
                requestFields.Add("deviceId", Global.DeviceId.ToString());
                requestFields.Add("mo", this.MONo);
                requestFields.Add("moBundlesString", bundlesJson);

                StringContent Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(requestFields));
                Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "EditMOBundles", Content);

                if (!response.IsSuccessStatusCode)
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                    return;
                }

                MobileDataSet mds = Newtonsoft.Json.JsonConvert.DeserializeObject<MobileDataSet>(await response.Content.ReadAsStringAsync());

                // A null reply ends silently, with no alert and no change to the page.
                if (mds == null) return;

                if (mds.Result.Value != 0)
                {
                    await DisplayAlert("错误", mds.Result.Message, "关闭");
                    return;
                }

                if (mds.Result.Message != "")
                {
                    await DisplayAlert("注意", mds.Result.Message, "关闭");
                }

                MOInfoExtList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);

                string[] moInfo = MOInfoExtList[0];
                this.StyleNo = moInfo[0];
                this.MONo = moInfo[1];
                this.SeriesNo = moInfo[2];
                this.Client = moInfo[3];
                this.IsAllowEditMO = bool.Parse(moInfo[4]);

                Global.PushDataTableToListView(ListView, mds.Tables[0]);
            }
            catch (Exception)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        private async void ProceduresButton_Clicked(object sender, EventArgs e)
        {
            if (MONo == "") return;

            EditMOProceduresPage proceduresPage = new EditMOProceduresPage();
            proceduresPage.MONo = MONo;

            // Pushed on the navigation stack instead of shown modally, and nothing is read back
            // from it afterwards.
            await Navigation.PushAsync(proceduresPage);
        }

        private void CuttingSheetButton_Clicked(object sender, EventArgs e)
        {
        }
    }
}
