/*
 * Lets a user view and change the ordered list of procedures that belong to one MO, with every
 * change going through a web service. The page is its own binding context. It loads the table for
 * MONo each time it appears and keeps it in ProceduresTable, whose rows are string arrays of id,
 * 1-based position and name. Add, edit and delete post a JSON body with employeeNo, deviceId, mo
 * and a JSON string under "fileds"; when Result.Value is zero, the page mirrors the change in the
 * local table, renumbers every row and pushes the table back to the ListView. Query looks up other
 * MOs by keyword and copies one MO's procedures into this one, which replaces the table and the QC
 * and finish names. MONo must be set before the page appears, because every request sends it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Http;
using System.Security.Cryptography;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class EditMOProceduresPage : ContentPage
    {
        /// <summary>
        /// Local copy of the MO's procedures. It stays null until a load or copy succeeds, and Add
        /// returns silently while it is null. Each row is a string array: [0] is the id given by
        /// the service, [1] is the position as text and [2] is the name.
        /// </summary>
        private MobileDataTable ProceduresTable { get; set; }
        string _StyleNo = "";
        /// <summary>
        /// Bound property whose setter raises OnPropertyChanged, so controls bound through
        /// BindingContext = this refresh. No code on this page reads or writes it.
        /// </summary>
        public string StyleNo
        {
            get { return _StyleNo; }
            set { _StyleNo = value; OnPropertyChanged("StyleNo"); }
        }
        string _MONo = "";
        /// <summary>
        /// The MO every request acts on. Appearing loads procedures for it, and the add, edit,
        /// delete, copy and set requests all send it as mo.
        /// </summary>
        public string MONo
        {
            get { return _MONo; }
            set { _MONo = value; OnPropertyChanged("MONo"); }
        }
        string _Keyword = "";
        /// <summary>
        /// Search text for QueryButton_Clicked, inserted as given into the GetMOList query string.
        /// </summary>
        public string Keyword
        {
            get { return _Keyword; }
            set { _Keyword = value; OnPropertyChanged("Keyword"); }
        }
        string _NewProcedureNo = "";
        /// <summary>
        /// Text of the position wanted for a new procedure. AddButton_Clicked parses and clamps it,
        /// and an empty value means position Count.
        /// </summary>
        public string NewProcedureNo
        {
            get { return _NewProcedureNo; }
            set { _NewProcedureNo = value; OnPropertyChanged("NewProcedureNo"); }
        }
        string _NewProcedureName = "";
        /// <summary>
        /// Name for a new procedure; Add refuses to run while it is empty.
        /// </summary>
        public string NewProcedureName
        {
            get { return _NewProcedureName; }
            set { _NewProcedureName = value; OnPropertyChanged("NewProcedureName"); }
        }
        string _SelectedProcedureNo = "";
        /// <summary>
        /// Filled from column [1] of a tapped row and editable afterwards; EditButton_Clicked reads
        /// it as the target position.
        /// </summary>
        public string SelectedProcedureNo
        {
            get { return _SelectedProcedureNo; }
            set { _SelectedProcedureNo = value; OnPropertyChanged("SelectedProcedureNo"); }
        }
        string _SelectedProcedureName = "";
        /// <summary>
        /// Filled from column [2] of a tapped row; Edit sends it as the new name and rejects an
        /// empty value.
        /// </summary>
        public string SelectedProcedureName
        {
            get { return _SelectedProcedureName; }
            set { _SelectedProcedureName = value; OnPropertyChanged("SelectedProcedureName"); }
        }

        string _QCProcedure = "";
        /// <summary>
        /// Name of the procedure marked for QC. It is set from special[0][0] of a load or copy
        /// reply, or from the row's name after SetQCButton_Clicked succeeds.
        /// </summary>
        public string QCProcedure
        {
            get { return _QCProcedure; }
            set { _QCProcedure = value; OnPropertyChanged(nameof(QCProcedure)); }
        }
        string _FinishProcedure = "";
        /// <summary>
        /// Name of the procedure marked as the finish step. It is set from special[1][0] of a load
        /// or copy reply, or from the row's name after SetFinishButton_Clicked succeeds.
        /// </summary>
        public string FinishProcedure
        {
            get { return _FinishProcedure; }
            set { _FinishProcedure = value; OnPropertyChanged(nameof(FinishProcedure)); }
        }

        public EditMOProceduresPage()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against the page itself, so the properties above must
            // be on this class and raise change notifications.
            BindingContext = this;
            ListView.ItemTapped += ListView_ItemTapped;
            Appearing += EditMOProceduresPage_Appearing;
        }

        /// <summary>
        /// Runs on every appearance, so coming back to the page reloads the table from the service
        /// and replaces any local copy. The returned task is not awaited, and GetMOProcudures
        /// reports its own failures through its own catch.
        /// </summary>
        private void EditMOProceduresPage_Appearing(object sender, EventArgs e)
        {
            GetMOProcudures(MONo);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is read as a string array like the table rows, and it needs at least
            // three entries for the indexes below.
            string[] values = e.Item as string[];

            SelectedProcedureNo = values[1];
            SelectedProcedureName = values[2];
        }

        /// <summary>
        /// Adds a procedure at a chosen position. It checks the name, needs a loaded table and
        /// clamps the position. It then posts to AddMOProcudure and, on success, inserts the row
        /// locally using the id returned in result.Data.
        /// </summary>
        private async void AddButton_Clicked(object sender, EventArgs e)
        {
            if (NewProcedureName == "")
            {

                await DisplayAlert("错误", "必须填写工序名称", "关闭");
                return;
            }
            if (ProceduresTable == null)
            {
                return;
            }
            int newProcedureNo;
            // TryParse leaves 0 when the text cannot be parsed, and the clamp below turns that
            // into position 1.
            int.TryParse(NewProcedureNo, out newProcedureNo);
            // An empty field puts the new row in front of the current last row, at position Count.
            // With an empty table this gives 0, which the clamp raises to 1.
            if (NewProcedureNo == "")
            {
                newProcedureNo = ProceduresTable.Rows.Count;
            }
            // Clamps to [1, Count+1] so the Insert at newProcedureNo-1 stays in range. Example:
            // with 5 rows, "9" gives min(6, 9) = 6 and then max(6, 1) = 6, so the row goes to
            // index 5, the end. Input "abc" gives 0 and then 1, the front.
            newProcedureNo = Math.Max(Math.Min((ProceduresTable.Rows.Count + 1), newProcedureNo), 1);

            try
            {
                // The clamped position and the name go as a JSON array string, which is nested as
                // a string value inside the outer JSON body.
                string fields = JsonConvert.SerializeObject(new string[] {
                    newProcedureNo.ToString(),
                    NewProcedureName
                     });

                HttpClient httpClient = new HttpClient();
                string resultString = "";

                Dictionary<String, string> dict = new Dictionary<string, string>();
                dict.Add("employeeNo", Global.EmployeeNo);
                dict.Add("deviceId", Global.DeviceId.ToString());
                dict.Add("mo", MONo);
                // The add, edit, delete and set requests all use the same key name "fileds" for
                // their payload.
                dict.Add("fileds", fields);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(dict));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                // Awaiting the task leaves the screen free until the response arrives; any
                // transport failure surfaces as an exception and goes to the catch's network
                // message.
                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "AddMOProcudure", hc);
                // IsSuccessStatusCode covers only 2xx replies. Any other status shows the network
                // message and changes nothing locally.
                if (response.IsSuccessStatusCode)
                {
                    resultString = await response.Content.ReadAsStringAsync();

                    Result result = JsonConvert.DeserializeObject<Result>(resultString);
                    // A zero Value means success. A non-empty Message is shown as a notice first,
                    // and the change is still applied.
                    if (result.Value == 0)
                    {
                        if (result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        string newProcudureId = result.Data;
                        // Inserts at zero-based index newProcedureNo-1 with the id from
                        // result.Data. The position text written here is overwritten by the
                        // renumbering that follows.
                        ProceduresTable.Rows.Insert(newProcedureNo - 1, new string[] {
                            newProcudureId,
                            newProcedureNo.ToString(),
                            NewProcedureName
                        });

                        // Renumbers column [1] to i+1 so positions stay 1..Count with no repeats.
                        // Example: inserting at 2 into rows 1, 2, 3 gives 1, 2, 2, 3, which
                        // becomes 1, 2, 3, 4.
                        for (int i = 0; i < ProceduresTable.Rows.Count; i++)
                        {
                            ProceduresTable.Rows[i][1] = (i + 1).ToString();
                        }

                        // Pushes the changed table to the ListView so the new order is shown.
                        Global.PushDataTableToListView(ListView, ProceduresTable);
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
            catch (Exception ex)
            {
                // Any exception lands here with the same network message, including one from
                // parsing the reply or from the local insert.
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Renames and/or moves the selected procedure. The target position is clamped to [1,
        /// Count], because the row already exists and cannot move past the end.
        /// </summary>
        private async void EditButton_Clicked(object sender, EventArgs e)
        {
            if (ListView.SelectedItem == null)
            {
                return;
            }
            if (SelectedProcedureName == "")
            {
                await DisplayAlert("错误", "必须填写工序名称", "关闭");
                return;
            }
            int newProcedureNo;
            int.TryParse(SelectedProcedureNo, out newProcedureNo);
            // An empty position field moves the row to the last place, position Count.
            if (SelectedProcedureNo == "")
            {
                newProcedureNo = ProceduresTable.Rows.Count;
            }
            // Example: with 5 rows, "7" gives min(5, 7) = 5, the last place; "0" or unparseable
            // text gives 1.
            newProcedureNo = Math.Max(Math.Min(ProceduresTable.Rows.Count, newProcedureNo), 1);
            try
            {
                // Sends two rows: the selected item as it was, then a new row with the same id,
                // the clamped position and the edited name.
                string[] fields = ListView.SelectedItem as string[];
                List<string[]> rows = new List<string[]>();
                rows.Add(fields);
                rows.Add(new string[] { fields[0], newProcedureNo.ToString(), SelectedProcedureName });
                string edits = JsonConvert.SerializeObject(rows);

                HttpClient httpClient = new HttpClient();

                Dictionary<String, string> dict = new Dictionary<string, string>();
                dict.Add("employeeNo", Global.EmployeeNo);
                dict.Add("deviceId", Global.DeviceId.ToString());
                dict.Add("mo", MONo);
                dict.Add("fileds", edits);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(dict));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "EditMOProcudure", hc);
                if (response.IsSuccessStatusCode)
                {
                    string resultString = await response.Content.ReadAsStringAsync();

                    Result result = JsonConvert.DeserializeObject<Result>(resultString);
                    if (result.Value == 0)
                    {
                        if (result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        // Removing first shrinks the list to Count-1 rows, so inserting at
                        // newProcedureNo-1 (at most Count-1) is in range and the row lands at its
                        // target. Example: with 5 rows, moving position 2 to 4 removes index 1 and
                        // inserts at index 3.
                        ProceduresTable.Rows.Remove(fields);
                        ProceduresTable.Rows.Insert(newProcedureNo - 1,
                            new string[] { fields[0], newProcedureNo.ToString(), SelectedProcedureName });

                        // Renumbers every row so the positions the table shows match the new
                        // order.
                        for (int i = 0; i < ProceduresTable.Rows.Count; i++)
                        {
                            ProceduresTable.Rows[i][1] = (i + 1).ToString();
                        }

                        Global.PushDataTableToListView(ListView, ProceduresTable);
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
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Searches MOs by Keyword through a GET to GetMOList. If more than one MO comes back, the
        /// user picks one, and that MO's procedures are then copied into MONo.
        /// </summary>
        private async void QueryButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                string url = Global.ServiceBaseAddress + $"GetMOList?employeeNo={Global.EmployeeNo}&deviceId={Global.DeviceId.ToString()}&keyword={Keyword}";
                // GetStringAsync throws on a non-success status, so such replies reach the catch
                // rather than a status check.
                string resultString = await httpClient.GetStringAsync(url);

                Result result = JsonConvert.DeserializeObject<Result>(resultString);
                // A null result ends the handler without any message.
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

                    // Result.Data holds a JSON array of MO strings, parsed a second time here.
                    List<string> mos = JsonConvert.DeserializeObject<List<string>>(result.Data);
                    if (mos != null)
                    {
                        string strMO = "";

                        // Zero matches only shows a notice; a single match is used directly
                        // without asking the user.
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
                            // With several matches the user picks one; pressing the cancel text
                            // or dismissing the sheet leaves strMO empty and nothing is copied.
                            string selectMO = await DisplayActionSheet("请选择制单：", "取消", null, mos.ToArray());
                            if (selectMO != null && selectMO != "取消")
                            {
                                strMO = selectMO;
                            }
                        }
                        // strMO is still empty when there was no match or the user cancelled, and
                        // then no copy request is made.
                        if (strMO != "")
                        {
                            await CopyMOProcudures(strMO);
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
        /// Posts this MO and fromMO to CopyMOProcudures. The reply is read the same way as in
        /// GetMOProcudures and replaces the table and the QC and finish names wholesale.
        /// </summary>
        private async Task CopyMOProcudures(string fromMO)
        {
            try
            {

                HttpClient httpClient = new HttpClient();
                string returnStr = "";
                Dictionary<String, string> dict = new Dictionary<string, string>();
                dict.Add("employeeNo", Global.EmployeeNo);
                dict.Add("deviceId", Global.DeviceId.ToString());
                dict.Add("mo", MONo);
                dict.Add("fromMO", fromMO);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(dict));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var response = await httpClient.PostAsync(Global.ServiceBaseAddress + "CopyMOProcudures", hc);
                if (response.IsSuccessStatusCode)
                {
                    returnStr = await response.Content.ReadAsStringAsync();
                    MobileDataSet mds = JsonConvert.DeserializeObject<MobileDataSet>(returnStr);
                    if (mds != null)
                    {
                        // A non-zero Value shows the service's message and returns, leaving the
                        // current table untouched.
                        if (mds.Result.Value != 0)
                        {
                            await DisplayAlert("错误", mds.Result.Message, "关闭");
                            return;
                        }
                        if (mds.Result.Message != "")
                        {
                            await DisplayAlert("注意", mds.Result.Message, "关闭");
                        }


                        // Result.Data is a JSON list of string arrays: entry 0's [0] is the QC
                        // name and entry 1's [0] is the finish name. Fewer entries throw here,
                        // before ProceduresTable is replaced, and the catch shows the network
                        // message.
                        List<string[]> special = JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);
                        QCProcedure = special[0][0];
                        FinishProcedure = special[1][0];

                        // The reply's first table becomes the local table, which add, edit and
                        // delete then change in place.
                        ProceduresTable = mds.Tables[0];
                        Global.PushDataTableToListView(ListView, ProceduresTable);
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
        /// Loads the procedures of mo from GetMOProcudures. A success reply replaces
        /// ProceduresTable, QCProcedure and FinishProcedure, and the ListView is refilled from the
        /// new table.
        /// </summary>
        private async Task GetMOProcudures(string mo)
        {
            try
            {

                HttpClient httpClient = new HttpClient();
                string returnStr = "";
                Dictionary<String, string> dict = new Dictionary<string, string>();
                dict.Add("employeeNo", Global.EmployeeNo);
                dict.Add("deviceId", Global.DeviceId.ToString());
                dict.Add("mo", mo);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(dict));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var response = await httpClient.PostAsync(Global.ServiceBaseAddress + "GetMOProcudures", hc);
                if (response.IsSuccessStatusCode)
                {
                    returnStr = await response.Content.ReadAsStringAsync();
                    MobileDataSet mds = JsonConvert.DeserializeObject<MobileDataSet>(returnStr);
                    if (mds != null)
                    {
                        // On a non-zero Value the previous table, if any, stays in place and the
                        // error message is shown.
                        if (mds.Result.Value != 0)
                        {
                            await DisplayAlert("错误", mds.Result.Message, "关闭");
                            return;
                        }
                        if (mds.Result.Message != "")
                        {
                            await DisplayAlert("注意", mds.Result.Message, "关闭");
                        }


                        // Data carries the QC name at special[0][0] and the finish name at
                        // special[1][0]. A reply with fewer entries throws and ends in the catch.
                        List<string[]> special = JsonConvert.DeserializeObject<List<string[]>>(mds.Result.Data);
                        QCProcedure = special[0][0];
                        FinishProcedure = special[1][0];

                        ProceduresTable = mds.Tables[0];
                        Global.PushDataTableToListView(ListView, ProceduresTable);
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
        /// Deletes the selected procedure after a confirmation sheet, then removes the row locally
        /// and renumbers what remains.
        /// </summary>
        private async void DelButton_Clicked(object sender, EventArgs e)
        {
            if (ListView.SelectedItem == null)
            {
                return;
            }
            // The cancel text aborts, and so does null, which the sheet returns when it is
            // dismissed by other means.
            string decide = await DisplayActionSheet("确定要删除工序吗？", "取消", null, "确定");
            if (decide == null || decide == "取消")
            {
                return;
            }

            try
            {
                // The whole selected row is sent (id, position and name), not the id alone.
                string[] fields = ListView.SelectedItem as string[];
                string delIds = JsonConvert.SerializeObject(fields);

                HttpClient httpClient = new HttpClient();

                Dictionary<String, string> dict = new Dictionary<string, string>();
                dict.Add("employeeNo", Global.EmployeeNo);
                dict.Add("deviceId", Global.DeviceId.ToString());
                dict.Add("mo", MONo);
                dict.Add("fileds", delIds);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(dict));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "DelMOProcudure", hc);
                if (response.IsSuccessStatusCode)
                {
                    string resultString = await response.Content.ReadAsStringAsync();

                    Result result = JsonConvert.DeserializeObject<Result>(resultString);
                    if (result.Value == 0)
                    {
                        if (result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        // Removing and then renumbering closes the gap. Example: rows 1, 2, 3, 4
                        // without 2 become 1, 3, 4 and then 1, 2, 3.
                        ProceduresTable.Rows.Remove(fields);

                        for (int i = 0; i < ProceduresTable.Rows.Count; i++)
                        {
                            ProceduresTable.Rows[i][1] = (i + 1).ToString();
                        }

                        Global.PushDataTableToListView(ListView, ProceduresTable);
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
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Marks the selected row as the QC procedure on the service. The local table is not
        /// changed; only QCProcedure is updated, from the row's name.
        /// </summary>
        private async void SetQCButton_Clicked(object sender, EventArgs e)
        {
            if (ListView.SelectedItem == null)
            {
                return;
            }

            try
            {
                string[] fields = ListView.SelectedItem as string[];
                string str = JsonConvert.SerializeObject(fields);

                HttpClient httpClient = new HttpClient();

                Dictionary<String, string> dict = new Dictionary<string, string>();
                dict.Add("employeeNo", Global.EmployeeNo);
                dict.Add("deviceId", Global.DeviceId.ToString());
                dict.Add("mo", MONo);
                dict.Add("fileds", str);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(dict));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetQCProcudure", hc);
                if (response.IsSuccessStatusCode)
                {
                    string resultString = await response.Content.ReadAsStringAsync();

                    Result result = JsonConvert.DeserializeObject<Result>(resultString);
                    if (result.Value == 0)
                    {
                        if (result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        // Column [2] holds the name, so the bound QC label shows the name, not the
                        // id. The success alert follows any notice from the service.
                        QCProcedure = fields[2];
                        await DisplayAlert("成功", "设置质检工序成功。", "关闭");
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
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Marks the selected row as the finish procedure on the service. As with QC, only
        /// FinishProcedure changes locally and the table stays as it is.
        /// </summary>
        private async void SetFinishButton_Clicked(object sender, EventArgs e)
        {
            if (ListView.SelectedItem == null)
            {
                return;
            }
            try
            {
                string[] fields = ListView.SelectedItem as string[];
                string str = JsonConvert.SerializeObject(fields);

                HttpClient httpClient = new HttpClient();

                Dictionary<String, string> dict = new Dictionary<string, string>();
                dict.Add("employeeNo", Global.EmployeeNo);
                dict.Add("deviceId", Global.DeviceId.ToString());
                dict.Add("mo", MONo);
                dict.Add("fileds", str);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(dict));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetFinishProcudure", hc);
                if (response.IsSuccessStatusCode)
                {
                    string resultString = await response.Content.ReadAsStringAsync();

                    Result result = JsonConvert.DeserializeObject<Result>(resultString);
                    if (result.Value == 0)
                    {
                        if (result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        // The name from column [2] becomes FinishProcedure, and then a success
                        // alert is shown.
                        FinishProcedure = fields[2];
                        await DisplayAlert("成功", "设置产出工序成功。", "关闭");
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
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }


    }
}
