/*
 * Lets a user view and change the ordered list of procedures for one MO through a remote service,
 * keeping a local table in step with what the service accepts. When the page appears it loads the
 * MO's procedures along with its QC and finish procedures. The add, edit and delete handlers each
 * post one change and, only after the service reports Value 0, apply the same change to
 * ProceduresTable, renumber its position column from 1 and push the table back into ListView. The
 * query handler finds another MO by keyword and copies that MO's procedures into this one,
 * replacing the table. Rows are string arrays of id, position and name, and every request carries
 * the employee number and device id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditMOProceduresPage : ContentPage
    {
        /// <summary>
        /// Backing fields for the bindable properties at the bottom of the class; each starts as an
        /// empty string, and the handlers test for emptiness by comparing with "".
        /// </summary>
        string _StyleNo = "";
        string _MONo = "";
        string _Keyword = "";
        /// <summary>
        /// Rows from the service, each a string array of id, 1-based position and name. It stays
        /// null until a load or copy succeeds, and AddButton_Clicked does nothing while it is null.
        /// </summary>
        MobileDataTable ProceduresTable = null;


        /// <summary>
        /// NewProcedureNo and NewProcedureName are the inputs for adding; the two Selected fields
        /// below hold the tapped row's values for editing.
        /// </summary>
        string _NewProcedureNo = "";
        string _NewProcedureName = "";
        string _SelectedProcedureNo = "";
        string _SelectedProcedureName = "";
        string _QCProcedure = "";
        string _FinishProcedure = "";

        public EditMOProceduresPage()
        {
            InitializeComponent();
            // Binding to the page itself lets the XAML read and write the properties at the
            // bottom, whose setters raise OnPropertyChanged.
            this.BindingContext = this;
            this.ListView.ItemTapped += this.ListView_ItemTapped;
            // The list reloads every time the page appears, so MONo has to be set before the page
            // is shown.
            this.Appearing += EditMOProceduresPage_Appearing;
        }

        private void EditMOProceduresPage_Appearing(object sender, EventArgs e)
        {
            // The returned task is not awaited; GetMOProcudures catches its own exceptions and
            // shows them as alerts.
            GetMOProcudures(this.MONo);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped row is one of the table's string arrays: index 1 is its position and index
            // 2 its name. They become SelectedProcedureNo and SelectedProcedureName, which
            // EditButton_Clicked reads as the target position and the new name.
            string[] row = e.Item as string[];
            SelectedProcedureNo = row[1];
            SelectedProcedureName = row[2];
        }

        private async void AddButton_Clicked(object sender, EventArgs e)
        {
            // An empty name is refused before any request is sent.
            if (this.NewProcedureName == "")
            {
                await DisplayAlert("错误", "必须填写工序名称", "关闭");
                return;
            }

            // Without a loaded table there is nothing to count or insert into, so the add stops
            // without a message.
            if (this.ProceduresTable == null)
            {
                return;
            }

            int idx;
            if (this.NewProcedureNo == "")
            {
                idx = this.ProceduresTable.Rows.Count;
            }
            else
            {
                // TryParse leaves idx at 0 for text that is not a number, and the clamp below
                // turns that into 1.
                Int32.TryParse(this.NewProcedureNo, out idx);
            }

            // Clamp the position to 1..Count+1, so a new step can go anywhere from the first slot
            // to just after the last. With 5 rows, an entry of 9 becomes 6 and an entry of 0 or a
            // non-number becomes 1. A blank number gives Count, so with 5 rows the step goes in at
            // position 5.
            idx = Math.Max(Math.Min(this.ProceduresTable.Rows.Count + 1, idx), 1);

            try
            {
                // The procedure is sent as a two-element JSON array of position and name. That
                // JSON string is then placed in the body as the value of fileds, so it is encoded
                // twice.
                string procedurename = JsonConvert.SerializeObject(new string[] { idx.ToString(), this.NewProcedureName });
                HttpClient httpClient = new HttpClient();
                string retStr = "";

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("mo", this.MONo);
                postData.Add("fileds", procedurename);
                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(postData));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // The service answers with a Result whose Value of 0 means success; any other
                // Value comes with an error Message.
                System.Net.Http.HttpResponseMessage resp = await httpClient.PostAsync(Global.ServiceBaseAddress + "AddMOProcudure", httpContent);

                if (resp.IsSuccessStatusCode)
                {
                    retStr = await resp.Content.ReadAsStringAsync();
                    Result retResult = JsonConvert.DeserializeObject<Result>(retStr);
                    if (retResult.Value == 0)
                    {
                        // A success can still carry a notice, which is shown before the local
                        // table is changed.
                        if (retResult.Message != "")
                        {
                            await DisplayAlert("注意", retResult.Message, "关闭");
                        }
                        // Data holds the id the service gave the new procedure, and it becomes
                        // column 0 of the new row.
                        string procudureNo = retResult.Data;
                        // idx is 1-based, so idx - 1 is the list index. With 5 rows and idx 6, the
                        // row is appended at index 5.
                        this.ProceduresTable.Rows.Insert(idx - 1, new string[] { procudureNo, idx.ToString(), this.NewProcedureName });

                        // Renumbering column 1 keeps the positions a gapless 1..Count after the
                        // insert. Rows that were at 3, 4 and 5 become 4, 5 and 6 when a step goes
                        // in at 3.
                        for (int i = 0; i < this.ProceduresTable.Rows.Count; i++)
                        {
                            this.ProceduresTable.Rows[i][1] = (i + 1).ToString();
                        }

                        // The ListView is refilled from the table after each change.
                        Global.PushDataTableToListView(this.ListView, this.ProceduresTable);
                    }
                    else
                    {
                        await DisplayAlert("错误", retResult.Message, "关闭");
                    }
                }
                else
                {
                    // A non-success HTTP status gets the same network message as an exception.
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a reply that fails to parse, is reported with the same
                // network message.
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        private async void EditButton_Clicked(object sender, EventArgs e)
        {
            // Editing needs a selected row, because that row's array is sent as the old version of
            // the procedure.
            if (this.ListView.SelectedItem == null)
            {
                return;
            }

            if (this.SelectedProcedureName == "")
            {
                await DisplayAlert("错误", "必须填写工序名称", "关闭");
                return;
            }

            int idx;
            // A blank position leaves idx at Count, which moves the procedure to the last place.
            if (this.SelectedProcedureNo == "")
            {
                idx = this.ProceduresTable.Rows.Count;
            }
            else
            {
                Int32.TryParse(this.SelectedProcedureNo, out idx);
            }

            // The upper bound is Count, not Count + 1 as when adding, because the row is moved
            // rather than added. With 5 rows an entry of 9 becomes 5, and once the old row is
            // removed, Insert(4) puts it at the end of the remaining 4.
            idx = Math.Max(Math.Min(this.ProceduresTable.Rows.Count, idx), 1);

            try
            {
                string[] fields = this.ListView.SelectedItem as string[];

                // The fileds value is a JSON list of two rows: the selected row as it stood, then
                // a new row with the same id, the target position and the new name.
                List<string[]> updateFileds = new List<string[]>();
                updateFileds.Add(fields);
                updateFileds.Add(new string[] { fields[0], idx.ToString(), this.SelectedProcedureName });
                string fieldsJson = JsonConvert.SerializeObject(updateFileds);

                HttpClient httpClient = new HttpClient();
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("mo", this.MONo);
                postData.Add("fileds", fieldsJson);
                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(postData));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                System.Net.Http.HttpResponseMessage resp = await httpClient.PostAsync(Global.ServiceBaseAddress + "EditMOProcudure", httpContent);

                if (resp.IsSuccessStatusCode)
                {
                    string retStr = await resp.Content.ReadAsStringAsync();
                    Result retResult = JsonConvert.DeserializeObject<Result>(retStr);
                    if (retResult.Value == 0)
                    {
                        if (retResult.Message != "")
                        {
                            await DisplayAlert("注意", retResult.Message, "关闭");
                        }
                        // The old row comes out before the new one goes in, so idx - 1 indexes the
                        // list without it. Moving row 2 of 5 to position 4 removes it, leaves 4
                        // rows, and inserts at index 3.
                        this.ProceduresTable.Rows.Remove(fields);
                        this.ProceduresTable.Rows.Insert(idx - 1, new string[] { fields[0], idx.ToString(), SelectedProcedureName });
                        // Renumbering afterwards gives every row a 1-based position again.
                        for (int i = 0; i < this.ProceduresTable.Rows.Count; i++)
                        {
                            this.ProceduresTable.Rows[i][1] = (i + 1).ToString();
                        }

                        Global.PushDataTableToListView(this.ListView, this.ProceduresTable);
                    }
                    else
                    {
                        await DisplayAlert("错误", retResult.Message, "关闭");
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

        private async void QueryButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                // The keyword is appended to the query string as typed. The reply is a Result
                // whose Data is a JSON list of the MO numbers that match it.
                String urlQuery = Global.ServiceBaseAddress + "GetMOList?"
                    + "employeeNo=" + Global.EmployeeNo
                    + "&deviceId=" + Global.DeviceId.ToString()
                    + "&keyword=" + this.Keyword;
                string responseStr = await httpClient.GetStringAsync(urlQuery);
                Result result = JsonConvert.DeserializeObject<Result>(responseStr);
                // A null Result, as from an empty reply, ends the handler without a message.
                if (result != null)
                {
                    if (result.Value != 0)
                    {
                        await DisplayAlert("错误", result.Message, "关闭");
                        return;
                    }
                    else
                    {
                        if (result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        List<string> mos = JsonConvert.DeserializeObject<List<string>>(result.Data);
                        if (mos != null)
                        {
                            string strMO = "";
                            // No match shows a notice, a single match is used without asking, and
                            // several matches are offered in an action sheet.
                            if (mos.Count == 0)
                            {
                                await DisplayAlert("注意", "没有找到匹配的制单。", "关闭");
                            }
                            else if (mos.Count == 1)
                            {
                                strMO = mos[0];
                            }
                            else
                            {
                                // DisplayActionSheet returns the text of the button that was
                                // tapped. A cancel tap returns "取消" and a dismissal null, which
                                // leave strMO empty so that nothing is copied.
                                string action = await DisplayActionSheet("请选择制单：", "取消", null, mos.ToArray());
                                if (action != null && action != "取消")
                                {
                                    strMO = action;
                                }
                            }
                            // An empty strMO means there was no match or no choice, so nothing is
                            // copied.
                            if (strMO != "")
                            {
                                await CopyMOProcudures(strMO);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Asks the service to copy the procedures of fromMO into this page's MONo, then replaces
        /// the local table and the QC and finish procedures with what the service returns. Failures
        /// are reported as alerts rather than through the returned task.
        /// </summary>
        private async System.Threading.Tasks.Task CopyMOProcudures(string fromMO)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                string retStr = "";

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("mo", this.MONo);
                postData.Add("fromMO", fromMO);
                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(postData));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                System.Net.Http.HttpResponseMessage resp = await httpClient.PostAsync(Global.ServiceBaseAddress + "CopyMOProcudures", httpContent);

                if (resp.IsSuccessStatusCode)
                {
                    retStr = await resp.Content.ReadAsStringAsync();
                    // Unlike the single-change calls, the reply here is a MobileDataSet: a Result
                    // together with tables.
                    MobileDataSet mds = JsonConvert.DeserializeObject<MobileDataSet>(retStr);

                    if (mds != null)
                    {
                        if (mds.Result.Value != 0)
                        {
                            await DisplayAlert("错误", mds.Result.Message, "关闭");
                        }
                        else
                        {
                            if (mds.Result.Message != "")
                            {
                                await DisplayAlert("注意", mds.Result.Message, "关闭");
                            }

                            // Data is a JSON list of string arrays. The first array's first
                            // element is taken as the QC procedure and the second array's as the
                            // finish procedure, so the reply must hold at least two arrays.
                            List<string[]> qcfinish = JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);
                            this.QCProcedure = qcfinish[0][0];
                            this.FinishProcedure = qcfinish[1][0];
                            // The whole table is replaced rather than merged, so rows shown before
                            // the copy are dropped locally.
                            this.ProceduresTable = mds.Tables[0];
                            Global.PushDataTableToListView(this.ListView, this.ProceduresTable);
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

        /// <summary>
        /// Loads the procedures for mo, using the same reply shape and handling as
        /// CopyMOProcudures. It runs on every Appearing, so returning to the page replaces the
        /// local table with the service's.
        /// </summary>
        private async System.Threading.Tasks.Task GetMOProcudures(string mo)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                string retStr = "";

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("mo", mo);
                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(postData));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                System.Net.Http.HttpResponseMessage resp = await httpClient.PostAsync(Global.ServiceBaseAddress + "GetMOProcudures", httpContent);

                if (resp.IsSuccessStatusCode)
                {
                    retStr = await resp.Content.ReadAsStringAsync();
                    MobileDataSet mds = JsonConvert.DeserializeObject<MobileDataSet>(retStr);

                    if (mds != null)
                    {
                        // On a service error, the previous table and the QC and finish values stay
                        // as they were.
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

                            // Same reply layout as in CopyMOProcudures: the first two arrays give
                            // the QC and finish procedures, and Tables[0] gives the rows.
                            List<string[]> qcfinish = JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);
                            this.QCProcedure = qcfinish[0][0];
                            this.FinishProcedure = qcfinish[1][0];
                            this.ProceduresTable = mds.Tables[0];
                            Global.PushDataTableToListView(this.ListView, this.ProceduresTable);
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

        private async void DelButton_Clicked(object sender, EventArgs e)
        {
            // Deleting needs a selected row; without one the handler returns before asking for
            // confirmation.
            if (this.ListView.SelectedItem == null)
            {
                return;
            }

            // The second argument is the cancel button's text; a sheet dismissed without a choice
            // returns null, which stops the delete as cancel does.
            string action = await DisplayActionSheet("确定要删除工序吗？", "取消", null, new string[] { "确定" });
            if (action == null || action == "取消")
            {
                return;
            }

            try
            {
                // The whole selected row, with its id, position and name, is sent as a JSON array.
                string[] fields = this.ListView.SelectedItem as string[];
                string fieldsJson = JsonConvert.SerializeObject(fields);

                HttpClient httpClient = new HttpClient();

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("mo", this.MONo);
                postData.Add("fileds", fieldsJson);
                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(postData));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                System.Net.Http.HttpResponseMessage resp = await httpClient.PostAsync(Global.ServiceBaseAddress + "DelMOProcudure", httpContent);

                if (resp.IsSuccessStatusCode)
                {
                    string retStr = await resp.Content.ReadAsStringAsync();
                    Result retResult = JsonConvert.DeserializeObject<Result>(retStr);
                    if (retResult.Value == 0)
                    {
                        if (retResult.Message != "")
                        {
                            await DisplayAlert("注意", retResult.Message, "关闭");
                        }

                        // Removing a row leaves a gap in the positions, so the remaining rows are
                        // renumbered. Deleting position 2 of 4 turns 3 and 4 into 2 and 3.
                        this.ProceduresTable.Rows.Remove(fields);
                        for (int i = 0; i < this.ProceduresTable.Rows.Count; i++)
                        {
                            this.ProceduresTable.Rows[i][1] = (i + 1).ToString();
                        }

                        Global.PushDataTableToListView(this.ListView, this.ProceduresTable);
                    }
                    else
                    {
                        await DisplayAlert("错误", retResult.Message, "关闭");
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

        /// <summary>
        /// Marks the selected procedure as the MO's QC procedure on the service; the procedure list
        /// and its order are not changed.
        /// </summary>
        private async void SetQCButton_Clicked(object sender, EventArgs e)
        {
            if (this.ListView.SelectedItem == null)
            {
                return;
            }

            try
            {
                string[] fields = this.ListView.SelectedItem as string[];
                // The selected row is sent in the same form as for a delete, as the fileds value.
                string fieldsJson = JsonConvert.SerializeObject(fields);

                HttpClient httpClient = new HttpClient();

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("mo", this.MONo);
                postData.Add("fileds", fieldsJson);
                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(postData));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                System.Net.Http.HttpResponseMessage resp = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetQCProcudure", httpContent);

                if (resp.IsSuccessStatusCode)
                {
                    string retStr = await resp.Content.ReadAsStringAsync();
                    Result retResult = JsonConvert.DeserializeObject<Result>(retStr);
                    if (retResult.Value == 0)
                    {
                        if (retResult.Message != "")
                        {
                            await DisplayAlert("注意", retResult.Message, "关闭");
                        }

                        // Only the row's name, column 2, is kept locally as the QC procedure,
                        // followed by a confirmation alert.
                        this.QCProcedure = fields[2];
                        await DisplayAlert("成功", "设置质检工序成功。", "关闭");
                    }
                    else
                    {
                        await DisplayAlert("错误", retResult.Message, "关闭");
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

        /// <summary>
        /// Same flow as SetQCButton_Clicked, but it posts to SetFinishProcudure and updates
        /// FinishProcedure on success.
        /// </summary>
        private async void SetFinishButton_Clicked(object sender, EventArgs e)
        {
            if (this.ListView.SelectedItem == null)
            {
                return;
            }

            try
            {
                string[] fields = this.ListView.SelectedItem as string[];
                string fieldsJson = JsonConvert.SerializeObject(fields);

                HttpClient httpClient = new HttpClient();

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("employeeNo", Global.EmployeeNo);
                postData.Add("deviceId", Global.DeviceId.ToString());
                postData.Add("mo", this.MONo);
                postData.Add("fileds", fieldsJson);
                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(postData));
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                System.Net.Http.HttpResponseMessage resp = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetFinishProcudure", httpContent);

                if (resp.IsSuccessStatusCode)
                {
                    string retStr = await resp.Content.ReadAsStringAsync();
                    Result retResult = JsonConvert.DeserializeObject<Result>(retStr);
                    if (retResult.Value == 0)
                    {
                        if (retResult.Message != "")
                        {
                            await DisplayAlert("注意", retResult.Message, "关闭");
                        }

                        // As with QC, the row's name in column 2 becomes the local finish
                        // procedure.
                        this.FinishProcedure = fields[2];
                        await DisplayAlert("成功", "设置产出工序成功。", "关闭");
                    }
                    else
                    {
                        await DisplayAlert("错误", retResult.Message, "关闭");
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



        /// <summary>
        /// Each property below stores its backing field and raises OnPropertyChanged with its own
        /// name, so views bound through BindingContext refresh when the handlers assign it.
        /// </summary>
        public string StyleNo
        {
            set
            {
                _StyleNo = value;
                OnPropertyChanged("StyleNo");
            }
            get
            {
                return _StyleNo;
            }
        }

        /// <summary>
        /// MONo is sent as mo by every request except the keyword query; in a copy it is the
        /// target, and the chosen MO is the source.
        /// </summary>
        public string MONo
        {
            set
            {
                _MONo = value;
                OnPropertyChanged("MONo");
            }
            get
            {
                return _MONo;
            }
        }

        /// <summary>
        /// Keyword is the search text that QueryButton_Clicked puts into the GetMOList query.
        /// </summary>
        public string Keyword
        {
            set
            {
                _Keyword = value;
                OnPropertyChanged("Keyword");
            }
            get
            {
                return _Keyword;
            }
        }

        /// <summary>
        /// NewProcedureNo is text and may be blank or not a number; AddButton_Clicked parses and
        /// clamps it before use.
        /// </summary>
        public string NewProcedureNo
        {
            set
            {
                _NewProcedureNo = value;
                OnPropertyChanged("NewProcedureNo");
            }
            get
            {
                return _NewProcedureNo;
            }
        }

        public string NewProcedureName
        {
            set
            {
                _NewProcedureName = value;
                OnPropertyChanged("NewProcedureName");
            }
            get
            {
                return _NewProcedureName;
            }
        }

        /// <summary>
        /// SelectedProcedureNo and SelectedProcedureName are set on each tap and read by
        /// EditButton_Clicked.
        /// </summary>
        public string SelectedProcedureNo
        {
            set
            {
                _SelectedProcedureNo = value;
                OnPropertyChanged("SelectedProcedureNo");
            }
            get
            {
                return _SelectedProcedureNo;
            }
        }

        public string SelectedProcedureName
        {
            set
            {
                _SelectedProcedureName = value;
                OnPropertyChanged("SelectedProcedureName");
            }
            get
            {
                return _SelectedProcedureName;
            }
        }

        /// <summary>
        /// QCProcedure and FinishProcedure are set from a load or copy reply and by the two set
        /// buttons.
        /// </summary>
        public string QCProcedure
        {
            set
            {
                _QCProcedure = value;
                OnPropertyChanged("QCProcedure");
            }
            get
            {
                return _QCProcedure;
            }
        }

        public string FinishProcedure
        {
            set
            {
                _FinishProcedure = value;
                OnPropertyChanged("FinishProcedure");
            }
            get
            {
                return _FinishProcedure;
            }
        }

    }
}
