/*
 * Drives the trm app end to end through its first run, its settings and its login routes. Each
 * test builds a list of scripted commands, plays them on a fresh phone with phone.Run, and gets
 * back a transcript string. Screen.After cuts from that transcript the screen that followed one
 * command, and phone.Preference reads back what the app stored. Most tests open a TestBackend in a
 * using block so that the app's calls during the run reach it, and dispose it afterwards.
 */
using System;
using System.Linq;
using Xunit;

namespace Brilenor.Tests
{
    public class TrmLoginTests
    {
        /// <summary>
        /// Shared script for a driver login: wait for the "请先登录" dialog, dismiss it with "关闭", fill
        /// company, employee, card and car number, tap "登录", then wait for the menu's "条记录未上传"
        /// text. Tests that reuse it take the menu from the screen after that last expect.
        /// </summary>
        static readonly string[] DriverLogin = { "expect 请先登录", "answer 关闭", "type CompanyNoInput C01", "type EmployeeNoInput 1001",
            "type CardNoInput 123", "type CarNoInput 粤B12345", "tap 登录", "expect 条记录未上传" };

        [Fact]
        public void TrmStartsAtThePrivacyPolicyAndGoesOnToItsSettings()
        {
            // No preferences are seeded, so the app starts as on a phone where the policy has not
            // yet been accepted.
            var phone = new TestPhone();
            string run = phone.Run("trm", "expect [PrivacyPolicyPage]", "tap 接受", "expect [SettingPage]");
            Assert.Contains("设置 V1.0.1 [SettingPage]", Screen.After(run, "expect [SettingPage]"));
            // Tapping "接受" must persist the acceptance; otherwise the next start would show the
            // policy page again.
            Assert.Equal("True", phone.Preference("com.brilenor.trm.mobile", "IsAcceptedPrivacyPolicy"));
        }

        [Fact]
        public void TheSettingsSaveTheServerAndTheHiddenPanelOpensOnTheTenthTap()
        {
            using (var backend = new TestBackend())
            {
                // Acceptance is seeded so the run starts on the settings flow rather than the
                // policy page.
                var phone = new TestPhone().With("com.brilenor.trm.mobile", ("IsAcceptedPrivacyPolicy", "True"));
                var commands = new System.Collections.Generic.List<string> { "expect 请先登录", "answer 关闭", "tap 修改",
                    "type ServerAddressInput 127.0.0.1", "type ServerPortInput " + backend.Port, "tap SaveServerInfoButton", "expect 保存成功" };
                // Nine taps on "关于" stay one short of what opens the hidden panel; the "show"
                // after them records the screen at that point.
                for (int i = 0; i < 9; i++) commands.Add("tap 关于");
                commands.Add("show");
                // The tenth tap opens the panel. The camera and orientation inputs after it only
                // exist from here on, so their values can be saved.
                commands.Add("tap 关于");
                commands.Add("type CameraIpInput 127.0.0.9");
                commands.Add("tap SaveCameraIpButton");
                commands.Add("toggle ReverseOrientationSwitch");
                string run = phone.Run("trm", commands.ToArray());
                // After nine taps the camera input must still be hidden, so the panel cannot open
                // early.
                Assert.DoesNotContain("CameraIpInput", Screen.After(run, "show"));
                Assert.Contains("entry WebAppAddressInput", Screen.After(run, "tap 关于"));
                // The port is compared as a string because preferences hold text, for example the
                // backend's port number written as its decimal digits.
                Assert.Equal(backend.Port.ToString(), phone.Preference("com.brilenor.trm.mobile", "ServerPort"));
                Assert.Equal("127.0.0.9", phone.Preference("com.brilenor.trm.mobile", "CameraIp"));
                Assert.Equal("True", phone.Preference("com.brilenor.trm.mobile", "IsReverseOrientation"));
            }
        }

        [Fact]
        public void LoggingInWithNothingTypedOnANewPhoneGetsTheServersRefusal()
        {
            using (var backend = new TestBackend())
            {
                // TestPhone.Trm points the app at this backend. Tapping "登录" with every field
                // empty must still reach the server, and its refusal ("卡号无效") is shown in an error
                // dialog.
                string run = TestPhone.Trm(backend).Run("trm", "expect 请先登录", "answer 关闭", "tap 登录", "expect 卡号无效");
                Assert.Contains("-- dialog: 错误: 卡号无效。", Screen.After(run, "expect 卡号无效"));
            }
        }

