/*
 * Finds one MO by keyword, shows its header fields and bundle list, and sends header and bundle
 * changes to a web service. A keyword query can lead to a choice among several matches, and then
 * GetMOInfo loads the chosen MO. Each later edit opens a page seeded from the loaded state. When
 * that page is accepted, the handler posts JSON and, for bundle changes, redraws the page from the
 * server's reply. The handlers share MOInfoExtList and the bound header properties, and GetMOInfo,
 * SetMOInfo, NewMOButton_Clicked and both bundle handlers overwrite them. Every reply carries a
 * Result whose Value of zero means success; a non-empty Message is shown first as a notice.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.SimpleAudioPlayer;
using static System.Net.Mime.MediaTypeNames;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Brilenor.Trm.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditMOBundlesPage : ContentPage
	{
        /// <summary>
        /// Row 0 holds the loaded header as five strings in the order StyleNo, MONo, SeriesNo,
        /// Client, IsAllowEditMO, with the flag written as "True" or "False". The whole list is
        /// handed to the bundle pages. It stays null until an MO is loaded or created, and
        /// EditMOButton_Clicked checks for that.
        /// </summary>
        private List<string[]> MOInfoExtList;
        private bool _IsAllowEditMO = false;

        public EditMOBundlesPage ()
		{
            InitializeComponent ();
            // XAML bindings resolve against this page's own properties, so each setter that raises
            // OnPropertyChanged updates the view.
            BindingContext = this;
		}

        private async void QueryButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                var url = Global.ServiceBaseAddress + "GetMOList" + "?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() +
                                  "&keyword=" + Keyword;
                var json = await httpClient.GetStringAsync(url);
                // The match list arrives as JSON text inside Result.Data, so the reply is parsed
                // twice: first as a Result, then Data as a list of strings.
                var res = JsonConvert.DeserializeObject<Result>(json);
                if (res != null)
                {
                    // A nonzero Value is a refusal; its Message is shown and nothing is loaded.
                    if (res.Value != 0)
                    {
                        await DisplayAlert("错误", res.Message, "关闭");
                        return;
                    }
                    else
                    {
                        // On success a non-empty Message is only a notice, and the code still goes
                        // on to read Data.
                        if (res.Message != "")
                        {
                            await DisplayAlert("注意", res.Message, "关闭");
                        }
                        var data = JsonConvert.DeserializeObject<List<string>>(res.Data);
                        if (data != null)
                        {
                            var selMO = "";
                            // With no match nothing is loaded, and one match is loaded without
                            // asking. Several matches let the user pick, and the cancel text or a
                            // dismissed sheet (null) leaves selMO empty.
                            if (data.Count == 0)
                            {
                                await DisplayAlert("注意", "没有找到匹配的制单。", "关闭");
                            }
                            else if (data.Count == 1)
                            {
                                selMO = data[0];
                            }
                            else
                            {
                                // Passing null for the destroy button leaves only the cancel text
                                // and the matches as choices. For example, matches "A1" and "A2"
                                // give a sheet with those two entries plus the cancel text.
                                var action = await DisplayActionSheet("请选择制单：", "取消", null,
                                    data.ToArray());
                                if (action != null && action != "取消")
                                {
                                    selMO = action;
                                }
                            }
                            if (selMO != "")
                            {
                                // GetMOInfo catches its own errors and shows its own alerts, so
                                // nothing it does reaches the catch below.
                                await GetMOInfo(selMO);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure here lands in this catch and shows the same connectivity alert.
                // That includes an HTTP error status, which makes GetStringAsync throw, and
                // unreadable JSON.
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Loads one MO by number. Result.Data becomes MOInfoExtList and fills the header
        /// properties from row 0, and Tables[0] fills the list view. A refusal returns before
        /// anything on the page changes.
        /// </summary>
        private async Task GetMOInfo(string strMO)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                var url = Global.ServiceBaseAddress + "GetMOInfo" + "?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() +
                                  "&mo=" + strMO;
                var json = await httpClient.GetStringAsync(url);
                MobileDataSet mds = JsonConvert.DeserializeObject<MobileDataSet>(json);
                if (mds != null)
                {
                    if (mds.Result.Value != 0)
                    {
                        await DisplayAlert("错误", mds.Result.Message, "关闭");
                        return;
                    }
                    else
                    {
                        if (mds.Result.Message != "")
                        {
                            await DisplayAlert("注意", mds.Result.Message, "关闭");
                        }
                        MOInfoExtList = JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);
                        // The five header values are read by position, in the order SetMOInfo
                        // writes them. The same block appears in both bundle handlers, so all
                        // three must keep this order.
                        StyleNo = MOInfoExtList[0][0];
                        MONo = MOInfoExtList[0][1];
                        SeriesNo = MOInfoExtList[0][2];
                        Client = MOInfoExtList[0][3];
                        // Boolean.Parse accepts "True" or "False" in any case, which matches what
                        // bool.ToString writes. Any other text throws and ends in the catch below.
                        IsAllowEditMO = Boolean.Parse(MOInfoExtList[0][4]);

                        // The list shows only Tables[0]; any further tables in the reply are not
                        // displayed.
                        Global.PushDataTableToListView(ListView, mds.Tables[0]);
                    }
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Opens CreateMOPage prefilled with the loaded header, including the edit flag, so the
        /// header can be changed. Nothing happens until an MO has been loaded or created.
        /// </summary>
        private async void EditMOButton_Clicked(object sender, EventArgs e)
        {
            if (MOInfoExtList != null)
            {
                var page = new CreateMOPage();
                page.StyleNo = StyleNo;
                page.MONo = MONo;
                page.SeriesNo = SeriesNo;
                page.Client = Client;
                page.IsAllowEditMO = IsAllowEditMO;
                await Global.ShowModal(this, page);
                // Only an accepted page sends the edited values; otherwise the current header
                // stays.
                if (page.IsAccepted)
                {
                    await SetMOInfo(page.StyleNo, page.MONo, page.SeriesNo, page.Client, page.IsAllowEditMO);
                }
            }
        }

        /// <summary>
        /// Saves an MO header and returns true only when the HTTP status is a success and the
        /// reply's Value is 0. Only in that case are the bound properties set to the saved values.
        /// Every other outcome shows an alert and returns false, and the page is left unchanged.
        /// MOInfoExtList is not touched here, so row 0 keeps its earlier values until a later reply
        /// or NewMOButton_Clicked replaces the list.
        /// </summary>
        private async Task<bool> SetMOInfo(string styleNo, string moNo, string seriesNo, string client, bool isAllowEditMO)
        {
            try
            {
                // The header goes as a JSON array in row 0's five-slot order, for example
                // ["S1","M1","01","C1","True"]. That array's text then becomes one string value
                // inside the outer JSON body.
                var strMOInfoExt = JsonConvert.SerializeObject(new string[] { styleNo, moNo, seriesNo, client,
                    isAllowEditMO.ToString()});

                //将数据发送回服务器
                HttpClient httpClient = new HttpClient();
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("moInfoString", strMOInfoExt);
                // postData becomes a flat JSON object with the keys employeeNo, deviceId and
                // moInfoString. Setting ContentType replaces the text/plain type that
                // StringContent gives by default.
                StringContent content = new StringContent(JsonConvert.SerializeObject(postData));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var result = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetMOInfo", content);
                if (result.IsSuccessStatusCode)
                {
                    Result res = JsonConvert.DeserializeObject<Result>(await result.Content.ReadAsStringAsync());
                    if (res.Value == 0)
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
                        await DisplayAlert("错误", res.Message, "关闭");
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
            // Reached after any alert: a refusal, an HTTP error status or an exception.
            return false;
        }

        /// <summary>
        /// Creates a new MO from an empty CreateMOPage. After the server accepts the header, this
        /// page builds MOInfoExtList itself instead of fetching it.
        /// </summary>
        private async void NewMOButton_Clicked(object sender, EventArgs e)
        {
            var page = new CreateMOPage();
            page.StyleNo = "";
            page.MONo = "";
            page.SeriesNo = "";
            page.Client = "";
            page.IsAllowEditMO = false;
            await Global.ShowModal(this, page);
            if (page.IsAccepted)
            {
                // A save the server refused or that failed has shown its alert; the loaded order
                // stays as it was.
                if (!await SetMOInfo(page.StyleNo, page.MONo, page.SeriesNo, page.Client, page.IsAllowEditMO))
                {
                    return;
                }
                // Row 0 repeats the saved header in the order GetMOInfo reads it. Two empty arrays
                // follow, giving a three-row list for the bundle pages.
                MOInfoExtList = new List<string[]>();
                MOInfoExtList.Add(new string[] { page.StyleNo, page.MONo, page.SeriesNo, page.Client, page.IsAllowEditMO.ToString() });
                MOInfoExtList.Add(new string[0]);
                MOInfoExtList.Add(new string[0]);
                // An empty MobileDataTable clears any rows left from a previously loaded MO.
                Global.PushDataTableToListView(ListView, new MobileDataTable());
            }
        }

        /// <summary>
        /// Adds a batch of bundles to the loaded MO. CreateBundleBatchPage receives MOInfoExtList,
        /// and its accepted values are posted to SetMOBundles. The reply is a full MobileDataSet,
        /// so the header and list are redrawn from it the same way GetMOInfo does.
        /// </summary>
        private async void AddBundlesButton_Clicked(object sender, EventArgs e)
        {
            // MONo starts as "" and is set only by a load, a successful save or a reply. This
            // check therefore blocks the action until an MO is in place.
            if (MONo != "")
            {
                var page = new CreateBundleBatchPage();
                page.MOInfoExtList = MOInfoExtList;
                await Global.ShowModal(this, page);
                if (page.IsAccepted)
                {
                    try
                    {
                        // The four values go as a positional array in the order color, size,
                        // count, quantity, for example ["Red","M","5","20"].
                        var strMOBundles = JsonConvert.SerializeObject(new string[] { page.BundleColor, page.BundleSize,
                            page.BundleCount, page.BundleQty});

                        HttpClient httpClient = new HttpClient();
                        string jsonRes = "";
                        Dictionary<string, string> postData = new Dictionary<string, string>();
                        postData.Add("employeeNo", Global.EmployeeNo);
                        postData.Add("deviceId", Global.DeviceId.ToString());
                        postData.Add("mo", MONo);
                        postData.Add("moBundlesString", strMOBundles);
                        // The body uses the same keys as the header save, except that mo names the
                        // target MO and moBundlesString holds the array text.
                        StringContent content = new StringContent(JsonConvert.SerializeObject(postData));
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var result = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetMOBundles", content);
                        if (result.IsSuccessStatusCode)
                        {
                            jsonRes = await result.Content.ReadAsStringAsync();

                            MobileDataSet mds = JsonConvert.DeserializeObject<MobileDataSet>(jsonRes);
                            if (mds != null)
                            {
                                // A refusal shows Message and returns with the header and list
                                // unchanged.
                                if (mds.Result.Value != 0)
                                {
                                    await DisplayAlert("错误", mds.Result.Message, "关闭");
                                    return;
                                }
                                else
                                {
                                    if (mds.Result.Message != "")
                                    {
                                        await DisplayAlert("注意", mds.Result.Message, "关闭");
                                    }
                                    // The reply replaces MOInfoExtList completely, which also
                                    // brings row 0 back in line with the server after an earlier
                                    // header save.
                                    MOInfoExtList = JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);
                                    StyleNo = MOInfoExtList[0][0];
                                    MONo = MOInfoExtList[0][1];
                                    SeriesNo = MOInfoExtList[0][2];
                                    Client = MOInfoExtList[0][3];
                                    IsAllowEditMO = Boolean.Parse(MOInfoExtList[0][4]);
                                    Global.PushDataTableToListView(ListView, mds.Tables[0]);
                                }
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
                }
            }
        }

        /// <summary>
        /// Bound flag for whether the MO may be edited. Its setter raises no change for itself;
        /// instead it switches ImageSrc, so the view shows the flag through the image. For example,
        /// setting true makes ImageSrc "Image_Checked.png".
        /// </summary>
        public bool IsAllowEditMO
        {
            get => _IsAllowEditMO;
            set
            {
                _IsAllowEditMO = value;
                ImageSrc = (_IsAllowEditMO == true ? "Image_Checked.png" : "Image_Unchecked.png"); 
            }
        }

        /// <summary>
        /// Starts unchecked to match the false default of _IsAllowEditMO.
        /// </summary>
        string _ImageSrc = "Image_Unchecked.png";
        public string ImageSrc
        {
            get => _ImageSrc;
            set
            {
                _ImageSrc = value;
                OnPropertyChanged("ImageSrc");
            }
        }

        private void CuttingSheetButton_Clicked(object sender, EventArgs e)
        {

        }

        string _SeriesNo = "";
        public string SeriesNo
        {
            get => _SeriesNo;
            set
            {
                _SeriesNo = value;
                OnPropertyChanged("SeriesNo");
            }
        }

        string _StyleNo = "";
        public string StyleNo
        {
            get => _StyleNo;
            set
            {
                _StyleNo = value;
                OnPropertyChanged("StyleNo");
            }
        }

        string _MONo = "";
        public string MONo
        {
            get => _MONo;
            set
            {
                _MONo = value;
                OnPropertyChanged("MONo");
            }
        }

        /// <summary>
        /// Read only by QueryButton_Clicked, which appends it to the query URL.
        /// </summary>
        string _Keyword = "";
        public string Keyword
        {
            get => _Keyword;
            set
            {
                _Keyword = value;
                OnPropertyChanged("Keyword");
            }
        }

        string _Client = "";
        public string Client
        {
            get => _Client;
            set
            {
                _Client = value;
                OnPropertyChanged("Client");
            }
        }

        /// <summary>
        /// Changes existing bundles. EditBundleBatchPage receives MOInfoExtList, and its accepted
        /// values are posted to EditMOBundles. The page is then redrawn from the reply, as on the
        /// add path.
        /// </summary>
        private async void EditBundlesButton_Clicked(object sender, EventArgs e)
        {
            if (MONo != "")
            {
                var page = new EditBundleBatchPage();
                page.MOInfoExtList = MOInfoExtList;
                await Global.ShowModal(this, page);
                if (page.IsAccepted)
                {
                    try
                    {
                        // Five positional values in the order BundleNo1, BundleNo2, color, size,
                        // quantity. This differs from the four-value array that the add path
                        // sends.
                        var strMOBundles = JsonConvert.SerializeObject(new string[] { page.BundleNo1, page.BundleNo2,
                             page.BundleColor, page.BundleSize, page.BundleQty});

                        HttpClient httpClient = new HttpClient();
                        string jsonRes = "";
                        Dictionary<string, string> postData = new Dictionary<string, string>();
                        postData.Add("employeeNo", Global.EmployeeNo);
                        postData.Add("deviceId", Global.DeviceId.ToString());
                        postData.Add("mo", MONo);
                        postData.Add("moBundlesString", strMOBundles);
                        StringContent content = new StringContent(JsonConvert.SerializeObject(postData));
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var result = await httpClient.PostAsync(Global.ServiceBaseAddress + "EditMOBundles", content);
                        if (result.IsSuccessStatusCode)
                        {
                            jsonRes = await result.Content.ReadAsStringAsync();

                            MobileDataSet mds = JsonConvert.DeserializeObject<MobileDataSet>(jsonRes);
                            if (mds != null)
                            {
                                if (mds.Result.Value != 0)
                                {
                                    await DisplayAlert("错误", mds.Result.Message, "关闭");
                                    return;
                                }
                                else
                                {
                                    if (mds.Result.Message != "")
                                    {
                                        await DisplayAlert("注意", mds.Result.Message, "关闭");
                                    }
                                    MOInfoExtList = JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);
                                    StyleNo = MOInfoExtList[0][0];
                                    MONo = MOInfoExtList[0][1];
                                    SeriesNo = MOInfoExtList[0][2];
                                    Client = MOInfoExtList[0][3];
                                    IsAllowEditMO = Boolean.Parse(MOInfoExtList[0][4]);
                                    Global.PushDataTableToListView(ListView, mds.Tables[0]);
                                }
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
                }
            }
        }

        /// <summary>
        /// Opens the procedures page for the loaded MO by pushing it on the navigation stack
        /// instead of showing it modally. Only MONo is passed in, and nothing is read back from the
        /// page afterwards.
        /// </summary>
        private async void ProceduresButton_Clicked(object sender, EventArgs e)
        {
            if (MONo != "")
            {
                var page = new EditMOProceduresPage();
                page.MONo = MONo;
                await Navigation.PushAsync(page);
            }
        }
    }
}
