/*
 * Shows progress for one procedure of a production order. When the page appears, it asks the
 * service for a progress table, shows any error or notice from the reply, and hands the table to
 * Global.PushDataToListView; tapping a row opens the bundle progress page for that row. The caller
 * must set ManOrder, ProcedureNo and ProcedureName before the page appears, because the appearing
 * handler reads them. The page is its own binding context, so LabelText and Progress update the
 * view through property change events.
 */
using System;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace Brilenor.Ems.Mobile
{
    public partial class ProcedureProgressPage : ContentPage
    {
        ZXingScannerPage scanPage;
        private object lockObject = new object();

        public string ProductCardNo;
        public string EmpNo = "";
        public string ManOrder = "";
        public string PlanQty = "";
        private string _LabelText = "";

        private Table _Progress = new Table();
        internal string ProcedureNo = "";
        internal string ProcedureName = "";

        public ProcedureProgressPage()
        {
            InitializeComponent();
            this.BindingContext = this;

            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;
            ListView.ItemTapped += ListView_ItemTapped;
        }

        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }

        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            this.LabelText = "制单号：" + ManOrder + "      工序名称：" + ProcedureName;

            // GetProgress blocks on the HTTP call and returns null on any failure. That null is
            // then stored and passed on with the list view.
            this.Progress = this.GetProgress();
            Global.PushDataToListView(this.ListView, this.Progress);
        }

        private Table GetProgress()
        {
            Table result = null;
            HttpClient client = new HttpClient();
            string url;
            try
            {
                url = Global.ServiceBaseAddress + "GetProcedureProgress?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString()
                    + "&manOrder=" + this.ManOrder + "&procedureNo=" + this.ProcedureNo;
                string json = client.GetStringAsync(url).Result;
                result = JsonConvert.DeserializeObject<Table>(json);
                // A nonzero Result.Value is an error shown with the server message. A zero value
                // with a non-empty message is shown as a notice, and an empty message shows
                // nothing.
                if (result.Result.Value != 0)
                    this.DisplayAlert("错误", result.Result.Message, "关闭");
                else
                    if (result.Result.Message != "")
                        this.DisplayAlert("注意", result.Result.Message, "关闭");
            }
            catch (Exception ex)
            {
                this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return result;
        }


        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Rows are string arrays whose first element is the bundle number. If the item is
                // not a string array it becomes null, the exception is swallowed, and nothing
                // opens.
                var item = e.Item as string[];
                var pg = new BundleProgressPage();
                pg.ManOrder = this.ManOrder;
                pg.BundleNo = item[0];
                this.Navigation.PushAsync(pg);
            }
            catch (Exception ex)
            {
            }
        }

        public string LabelText
        {
            get { return _LabelText; }
            set
            {
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
        }

        public Table Progress
        {
            get { return _Progress; }
            set
            {
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private class ListViewItem
        {
            public string Field1 { get; set; }
            public string Field2 { get; set; }
        }


    }
}
