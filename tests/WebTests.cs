using System.Linq;
using Xunit;

namespace Brilenor.Tests
{
    public class WebTests
    {
        /// <summary>A user of company C01: the menu is the web app's.</summary>
        static TestPhone CompanyPhone(TestBackend backend)
        {
            return TestPhone.Ems(backend).LoggedIn("1001").With("com.brilenor.ems.mobile", ("CompanyNo", "C01"));
        }

        [Fact]
        public void TheWebMenuOpensPagesAndAnswersTheBridge()
        {
            using (var backend = new TestBackend())
            {
                var phone = CompanyPhone(backend);
                string run = phone.Run("ems", "expect link 1: 普通工序登记", "link 1", "expect [MainPage]", "back", "expect [MenuPage]",
                    "link 8", "link 9", "link 10", "expect WebViewLoadImage", "wait 0.5");
                Assert.Contains("@AppVersion,1.0.1;@DeviceInfo,", run);
                string menu = Screen.After(run, "wait 0.5");
                Assert.Contains("script: ShowPublicDevice(false) -> false", menu);
                Assert.Contains("script: SetAppVersion('1.0.1') -> 1.0.1", menu);
                Assert.Contains("script: PassData() -> K200.jpg", menu);
                // The image is kept in Cache: the next start shows it without asking the web app again.
                phone.Run("ems", "expect link 10", "link 10", "expect WebViewLoadImage");
                Assert.Equal(1, backend.Store.Calls.Count(c => c == "GetObject"));
            }
        }

        [Fact]
        public void FunctionTilesOpenTheirWebPages()
        {
            using (var backend = new TestBackend())
            {
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 1: 扫描扎卡", "back",
                    "expect [MenuPage]", "tap 关于...", "expect 关于聚宝库");
                Assert.Contains("args=MobileNetFunctionList", Screen.After(run, "expect link 1: 扫描扎卡"));
                Assert.Contains("args=MobileNet_关于聚宝库", Screen.After(run, "expect 关于聚宝库"));
            }
        }

        [Fact]
        public void FreeRegPagesBridgeScansOpensPagesAndHandsOtherLinksOn()
        {
            using (var backend = new TestBackend())
            {
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 1: 扫描扎卡",
                    "link 1", "wait 1.5", "scan B24010002", "expect ScanCall('OnCard','B24010002')", "link 5", "link 8", "expect tel:4008001234",
                    "link 6", "expect [MainPage]", "tap 手动录入", "type 条码号 B24010002", "tap 确定", "expect 合肩", "back", "expect [FreeRegPage]",
                    "link 3", "answer 拍照", "expect emscomm.example");
                Assert.Contains("script: ScanCall('','')", Screen.After(run, "expect ScanCall('OnCard','B24010002')"));
                Assert.Contains("-- started: Intent android.intent.action.VIEW tel:4008001234", run);
                Assert.Contains("-- dialog: 错误:", Screen.After(run, "expect emscomm.example"));
            }
        }

        [Fact]
        public void UnknownCallsAndPagesAreLeftAlone()
        {
            using (var backend = new TestBackend())
            {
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
                phone.Options = "--brand galvorio";
                phone.Run("ems", "expect 已连接服务", "wait 1");
                var user = backend.Store.Employees.First(e => e.No == "9001");
                Assert.StartsWith("galvorio-", user.PushToken);
                Assert.Equal("galvorio", user.PhoneBrand);
            }
        }

        [Fact]
        public void TheAppsWebViewRendererSetsTheUserAgent()
        {
            using (var backend = new TestBackend())
            {
                string run = TestPhone.Ems(backend).LoggedIn("9001").Run("ems", "expect 已连接服务", "tap 关于...", "expect 浏览器");
                Assert.Contains("BrilenorEmsApp/1", Screen.After(run, "expect 浏览器"));
            }
        }
    }
}
