/*
 * Drives the ems app's web-hosted screens: the web menu, function tiles, pages that bridge scans,
 * links and photo uploads back to the app, push token registration, and the web view's user agent.
 * Most tests log in as a fixed employee, tap or follow numbered links, and check the script calls
 * and intents that appear in the transcript returned by Run. One test runs the phone inside a
 * StationNetwork namespace so the upload host resolves to a backend bound there. Backend state,
 * such as Store.Calls, Store.Files and Store.Objects, shows what reached the server.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace Brilenor.Tests
{
    public class WebTests
    {
        /// <summary>A user of company C01: the menu is the web app's.</summary>
        static TestPhone CompanyPhone(TestBackend backend)
        {
            // Seeding CompanyNo "C01" as well as the login makes the app show the web app's menu.
            return TestPhone.Ems(backend).LoggedIn("1001").With("com.brilenor.ems.mobile", ("CompanyNo", "C01"));
        }

        [Fact]
        public void TheWebMenuOpensPagesAndAnswersTheBridge()
        {
            using (var backend = new TestBackend())
            {
                var phone = CompanyPhone(backend);
                // Link 1 opens the native page, and "退出" returns to the menu. Links 8, 9 and 10
                // then make bridge calls, and the last one loads an image.
                string run = phone.Run("ems", "expect link 1: 普通工序登记", "link 1", "expect [MainPage]", "tap 退出", "expect [MenuPage]",
                    "link 8", "link 9", "link 10", "expect WebViewLoadImage", "wait 0.5");
                // The app's version and device information are passed to the page in one
                // "@key,value;" string.
                Assert.Contains("@AppVersion,1.0.1;@DeviceInfo,", run);
                string menu = Screen.After(run, "wait 0.5");
                // Each "script:" line shows a bridge call the page made, followed by the value the
                // app returned.
                Assert.Contains("script: ShowPublicDevice(false) -> false", menu);
                Assert.Contains("script: SetAppVersion('1.0.1') -> 1.0.1", menu);
                Assert.Contains("script: PassData() -> K200.jpg", menu);
                // The image is kept in Cache: the next start shows it without asking the web app again.
                phone.Run("ems", "expect link 10", "link 10", "expect WebViewLoadImage");
                // Across both runs the image is fetched from the backend only once, so the second
                // run was served from the cache.
                Assert.Equal(1, backend.Store.Calls.Count(c => c == "GetObject"));
            }
        }

        [Fact]
        public void FunctionTilesOpenTheirWebPages()
        {
            using (var backend = new TestBackend())
            {
                // Each tile is opened from the menu and left with "back", waiting for "[MenuPage]"
                // before the next tile. Each "args=" expect shows which web function the tile
                // opened.
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 1: 扫描扎卡", "back",
                    "expect [MenuPage]", "tap 关于...", "expect 关于聚宝库", "back", "expect [MenuPage]",
                    "tap 送货", "expect args=MobileNet_Send_FindManOrder", "expect 扎数:3", "back", "expect [MenuPage]",
                    "tap 采购", "expect args=MobileNet_Purchase", "expect T100 MO2401", "back", "expect [MenuPage]",
                    "tap 销售", "expect args=MobileNet_Sale", "expect T100 MO2401", "back", "expect [MenuPage]",
                    "tap 仓库", "expect args=MobileNet_Warehouse", "expect T100 MO2401");
                Assert.Contains("args=MobileNetFunctionList", Screen.After(run, "expect link 1: 扫描扎卡"));
                Assert.Contains("args=MobileNet_关于聚宝库", Screen.After(run, "expect 关于聚宝库"));
                // No page may report "did not show" anywhere in the run.
                Assert.DoesNotContain("did not show", run);
            }
        }

        [Fact]
        public void FreeRegPagesBridgeScansOpensPagesAndHandsOtherLinksOn()
        {
            using (var backend = new TestBackend())
            {
                // On the free registration page, a scan made from the page is passed back into it.
                // Link 8 makes the app start a phone-call intent, and link 6 opens the native main
                // page, where a bundle is entered by hand. Link 3's photo upload is left to fail.
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 1: 扫描扎卡",
                    "link 1", "wait 1.5", "scan B24010002", "expect ScanCall('OnCard','B24010002')", "link 5", "link 8", "expect tel:4008001234",
                    "link 6", "expect [MainPage]", "tap 手动录入", "type 条码号 B24010002", "tap 确定", "expect 合肩", "tap 退出", "expect [FreeRegPage]",
                    "link 3", "answer 拍照", "expect emscomm.example");
                // After the scan, ScanCall is also made with two empty arguments.
                Assert.Contains("script: ScanCall('','')", Screen.After(run, "expect ScanCall('OnCard','B24010002')"));
                Assert.Contains("-- started: Intent android.intent.action.VIEW tel:4008001234", run);
                Assert.Contains("-- dialog: 错误:", Screen.After(run, "expect emscomm.example"));
            }
        }

        [Fact]
        public void WhereTheUploadHostCannotBeReachedAPhotoUploadShowsAnError()
        {
            using (var backend = new TestBackend())
            {
                // The default upload host is not reachable here, so the photo upload has to end in
                // an error dialog instead of a crash.
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 2: 上传照片",
                    "link 2", "answer 拍照", "expect emscomm.example");
                Assert.Contains("-- dialog: 错误:", Screen.After(run, "expect emscomm.example"));
                Assert.DoesNotContain("the app crashed", run);
            }
        }

        [Fact]
        public void APagesFileInputReceivesThePickedPhoto()
        {
            using (var backend = new TestBackend())
            {
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 1: 扫描扎卡", "file", "wait 1");
                // The picked file must reach the page's file input as a file URL and with its byte
                // count.
                Assert.Matches("-- file input: file:///.*picked.jpg \\(141 bytes\\)", run);
            }
        }

        [Fact]
        public void WhereTheUploadHostAnswersBothUploadLinksStoreThePhoto()
        {
            using (var network = new StationNetwork())
            using (var backend = new TestBackend(StationNetwork.Host, 443))
            {
                string address = StationNetwork.Host + ":" + backend.Port;
                var phone = new TestPhone().With("com.brilenor.ems.mobile", ("IsAcceptedPrivacyPolicy", "True"), ("ServerAddress", StationNetwork.Host),
                    ("ServerPort", backend.Port.ToString()), ("WebAppAddress", "http://" + address + "/jbk/"), ("CompanyNo", "C01")).LoggedIn("1001");
                phone.Namespace = network.Name;
                string run = phone.Run("ems", "expect link 5: 其他功能", "link 5", "expect link 2: 上传照片", "link 2", "answer 拍照",
                    "expect FileUploadEvent('OnPhoto'", "link 3", "answer 拍照", "expect FileUploadEvent('OnPhotoL'");
                // The uploaded photo is the only stored file whose key has no dot; its value is
                // base64 text.
                var file = backend.Store.Files.Single(f => !f.Key.Contains('.'));
                string md5 = Convert.ToHexString(MD5.HashData(Convert.FromBase64String(file.Value))).ToLowerInvariant();
                // The key must be the lowercase hex MD5 of the decoded photo bytes.
                Assert.Equal(md5, file.Key);
                Assert.Contains("script: FileUploadEvent('OnPhoto','" + md5 + "')", run);
                // The same bytes must also be stored as an object under "/jbk/" plus the digest.
                Assert.Equal(Convert.FromBase64String(file.Value), backend.Store.Objects["/jbk/" + md5]);
                // The second link's event adds a full HTTPS address on the storage port.
                Assert.Contains("script: FileUploadEvent('OnPhotoL','" + md5 + "','https://emscomm.example:" + backend.Store.Storage.Port + "/jbk/" + md5 + "')", run);
            }
        }

        [Fact]
        public void UnknownCallsAndPagesAreLeftAlone()
        {
            using (var backend = new TestBackend())
            {
                // "go" sends the page straight to a URL. An unknown page name must leave the app
                // where it is, and an unknown call is passed to the system as a VIEW intent.
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 1: 扫描扎卡",
                    "go xaml:Page:NoSuchPage", "wait 0.5", "go xaml:NoSuchCall", "wait 0.5");
                Assert.Contains("[FreeRegPage]", Screen.After(run, "go xaml:Page:NoSuchPage"));
                Assert.Contains("link 1: 扫描扎卡", Screen.After(run, "go xaml:Page:NoSuchPage"));
                Assert.Contains("-- started: Intent android.intent.action.VIEW xaml:NoSuchCall", run);
            }
        }

        [Fact]
        public void APushTokenReachesTheWebApp()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).LoggedIn("9001");
                // The brand option picks which push client registers a token.
                phone.Options = "--brand galvorio";
                phone.Run("ems", "expect 已连接服务", "wait 1");
                var user = backend.Store.Employees.First(e => e.No == "9001");
                Assert.StartsWith("galvorio-", user.PushToken);
                // Along with the token, the phone's brand is stored on the user record.
                Assert.Equal("galvorio", user.PhoneBrand);
            }
        }

        [Fact]
        public void TheAppsWebViewRendererSetsTheUserAgent()
        {
            using (var backend = new TestBackend())
            {
                // The "浏览器" text appears on the About page, and the screen after it must show the
                // app's own user agent.
                string run = TestPhone.Ems(backend).LoggedIn("9001").Run("ems", "expect 已连接服务", "tap 关于...", "expect 浏览器");
                Assert.Contains("BrilenorEmsApp/1", Screen.After(run, "expect 浏览器"));
            }
        }
    }
}