        [Fact]
        public void ADriverLogsInSeesTheDriversTilesAndTheStationsAreKept()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Trm(backend);
                // The last expect waits for the menu text, so the screen after it is the menu that
                // the driver login produced.
                string menu = Screen.After(phone.Run("trm", DriverLogin), "expect 条记录未上传");
                Assert.Contains("[MenuPage]", menu);
                Assert.Contains("[自助登记]\n", menu);
                // For a driver, the "专人登记" tile is shown but marked off, while "自助登记" is shown
                // enabled.
                Assert.Contains("[专人登记] (off)", menu);
                // The stations are kept as the zipped DataSet, each column with its type.
                var stations = new System.Data.DataSet();
                // The stored value is text: base64 of the gzip bytes, so it is decoded before it
                // is decompressed.
                byte[] zipped = Convert.FromBase64String(phone.Preference("com.brilenor.trm.mobile", "Stations"));
                // XmlReadMode.ReadSchema reads the embedded schema, so columns come back with
                // their declared types instead of as strings; the type assertions below depend on
                // it.
                stations.ReadXml(new System.IO.Compression.GZipStream(new System.IO.MemoryStream(zipped), System.IO.Compression.CompressionMode.Decompress), System.Data.XmlReadMode.ReadSchema);
                Assert.Equal(typeof(Guid), stations.Tables["Return"].Columns["UserToken"].DataType);
                Assert.Equal(typeof(int), stations.Tables["Trm_Station"].Columns["StationId"].DataType);
                Assert.Equal(typeof(bool), stations.Tables["Trm_Station"].Columns["AllowPhoneCamReg"].DataType);
                Assert.Equal("一号站", stations.Tables["Trm_Station"].Rows[0]["StationName"]);
            }
        }

        [Fact]
        public void AnAdminSeesTheAdminsTilesAndAWrongPasswordIsRefused()
        {
            using (var backend = new TestBackend())
            {
                // First try: card "9" on "管理员登录" is refused. After the dialog is dismissed, card
                // "000" is retyped and the second tap gets to the menu.
                string run = TestPhone.Trm(backend).Run("trm", "expect 请先登录", "answer 关闭", "type CompanyNoInput C01", "type EmployeeNoInput 3001",
                    "type CardNoInput 9", "tap 管理员登录", "expect 公司编号、工号或密码错误", "answer 关闭", "type CardNoInput 000", "tap 管理员登录",
                    "expect 条记录未上传");
                // A refused admin login leaves the app on the settings page rather than moving it
                // on.
                Assert.Contains("[SettingPage]", Screen.After(run, "expect 公司编号、工号或密码错误"));
                // An admin sees "专人登记" enabled, where a driver sees it marked off.
                Assert.Contains("[专人登记]\n", Screen.After(run, "expect 条记录未上传"));
            }
        }

        [Fact]
        public void APublicDeviceLogsInOnLoginPageAndTheMenuLogsOut()
        {
            using (var backend = new TestBackend())
            {
                // With IsPublicDevice set, the app opens on its own login page instead of the
                // settings flow with the dialog.
                var phone = TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("IsPublicDevice", "True"));
                string run = phone.Run("trm", "expect [LoginPage]", "type EmployeeNoInput 1001", "type CardNoInput 123", "type CompanyNoInput C01",
                    "tap LoginButton", "expect [退出]", "tap 退出", "expect [LoginPage]");
                Assert.Contains("[自助登记]", Screen.After(run, "expect [退出]"));
                // Tapping "退出" must clear IsLogin in the stored preferences, not only leave the
                // menu.
                Assert.Equal("False", phone.Preference("com.brilenor.trm.mobile", "IsLogin"));
            }
        }

        [Fact]
        public void APasswordWithAPlusLogsInOnLoginPage()
        {
            using (var backend = new TestBackend())
            {
                // The backend's password for employee 1001 is changed before the run, so a login
                // only works if the "+" reaches the server unchanged.
                backend.Store.Employees.Single(e => e.No == "1001").Password = "12+3";
                var phone = TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("IsPublicDevice", "True"));
                string run = phone.Run("trm", "expect [LoginPage]", "type EmployeeNoInput 1001", "type CardNoInput 12+3", "type CompanyNoInput C01",
                    "tap LoginButton", "expect [退出]");
                Assert.Contains("[自助登记]", Screen.After(run, "expect [退出]"));
            }
        }

        [Fact]
        public void AScanLeftWithBackAfterARefusedCardLogsNoOneIn()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("IsPublicDevice", "True"));
                // The first scan is refused. The scanner is then opened again and left with
                // "back", and "wait 2" gives any delayed handling time to show up before the
                // screen is captured.
                string run = phone.Run("trm", "expect 已连接服务", "tap 扫码", "scan EFFFF000", "expect 卡号无效", "answer 关闭",
                    "tap 扫码", "expect [ZXingScannerPage]", "back", "wait 2", "show");
                // No dialog may be showing at the end, so leaving the scanner with no scan must
                // not resubmit anything.
                Assert.DoesNotContain("-- dialog", Screen.After(run, "show"));
            }
        }

        [Fact]
        public void TheReaderLogsInAfterARefusedCard()
        {
            using (var backend = new TestBackend())
            {
                // IsUsingBle makes the app read cards from the reader named by the --reader option
                // set on the next line.
                var phone = TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("IsPublicDevice", "True"), ("IsUsingBle", "True"));
                phone.Options = "--reader A1B2C3D4E5F6";
                // Each "card" command presents a card to the reader and "tap 扫码" submits it. The
                // refused card must not block the next card from logging in.
                string run = phone.Run("trm", "expect 已连接服务", "card EFFFF000", "tap 扫码", "expect 卡号无效", "answer 关闭",
                    "card E1001000", "tap 扫码", "expect [退出]");
                Assert.Contains("[自助登记]", Screen.After(run, "expect [退出]"));
            }
        }
    }
}
