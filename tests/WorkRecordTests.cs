/*
 * Drives the app through scripted taps, scans, typing and expectations against an in-process test
 * backend, then checks the screen text and the backend's stored records and call log. Each test
 * first opens the main page through Run, so its own steps begin there. The tests cover registering
 * work on a bundle card, creating a bundle from a typed order and bundle number, modifying and
 * abandoning a registration, opening the process sheet, the choice of service calls by version,
 * error dialogs, and switching users.
 */
using System.Linq;
using Xunit;

namespace Brilenor.Tests
{
    public class WorkRecordTests
    {
        /// <summary>
        /// Waits for the connection message, enters 普通登记, then checks that the main page is shown
        /// and the connection message is there again.
        /// </summary>
        static readonly string[] OpenMainPage = { "expect 已连接服务", "tap 普通登记", "expect [MainPage]", "expect 已连接服务" };

        /// <summary>
        /// Puts OpenMainPage in front of the given commands and runs them all as one script in the
        /// "ems" app, returning the run's output text.
        /// </summary>
        static string Run(TestPhone phone, params string[] commands) { return phone.Run("ems", OpenMainPage.Concat(commands).ToArray()); }

        [Fact]
        public void AScannedBundleIsRegisteredAndBundlePageNamesTheWorker()
        {
            using (var backend = new TestBackend())
            {
                // Ticks procedures 1 and 2, submits, then opens the bundle's procedure list, which
                // must show procedure 1 with the worker's name.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 扫描", "scan B24010001", "expect 合肩", "pick 1", "pick 2",
                    "tap 提交", "expect 已成功提交", "tap 扎工序", "expect 1 合肩 演示工人");
                Assert.Contains("[image BundleImage: picture]", Screen.After(run, "expect 合肩"));
                Assert.Contains("MO2401\nT100\n夏季\n红\nM\n1\n20", Screen.After(run, "expect 合肩"));
                string bundle = Screen.After(run, "expect 1 合肩 演示工人");
                Assert.Contains("2. 2 上领 演示工人", bundle);
                // Procedure 3 was not ticked, so its line must end right after the name, with no
                // worker.
                Assert.Contains("3. 3 上袖\n", bundle);
            }
        }

