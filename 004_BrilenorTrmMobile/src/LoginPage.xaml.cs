/*
 * Runs the sign-in screen, which accepts four kinds of input: typed employee number and card, fast
 * keystroke bursts into entries (treated as barcodes), a camera scan page, or a BLE NFC card read.
 * All four end in CommonLogin, which calls the service, copies the returned identity into Global
 * and pops the page. A camera scan pushes the shared scanner page, then waits on an auto-reset
 * handle until that page disappears; its result handler has already stored the card number. On
 * appearing, the page checks the service connection. It also saves a QC printer address, either
 * through the service or by sending a test print.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

using Newtonsoft.Json;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using System.Threading;


using Android.Content;
using Android.Graphics;
using Android.Print;
using Xamarin.Forms.Platform.Android;
using Environment = Android.OS.Environment;
using ZXing.Net.Mobile.Forms;


namespace Brilenor.Trm.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
		
		/// <summary>
		/// Candidate barcode from keystroke bursts or OnBarcode; CheckBarcode submits it only when
		/// its trimmed length is at least 8, then clears it.
		/// </summary>
		private string Barcode;
		/// <summary>
		/// Built once and reused for every camera scan, so its handlers are attached only once.
		/// </summary>
		private ZXingScannerPage scanPage;
		/// <summary>
		/// True from pushing the scanner until the scan-triggered login returns; it blocks a second
		/// scan and skips the connection check when Appearing fires on return from the scanner.
		/// </summary>
		private bool IsShowingScannPage;
		private string EmpCardNo;
		/// <summary>
		/// Lets only the first result of a scan session pop the scanner; reset to 0 before each
		/// push.
		/// </summary>
		private int ExecCount;
		/// <summary>
		/// Released by the scanner page's Disappearing and awaited by ScanButton_Clicked.
		/// </summary>
		private EventWaitHandle waitHandle;
		private string _LabelText;
		private string _EmployeeNo;
		private string _CardNo;
		private bool _IsQC;


		/// <summary>
		/// Time of the previous text change; the gap is compared with Global.AutoKeyPressSpan to
		/// tell a scanner burst from human typing.
		/// </summary>
		private DateTime KeyPressTime;
		/// <summary>
		/// Characters that arrived in one fast burst.
		/// </summary>
		private string AutoInputString;
		/// <summary>
		/// Entry text saved on focus and restored on unfocus if the entry is left empty.
		/// </summary>
		private string SelectedEntryText;
		private Entry CurEntry;
		private bool IsSomeOneFocused;
		private string _LoginInfo;
		private string _QCPrinterAddress;
		private string _CompanyNo;

		public LoginPage()
		{
			this.Barcode = "";
			this.EmpCardNo = "";
			this._LabelText = "正尝试连接服务…";
			this.KeyPressTime = DateTime.Now;
			this.AutoInputString = "";
			this.SelectedEntryText = "";
			_CompanyNo = "";

			InitializeComponent();
			this.BindingContext = this;
			this.QCPrinterAddress = Global.QCPrinterAddress;

			this.Title += " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString();


			this.Appearing += LoginPage_Appearing;
			this.Disappearing += LoginPage_Disappearing;


			// AutoReset lets each Set release one WaitOne and then block the next scan's wait
			// again.
			this.waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

			var opts = new ZXing.Mobile.MobileBarcodeScanningOptions()
			{
				DisableAutofocus = false,
				TryHarder = false,
				TryInverted = false,
			};

			scanPage = new ZXingScannerPage(opts);

			// Fires both after a result pops the page and when the user backs out, so the waiting
			// scan always resumes.
			scanPage.Disappearing += (sender2, e2) =>
			{
				scanPage.IsScanning = false;
				this.waitHandle.Set();
			};

			// Can fire repeatedly while scanning; empty results are ignored and scanning
			// continues.
			scanPage.OnScanResult += (result) =>
			{
				if (result.Text == null || result.Text == "")
				{
					return;
				}

				scanPage.IsScanning = false;
				if (this.ExecCount == 0)
				{
					this.ExecCount = 1;
					Global.Beep();
					// Navigation must run on the main thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						this.Navigation.PopAsync();
						// EmpCardNo is set on the main thread after PopAsync is queued. The login
						// after the wait reads it only if it is non-empty. ScanButton_Clicked
						// clears it before each push, so a cancelled scan logs no one in.
						this.EmpCardNo = result.Text;
					});
				}

			};
		}

		private void LoginPage_Disappearing(object sender, EventArgs e)
		{
		}

		private void LoginPage_Appearing(object sender, EventArgs e)
		{
			if (Global.IsReverseOrientation)
			{
				DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
			}
			else
			{
				DependencyService.Get<IOrientationHandler>().ForcePortrait();
			}

			this.IsQC = Global.IsQC;
			this.CompanyNo = Global.CompanyNo;
			this.LabelText = "正尝试连接服务…";
			// The connection check runs off the UI thread; the label and alert are marshalled back
			// to it.
			Task.Run(() =>
			{
				string err = "";
				bool isSuccess = true;
				if (!this.IsShowingScannPage)
				{
					isSuccess = Global.CheckConnection(out err, Global.ServerAddress, Global.ServerPort, Global.CompanyNo);
				}
				Device.BeginInvokeOnMainThread(() =>
				{						
					if (isSuccess)
					{
						this.LabelText = "已连接服务";
					}
					else
					{
						this.LabelText = "已断开服务";
						this.DisplayAlert("错误", err, "关闭");
					}
				});
			});
		}

		private void QCSwitch_Toggled(object sender, ToggledEventArgs e)
		{
		}
		public string LabelText
		{
			get => _LabelText;
			set
			{
				_LabelText = value;
				OnPropertyChanged();
			}
		}
		public string EmployeeNo
		{
			get => _EmployeeNo;

			set
			{
				_EmployeeNo = value;
				OnPropertyChanged();
			}
		}

		public string CardNo
		{
			get => _CardNo;
			set
			{
				_CardNo = value;
				OnPropertyChanged();
			}
		}

		public bool IsQC
		{
			get => _IsQC;
			set
			{
				_IsQC = value;
				// Also written to Global so the QC state outlives this page.
				Global.IsQC = value;
				OnPropertyChanged();
			}
		}



		private async void SettingButton_Clicked(object sender, EventArgs e)
		{
			await this.Navigation.PushAsync(new SettingPage());
		}

		/// <summary>
		/// Clears the entry so a scanner burst lands in an empty field; the old text is kept for
		/// restoring.
		/// </summary>
		private void BarcodeInput_Focused(object sender, FocusEventArgs e)
		{
			this.IsSomeOneFocused = true;
			var entry = sender as Entry;

			this.SelectedEntryText = entry.Text;

			entry.Text = "";
			this.CurEntry = entry;
		}

		/// <summary>
		/// Example: the entry held "E001" and a burst typed "12345678". The burst becomes Barcode,
		/// is stripped from the entry to leave "", "E001" is restored, and CheckBarcode submits the
		/// code.
		/// </summary>
		private void BarcodeInput_Unfocused(object sender, FocusEventArgs e)
		{
			this.IsSomeOneFocused = false;
			var entry = sender as Entry;

			if (this.AutoInputString.Length >= 8)
			{
				this.Barcode = this.AutoInputString;
				this.AutoInputString = "";

				if (entry.Text != null)
				{
					entry.Text = entry.Text.Replace(this.Barcode, "");
				}
			}

			if (entry.Text == "")
			{
				entry.Text = this.SelectedEntryText;
			}
			this.CurEntry = null;

			if (this.Barcode.Length >= 8)
			{
				CheckBarcode();
			}


		}

		/// <summary>
		/// Finds the first index where the new text differs from the old. Example: old "ab", new
		/// "abc" gives i=2, which is 'c'. A gap longer than AutoKeyPressSpan starts a new burst;
		/// otherwise the character is appended. Deletions or replacements reset the burst.
		/// </summary>
		private void BarcodeInput_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (e.NewTextValue == null)
			{
				return;
			}

			DateTime now = DateTime.Now;
			TimeSpan span = now - this.KeyPressTime;
			this.KeyPressTime = now;

			if (e.OldTextValue == null)
			{
				if (e.NewTextValue.Length > 0)
				{
					this.AutoInputString = e.NewTextValue[0].ToString();
				}
				else
				{
					this.AutoInputString = "";
				}

				return;
			}

			if (e.NewTextValue.Length > e.OldTextValue.Length)
			{
				int i = 0;
				for (i = 0; i < e.OldTextValue.Length; i++)
				{
					if (e.NewTextValue[i] != e.OldTextValue[i])
					{
						break;
					}
				}

				if (span.TotalMilliseconds > Global.AutoKeyPressSpan)
				{
					this.AutoInputString = e.NewTextValue[i].ToString();
				}
				else
				{
					this.AutoInputString += e.NewTextValue[i].ToString();
				}


			}
			else
			{
				this.AutoInputString = "";
			}
		}

		private void CheckBarcode()
		{
			// The barcode is sent as the card number.
			this.Barcode = this.Barcode.Trim();
			if (this.Barcode.Length >= 8)
			{
				CommonLogin("", "", this.Barcode,"");
				this.Barcode = "";
			}
		}



		public string LoginInfo
		{
			get => _LoginInfo;
			set
			{
				_LoginInfo = value;
				OnPropertyChanged();
			}
		}



		/// <summary>
		/// The bound CardNo field is passed in the password parameter.
		/// </summary>
		private void LoginButton_OnClicked(object sender, EventArgs e)
		{
			CommonLogin(this.EmployeeNo, this.CardNo, "","");
		}


		private void Login(string url)
		{
			this.LoginInfo = "";
			try
			{
				var client = new HttpClient();
				string response = client.GetStringAsync(url).Result;

				var ret = JsonConvert.DeserializeObject<LoginResult>(response);
				if (ret.Result.Value == 0)
				{
					if (ret.Result.Message != "")
					{
						this.DisplayAlert("注意", ret.Result.Message, "关闭");
					}
					if(ret.CompanyNo == null || ret.CompanyNo == "")
                    {
						Global.CompanyNo = "";
                    }
                    else
                    {
						Global.CompanyNo = ret.CompanyNo;
                    }

					this.LoginInfo = ret.Result.Message;

					Global.BleNo = ret.BleNo ?? "";
					Global.EmployeeNo = this.EmployeeNo;
					Global.CardNo = this.CardNo;
					Global.IsLogin = true;
					Global.EmployeeNo = ret.EmployeeNo;
					Global.CardNo = ret.CardNo;
					this.Navigation.PopAsync();
				}
				else
				{
					this.DisplayAlert("登录失败", ret.Result.Message, "关闭");
					this.LoginInfo = "登录失败";
				}
			}
			catch (Exception)
			{
				this.DisplayAlert("错误", "访问服务失败，请检查网络连通性。", "关闭");
			}
		}

		/// <summary>
		/// Prefers the timed burst when it is at least as long as the supplied code. Example: a
		/// burst of length 10 and a barcode of length 8 submit the burst.
		/// </summary>
		public void OnBarcode(string barcode)
		{
			if (this.AutoInputString.Length < barcode.Length)
			{
				this.Barcode = barcode;
			}
			else
			{
				this.Barcode = this.AutoInputString;
				this.AutoInputString = "";
			}
			CheckBarcode();
		}

		private void ClearPrinterButton_Clicked(object sender, EventArgs e)
		{
			this.QCPrinterAddress = "";
		}

		private async void SetPrinterButton_Clicked(object sender, EventArgs e)
		{
			// An empty address clears the setting locally without contacting the service.
			if (this.QCPrinterAddress == "")
			{
				Global.QCPrinterAddress = this.QCPrinterAddress;
				await this.DisplayAlert("提示", "已清除打印机设置。", "关闭");
				return;
			}

			var s = this.QCPrinterAddress.Split('.');

			// Without a local printer, the service stores the address; with one, a test print must
			// succeed before the address is saved.
			if (!Global.IsUsingLocalPrinter)
			{

				try
				{
					var client = new HttpClient();
					var url = Global.ServiceBaseAddress + "SetQCPrinterAddress?employeeNo=" + Uri.EscapeDataString(Global.EmployeeNo ?? "") +
						"&deviceId=" + Global.DeviceId.ToString() + "&printerAddress=" + Uri.EscapeDataString(this.QCPrinterAddress ?? "");

					string response = await client.GetStringAsync(url);

					var ret = JsonConvert.DeserializeObject<Result>(response);
					if (ret.Value == 0)
					{
						if (ret.Message != null && ret.Message != "")
						{
							await this.DisplayAlert("注意", ret.Message, "关闭");
						}
						Global.QCPrinterAddress = this.QCPrinterAddress;
						await this.DisplayAlert("成功", "设置打印机成功", "关闭");
					}
					else
					{
						await this.DisplayAlert("错误", ret.Message, "关闭");
					}
				}
				catch (Exception e2)
				{
					await this.DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
				}
			}
			else
			{
				var printerName = this.QCPrinterAddress;
				if (await TestPrinter(printerName))
				{
					Global.QCPrinterAddress = this.QCPrinterAddress;
					await this.DisplayAlert("成功", "设置打印机成功", "关闭");
				}

			}
		}

		/// <summary>
		/// Encodes the test text in code page 936. An address that splits into four dot-separated
		/// parts is printed through GPPrinter; anything else is used as a Bluetooth printer name.
		/// Any failure is shown and yields false.
		/// </summary>
		private async Task<bool> TestPrinter(string printerName)
		{
			try
			{
				var data = System.Text.Encoding.GetEncoding(936).GetBytes(Global.LoginInfo + "\n打印机：" + printerName + "\n连接成功！\n" + (char)0x1d + "VB" + (char)1);
				if (printerName.Split('.').Length == 4)
					await GPPrinter.Print(printerName, data);
				else
				{
					var printer = Brilenor.Mobile.Device.BTPrinter.CreateInstance();
					printer.SetCurrentPrinter(printerName);
					await printer.Write(data);
				}
				return true;
			}
			catch (Exception e2)
			{
				await this.DisplayAlert("错误", e2.Message, "关闭");
				return false;
			}
        }

		public string QCPrinterAddress
		{
			get => _QCPrinterAddress;
		    set
			{
				_QCPrinterAddress = value;
				OnPropertyChanged();
			}
		}

		private async void ScanButton_Clicked(object sender, EventArgs e)
		{
			if (!Global.IsConnected)
			{
				await this.DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
				return;
			}

			if (this.IsShowingScannPage)
			{
				return;
			}

			if (!Global.IsUsingBle)
			{
				bool hasPermission = true;
				try
				{
					// If the check itself throws, hasPermission stays true and scanning proceeds.
					if (Android.App.Application.Context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
					{
						hasPermission = false;
					}
				}
				catch (Exception)
				{
				}

				if (!hasPermission)
				{
					await this.DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<聚宝库工票>访问相机。", "关闭");
					return;
				}

			}

			if (Global.IsUsingBle)
			{
				// The button stays disabled during the NFC read so reads cannot overlap.
				this.ScanButton.IsEnabled = false;
				this.EmpCardNo = await Brilenor.Mobile.Device.BleNfc.CreateInstance().Read();
				if (this.EmpCardNo != "")
				{
					CommonLogin("", "", this.EmpCardNo, "");
				}
				else
				{
					await this.DisplayAlert("错误", "读卡失败，请重试。", "关闭");
				}

				this.ScanButton.IsEnabled = true;
			}
			else
			{
				this.EmpCardNo = "";
				this.ExecCount = 0;
				this.IsShowingScannPage = true;
				this.scanPage.IsScanning = true;
				await this.Navigation.PushAsync(scanPage);


				// Blocks on a pool thread rather than the UI thread, which must stay free to show
				// the scanner and pop it.
				await Task.Run(() => { return this.waitHandle.WaitOne(); });

				if (this.EmpCardNo != "")
				{
					await CommonLogin("", "", this.EmpCardNo, "");
				}
				this.IsShowingScannPage = false;
			}
		}

		public string CompanyNo
		{
			// Never returns null, so it can be escaped directly into URLs.
			get => _CompanyNo ?? "";
			set
			{
				_CompanyNo = value;
				OnPropertyChanged();
			}
		}
        /// <summary>
        /// Sends an HTTP GET with escaped parameters, and userName is always empty. On Value 0, an
        /// empty returned company marks the demo edition; EmpType "2" sets QC and "3" sets admin
        /// before the page pops. A nonzero Value shows the server message; any exception shows a
        /// generic network alert.
        /// </summary>
        private async Task CommonLogin(string employeeNo, string password, string cardNo,string loginType)
		{
			this.LoginInfo = "";
			// Global is updated before the request, so it matches the company number sent.
			Global.CompanyNo = this.CompanyNo;
			try
			{
				var client = new HttpClient();
				var url = Global.ServiceBaseAddress + "CommonLogin?employeeNo=" + Uri.EscapeDataString(employeeNo ?? "") + "&userName=" + 
					"&password=" + Uri.EscapeDataString(password ?? "") + "&cardNo=" + Uri.EscapeDataString(cardNo ?? "") + "&loginType=" + Uri.EscapeDataString(loginType ?? "") + "&companyNo=" + Uri.EscapeDataString(this.CompanyNo) + "&deviceId=" + Global.DeviceId.ToString();

				string response = await client.GetStringAsync(url);

				var ret = JsonConvert.DeserializeObject<CommonLoginResult>(response);

				if (ret.Result.Value == 0)
				{
					if (ret.Result.Message != "")
					{
						await this.DisplayAlert("注意", ret.Result.Message, "关闭");
					}

					if (ret.CompanyNo==null ||ret.CompanyNo=="")
					{
						Global.IsDemoEdition = true;
						Global.CompanyNo = "";
					}
					else
					{
						Global.CompanyNo = ret.CompanyNo;
					}

					this.LoginInfo = ret.EmpName + "," + ret.Workgroup ;
					Global.LoginInfo = ret.EmpName + "," + ret.Workgroup;
					Global.BleNo = ret.BleNo ?? "";
					Global.EmployeeNo = ret.EmpNo;
					Global.IsLogin = true;
					this.IsQC = (ret.EmpType == "2");
					Global.IsAdmin = (ret.EmpType == "3");
					Global.Workgroup = ret.Workgroup;
					Global.EmployeeType = ret.EmpType;

					await this.Navigation.PopAsync();
				}
				else
				{
					await this.DisplayAlert("登录失败", ret.Result.Message, "关闭");
					this.LoginInfo = "登录失败";
				}
			}
			catch (Exception e2)
			{
				await this.DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
			}
		}
    }
}
