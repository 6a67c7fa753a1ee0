/*
 * Runs the app's main menu, which shows either a native grid of tiles or a web menu in a WebView,
 * chosen by whether Global.CompanyNo is empty. The constructor attaches tap handlers to the tiles.
 * Some push native pages; others open FreeRegPage modally on web URLs built from the user token.
 * It then dims every tile except settings and logout. Each time the page appears it may redirect
 * to privacy, login or settings pages, checks the server on a background task, enables tiles from
 * the user's rights, reloads the WebView when needed and reads a company setting.
 * WebView_Navigating turns "xaml:" pseudo-URLs from the web page into native actions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Http;
using Plugin.BLE.Abstractions.Contracts;

namespace Brilenor.Ems.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : ContentPage
	{
		public string Url = "";
		/// <summary>
		/// Becomes true after the first pass through the WebView load block in MenuPage_Appearing.
		/// It is reset when the user is not logged in or the web page requests LoginPage, so the
		/// next appearance loads the WebView source again.
		/// </summary>
		bool IsLoaded = false;
		private string _LoginInfo = "";
		private string _LabelText = "正尝试连接服务…";
		private bool _IsPublicDevice;
		/// <summary>
		/// Snapshot of the shared public-device flag taken at construction. MenuPage_Appearing
		/// compares it with IsPublicDevice, so a change made elsewhere forces a WebView reload on
		/// the next appearance.
		/// </summary>
		bool IsPublicDeviceOld = Global.IsPublicDevice;
		public MenuPage()
		{
			InitializeComponent();
			// The page is its own binding source, so bindings reach LoginInfo, LabelText and
			// IsPublicDevice, whose setters raise change notifications.
			BindingContext = this;
			this.Appearing += MenuPage_Appearing;
			this.Disappearing += MenuPage_Disappearing;
			WebView.Navigating += WebView_Navigating;
			WebView.Navigated += WebView_Navigated;

			// Appends name and code to the title, e.g. name "2.3" and code 15 give " V2.3.15".
			Title = Title + " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString();

			if (Global.IsAcceptedPrivacyPolicy)
			{
				// The handler is attached before Init, so any token event raised during Init
				// already has a subscriber.
				Droid.PhoneMessageService.NewTokenEvent += OnNewToken;

				Droid.PhoneMessageService.Init();
			}
			// Each tile gets its own new recognizer; the variable is reused only as a holder, so
			// handlers never pile up on one recognizer.
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate { Navigation.PushAsync(new MainPage()); };
			menu_MainPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate { Navigation.PushAsync(new QCMainPage()); };
			menu_QCMainPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate { Navigation.PushAsync(new AdminMainPage()); };
			menu_AdminMainPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate { Navigation.PushAsync(new WorkRecordPage()); };
			menu_WorkRecordPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate { Navigation.PushAsync(new AssignProceduresPage()); };
			menu_AssignProceduresPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate { Navigation.PushAsync(new AuthorizeCodePage()); };
			menu_AuthorizeCodePage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate { Navigation.PushAsync(new SettingPage()); };
			menu_SettingPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			// Web-backed tiles share one pattern: a SubmitDataSet URL with the user token, a fixed
			// args key and nocache=true, opened modally in FreeRegPage.
			tapGestureRecognizer.Tapped += delegate
			{
				Guid userId = Global.GetUserToken(this);
				string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNet_关于聚宝库&nocache=true";
				var page = new FreeRegPage();
				page.Url = url;
				Navigation.PushModalAsync(page);
			};
			menu_AboutPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				// Clears the identity fields kept in Global and marks the user logged out before
				// pushing LoginPage.
				Global.BleNo = "";
				Global.EmployeeNo = "";
				Global.CardNo = "";
				Global.EmployeeType = "";
				Global.IsLogin = false;
				Navigation.PushAsync(new LoginPage());
			};
			menu_LogoutPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				// Without a company number the native ProgressPage is used; otherwise the report
				// list is opened as a web form.
				if (Global.CompanyNo == "")
				{
                    Navigation.PushAsync(new ProgressPage());
                }
				else
				{
					Guid userId = Global.GetUserToken(this);
					string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNetReportList&nocache=true";
					var page = new FreeRegPage();
					page.Url = url;
					Navigation.PushModalAsync(page);
				}
			};
			menu_ProgressPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				Guid userId = Global.GetUserToken(this);
				string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNet_Send_FindManOrder&nocache=true";
				var page = new FreeRegPage();
				page.Url = url;
				Navigation.PushModalAsync(page);
			};
			menu_SendToPackingPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				Guid userId = Global.GetUserToken(this);
				string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNetFunctionList&nocache=true";
				var page = new FreeRegPage();
				page.Url = url;
				Navigation.PushModalAsync(page);
			};
			menu_FreeRegPage.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				Guid userId = Global.GetUserToken(this);
				string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNet_Purchase&nocache=true";
				var page = new FreeRegPage();
				page.Url = url;
				Navigation.PushModalAsync(page);
			};
			menu_Purchase.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				Guid userId = Global.GetUserToken(this);
				string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNet_Sale&nocache=true";
				var page = new FreeRegPage();
				page.Url = url;
				Navigation.PushModalAsync(page);
			};
			menu_Sale.GestureRecognizers.Add(tapGestureRecognizer);
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += delegate
			{
				Guid userId = Global.GetUserToken(this);
				string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNet_Warehouse&nocache=true";
				var page = new FreeRegPage();
				page.Url = url;
				Navigation.PushModalAsync(page);
			};
			menu_Storage.GestureRecognizers.Add(tapGestureRecognizer);

			// Every tile starts disabled at 0.2 opacity until rights are known. Settings and
			// logout are re-enabled right after, so the user can change configuration or leave
			// even without a connection.
			foreach (var stackLayout in MenuGrid.Children)
			{
				stackLayout.IsEnabled = false;
				stackLayout.Opacity = 0.2;
			}
			// FindByName resolves the XAML name; the null check skips a tile that is absent from
			// the layout.
			StackLayout settingTile = MenuGrid.FindByName<StackLayout>("menu_SettingPage");
			if (settingTile != null)
			{
				settingTile.IsEnabled = true;
				settingTile.Opacity = 1.0;
			}
			StackLayout logoutTile = MenuGrid.FindByName<StackLayout>("menu_LogoutPage");
			if (logoutTile != null)
			{
				logoutTile.IsEnabled = true;
				logoutTile.Opacity = 1.0;
			}
			// An empty CompanyNo shows the native grid filling the page and hides the WebView; any
			// other value shows only the WebView.
			if (Global.CompanyNo == "")
			{
				MenuGrid.IsVisible = true;
				MenuGrid.VerticalOptions = LayoutOptions.FillAndExpand;
				WebView.IsVisible = false;
			}
			else
			{
				MenuGrid.IsVisible = false;
				WebView.IsVisible = true;
			}
		}
		private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			// Runs after every completed navigation. It hands the version to the page's
			// SetAppVersion script, e.g. SetAppVersion('2.3.15').
			WebView.Eval("SetAppVersion('" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString() + "')");
		}

		private void MenuPage_Disappearing(object sender, EventArgs e)
		{
		}

		private async void MenuPage_Appearing(object sender, EventArgs e)
		{
			// Privacy acceptance is checked first and nothing else runs until it is given.
			// Returning after the push means the whole handler runs again when this page
			// reappears.
			if (Global.IsAcceptedPrivacyPolicy == false)
			{
				Page page = new PrivacyPolicyPage();
				Navigation.PushAsync(page);
				return;
			}

			// Goes through the property setter, which also writes Global.IsPublicDevice and
			// notifies bindings.
			IsPublicDevice = Global.IsPublicDevice;
			// When not logged in, a public device goes to LoginPage and a private one to
			// SettingPage. IsLoaded is cleared so the WebView reloads after a later login.
			if (!Global.IsLogin)
			{
				IsLoaded = false;
				Page page;
				if (Global.IsPublicDevice)
				{
					page = new LoginPage();
				}
				else
				{
					page = new SettingPage();
				}
				await Navigation.PushAsync(page);
				return;
			}
			LoginInfo = Global.LoginInfo;
			// Public devices are locked to portrait, reversed if configured; other devices follow
			// the sensor.
			if (Global.IsPublicDevice)
			{
				if (Global.IsReverseOrientation)
				{
					DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
				}
				else
				{
					DependencyService.Get<IOrientationHandler>().ForcePortrait();
				}
			}
			else
			{
				DependencyService.Get<IOrientationHandler>().AutoOrientation();
			}
			string err = "";
			LabelText = "正尝试连接服务…";
			// Tiles are reset on every appearance, so tiles enabled for an earlier user stay off
			// until the new rights are applied.
			Device.BeginInvokeOnMainThread(() =>
			{
				foreach (StackLayout stackLayout in MenuGrid.Children)
				{
					stackLayout.IsEnabled = false;
					stackLayout.Opacity = 0.2;
				}
				StackLayout settingTile = MenuGrid.FindByName<StackLayout>("menu_SettingPage");
				if (settingTile != null)
				{
					settingTile.IsEnabled = true;
					settingTile.Opacity = 1.0;
				}
				StackLayout logoutTile = MenuGrid.FindByName<StackLayout>("menu_LogoutPage");
				if (logoutTile != null)
				{
					logoutTile.IsEnabled = true;
					logoutTile.Opacity = 1.0;
				}
			});
			// CheckConnection is synchronous, so it runs on the thread pool and its result is
			// marshalled back to the main thread. The out parameter fills err before the inner
			// lambda reads it.
			Task.Run(() =>
			{
				bool ok = true;
				ok = Global.CheckConnection(out err, Global.ServerAddress, Global.ServerPort, Global.CompanyNo);
				Device.BeginInvokeOnMainThread(async () =>
				{
					if (ok)
					{
						LabelText = "已连接服务";
						// Rights are fetched only when the shared list is null or empty. Once
						// filled, they are reused on later appearances.
						if (Global.RightList == null || Global.RightList.Count == 0)
						{
							Global.RightList = await GetUserRights();
						}
						// A null result comes from GetUserRights on a service older than 1.5. A
						// local table is then built from EmployeeType: "1" to "4" each get a fixed
						// set of tiles. Any other type leaves one empty dictionary, so only
						// settings and logout stay enabled.
						if (Global.RightList == null)
						{
							Global.RightList = new List<Dictionary<string, string>>();
							Dictionary<string, string> right = new Dictionary<string, string>();
							Global.RightList.Add(right);
							switch (Global.EmployeeType)
							{
								case "1":
									right.Add("MainPage", "普通工序登记");
									right.Add("WorkRecordPage", "查询工作记录");
									right.Add("AuthorizeCodePage", "授权码");
									right.Add("SettingPage", "软件设置");
									right.Add("AboutPage", "关于...");
									right.Add("FreeRegPage", "其他功能");
									break;
								case "2":
									right.Add("MainPage", "普通工序登记");
									right.Add("QCMainPage", "质检登记");
									right.Add("WorkRecordPage", "查询工作记录");
									right.Add("AuthorizeCodePage", "授权码");
									right.Add("SettingPage", "软件设置");
									right.Add("AboutPage", "关于...");
									right.Add("FreeRegPage", "其他功能");
									break;
								case "3":
									right.Add("MainPage", "普通工序登记");
									right.Add("QCMainPage", "质检登记");
									right.Add("AdminMainPage", "修改工作记录");
									right.Add("WorkRecordPage", "查询工作记录");
									right.Add("AssignProceduresPage", "分配工序");
									right.Add("AuthorizeCodePage", "授权码");
									right.Add("ProgressPage", "报表查询");
									right.Add("SettingPage", "软件设置");
									right.Add("SendToPackingPage", "下货到包装");
									right.Add("AboutPage", "关于...");
									right.Add("FreeRegPage", "其他功能");
									right.Add("Purchase", "采购");
									right.Add("Sale", "销售");
									right.Add("Storage", "仓库");
									break;
								case "4":
									right.Add("MainPage", "普通工序登记");
									right.Add("QCMainPage", "质检登记");
									right.Add("WorkRecordPage", "查询工作记录");
									right.Add("AuthorizeCodePage", "授权码");
									right.Add("ProgressPage", "报表查询");
									right.Add("SettingPage", "软件设置");
									right.Add("SendToPackingPage", "下货到包装");
									right.Add("AboutPage", "关于...");
									right.Add("FreeRegPage", "其他功能");
									right.Add("Storage", "仓库");
									break;
							}
						}
						// Only the first dictionary is read. Each key k enables the tile named
						// "menu_" + k, e.g. "QCMainPage" enables menu_QCMainPage. Keys with no
						// matching tile are ignored.
						if (Global.RightList.Count > 0)
						{
							foreach (string key in Global.RightList[0].Keys)
							{
								StackLayout tile = MenuGrid.FindByName<StackLayout>("menu_" + key);
								if (tile != null)
								{
									tile.IsEnabled = true;
									tile.Opacity = 1.0;
								}
							}
						}
					}
					else
					{
						LabelText = "已断开服务";
						DisplayAlert("错误", err, "关闭");
					}
				});
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
				});
			});
			// Runs as soon as the task is started, not after the connection check, so the WebView
			// load does not wait for it.
			if (!IsLoaded || IsPublicDeviceOld != IsPublicDevice)
			{
				IsPublicDeviceOld = IsPublicDevice;
				if (WebView.IsVisible)
				{
					Guid userId = Global.GetUserToken(this);
					string url;
					// args is a semicolon-separated list whose @Name,value items pass extra
					// values, e.g. "MobileNetMenuPage;@AppVersion,2.3.15;@DeviceInfo,…".
					url = Global.WebAppAddress + "Home/MenuPage?userid=" + userId.ToString() + "&args=MobileNetMenuPage;@AppVersion," + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString() + ";@DeviceInfo," + Global.DeviceInfo;
					UrlWebViewSource urlSource = new UrlWebViewSource();
					urlSource.Url = url;
					WebView.Source = urlSource;
				}
				IsLoaded = true;
			}
			// Reads company settings as JSON and copies the flag from the first element of the
			// "公司配置" array into Global. Convert.ToBoolean accepts "True" or "False" in any case;
			// other text throws, and any failure here is shown in an alert.
			try
			{
				Guid userId = Global.GetUserToken(this);
				HttpClient client = new HttpClient();
				string url = Global.WebAppAddress + "Home/GetOtherSetting?userid=" + userId.ToString();
				string str = await client.GetStringAsync(url);
				if (str != "")
				{
					var jObject = Newtonsoft.Json.Linq.JObject.Parse(str);
					if (jObject["公司配置"] != null)
					{
						Global.修改工作记录需要员工授权码 = Convert.ToBoolean(((Newtonsoft.Json.Linq.JValue)jObject["公司配置"][0]["修改工作记录需要员工授权码"]).ToString());
					}
				}
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("错误", ex.Message, "关闭");
			}
		}

		public string LoginInfo
		{
			get
			{
				return _LoginInfo;
			}
			set
			{
				_LoginInfo = value;
				OnPropertyChanged("LoginInfo");
			}
		}
		public string LabelText
		{
			get
			{
				return _LabelText;
			}
			set
			{
				_LabelText = value;
				OnPropertyChanged("LabelText");
			}
		}
		/// <summary>
		/// The setter mirrors the value into Global.IsPublicDevice, so the shared flag and the
		/// bound property stay equal.
		/// </summary>
		public bool IsPublicDevice
		{
			get
			{
				return _IsPublicDevice;
			}

			set
			{
				_IsPublicDevice = value;
				Global.IsPublicDevice = value;
				OnPropertyChanged("IsPublicDevice");
			}
		}
		/// <summary>
		/// Returns null when the service version is below 1.5, so the caller builds local defaults.
		/// Otherwise it returns the server's list, or an empty list on a non-zero Value, a null
		/// result or an exception. An empty list skips the defaults and enables no extra tiles, and
		/// the next appearance fetches again.
		/// </summary>
		private async Task<List<Dictionary<string, string>>> GetUserRights()
		{
			if (Global.ServiceVersion < 1.5)
			{
				return null;
			}
			List<Dictionary<string, string>> res = new List<Dictionary<string, string>>();
			try
			{
				HttpClient client = new HttpClient();
				string url = Global.ServiceBaseAddress + "GetUserRights?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString();
				string str = await client.GetStringAsync(url);
				// The response is an envelope. Value 0 means success, Message is an optional
				// notice, and Data is itself JSON that is decoded a second time into the rights
				// list.
				Result result = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(str);
				if (result != null)
				{
					if (result.Value != 0)
					{
						// These alerts are not awaited, so the method goes on to return while they
						// are shown.
						Application.Current.MainPage.DisplayAlert("错误", result.Message, "关闭");
					}
					else
					{
						if (result.Message != "")
						{
							Application.Current.MainPage.DisplayAlert("注意", result.Message, "关闭");
						}
						res = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(result.Data);
					}
				}
			}
			catch (Exception e)
			{
				Application.Current.MainPage.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
			}
			return res;
		}
		/// <summary>
		/// Sends a new push token and the phone brand to the web app, waiting synchronously for the
		/// reply. Any non-empty reply text is shown as an error.
		/// </summary>
		private void OnNewToken(Droid.NewTokenEventArgs e)
		{
			try
			{
				Guid userId = Global.GetUserToken(this);
				HttpClient client = new HttpClient();
				string url = Global.WebAppAddress + "Home/NoteTokenRefresh?userid=" + userId.ToString() + "&noteToken=" + e.Token + "&phoneBrand=" + e.Brand;
				string str = client.GetStringAsync(url).Result;
				if (str != "")
				{
					Application.Current.MainPage.DisplayAlert("错误", str, "关闭");
				}
			}
			catch (Exception ex)
			{
				Application.Current.MainPage.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
			}
		}
		/// <summary>
		/// Handles commands the web page sends by navigating to pseudo-URLs containing "xaml:".
		/// They are acted on only while logged in; otherwise navigation goes ahead untouched. The
		/// first matching branch wins, and each match cancels the navigation so the WebView stays
		/// on its page.
		/// </summary>
		private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			string url = e.Url;
			if (Global.IsLogin)
			{
				if (url.IndexOf("xaml:SubmitDataSet") != -1)
				{
					e.Cancel = true;
					string[] array;
					// Splitting on ':' puts the argument in the third part. For example,
					// "xaml:SubmitDataSet:MobileNet_Sale" gives args "MobileNet_Sale"; anything
					// after a further colon is dropped.
					array = url.Split(':');
					string args = "";
					// With fewer than three parts the navigation is still cancelled but nothing
					// opens.
					if (array.Length > 2)
					{
						args = array[2];
						Guid userId = Global.GetUserToken(this);
						var page = new FreeRegPage();
						page.Url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=" + args;
						await Navigation.PushModalAsync(page);
					}
				}
				else if (url.IndexOf("xaml:About") != -1)
				{
					e.Cancel = true;
					string[] array;
					array = url.Split(':');
					Guid userId = Global.GetUserToken(this);
					var page = new FreeRegPage();
					page.Url = Global.WebAppAddress + "Home/About?userid=" + userId.ToString();
					Navigation.PushModalAsync(page);
				}
				else if (url.IndexOf("xaml:FindManOrder") != -1)
				{
					e.Cancel = true;
					string[] array;
					array = url.Split(':');
					Guid userId = Global.GetUserToken(this);
					var page = new FreeRegPage();
					page.Url = Global.WebAppAddress + "Home/FindManOrder?userid=" + userId.ToString();
					Navigation.PushModalAsync(page);
				}
				else if (url.IndexOf("xaml:Page") != -1)
				{
					e.Cancel = true;
					string[] array = url.Split(':');
					string pageName = "";
					if (array.Length > 2)
					{
						pageName = array[2];
						// Unknown names fall through after the cancel. The LoginPage case also
						// clears IsLoaded so the menu reloads after the next login.
						switch (pageName)
						{
							case "MainPage":
								Navigation.PushAsync(new MainPage());
								break;
							case "QCMainPage":
								Navigation.PushAsync(new QCMainPage());
								break;
							case "AdminMainPage":
								Navigation.PushAsync(new AdminMainPage());
								break;
							case "WorkRecordPage":
								Navigation.PushAsync(new WorkRecordPage());
								break;
							case "AssignProceduresPage":
								Navigation.PushAsync(new AssignProceduresPage());
								break;
							case "AuthorizeCodePage":
								Navigation.PushAsync(new AuthorizeCodePage());
								break;
							case "SettingPage":
								Navigation.PushAsync(new SettingPage());
								break;
							case "LoginPage":
								Global.BleNo = "";
								Global.EmployeeNo = "";
								Global.CardNo = "";
								Global.EmployeeType = "";
								Global.IsLogin = false;
								IsLoaded = false;
								Navigation.PushAsync(new LoginPage());
								break;
						}
					}
				}
				else if (url.IndexOf("xaml:CheckPublicDevice") != -1)
				{
					e.Cancel = true;
					// Replies through a script call with a lowercase JavaScript boolean, e.g.
					// ShowPublicDevice(true).
					string script = "ShowPublicDevice(" + IsPublicDevice.ToString().ToLower() + ")";
					WebView.Eval(script);
				}
				else if (url.IndexOf("xaml:LoadImage") != -1)
				{
					e.Cancel = true;
					// The page's PassData returns comma-separated ids, and empty entries are
					// skipped. Each id is served from Cache or downloaded and then cached. The
					// cache holds bare base64, so the data-URI prefix is added on both paths.
					string[] aIds = (await WebView.EvaluateJavaScriptAsync("PassData()")).Split(',');
					foreach (var id in aIds)
					{
						if (id != "")
						{
							string str = Cache.GetFile(id);
							if (str == null)
							{
								try
								{
									HttpClient client = new HttpClient();
									string _url = Global.WebAppAddress + "Home/GetObject?id=" + Uri.EscapeDataString(id);
									var bytes = client.GetByteArrayAsync(_url).Result;
									if (bytes != null)
									{
										string base64 = Convert.ToBase64String(bytes);
										str = "data:image/png;base64," + base64;
										Cache.AddFile(id, base64);
									}
									else
									{
										await DisplayAlert("错误", "无法获取服务器保存的图片文件。", "关闭");
									}
								}
								catch
								{
								}
							}
							else
							{
								str = "data:image/png;base64," + str;
							}
							// JsonConvert.ToString wraps the id as a quoted, escaped JavaScript
							// string. If the download failed, str is still null and concatenates
							// as an empty image string.
							string script = "WebViewLoadImage(" + Newtonsoft.Json.JsonConvert.ToString(id) + ",'" + str + "')";
							WebView.Eval(script);
						}
					}
					{
						// After the images, the public-device flag is sent to the page again.
						string script = "ShowPublicDevice(" + IsPublicDevice.ToString().ToLower() + ")";
						WebView.Eval(script);
					}
				}
				else if (url.IndexOf("xaml:Sound:") == 0)
				{
					string[] array;
					array = url.Split(':');
					if (array.Length > 2)
					{
						string f = array[2];
						e.Cancel = true;
						Global.PlayAudio(f);
					}
				}
				else if (url.IndexOf("xaml:GetAppVersion") != -1)
				{
					e.Cancel = true;
					WebView.Eval("SetAppVersion('" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString() + "')");
				}
			}
		}

		private void Setting_Clicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new SettingPage());
		}

		private void About_Clicked(object sender, EventArgs e)
		{
			Navigation.PushModalAsync(new AboutPage());
		}

		private void Snap_Clicked(object sender, EventArgs e)
		{
			// The capture task is started but not awaited, so the click returns at once.
			CaptureScreenshot();
		}

		async Task CaptureScreenshot()
		{
			var screenshot = await Screenshot.CaptureAsync();
			var bytes = await screenshot.OpenReadAsync();
			await UploadFileL(bytes);
		}

		/// <summary>
		/// The upload has three steps. The first request returns an upload URL as plain text, and
		/// any reply not starting with "http" is shown as an error. The bytes are then sent to that
		/// URL with PUT. Finally a feedback form opens, carrying the MD5 as fileName and a fresh
		/// GUID as fileId.
		/// </summary>
		async Task UploadFileL(System.IO.Stream stream)
		{
			string ownerId = Guid.NewGuid().ToString();
			try
			{
				// The buffer is sized to the full stream length so the whole image is sent in one
				// body.
				byte[] bytes = new byte[stream.Length];
				stream.Read(bytes, 0, System.Convert.ToInt32(stream.Length));
				string md5 = Global.GetMd5(bytes);
				string subKey = Global.GetUserToken(this).ToString();
				System.Net.WebClient webClient = new System.Net.WebClient();
				webClient.Encoding = System.Text.Encoding.UTF8;
				webClient.Credentials = System.Net.CredentialCache.DefaultCredentials;
				webClient.Headers.Add("Content-Type", "text/html");
				webClient.QueryString["userId"] = subKey;
				webClient.QueryString["fileName"] = md5;
				webClient.QueryString["length"] = bytes.Length.ToString();
				webClient.QueryString["memo"] = "截屏反馈," + DateTime.Now.ToString();
				webClient.QueryString["proType"] = "https";
				webClient.QueryString["ownerId"] = ownerId;
				webClient.QueryString["subKey"] = subKey;
				string url = webClient.DownloadString("https://emscomm.example/jbk/Home/PutFileUrlForFeeback");
				if (!url.StartsWith("http"))
				{
					await DisplayAlert("错误", url, "关闭");
					return;
				}
				// Clearing the headers drops the earlier text/html content type before the binary
				// PUT.
				webClient.Headers.Clear();
				webClient.Headers.Add("Content-Type", "application/octet-stream");
				var ret = webClient.UploadData(new Uri(url), "PUT", bytes);
				string strRet = System.Text.Encoding.UTF8.GetString(ret);
				Guid userId = Global.GetUserToken(this);
				var page = new FreeRegPage();
				page.Url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNet_截屏反馈&fileName=" + md5 + "&fileId=" + ownerId;
				Navigation.PushModalAsync(page);
			}
			catch (Exception e)
			{
				await DisplayAlert("错误", e.Message, "关闭");
			}
		}

		/// <summary>
		/// Rechecks the connection off the main thread and, on success, reloads the web menu with
		/// the app version in its args. Tiles and rights are left as they are.
		/// </summary>
		private void Refresh_Clicked(object sender, EventArgs e)
		{
			string err = "";
			Task.Run(() =>
			{
				bool ok = true;
				ok = Global.CheckConnection(out err, Global.ServerAddress, Global.ServerPort, Global.CompanyNo);
				Device.BeginInvokeOnMainThread(() =>
				{
					if (ok)
					{
						LabelText = "已连接服务";
						Guid userId = Global.GetUserToken(this);
						string url = Global.WebAppAddress + "Home/MenuPage?userid=" + userId.ToString() + "&args=MobileNetMenuPage;@AppVersion," + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString() ;
						UrlWebViewSource source = new UrlWebViewSource();
						source.Url = url;
						WebView.Source = source;
					}
					else
					{
						LabelText = "已断开服务";
						DisplayAlert("错误", err, "关闭");
					}
				});
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
				});
			});
		}
    }

}