        [Fact]
        public void ATypedMOAndBundleAsksForWhatTheBundleLacks()
        {
            using (var backend = new TestBackend())
            {
                Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 手动录入", "type 单号 MO2401", "type 扎号 3", "tap 确定",
                    "expect CreateBundlePage", "tap 选择颜色", "answer 蓝", "tap 选择尺码", "answer S", "type BundleQtyInput 12", "tap 确定",
                    "expect 上领", "pick 3", "tap 提交", "expect 已成功提交");
                // Index 2 is the third bundle, the one typed as bundle number 3, which now holds
                // the colour, size and quantity entered.
                var bundle = backend.Store.MOs[0].Bundles[2];
                Assert.Equal(("蓝", "S", 12), (bundle.Color, bundle.Size, bundle.Qty));
                Assert.Equal("3", backend.Store.WorkRecords.Single().ProcedureNo);
            }
        }

        [Fact]
        public void ModifyChangesTheRegistrationAndAbandonReleasesTheCard()
        {
            using (var backend = new TestBackend())
            {
                string run = Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 手动录入", "type 条码号 B24010002", "tap 确定", "expect 合肩",
                    "pick 1", "pick 2", "tap 提交", "expect 已成功提交", "tap 修改", "pick 1", "tap 提交", "expect 已成功提交",
                    "tap 手动录入", "type 条码号 B24010001", "tap 确定", "expect 合肩", "tap 放弃", "expect 已解锁");
                // Procedures 1 and 2 were submitted, then after 修改 procedure 1 was picked again
                // and submitted; only procedure 2 must remain.
                Assert.Equal(new[] { "2" }, backend.Store.WorkRecords.Select(r => r.ProcedureNo));
                // After 放弃, no bundle may still carry a lock, including the card that was opened
                // and then abandoned.
                Assert.All(backend.Store.MOs[0].Bundles, b => Assert.Equal("", b.LockedBy));
            }
        }

        [Fact]
        public void TheImageOpensTheProcessSheetEachTime()
        {
            using (var backend = new TestBackend())
            {
                string run = Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 手动录入", "type 条码号 B24010001", "tap 确定", "expect 合肩",
                    "tap BundleImage", "expect [ProcessPage]", "tap OpenProcessFileButton", "expect ProcessImage: picture", "back", "back",
                    "tap BundleImage", "expect [ProcessPage]", "tap OpenProcessFileButton", "expect ProcessImage: picture");
                // Neither opening of the sheet may raise any dialog.
                Assert.DoesNotContain("-- dialog", run);
                // The sheet is opened twice but fetched only once, so the second opening must not
                // call the backend again.
                Assert.Equal(1, backend.Store.Calls.Count(c => c == "GetProcessFile"));
            }
        }

        [Fact]
        public void TheServiceVersionPicksThePlainOrZippedCalls()
        {
            using (var backend = new TestBackend())
            {
                // With service version 1.5, the app must use only the plain calls.
                backend.Store.ServiceVersion = "1.5";
                Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 扫描", "scan B24010001", "expect 合肩", "pick 4", "tap 提交", "expect 已成功提交",
                    "tap 扎工序", "expect 演示工人");
                Assert.Contains("GetWorkRecord", backend.Store.Calls);
                Assert.Contains("SetWorkRecordPost", backend.Store.Calls);
                Assert.Contains("GetBundleProcedures", backend.Store.Calls);
                // No call name may end in "Zipped" or "_V1".
                Assert.DoesNotContain(backend.Store.Calls, c => c.EndsWith("Zipped") || c.EndsWith("_V1"));
            }
        }

        [Fact]
        public void AnUnknownCardOrNothingTickedShowsTheMessageAndAProcedureOfAnotherIsNotOffered()
        {
            using (var backend = new TestBackend())
            {
                // Worker 9002 registers procedure 1 on this card first, so that it belongs to
                // someone else when 9001 scans the same card.
                Run(TestPhone.Ems(backend).LoggedIn("9002"), "tap 扫描", "scan B24010001", "expect 合肩", "pick 1", "tap 提交", "expect 已成功提交");
                string run = Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 扫描", "scan X9999999", "expect 无效的扎卡", "answer 关闭",
                    "tap 扫描", "scan B24010001", "expect 上领", "tap 提交", "expect 没有选择工序");
                // An unknown card must bring up a notice that names the scanned code.
                Assert.Contains("-- dialog: 注意: 无效的扎卡：X9999999", Screen.After(run, "expect 无效的扎卡"));
                string record = Screen.After(run, "expect 上领");
                // Procedure 1 is already taken by 9002, so it must not appear on 9001's record
                // screen.
                Assert.DoesNotContain("合肩", record);
                Assert.Contains("-- dialog: 错误: 没有选择工序。", Screen.After(run, "expect 没有选择工序"));
            }
        }

        [Fact]
        public void ADismissedColourOrSizeSheetKeepsWhatWasChosen()
        {
            using (var backend = new TestBackend())
            {
                // Each sheet is opened a second time and dismissed with back; the colour and size
                // chosen the first time must still be used.
                Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 手动录入", "type 单号 MO2401", "type 扎号 3", "tap 确定",
                    "expect CreateBundlePage", "tap 选择颜色", "answer 蓝", "tap 选择颜色", "back", "tap 选择尺码", "answer S", "tap 选择尺码", "back",
                    "type BundleQtyInput 12", "tap 确定", "expect 上领", "pick 3", "tap 提交", "expect 已成功提交");
                var bundle = backend.Store.MOs[0].Bundles[2];
                Assert.Equal(("蓝", "S", 12), (bundle.Color, bundle.Size, bundle.Qty));
            }
        }

        [Fact]
        public void TheNextUserLoggedInFromThePageIsTheOneShown()
        {
            using (var backend = new TestBackend())
            {
                // Sets IsPublicDevice to True, and with that setting the run is expected to start
                // at the login page.
                var phone = TestPhone.Ems(backend).With("com.brilenor.ems.mobile", ("IsPublicDevice", "True"));
                string run = phone.Run("ems", "expect [LoginPage]", "type EmployeeNoInput 9001", "type CardNoInput 111", "tap LoginButton",
                    "expect 已连接服务", "tap 普通登记", "expect [MainPage]", "expect 演示工人,演示组", "tap 退出登录", "expect [LoginPage]",
                    "type EmployeeNoInput 9002", "type CardNoInput 222", "tap LoginButton", "expect [MainPage]", "expect 演示质检,演示组");
                string page = Screen.After(run, "expect 演示质检,演示组");
                Assert.Contains("[MainPage]", page);
                Assert.Contains("\n演示质检,演示组\n", page);
                // After the second login, the main page must show only the new user, with nothing
                // left over from the first.
                Assert.DoesNotContain("演示工人", page);
            }
        }

        [Fact]
        public void TheImageStillOpensAfterARecordFailedToLoad()
        {
            using (var backend = new TestBackend())
            {
                // The backend fails (500) on this bundle's record: its order keeps no procedure list.
                var broken = new Server.MO { ManOrder = "MO2409", Procedures = null };
                // Adds one bundle with card B24090001 to the broken order, so that loading this
                // card reaches the failing record.
                broken.Bundles.Add(new Server.Bundle { BundleNo = "1", CardNo = "B24090001", Color = "红", Size = "M", Qty = 10 });
                backend.Store.MOs.Add(broken);
                // First loads a good card so that a record is on screen, then loads the broken
                // card, dismisses the 无法获取数据 dialog and taps the image.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9001"), "tap 手动录入", "type 条码号 B24010001", "tap 确定", "expect 合肩",
                    "tap 手动录入", "type 条码号 B24090001", "tap 确定", "expect 无法获取数据", "answer 关闭", "tap BundleImage", "expect [ProcessPage]");
                // The failed load must not crash the app, and tapping the image must still open
                // the process page.
                Assert.DoesNotContain("the app crashed", run);
                Assert.Contains("[ProcessPage]\n", Screen.After(run, "expect [ProcessPage]"));
            }
        }
    }
}
