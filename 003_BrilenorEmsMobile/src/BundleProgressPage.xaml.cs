/*
 * On its first appearance, the page sets a heading from ManOrder and BundleNo and fetches a
 * progress table from the service's GetBundleProgress call, using the global employee number and
 * device id. It then hands that table to Global.PushDataToListView for display. Callers must set
 * ManOrder and BundleNo before the page appears, because the heading and query are built only
 * once. LabelText and Progress raise change notices so the XAML bindings follow them.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brilenor.Mobile.Device;
using ZXing.Net.Mobile.Forms;
using Newtonsoft.Json;

namespace Brilenor.Ems.Mobile
{
    public partial class BundleProgressPage : ContentPage
    {
        class ListViewItem
        {
            public string Field1 { get; set; }
            public string Field2 { get; set; }
        }
        object lockObject = new object();


        ZXingScannerPage scanPage = null;
        BleNfc BleNfc = null;
        bool IsShowingScannPage = false;

        EventWaitHandle waitHandle = null;

        public string EmpNo = "";
        public string ManOrder = "";
        public string PlanQty = "";
        public string BundleNo = "";
        public string ProductCardNo = "";
        bool IsLoaded = false;
        public BundleProgressPage()
        {
            InitializeComponent();
            // Binding to the page itself lets the XAML reach LabelText and Progress directly.
            this.BindingContext = this;

            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;
            this.ListView.ItemTapped += ListView_ItemTapped;
        }

        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }
        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            // Appearing fires again whenever the page returns to the front, for example after a
            // modal closes, so this flag limits the fetch to the first time.
            if (IsLoaded)
            {
                return;
            }
            IsLoaded = true;

            LabelText = "制单号：" + ManOrder + "      扎号：" + BundleNo;
            // Progress is null here when the request failed or the service reported an error, and
            // that null is passed on unchanged.
            Progress = await GetProgress();
            Global.PushDataToListView(ListView, Progress);
        }
        async Task<Table> GetProgress()
        {
            Table table = null;

            try
            {
                HttpClient client = new HttpClient();

                // Values are joined in as they are, so ManOrder "A1" and BundleNo "5" end the
                // address with "&manOrder=A1&bundleNo=5".
                string serviceUrl = Global.ServiceBaseAddress + "GetBundleProgress?" +
                       "employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId +
                       "&manOrder=" + ManOrder + "&bundleNo=" + BundleNo;
                // Awaits the whole response body, so the main thread stays free meanwhile.
                string json = await client.GetStringAsync(serviceUrl);
                table = JsonConvert.DeserializeObject<Table>(json);
                // A zero result code means success, and any other code shows the service message
                // and yields null. A zero code with a non-empty message still returns the table,
                // after a notice.
                if (table.Result.Value != 0)
                {
                    DisplayAlert("错误", table.Result.Message, "关闭");
                    return null;
                }
                else if (table.Result.Message != "")
                {
                    DisplayAlert("注意", table.Result.Message, "关闭");
                }
            }
            catch (Exception ex)
            {
                // The table stays null if the request or parsing failed, or holds the parsed table
                // if the failure came after that.
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return table;
        }
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // If the tapped item is not a string array, Item is null and indexing throws,
                // which the catch absorbs.
                string[] Item = e.Item as string[];
                string Kcard = Item[0];
            }
            catch (Exception ex)
            {
                return;
            }
        }
        string _LabelText = "";
        Table _Progress = new Table();
        /// <summary>
        /// Each setter raises OnPropertyChanged with the property name so bound controls refresh.
        /// </summary>
        public string LabelText { get { return _LabelText; } set { _LabelText = value; OnPropertyChanged("LabelText"); } }
        public Table Progress { get { return _Progress; } set { _Progress = value; OnPropertyChanged("Progress"); } }
    }
}
