/*
 * Runs the app with a simulated Bluetooth card reader and printers, wired through the phone's
 * Options string and preference values written under Package. The tests check card login, reading
 * bundle cards on the registration and QC pages, QC label printing on classic and BLE printers,
 * recovery when a printer goes out of range, and a web page's CPCL label. Labels counts printed QC
 * labels on a screen by their inspector line.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Brilenor.Tests
{
    public class BluetoothTests
    {
        /// <summary>
        /// The preference package that every With call writes settings into.
        /// </summary>
        const string Package = "com.brilenor.ems.mobile";
        /// <summary>The reader the seed binds to 9001 and 9002.</summary>
        const string ReaderMac = "A1B2C3D4E5F6";

        /// <summary>
        /// Each QC label printed by 9002 carries one 质检:演示质检 line, so the count equals the labels
        /// on that screen.
        /// </summary>
        static int Labels(string screen) { return Regex.Matches(screen, "质检:演示质检").Count; }

        [Fact]
        public void ACardLogsInReadsABundleToRegisterAndTheQCLabelPrintsOnTheBluetoothPrinter()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).With(Package, ("IsPublicDevice", "True"), ("IsUsingBle", "True"), ("QCPrinterAddress", "QL-BT"));
                phone.Options = "--reader " + ReaderMac + " --printer QL-BT";
                string run = phone.Run("ems", "expect [LoginPage]", "expect 已连接服务", "card EFFFF000", "tap 扫码", "expect 卡号无效", "answer 关闭",
                    "card E9002000", "tap 扫码", "expect 演示质检,演示组",
                    "expect 已连接服务", "tap 普通登记", "expect [MainPage]", "expect 已连接服务", "card B2401001", "tap 扫描", "expect 合肩",
                    "pick 1", "tap 提交", "expect 已成功提交", "back", "expect [MenuPage]", "tap 质检登记", "expect [QCMainPage]",
                    "expect 已连接服务", "tap 扫描", "expect 合肩", "tap 提交", "expect 已打印", "card B2401002", "tap 扫描", "expect 扎号:2",
                    "tap 提交", "expect 已打印", "show");
                Assert.Equal("1", backend.Store.WorkRecords.Single().ProcedureNo);
                Assert.Equal("9002", backend.Store.WorkRecords.Single().EmpNo);
                // One inspection per bundle, in the order the cards were read.
                Assert.Equal(new[] { "1", "2" }, backend.Store.Inspections.Select(i => i.BundleNo));
                Assert.Contains("-- printer QL-BT printed:\n   制单:MO2401 扎号:1\n   颜色:红 尺码:M 数量:20\n   质检:演示质检 ", Screen.After(run, "show"));
            }
        }

        [Fact]
        public void WithNoReaderInRangeTheCardCannotBeRead()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).With(Package, ("IsPublicDevice", "True"), ("IsUsingBle", "True"));
                string run = phone.Run("ems", "expect [LoginPage]", "expect 已连接服务", "card E9002000", "tap 扫码", "expect 读卡失败");
                Assert.Contains("-- dialog: 错误: 读卡失败，请重试。", Screen.After(run, "expect 读卡失败"));
                Assert.DoesNotContain("the app crashed", run);
                Assert.Empty(backend.Store.Devices);
            }
        }

        [Fact]
        public void TheRegistrationPageReadsOnlyWithTheReaderBoundToTheUser()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).LoggedIn("9002").With(Package, ("IsUsingBle", "True"), ("BleNo", ReaderMac));
                string[] read = { "expect 已连接服务", "tap 普通登记", "expect [MainPage]", "expect 已连接服务", "card B2401001", "tap 扫描" };
                phone.Options = "--reader 112233445566";
                string screen = Screen.After(phone.Run("ems", read.Concat(new[] { "expect 读卡失败", "show" }).ToArray()), "show");
                Assert.Contains("-- dialog: 错误: 读卡失败，请重试。", screen);
                phone.Options = "--reader " + ReaderMac;
                screen = Screen.After(phone.Run("ems", read.Concat(new[] { "expect 合肩", "show" }).ToArray()), "show");
                // Order, style, series, colour, size, bundle number and quantity, in the order
                // GetWorkRecord returns them for bundle 1.
                Assert.Contains("MO2401\nT100\n夏季\n红\nM\n1\n20", screen);
                Assert.DoesNotContain("读卡失败", screen);
            }
        }

        [Fact]
        public void ABlePrinterThatLostItsConnectionPrintsAgainOnceBackInRange()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).LoggedIn("9002").With(Package, ("IsBlePrinter", "True"), ("QCPrinterAddress", "QL-BLE"));
                phone.Options = "--ble-printer QL-BLE";
                string run = phone.Run("ems", "expect 已连接服务", "tap 质检登记", "expect [QCMainPage]", "expect 已连接服务", "tap 扫描",
                    "scan B24010001", "expect 合肩", "pick 1", "type DefectsQtyInput 1", "tap 提交", "expect printer QL-BLE (BLE) printed",
                    "away QL-BLE", "tap 重打印", "wait 12", "near QL-BLE", "tap 重打印", "wait 3");
                Assert.Equal(1, Labels(Screen.After(run, "wait 12")));
                Assert.Equal(2, Labels(Screen.After(run, "wait 3")));
            }
        }

        [Fact]
        public void ABlePrinterOutOfRangeFailsTheTestLabelInsteadOfReportingSuccess()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).With(Package, ("IsPublicDevice", "True"), ("IsBlePrinter", "True"));
                phone.Options = "--ble-printer QL-BLE";
                string run = phone.Run("ems", "expect [LoginPage]", "away QL-BLE", "toggle QCSwitch", "type QCPrinterAddressInput QL-BLE",
                    "tap SetPrinterButton", "expect 连接打印机失败");
                Assert.Contains("-- dialog: 错误: QL-BLE：连接打印机失败。", Screen.After(run, "expect 连接打印机失败"));
                Assert.DoesNotContain("设置打印机成功", run);
            }
        }

        [Fact]
        public void OnceTheReaderIsConnectedTheQCLabelStillPrintsOnTheBlePrinter()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).LoggedIn("9002").With(Package, ("IsUsingBle", "True"), ("BleNo", ReaderMac),
                    ("IsBlePrinter", "True"), ("QCPrinterAddress", "QL-BLE"));
                phone.Options = "--ble-printer QL-BLE --reader " + ReaderMac;
                string run = phone.Run("ems", "expect 已连接服务", "tap 质检登记", "expect [QCMainPage]", "expect 已连接服务", "card B2401001",
                    "tap 扫描", "expect 合肩", "pick 1", "type DefectsQtyInput 1", "tap 提交", "expect printer QL-BLE (BLE) printed");
                Assert.Equal(1, Labels(Screen.After(run, "expect printer QL-BLE (BLE) printed")));
            }
        }

        [Fact]
        public void AWebPagesCpclLabelAsksForBluetoothAndPrintsOnTheNamedPrinter()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).LoggedIn("9003");
                phone.Options = "--api 31 --printer BT_PRINTER";
                string run = phone.Run("ems", "expect 已连接服务", "tap 其他功能", "expect link 4: 打印标签", "link 4", "expect AfterPrint", "show");
                Assert.Contains("-- permissions granted: android.permission.BLUETOOTH_SCAN, android.permission.BLUETOOTH_CONNECT", run);
                string screen = Screen.After(run, "show");
                Assert.Contains("-- printer BT_PRINTER printed:\n   ! 0 200 200 210 1\n   TEXT 4 0 30 40 演示主管\n   PRINT\n", screen);
                Assert.Contains("script: AfterPrint('BT_PRINTER','OnPrinted')", screen);
            }
        }
    }
}
