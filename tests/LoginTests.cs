/*
 * Tests the first-run settings page and login. The server is saved only if it answers; login works
 * from the settings page and from the public-device login page, by typed password or scanned card.
 * Menu tiles are enabled from the user's rights, or from the employee type on services older than
 * 1.5, and the QC printer test label reaches a local TCP printer.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace Brilenor.Tests
{
    public class LoginTests
    {
        static string[] Settings(TestBackend backend, string port)
        {
            return new[] { "expect [接受]", "tap 接受", "expect 请先登录", "answer 关闭", "tap 修改", "type ServerAddressInput 127.0.0.1",
                "type ServerPortInput " + port, "tap SaveServerInfoButton" };
        }

        [Fact]
        public void SettingsSaveTheServerOnlyWhenItAnswers()
        {
            using (var backend = new TestBackend())
            {
                var phone = new TestPhone();
                string screen = Screen.After(phone.Run("ems", Settings(backend, backend.Port.ToString())), "tap SaveServerInfoButton");
                Assert.Contains("保存成功", screen);
                Assert.Contains("ServerPortInput: " + backend.Port + " (off)", screen);

                var refused = new TestPhone();
                screen = Screen.After(refused.Run("ems", Settings(backend, "1")), "tap SaveServerInfoButton");
                Assert.Contains("保存失败", screen);
                Assert.Contains("-- dialog: 保存失败", screen);
            }
        }

        [Fact]
        public void SettingsPageLogsInAndTheMenuEnablesTheUsersTiles()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend);
                string run = phone.Run("ems", "expect 请先登录", "answer 关闭", "type EmployeeNoInput 9001", "type CardNoInput 111", "tap 登录",
                    "expect 已连接服务", "show");
                string menu = Screen.After(run, "show");
                Assert.Contains("[MenuPage]", menu);
                Assert.Contains("[普通登记]\n", menu);
                Assert.Contains("[质检登记] (off)", menu);
            }
        }

        [Fact]
        public void AWrongPasswordShowsTheServersMessageAndStaysLoggedOut()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend);
                string screen = Screen.After(phone.Run("ems", "expect 请先登录", "answer 关闭", "type EmployeeNoInput 9003", "type CardNoInput 1",
                    "tap 管理员登录", "expect 公司编号、工号或密码错误"), "expect 公司编号、工号或密码错误");
                Assert.Contains("[SettingPage]", screen);
                Assert.Contains("-- dialog: 错误: 公司编号、工号或密码错误。", screen);
            }
        }

        [Fact]
        public void PublicDeviceLogsInOnLoginPageAndLogoutLetsAnotherUserIn()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).With("com.brilenor.ems.mobile", ("IsPublicDevice", "True"));
                string run = phone.Run("ems", "expect [LoginPage]", "type EmployeeNoInput 9001", "type CardNoInput 111", "tap LoginButton",
                    "expect 已连接服务", "show", "tap 退出", "expect [LoginPage]", "type EmployeeNoInput 9003", "type CardNoInput 333",
                    "tap LoginButton", "expect 演示主管", "expect 已连接服务", "wait 1");
                string first = Screen.After(run, "show");
                Assert.Contains("演示工人,演示组", first);
                Assert.Contains("[修改工作记录] (off)", first);
                string second = Screen.After(run, "wait 1");
                Assert.Contains("演示主管,演示组", second);
                Assert.Contains("[修改工作记录]\n", second);
            }
        }

        [Fact]
        public void ScanningAGoodCardAfterARefusedOneLogsIn()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).With("com.brilenor.ems.mobile", ("IsPublicDevice", "True"));
                string run = phone.Run("ems", "expect [LoginPage]", "expect 已连接服务", "tap 扫码", "scan EFFFF000", "expect 卡号无效",
                    "answer 关闭", "tap 扫码", "scan E9002000", "expect 演示质检,演示组");
                Assert.Contains("-- dialog: 登录失败: 卡号无效：EFFFF000", Screen.After(run, "expect 卡号无效"));
                Assert.Contains("[MenuPage]", Screen.After(run, "expect 演示质检,演示组"));
            }
        }

        [Fact]
        public void BelowServiceVersionOnePointFiveTheTilesComeFromTheEmployeeType()
        {
            using (var backend = new TestBackend())
            {
                backend.Store.ServiceVersion = "1.4";
                // 9002's rights list no admin page; its type "2" gives QC tiles without asking for rights.
                backend.Store.Employees.First(e => e.No == "9002").Rights.Clear();
                var phone = TestPhone.Ems(backend).With("com.brilenor.ems.mobile", ("IsPublicDevice", "True"));
                string screen = Screen.After(phone.Run("ems", "expect [LoginPage]", "type EmployeeNoInput 9002", "type CardNoInput 222",
                    "tap LoginButton", "expect 已连接服务", "show"), "show");
                Assert.Contains("[质检登记]\n", screen);
                Assert.Contains("[修改工作记录] (off)", screen);
            }
        }

        [Fact]
        public void TheQCPrinterTestLabelReachesThePrinter()
        {
            using (var backend = new TestBackend())
            {
                var printer = new Server.Printer(IPAddress.Parse("127.0.0.2"), 9100);
                try
                {
                    var phone = TestPhone.Ems(backend).With("com.brilenor.ems.mobile", ("IsPublicDevice", "True"));
                    string screen = Screen.After(phone.Run("ems", "expect [LoginPage]", "toggle QCSwitch", "type QCPrinterAddressInput 127.0.0.2",
                        "tap SetPrinterButton", "expect 设置打印机成功"), "expect 设置打印机成功");
                    Assert.Contains("-- dialog: 成功: 设置打印机成功", screen);
                    // Jobs is read under its lock. The single job must contain the printer's
                    // address and end with the four bytes shown.
                    lock (printer.Jobs)
                    {
                        Assert.Single(printer.Jobs);
                        Assert.Contains("127.0.0.2", System.Text.Encoding.ASCII.GetString(printer.Jobs[0]));
                        Assert.Equal(new byte[] { 0x1d, (byte)'V', (byte)'B', 1 }, printer.Jobs[0].Skip(printer.Jobs[0].Length - 4));
                    }
                }
                finally { printer.Stop(); }
            }
        }
    }
}
