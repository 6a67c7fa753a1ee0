/*
 * Drives the trm app's web-backed screens from start to end: the menu tiles that open web pages,
 * the privacy policy and About pages served by the web app, the update check on the settings page,
 * printing a test page on the QC printer, and the factory tile that opens QC. Login builds the
 * common login script, and TestPrint wraps a run so that exactly one print job can be read back.
 * Assertions read the transcript that phone.Run returns, cut with Screen.After at a chosen
 * command, along with stored preferences and files the phone wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Brilenor.Tests
{
    public class TrmWebTests
    {
        /// <summary>
        /// Returns the eight-command login script. The caller chooses the login button, so the same
        /// helper serves driver ("登录") and QC ("质检登录") logins.
        /// </summary>
        static string[] Login(string company, string employee, string password, string button)
        {
            return new[] { "expect 请先登录", "answer 关闭", "type CompanyNoInput " + company, "type EmployeeNoInput " + employee,
                "type CardNoInput " + password, "type CarNoInput 粤B12345", "tap " + button, "expect 条记录未上传" };
        }

        [Fact]
        public void TheWebTilesOpenTheirFunctionsAndAboutShowsTheVersion()
        {
            using (var backend = new TestBackend())
            {
                // Each tile is opened and left with "back", and the script waits for "[MenuPage]"
                // each time, so every tile starts from the menu. The "工程信息网" tile is expected to
                // fail to load.
                string run = TestPhone.Trm(backend).Run("trm", Login("C01", "1001", "123", "登录").Concat(new[] { "tap 个人运载记录",
                    "expect 个人工作记录", "back", "expect [MenuPage]", "tap 其他功能", "expect link 1: 扫描扎卡", "back", "expect [MenuPage]",
                    "tap 工程信息网", "expect could not load", "back", "expect [MenuPage]", "tap 关于...", "expect 关于聚宝库" }).ToArray());
                // The personal record tile posts to SubmitDataSet with the user id in the query.
                Assert.Contains("/Trm/Home/SubmitDataSet?userid=", Screen.After(run, "expect 个人工作记录"));
                Assert.Contains("张三：没有工作记录。", Screen.After(run, "expect 个人工作记录"));
                Assert.Contains("&args=MobileNetFunctionList", Screen.After(run, "expect link 1: 扫描扎卡"));
                // The send-to-packing tile's fixed address is a host this machine cannot reach.
                Assert.Contains("web https://portal.example:63333/", Screen.After(run, "expect could not load"));
                string about = Screen.After(run, "expect 关于聚宝库");
                Assert.Contains("聚宝库 V1.0.1 [AboutPage]", about);
                Assert.Contains("聚宝服装厂", about);
            }
        }

        [Fact]
        public void ThePrivacyPolicyComesFromTheWebApp()
        {
            using (var backend = new TestBackend())
            {
                // Only the web app address is seeded, so the policy page has to fetch its text
                // from this backend.
                var phone = new TestPhone().With("com.brilenor.trm.mobile", ("WebAppAddress", "http://127.0.0.1:" + backend.Port + "/Trm/"));
                string run = phone.Run("trm", "expect 我们不会向第三方提供您的个人信息", "tap 接受", "expect [SettingPage]");
                Assert.Contains("[PrivacyPolicyPage]", Screen.After(run, "expect 我们不会向第三方提供您的个人信息"));
                // The policy text must come from the PrivacyPolicy page under the seeded /Trm/
                // path.
                Assert.Contains("/Trm/Home/PrivacyPolicy", Screen.After(run, "expect 我们不会向第三方提供您的个人信息"));
                Assert.Equal("True", phone.Preference("com.brilenor.trm.mobile", "IsAcceptedPrivacyPolicy"));
            }
        }

        [Fact]
        public void AWebAppAddressSavedOnTheSettingsPageServesAboutInTheSameSession()
        {
            using (var backend = new TestBackend())
            {
                // A new phone: the privacy policy page has read the default address before the user types one.
                var phone = new TestPhone().With("com.brilenor.trm.mobile", ("ServerAddress", "127.0.0.1"), ("ServerPort", backend.Port.ToString()));
                string address = "http://127.0.0.1:" + backend.Port + "/Trm/";
                // The ten taps open the hidden panel, where the new web app address is typed and
                // saved. Skip(2) drops Login's first two commands because the login dialog has
                // already been dismissed.
                string run = phone.Run("trm", new[] { "expect comm.service.example", "tap 接受", "expect 请先登录", "answer 关闭" }
                    .Concat(Enumerable.Repeat("tap 关于", 10)).Concat(new[] { "type WebAppAddressInput " + address, "tap SaveWebAppAddressButton", "answer 关闭" })
                    .Concat(Login("C01", "1001", "123", "登录").Skip(2)).Concat(new[] { "tap 关于...", "expect 关于聚宝库" }).ToArray());
                // About must open at the newly saved address, with the user id appended, without
                // restarting the app.
                Assert.Contains("web " + address + "Home/About?userid=", Screen.After(run, "expect 关于聚宝库"));
            }
        }

        [Fact]
        public void TheSettingsCheckButtonFetchesANewerPackageForTheInstallerAndALaterSmallerOneInstalls()
        {
            using (var backend = new TestBackend())
            {
                // A unique temporary folder per run keeps the packages separate from those of
                // other tests.
                string folder = Path.Combine(Path.GetTempPath(), "brilenor-updates-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                var package = new byte[30000];
                // The fixed seed makes the package content the same on every run; the assertion
                // below compares it byte for byte.
                new Random(33).NextBytes(package);
                File.WriteAllBytes(Path.Combine(folder, "033-2.apk"), package);
                // A package named with a different program code and a higher version (3) is added
                // as well. The trm check must still pick its own "033-2" package.
                File.WriteAllBytes(Path.Combine(folder, "012-3.apk"), new byte[100]);
                backend.Store.UpdatesFolder = folder;
                var phone = TestPhone.Trm(backend);
                // "wait 1" gives the start-up time to finish before the hidden panel is opened
                // with ten taps.
                var commands = new System.Collections.Generic.List<string> { "expect 请先登录", "answer 关闭", "wait 1" };
                for (int i = 0; i < 10; i++) commands.Add("tap 关于");
                commands.AddRange(new[] { "type UpdateServerAddressInput 127.0.0.1", "type UpdateServerPortInput " + backend.Port,
                    "tap SaveUpdateServerInfoButton", "tap 检查更新", "expect application/vnd.android.package-archive" });
                string run = phone.Run("trm", commands.ToArray());
                Assert.Contains("-- started: Intent android.intent.action.VIEW content://com.brilenor.trm.mobile.fileProvider/", run);
                // The downloaded file must equal the 30000-byte package exactly, which also rules
                // out the 100-byte one.
                Assert.Equal(package, File.ReadAllBytes(Path.Combine(phone.DataDir, "external", "Download", "com.brilenor.trm.mobile.apk")));
                // The next start checks the saved update server and finds a smaller version 3.
                package = new byte[10000];
                // Version 3 is only 10000 bytes. Comparing exact bytes shows that the new download
                // replaces the old 30000-byte file rather than being merged with it.
                File.WriteAllBytes(Path.Combine(folder, "033-3.apk"), package);
                phone.Run("trm", "expect application/vnd.android.package-archive");
                Assert.Equal(package, File.ReadAllBytes(Path.Combine(phone.DataDir, "external", "Download", "com.brilenor.trm.mobile.apk")));
            }
        }

        /// <summary>The one job a printer stand-in at the address received while the phone ran.</summary>
        static byte[] TestPrint(string address, Action run)
        {
            // Listens at the given address on port 9100 for the length of the run.
            var printer = new Server.Printer(IPAddress.Parse(address), 9100);
            try
            {
                run();
                // The job list is read under a lock on the list itself, so the read does not
                // overlap with changes made while a job is received.
                lock (printer.Jobs)
                {
                    Assert.Single(printer.Jobs);
                    return printer.Jobs[0];
                }
            }
            finally { printer.Stop(); }
        }

        [Fact]
        public void TheSettingsAndLoginPagesTestPrintOnTheQCPrinter()
        {
            using (var backend = new TestBackend())
            {
                string settings = "";
                // "连接" has to succeed before a printer can be set. The print job is expected to be
                // triggered by "设置打印机".
                byte[] job = TestPrint("127.0.0.16", () => settings = TestPhone.Trm(backend).Run("trm", "expect 请先登录", "answer 关闭",
                    "tap 连接", "expect 连接成功", "type QCPrinterAddressInput 127.0.0.16", "tap 设置打印机", "expect 设置打印机成功"));
                Assert.Contains("-- dialog: 成功: 设置打印机成功", Screen.After(settings, "expect 设置打印机成功"));
                // The job's text must contain the printer address typed on the settings page.
                Assert.Contains("127.0.0.16", System.Text.Encoding.ASCII.GetString(job));
                // Only the job's last four bytes are compared, exactly.
                Assert.Equal(new byte[] { 0x1d, (byte)'V', (byte)'B', 1 }, job.Skip(job.Length - 4));

                var phone = TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("IsPublicDevice", "True"));
                // On the public device's login page, "toggle QCSwitch" comes before the address is
                // typed. A different address from the first run gives each job its own listener.
                job = TestPrint("127.0.0.17", () => phone.Run("trm", "expect [LoginPage]", "wait 1", "toggle QCSwitch",
                    "type QCPrinterAddressInput 127.0.0.17", "tap SetPrinterButton", "expect 设置打印机成功"));
                Assert.Contains("127.0.0.17", System.Text.Encoding.ASCII.GetString(job));
                // Besides printing, the login page must save the printer address to preferences.
                Assert.Equal("127.0.0.17", phone.Preference("com.brilenor.trm.mobile", "QCPrinterAddress"));
            }
        }

        [Fact]
        public void TheFactorySettingsTileOpensQCForItsAccount()
        {
            using (var backend = new TestBackend())
            {
                // Company "1363" with employee "13800000000" logs in with "质检登录". The "工厂设置" tile
                // must open QCMainPage, where a scanned bundle number shows its process.
                string run = TestPhone.Trm(backend).Run("trm", Login("1363", "13800000000", "1363", "质检登录").Concat(new[] { "tap 工厂设置",
                    "expect [QCMainPage]", "expect 已连接服务", "tap 扫描", "scan B24010001", "expect 合肩" }).ToArray());
                Assert.Contains("[工厂设置]", Screen.After(run, "expect 条记录未上传"));
                Assert.Contains("1. 1 合肩 0", Screen.After(run, "expect 合肩"));
                Assert.Contains("工厂管理员", Screen.After(run, "expect 合肩"));
            }
        }
    }
}
