/*
 * Landscape page that fetches a progress table from the web service on demand and lists its rows.
 * The query button picks an endpoint by Global.ServiceVersion, records where the "计划" column is,
 * and passes the table to Global.PushDataToListView. Tapping a row opens MOProgressPage with that
 * row's first cell and its plan cell. PlanColumnIndex is the state shared by the query and the tap
 * handlers, so a tap uses the column position found by the latest successful query.
 */
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using System.Net.Http;
using System;
using Brilenor.Mobile.Device;
using Plugin.SimpleAudioPlayer;


namespace Brilenor.Ems.Mobile
{
    public partial class ProgressPage : ContentPage
    {
        BleNfc BleNfc;

        class ListViewItem
        {
            public string Field1 { get; set; }
            public string Field2 { get; set; }
        }

        public ProgressPage()
        {
            InitializeComponent();
            // Binding to the page itself lets the XAML read OrderNo, LabelText and Progress, whose
            // setters raise change notifications.
            this.BindingContext = this;

            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;
            ListView.ItemTapped += ListView_ItemTapped;
        }


        private void MainPage_Disappearing(object sender, System.EventArgs e)
        {

        }


        /// <summary>
        /// 令本页横屏
        /// </summary>
        private async void MainPage_Appearing(object sender, System.EventArgs e)
        {

            DependencyService.Get<IOrientationHandler>().ForceLandscape();
        }




        object lockObject = new object();


        private Table GetProgress()
        {
            // A version of zero or below uses the endpoint without an order number. Later versions
            // send the bound OrderNo as well.
            if (Global.ServiceVersion <= 0f)
            {
                return GetProgress_V0();
            }
            return GetProgress_V1();
        }

        private Table GetProgress_V0()
        {
            Table table = null;
            try
            {
                HttpClient httpClient = new HttpClient();

                string url = $@"{Global.ServiceBaseAddress}GetProgress?employeeNo={Global.EmployeeNo}&deviceId={Global.DeviceId}";
                // This blocks until the response string arrives and then deserializes it. Network
                // or parse failures, or a missing Result, fall into the catch and leave the method
                // returning null.
                table = JsonConvert.DeserializeObject<Table>(httpClient.GetStringAsync(url).Result);
                // A non-zero Result.Value is an error, and a zero value with a non-empty message
                // is a notice. In both cases the table is still returned.
                if (table.Result.Value != 0)
                {
                    // The alert is not awaited, so the table returns while the dialog is still
                    // open.
                    DisplayAlert("错误", table.Result.Message, "关闭");
                }
                else if (table.Result.Message != "")
                {
                    DisplayAlert("注意", table.Result.Message, "关闭");
                }
            }
            catch (Exception)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return table;
        }

        private Table GetProgress_V1()
        {
            Table table = null;
            try
            {
                HttpClient httpClient = new HttpClient();

                string url = $@"{Global.ServiceBaseAddress}GetProgress_V1?employeeNo={Global.EmployeeNo}&deviceId={Global.DeviceId}&orderNo={OrderNo}";
                // This matches GetProgress_V0 except for the endpoint name and the extra orderNo
                // query parameter.
                table = JsonConvert.DeserializeObject<Table>(httpClient.GetStringAsync(url).Result);
                if (table.Result.Value != 0)
                {
                    DisplayAlert("错误", table.Result.Message, "关闭");
                }
                else if (table.Result.Message != "")
                {
                    DisplayAlert("注意", table.Result.Message, "关闭");
                }
            }
            catch (Exception)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return table;
        }


        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Each list item is expected to be a row of cell strings with the order number
                // first. A non-array item or a short row throws, and the exception is ignored, so
                // no page opens.
                string[] strings = e.Item as string[];
                MOProgressPage page = new MOProgressPage();
                page.ManOrder = strings[0];
                // -1 means the latest query found no "计划" column, so PlanQty is left unset.
                if (PlanColumnIndex != -1)
                {
                    page.PlanQty = strings[PlanColumnIndex];
                }
                Navigation.PushAsync(page);
            }
            catch (Exception)
            {
            }

        }

        string _LabelText = "";
        public string LabelText
        {
            set
            {
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
            get
            {
                return _LabelText;
            }
        }

        string _OrderNo = "";
        public string OrderNo
        {
            set
            {
                _OrderNo = value;
                OnPropertyChanged("OrderNo");
            }
            get
            {
                return _OrderNo;
            }
        }


        Table _Progress = new Table();
        public Table Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// This holds -1 until a query finds a column titled "计划".
        /// </summary>
        int PlanColumnIndex = -1;

        private void QueryButton_Clicked(object sender, System.EventArgs e)
        {
            Progress = GetProgress();
            // GetProgress has already shown an alert when it returns null, and the list keeps its
            // previous rows.
            if (Progress == null)
            {
                return;
            }

            // The first matching column wins. For example, with columns 订单, 工序, 计划, the index
            // becomes 2.
            for (int i = 0; i < Progress.Columns.Count; i++)
            {
                if (Progress.Columns[i].Text == "计划")
                {
                    PlanColumnIndex = i;
                    break;
                }
            }
            // 调用方法进行ListView推送
            Global.PushDataToListView(ListView, Progress);
        }
    }
}
