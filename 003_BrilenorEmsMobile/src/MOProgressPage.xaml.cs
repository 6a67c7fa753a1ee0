/*
 * Loads an order's progress the first time the page appears, using two GET calls, one for each
 * list. Each response is deserialised into a Table, and its Result is checked before the rows go
 * to Global.PushDataToListView. The header label shows the order and the plan quantity and is
 * raised through OnPropertyChanged, since the page is its own binding context. A tap on either
 * list pushes a detail page that carries the order, the plan quantity and the tapped row's leading
 * cells.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile
{
    /// <summary>
    /// The progress of one production order by procedure, and its bundles. ProgressPage sets ManOrder
    /// and PlanQty before it shows the page; a tapped procedure opens its ProcedureProgressPage, a
    /// tapped bundle its BundleProgressPage.
    /// </summary>
    public partial class MOProgressPage : ContentPage
    {
        public string ManOrder = "";
        public string PlanQty = "";
        private string _LabelText = "";
        bool IsLoaded = false;

        public MOProgressPage()
        {
            InitializeComponent();
            this.BindingContext = this;
            this.Appearing += MOProgressPage_Appearing;
            this.ListView.ItemTapped += ListView_ItemTapped;
            this.BundleListView.ItemTapped += BundleListView_ItemTapped;
        }

        private void MOProgressPage_Appearing(object sender, EventArgs e)
        {
            // Appearing fires again when a pushed detail page is popped; the flag stops both lists
            // from reloading then.
            if (IsLoaded)
            {
                return;
            }
            IsLoaded = true;
            // This is set here and not in the constructor, because ManOrder and PlanQty are
            // assigned after construction but before the page first appears.
            LabelText = "制单号：" + ManOrder + "      计划数：" + PlanQty;
            Global.PushDataToListView(ListView, GetProgress("GetMOProgress"));
            Global.PushDataToListView(BundleListView, GetProgress("GetMOBundleProgress"));
        }

        Table GetProgress(string call)
        {
            Table table = null;
            try
            {
                HttpClient client = new HttpClient();
                string url = Global.ServiceBaseAddress + call + "?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId
                    + "&manOrder=" + ManOrder;
                // .Result waits for the whole response before going on; a failed request or
                // malformed JSON throws and ends in the catch below.
                table = JsonConvert.DeserializeObject<Table>(client.GetStringAsync(url).Result);
                // Value 0 means success: a nonzero value shows the message as an error, and a
                // success that still carries a message shows it as a notice.
                if (table.Result.Value != 0)
                    this.DisplayAlert("错误", table.Result.Message, "关闭");
                else if (table.Result.Message != "")
                    this.DisplayAlert("注意", table.Result.Message, "关闭");
            }
            catch (Exception)
            {
                this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            // After any failure this is null, and it is passed to PushDataToListView as it is.
            return table;
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Each row starts with the procedure's number and name.
            if (e.Item is string[] row && row.Length > 1)
            {
                var page = new ProcedureProgressPage();
                page.ManOrder = ManOrder;
                page.PlanQty = PlanQty;
                page.ProcedureNo = row[0];
                page.ProcedureName = row[1];
                Navigation.PushAsync(page);
            }
        }

        private void BundleListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Each row starts with the bundle's number.
            if (e.Item is string[] row && row.Length > 0)
            {
                var page = new BundleProgressPage();
                page.ManOrder = ManOrder;
                page.PlanQty = PlanQty;
                page.BundleNo = row[0];
                Navigation.PushAsync(page);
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
    }
}
