/*
 * Hosts a web app in a WebView and acts as its native bridge. The web page asks for native work by
 * navigating to a "xaml:" URL. WebView_Navigating cancels that navigation, does the work
 * (scanning, image loading, photo upload, CPCL printing, page switching, sounds, version lookup)
 * and answers by evaluating a named JavaScript callback. Every value put into those callbacks goes
 * through JsString so it stays inside a single-quoted literal. Scanning is split in two: the
 * navigating handler stores the callback name in Func and starts the scanner, and OnBarcode later
 * sends the result back and clears Func.
 */
namespace Brilenor.Ems.Mobile;

using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Brilenor.Ems.Mobile.Droid;
using Galvorio.Hms.Hmsscankit;
using Galvorio.Hms.Ml.Scan;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeRegPage : ContentPage
{
	/// <summary>
	/// Set on first appearance so that coming back to this page after a modal page closes does not
	/// reload the web app; the LoginPage route clears it again.
	/// </summary>
	public bool IsLoaded = false;
	/// <summary>
	/// Start address for the WebView; if it is still empty on first appearance, nothing is loaded.
	/// </summary>
	public string Url = "";
	EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

	/// <summary>
	/// Name of the JavaScript function the page asked the scan result to go to, kept between the
	/// scan request and OnBarcode.
	/// </summary>
	string Func = "";
	string Barcode = "";
	public FreeRegPage()
	{
		InitializeComponent();
		this.Appearing += Page_Appearing;
		this.WebView.Navigating += WebView_Navigating;
		var tapGestureRecognizer = new TapGestureRecognizer();
		tapGestureRecognizer.Tapped += (s, e) => { OnBack(s, e); };
		BackImg.GestureRecognizers.Add(tapGestureRecognizer);

		tapGestureRecognizer = new TapGestureRecognizer();
		tapGestureRecognizer.Tapped += (s, e) => { Browser_Clicked(s, e); };
		Browser.GestureRecognizers.Add(tapGestureRecognizer);

	}
	private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
	{
		string url = e.Url;
		// Decoding first lets the xaml: checks below see plain text; it also turns every '+' into
		// a space, which the print branch has to reverse.
		url = System.Web.HttpUtility.UrlDecode(url, System.Text.Encoding.UTF8);
		if (url.IndexOf("xaml:scan") != -1)
		{
			e.Cancel = true;
			bool hasPermission = await Global.CheckPermission_Camera(this);
			if (hasPermission)
			{
				// Splitting on ':' takes the callback from the third part, e.g. "xaml:scan:SetNo"
				// gives ["xaml","scan","SetNo"] and Func "SetNo"; with no third part Func is
				// empty.
				string[] cs = url.Split(':');
				string func = "";
				if (cs.Length > 2)
					func = cs[2];
				this.Func = func;
				// The scan result arrives later through OnBarcode and is not awaited here.
				ScanUtil.StartScan(Xamarin.Essentials.Platform.CurrentActivity, Constants.RequestCodeScanOne, new HmsScanAnalyzerOptions.Creator().Create());
				// One second after the scanner starts, ScanCall is evaluated with two empty
				// arguments on the main thread, where WebView.Eval has to run.
				await Task.Run(() => 
				{
					Task.Delay(1000).Wait();
					Device.BeginInvokeOnMainThread(new Action(() =>
					{
						string js = "ScanCall('','')";
						WebView.Eval(js);
					}
				 ));
				});


				

			}
			else
			{
				// Without camera permission the page still receives ScanCall with empty arguments.
				string js = "ScanCall('','')";
				WebView.Eval(js);
				return;

			}

			return;
		}
		// These two app schemes are checked on the raw, undecoded URL and handed to the system; a
		// failure to open them is ignored.
		if (e.Url.IndexOf("alipay") == 0 || e.Url.IndexOf("weixin") == 0)
		{
			e.Cancel = true;
			try
			{
				Launcher.OpenAsync(new Uri(e.Url));
			}
			catch (Exception)
			{
			}
			return;
		}
		if (url.IndexOf("xaml:LoadImage") != -1)
		{
			e.Cancel = true;
			// PassData returns the wanted image ids as one comma-separated string; empty entries,
			// e.g. from a trailing comma, are skipped.
			string idList = await this.WebView.EvaluateJavaScriptAsync("PassData()");
			string[] ids = idList.Split(',');
			foreach (string id in ids)
			{
				if (id != "")
				{
					// Cache holds bare base64 text, so a cache hit gets the data-URI prefix added
					// here and a download stores the base64 without it.
					string img = Cache.GetFile(id);
					if (img != null)
						img = "data:image/png;base64," + img;
					else
					{
						try
						{
							HttpClient hc = new HttpClient();
							string imageUrl = Global.WebAppAddress + "Home/GetObject?id=" + id;
							// A failed download is swallowed by the catch, leaving img null;
							// JsString turns null into an empty string for WebViewLoadImage.
							byte[] abyte = hc.GetByteArrayAsync(imageUrl).Result;
							if (abyte != null)
							{
								string bs = Convert.ToBase64String(abyte);
								img = "data:image/png;base64," + bs;
								Cache.AddFile(id, bs);
							}
							else
								await DisplayAlert("错误", "无法获取服务器保存的图片文件。", "关闭");
						}
						catch
						{ }
					}
					string script = "WebViewLoadImage('" + JsString(id) + "','" + JsString(img) + "')";
					WebView.Eval(script);
				}

			}
			return;
		}
		if (url.StartsWith("xaml:UploadFile:", StringComparison.CurrentCultureIgnoreCase) || url.StartsWith("xaml:UploadFileL:", StringComparison.CurrentCultureIgnoreCase))
		{
			e.Cancel = true;
			bool hasPermission = await Global.CheckPermission_Camera(this);
			if (!hasPermission)
				return;

			// For UploadFileL the URL carries at least seven colon-separated parts: cs[1] is the
			// kind, cs[2] the callback, cs[4] the owner id, cs[5] the subkey and cs[6] the memo;
			// cs[3] is not read.
			string[] cs = url.Split(':');
			string w = cs[1];
			string func = cs[2];
			// If the sheet is dismissed, src matches neither case, media stays null and nothing is
			// uploaded.
			string src = await DisplayActionSheet("", "", "", "拍照", "从相册选择");
			string ownerId = "";
			string subkey = "";
			string memo = "";
			Plugin.Media.Abstractions.MediaFile media = null;
			if (w == "UploadFileL")
			{
				ownerId = cs[4];
				subkey = cs[5];
				memo = cs[6];
			}
			switch (src)
			{
				case "拍照":
					if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
					{
						await DisplayAlert("错误提示", "未找到可用摄像头", "确认");
						return;
					}
					// Both camera and storage permission are needed before a photo is taken; a
					// refusal shows an alert and ends the request.
					hasPermission = await Global.CheckPermission_Camera(this);
					if (!hasPermission)
					{
						await DisplayAlert("错误提示", "没有权限使用相机,请给予权限。", "确认");
						return;
					}
					hasPermission = await Global.CheckPermission_Storage(this);
					if (!hasPermission)
					{
						await DisplayAlert("错误提示", "没有权限读取相册,请给予权限。", "确认");
						return;
					}
					Plugin.Media.Abstractions.MediaFile tmf = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
					{
						PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
						Directory = "Temp",
						Name = "test.jpg",
						CompressionQuality = 92,
					});

					if (tmf != null)
						media = tmf;
					break;
				case "从相册选择":
					if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
					{
						await DisplayAlert("错误提示", "未能读取相册。", "确认");
						return;

					}
					hasPermission = await Global.CheckPermission_Storage(this);
					if (!hasPermission)
					{
						await DisplayAlert("错误提示", "没有权限读取相册,请给予权限。", "确认");
						return;
					}

					Plugin.Media.Abstractions.MediaFile pmf = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium, CompressionQuality = 92 });
					if (pmf != null)
						media = pmf;
					break;
			}

			if (media != null)
			{
				if (w == "UploadFile")
				{
					try
					{
						string host = "emscomm.example";
						string url2 = "https://" + host + "/jbk/Home/UploadFile";
						// The whole stream is read into one buffer, and its MD5 is sent as the
						// file name.
						System.IO.Stream ms = media.GetStream();
						byte[] b = new byte[ms.Length];
						ms.Read(b, 0, (int)ms.Length);
						string md5 = Global.GetMd5(b);
						System.Net.WebClient wc = new System.Net.WebClient();
						wc.Credentials = System.Net.CredentialCache.DefaultCredentials;
						wc.Headers.Add("Content-Type", "application/form-data");
						wc.QueryString["fileName"] = md5;
						wc.QueryString["userId"] = Global.GetUserToken(this).ToString();
						// The server's reply text is passed unchanged to FileUploadEvent together
						// with the callback name.
						byte[] rb = wc.UploadData(new Uri(url2), "POST", b);
						string result = System.Text.Encoding.UTF8.GetString(rb);
						string js = "FileUploadEvent('" + JsString(func) + "','" + JsString(result) + "')";
						this.WebView.Eval(js);
					}
					catch (Exception ex)
					{
						await DisplayAlert("错误", ex.Message, "关闭");
					}
					media = null;
				}
				else if (w == "UploadFileL")
				{

					try
					{
						System.IO.Stream ms = media.GetStream();
						byte[] b = new byte[ms.Length];
						ms.Read(b, 0, (int)ms.Length);
						string md5 = Global.GetMd5(b);
						System.Net.WebClient wc = new System.Net.WebClient();
						wc.Encoding = System.Text.Encoding.UTF8;
						wc.Credentials = System.Net.CredentialCache.DefaultCredentials;
						wc.Headers.Add("Content-Type", "text/html");
						wc.QueryString["userId"] = Global.GetUserToken(this).ToString();
						wc.QueryString["fileName"] = md5;
						wc.QueryString["length"] = b.Length.ToString();
						// Memo and subkey are URL-encoded, and every '+' that encoding produces is
						// rewritten as %2b.
						wc.QueryString["memo"] = System.Web.HttpUtility.UrlEncode(memo).Replace("+", "%2b");
						wc.QueryString["proType"] = "https";
						wc.QueryString["ownerId"] = ownerId;
						wc.QueryString["subKey"] = System.Web.HttpUtility.UrlEncode(subkey).Replace("+", "%2b");

						// First of two steps: this GET asks the server for an upload address, and
						// a reply that does not start with "http" is shown as an error message.
						string requestUrl = wc.DownloadString("https://emscomm.example/jbk/Home/PutFileUrl");

						if (requestUrl.StartsWith("http") == false)
						{
							await DisplayAlert("错误", requestUrl, "关闭");
						}
						else
						{
							wc.Headers.Clear();
							wc.Headers.Add("Content-Type", "application/octet-stream");
							// The bytes are PUT to the returned address; an empty reply body
							// counts as success, and anything else is shown as an error.
							byte[] rb = wc.UploadData(new Uri(requestUrl), "PUT", b);

							string result = System.Text.Encoding.UTF8.GetString(rb);
							string etag = result;
							if (result == "")
								etag = md5;
							string fileName = "";

							if (result == "")
							{
								wc.Headers.Clear();
								wc.Headers.Add("Content-Type", "text/html");
								wc.QueryString["userId"] = Global.GetUserToken(this).ToString();
								wc.QueryString["fileName"] = md5;
								wc.QueryString["proType"] = "https";
								// Asks the server for the stored file name by MD5, then reports
								// callback, etag (the MD5 on this path) and file name to
								// FileUploadEvent.
								fileName = wc.DownloadString("https://emscomm.example/jbk/Home/GetFileUrl");
								string js = "FileUploadEvent('" + JsString(func) + "','" + JsString(etag) + "','" + JsString(fileName) + "')";
								this.WebView.Eval(js);
							}
							else
							{
								await DisplayAlert("错误", result, "关闭");
							}
						}
					}
					catch (Exception ex)
					{
						await DisplayAlert("错误", ex.Message, "关闭");
					}


				}
			}
			return;
		}
		if (url.StartsWith("xaml:PrintCpcl:", StringComparison.CurrentCultureIgnoreCase))
		{
			e.Cancel = true;

			bool hasPermission = false;
			// On Android 12 (API S) and later, Bluetooth permission is required; on older versions
			// only BLE printers need location permission and the rest need none.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
			{
				hasPermission = await Global.CheckPermission_BlueTooth(this);
			}
			else if (Global.IsBlePrinter == true)
			{

				hasPermission = await Global.CheckPermission_Gps(this);
			}
			else
			{
				hasPermission = true;
			}
			if (!hasPermission)
			{
				return;
			}
			try
			{
				// Substring(15) drops the "xaml:PrintCpcl:" prefix and leaves
				// barcode:callback:base64, e.g. "P01:done:QUJD" gives barcode "P01", func "done"
				// and the bytes of "ABC".
				string[] xs = url.Substring(15).Split(':');
				string barcode = xs[0];
				string func = xs[1];
				// Spaces go back to '+' because the earlier URL decoding replaced each '+' of the
				// base64 text with a space.
				byte[] abyte = Convert.FromBase64String(xs[2].Replace(' ', '+'));

				string cpcl = System.Text.Encoding.UTF8.GetString(abyte);
				// The CPCL text arrives as UTF-8 and is re-encoded with code page 936 before it is
				// written to the printer selected by the barcode.
				var bytes = System.Text.Encoding.GetEncoding(936).GetBytes(cpcl);

				Brilenor.Mobile.Device.BTPrinter printer = Brilenor.Mobile.Device.BTPrinter.CreateInstance();
				printer.SetCurrentPrinter(barcode);

				await printer.Write(bytes);
				
				// AfterPrint is called only after the write finishes; any error shows an alert
				// instead.
				string s = "AfterPrint('" + JsString(barcode) + "','" + JsString(func) + "')";
				this.WebView.Eval(s);

			}
			catch (Exception ex)
			{
				await DisplayAlert("错误", ex.Message, "关闭");
			}
			return;
		}
		// A page name not listed in the switch falls through, so the navigation is simply
		// cancelled.
		if (url.IndexOf("xaml:Page") != -1)
		{
			e.Cancel = true;
			string[] cs = url.Split(':');
			string page = "";
			if (cs.Length > 2)
				page = cs[2];
			if (page == null)
				return;
			switch (page)
			{
				case "MainPage":
					Open(new MainPage());
					break;
				case "QCMainPage":
					Open(new QCMainPage());
					break;
				case "AdminMainPage":
					Open(new AdminMainPage());
					break;
				case "WorkRecordPage":
					Open(new WorkRecordPage());
					break;
				case "AssignProceduresPage":
					Open(new AssignProceduresPage());
					break;
				case "AuthorizeCodePage":
					Open(new AuthorizeCodePage());
					break;
				case "SettingPage":
					Open(new SettingPage());
					break;
				case "EditMOBundlesPage":
					Open(new EditMOBundlesPage());
					break;
				case "PrivacyPolicyPage":
					Navigation.PushModalAsync(new PrivacyPolicyPage());
					break;
				case "LoginPage":
					// Logging out clears the global session fields and IsLoaded, so the web app
					// reloads the next time this page appears.
					Global.BleNo = "";
					Global.EmployeeNo = "";
					Global.CardNo = "";
					Global.EmployeeType = "";
					Global.IsLogin = false;
					IsLoaded=false;
					Open(new LoginPage());
					break;

			}
			return;
		}
		// With fewer than three parts the navigation is not cancelled and goes on as an ordinary
		// load.
		if (url.IndexOf("xaml:Sound:") == 0)
		{
			string[] cs = url.Split(':');
			string w = "";
			if (cs.Length > 2)
				w = cs[2];
			else
				return;
			e.Cancel = true;
			Global.PlayAudio(w);
			return;
		}
		if (url.IndexOf("xaml:GetAppVersion") != -1)
		{
			e.Cancel = true;
			// The version is sent as name.code, e.g. name "2.1" and code 15 give "2.1.15".
			this.WebView.Eval("SetAppVersion('" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode() + "')");
			return;
		}
		if (url.StartsWith("sys:"))
		{
			e.Cancel = true;
			url = url.Substring(4);
			await Launcher.OpenAsync(url);
			return;

		}
		// Package links are opened by the system, and since e.Cancel stays false the WebView also
		// continues the navigation.
		if (url.Contains(".apk"))
		{
			await Launcher.OpenAsync(url);
			return;
		}
		// Only http(s) and data: URLs load inside the WebView; any other scheme is cancelled and
		// passed to the system launcher.
		if (url.StartsWith("http") || url.StartsWith("data:"))
			return;
		e.Cancel = true;
		await Launcher.OpenAsync(url);
	}

	/// <summary>
	/// This page is shown modally, outside the app's NavigationPage, so the pages it opens come up
	/// modally in a NavigationPage of their own, where they can open theirs in turn.
	/// </summary>
	Task Open(Page page)
	{
		return Navigation.PushModalAsync(new NavigationPage(page));
	}

	private void Page_Appearing(object sender, EventArgs e)
	{

		if (IsLoaded == false)
		{
			DependencyService.Get<IOrientationHandler>().AutoOrientation();
			if (Url != "")
				this.WebView.Source = new UrlWebViewSource { Url = Url };
			IsLoaded = true;
		}
		// Focus is restored on every appearance, not only the first.
		this.WebView.Focus();

	}
	/// <summary>
	/// Returning true consumes the hardware back key: it steps back in the web history first and
	/// closes this modal page only when there is no history left.
	/// </summary>
	protected override bool OnBackButtonPressed()
	{
		if (this.WebView.CanGoBack)
		{
			this.WebView.GoBack();
		}
		else
			Navigation.PopModalAsync();
		return true;
	}
	/// <summary>
	/// Gives the on-screen back image, wired up in the constructor, the same behaviour as the
	/// hardware key.
	/// </summary>
	private void OnBack(object sender, EventArgs e)
	{
		if (this.WebView.CanGoBack)
		{
			this.WebView.GoBack();
		}
		else
			Navigation.PopModalAsync();

	}
	private void Refresh_Clicked(object sender, EventArgs e)
	{
		this.WebView.Reload();

	}
	async private void Browser_Clicked(object sender, EventArgs e)
	{

		// Page_Appearing sets Source as a UrlWebViewSource, and its Url is opened in the external
		// browser.
		await Launcher.OpenAsync((this.WebView.Source as UrlWebViewSource).Url);

	}

	/// <summary>
	/// Beeps, then calls ScanCall with the stored callback name and the barcode; Func is cleared so
	/// a scan without a new request reports an empty name.
	/// </summary>
	public void OnBarcode(string barcode)
	{
		Global.PlayAudio("Beep");
		this.Barcode = barcode;
		string s = "ScanCall('" + JsString(this.Func) + "','" + JsString(this.Barcode) + "')";
		this.Func = "";
		this.WebView.Eval(s);

	}

	private static string JsString(string value)
	{
		if (value == null)
			return "";
		var sb = new System.Text.StringBuilder(value.Length);
		foreach (char c in value)
		{
			switch (c)
			{
				case '\\': sb.Append("\\\\"); break;
				case '\'': sb.Append("\\'"); break;
				case '"': sb.Append("\\\""); break;
				default:
					if (c < 0x20 || c == '<' || c == '>' || c == '\u2028' || c == '\u2029')
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
			}
		}
		return sb.ToString();
	}


}
