/*
 * Exercises the EMS quality-check page as employee 9002, with the QC printer address written into
 * the app's preferences before each run. Each test scans or types a bundle card, enters defect
 * counts per procedure and submits, then checks the screen, the store's inspections and calls, or
 * the raw jobs a listening printer received. Runs share one backend, so a bundle loaded in one run
 * stays held for the next until it is abandoned. Print jobs are decoded as code page 936 text
 * before being searched.
 */
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace Brilenor.Tests
{
    public class QCTests
    {
        /// <summary>
        /// Waits for 已连接服务 both on the menu and again on the QC page before any test command runs.
        /// </summary>
        static readonly string[] OpenQCPage = { "expect 已连接服务", "tap 质检登记", "expect [QCMainPage]", "expect 已连接服务" };

        /// <summary>
        /// An empty printer string leaves the QC printer address blank; other tests pass the
        /// address of a printer they start or an unpaired Bluetooth name.
        /// </summary>
        static TestPhone QCPhone(TestBackend backend, string printer)
        {
            return TestPhone.Ems(backend).LoggedIn("9002").With("com.brilenor.ems.mobile", ("QCPrinterAddress", printer));
        }

        static string Run(TestPhone phone, params string[] commands) { return phone.Run("ems", OpenQCPage.Concat(commands).ToArray()); }

        /// <summary>
        /// Code page 936 is not built into .NET Core's Encoding, so the code-pages provider must be
        /// registered before GetEncoding(936).
        /// </summary>
        static string Text(byte[] job)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(936).GetString(job);
        }

        [Fact]
        public void DefectsAreSubmittedTheLabelPrintsAndReprints()
        {
            using (var backend = new TestBackend())
            {
                var printer = new Server.Printer(IPAddress.Parse("127.0.0.3"), 9100);
                try
                {
                    // Defects of 2 for procedure 1 and 1 for procedure 3 go in; wait 1 gives the
                    // reprint time to reach the printer before the run quits.
                    string run = Run(QCPhone(backend, "127.0.0.3"), "tap 扫描", "scan B24010001", "expect 合肩", "pick 1", "type DefectsQtyInput 2",
                        "pick 3", "type DefectsQtyInput 1", "tap 提交", "expect 已打印", "tap 重打印", "wait 1");
                    Assert.Contains("[重打印]", Screen.After(run, "expect 已打印"));
                    lock (printer.Jobs)
                    {
                        // One job from the submission and one from the reprint, with identical
                        // text; 上领 had no defects and is left off the label.
                        Assert.Equal(2, printer.Jobs.Count);
                        string label = Text(printer.Jobs[0]);
                        Assert.Contains("合肩 次品:2", label);
                        Assert.Contains("上袖 次品:1", label);
                        Assert.DoesNotContain("上领", label);
                        Assert.Equal(label, Text(printer.Jobs[1]));
                    }
                }
                finally { printer.Stop(); }
            }
        }

        [Fact]
        public void ModifyBringsBackTheStoredDefectsAndAbandonReleases()
        {
            using (var backend = new TestBackend())
            {
                var phone = QCPhone(backend, "");
                // A first run stores 3 defects for procedure 2 on bundle 2.
                Run(phone, "tap 手动录入", "type 条码号 B24010002", "tap 确定", "expect 合肩", "pick 2", "type DefectsQtyInput 3", "tap 提交", "expect 已成功提交");
                // Loading the same bundle and confirming 修改 brings the stored 3 back into row 2;
                // it is changed to 1, then bundle 1 is loaded and abandoned, which reports it
                // unlocked.
                string run = Run(phone, "tap 手动录入", "type 条码号 B24010002", "tap 确定", "expect 合肩", "tap 修改", "answer 确定",
                    "expect 2. 2 上领 3", "pick 2", "type DefectsQtyInput 1", "tap 提交", "expect 已成功提交", "tap 手动录入",
                    "type 条码号 B24010001", "tap 确定", "expect 合肩", "tap 放弃", "expect 已解锁");
                // Still one inspection, with procedure 2 now at 1, so modifying replaces the
                // stored defects rather than adding an inspection.
                Assert.Equal(1, backend.Store.Inspections.Single().Defects["2"]);
            }
        }

        [Fact]
        public void ABundleIsHeldByTheQCUserWhoLoadsItUntilAbandoned()
        {
            using (var backend = new TestBackend())
            {
                // first is 9002 with no printer; second is 9003 with no printer setting.
                var first = QCPhone(backend, "");
                var second = TestPhone.Ems(backend).LoggedIn("9003");
                string[] scan = { "tap 扫描", "scan B24010001", "expect 合肩" };
                // first's run ends with bundle 1 loaded, and the hold outlives that run.
                Run(first, scan);
                // Loading names who holds the bundle, abandoning is refused because second did not
                // open it, and submitting is refused too.
                string refused = Run(second, scan.Concat(new[] { "expect 该扎正由演示质检质检", "answer 关闭", "tap 放弃", "expect 不是由您打开的",
                    "answer 关闭", "pick 1", "type DefectsQtyInput 1", "tap 提交", "expect 该扎正由其他员工质检" }).ToArray());
                Assert.Contains("该扎正由演示质检质检。", Screen.After(refused, "expect 合肩"));
                Assert.Contains("该扎不是由您打开的。", Screen.After(refused, "tap 放弃"));
                Assert.Contains("该扎正由其他员工质检。", Screen.After(refused, "tap 提交"));
                // None of second's refused attempts stored anything.
                Assert.Empty(backend.Store.Inspections);
                // Once first abandons, second can load and submit, and the inspection carries
                // 9003's name.
                Run(first, scan.Concat(new[] { "tap 放弃", "expect 已解锁" }).ToArray());
                string allowed = Run(second, scan.Concat(new[] { "pick 1", "type DefectsQtyInput 1", "tap 提交", "expect 已成功提交" }).ToArray());
                Assert.DoesNotContain("该扎正由", allowed);
                Assert.Equal("演示主管", backend.Store.Inspections.Single().EmpName);
            }
        }

        [Fact]
        public void AfterAManualEntryTheScanButtonStillScans()
        {
            using (var backend = new TestBackend())
            {
                // After the manual entry loads bundle 1, scanning B24010002 loads bundle 2 with 18
                // pieces.
                string run = Run(QCPhone(backend, ""), "tap 手动录入", "type 条码号 B24010001", "tap 确定", "expect 合肩", "tap 扫描",
                    "scan B24010002", "expect 18");
                // The device prints nothing is scanning when a scan arrives with no scan active;
                // it must not appear.
                Assert.DoesNotContain("nothing is scanning", run);
                Assert.Contains("蓝\nL\n2\n18\n", Screen.After(run, "expect 18"));
            }
        }

        [Fact]
        public void ALabelThatCannotBePrintedIsNotReportedAsPrinted()
        {
            using (var backend = new TestBackend())
            {
                // QL-BT names a Bluetooth printer that is not paired with the phone.
                string run = Run(QCPhone(backend, "QL-BT"), "tap 扫描", "scan B24010001", "expect 合肩", "pick 1", "type DefectsQtyInput 1",
                    "tap 提交", "expect 未配对");
                string screen = Screen.After(run, "expect 未配对");
                // The error dialog names the printer and how to pair it, no printed notice
                // follows, and exactly one inspection is stored, so the submission went through
                // without the label.
                Assert.Contains("-- dialog: 错误: QL-BT：未配对，请在蓝牙设置里配对打印机，PIN码0000。", screen);
                Assert.DoesNotContain("已打印", screen);
                Assert.Single(backend.Store.Inspections);
            }
        }

        [Fact]
        public void AttachedProceduresShowOnTheNextScan()
        {
            using (var backend = new TestBackend())
            {
                var phone = QCPhone(backend, "");
                // Procedures 2 and 4 are attached on bundle 1 and shown as 上领、锁边.
                Run(phone, "tap 扫描", "scan B24010001", "expect 合肩", "tap 附带工序", "expect [AttachPage]", "pick 2", "pick 4", "tap 确定",
                    "expect 附带工序：上领、锁边");
                // Attachments belong to the bundle they were set on: bundle 2 shows none, and
                // scanning bundle 1 again brings them back.
                Assert.DoesNotContain("附带工序：", Screen.After(Run(phone, "tap 扫描", "scan B24010002", "expect 合肩"), "expect 合肩"));
                Assert.Contains("附带工序：上领、锁边", Screen.After(Run(phone, "tap 扫描", "scan B24010001", "expect 合肩"), "expect 合肩"));
            }
        }

        [Fact]
        public void DefectsAboveTheBundleQuantityAreRefused()
        {
            using (var backend = new TestBackend())
            {
                // Bundle 2 holds 18 pieces, so 19 defects fall outside the allowed 0 to 18.
                string run = Run(QCPhone(backend, ""), "tap 扫描", "scan B24010002", "expect 合肩", "pick 1", "type DefectsQtyInput 19",
                    "tap 提交", "expect 不在0到扎数量18之间", "tap 退出");
                // The refusal stores nothing, leaves the submit button on screen, and 退出 returns
                // to the menu.
                Assert.Empty(backend.Store.Inspections);
                Assert.Contains("[MenuPage]", Screen.After(run, "tap 退出"));
                Assert.Contains("[提交]", Screen.After(run, "expect 不在0到扎数量18之间"));
            }
        }

        [Fact]
        public void WithTheServerPrintingTheReprintGoesToTheEmployeesPrinter()
        {
            using (var backend = new TestBackend())
            {
                // With ServiceVersion 0 the reprint goes through the server's QCPrintPost call to
                // the address stored for employee 9002.
                backend.Store.ServiceVersion = "0";
                backend.Store.Employees.First(e => e.No == "9002").QCPrinterAddress = "127.0.0.4";
                var printer = new Server.Printer(IPAddress.Parse("127.0.0.4"), 9100);
                try
                {
                    // Below service version 1.5 the menu's tiles come from the employee type.
                    Run(QCPhone(backend, "127.0.0.4").With("com.brilenor.ems.mobile", ("EmployeeType", "2")), "tap 扫描", "scan B24010001", "expect 合肩", "pick 1", "type DefectsQtyInput 1",
                        "tap 提交", "expect 已成功提交", "tap 重打印", "expect 已打印");
                    // The submission printed nothing to this printer, so its single job is the
                    // reprint of the one defect.
                    Assert.Contains("QCPrintPost", backend.Store.Calls);
                    lock (printer.Jobs) Assert.Contains("合肩 次品:1", Text(printer.Jobs.Single()));
                }
                finally { printer.Stop(); }
            }
        }
    }
}
