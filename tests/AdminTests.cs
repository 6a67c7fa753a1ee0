/*
 * Drives the app through the admin's work-record page and the assign-procedures page with scripted
 * phone steps against a TestBackend, then checks both the screens the run produced and the backend
 * Store: its WorkRecords, bundle quantities and assignments. OpenCard builds the steps that open a
 * bundle by typing its card and then signing as admin 9003, Admin logs the phone in as 9003 and
 * runs those steps followed by the test's own, and Record seeds rows straight into the store. The
 * tests cover transfer (过数), delete and quantity change, each authorised by employee codes from
 * Code, and the ways these are refused: wrong password, another company's code, mixed or no
 * selection, and a failed load.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Brilenor.Tests
{
    public class AdminTests
    {
        /// <summary>The admin opens 修改工作记录, types the card and signs with the given password.</summary>
        static string[] OpenCard(string card, string password = "333")
        {
            return new[] { "expect 已连接服务", "tap 修改工作记录", "expect [AdminMainPage]", "expect 已连接服务", "tap 手工录入",
                "type 条码号 " + card, "tap 确定", "expect 新扎数量", "type 管理员： 9003", "type 密码： " + password };
        }

        /// <summary>
        /// The opening steps come first, so each test reads as one continuous run on a phone logged
        /// in as 9003.
        /// </summary>
        static string Admin(TestBackend backend, string[] open, params string[] commands)
        {
            return TestPhone.Ems(backend).LoggedIn("9003").Run("ems", open.Concat(commands).ToArray());
        }

        /// <summary>
        /// Seeds a row on bundle 1 of MO2401 with Qty 20, matching the bundle's own quantity of 20
        /// that later assertions expect to stay unchanged.
        /// </summary>
        static void Record(TestBackend backend, string procedureNo, string procedureName, string empNo, string empName)
        {
            backend.Store.WorkRecords.Add(new Server.WorkRecordRow { ManOrder = "MO2401", BundleNo = "1", ProcedureNo = procedureNo, ProcedureName = procedureName, EmpNo = empNo, EmpName = empName, Qty = 20 });
        }

        /// <summary>
        /// Single throws unless exactly one employee has that number, so a mistyped number fails
        /// the test here rather than at the scan.
        /// </summary>
        static string Code(TestBackend backend, string empNo) { return backend.Store.IssueCode(backend.Store.Employees.Single(e => e.No == empNo)); }

        [Fact]
        public void AProcedureIsTransferredAfterBothCodesAndBundlePageNamesTheReceiver()
        {
            using (var backend = new TestBackend())
            {
                TestPhone.Ems(backend).LoggedIn("9001").Run("ems", "expect 已连接服务", "tap 普通登记", "expect 已连接服务", "tap 扫描", "scan B24010001",
                    "expect 合肩", "pick 1", "pick 2", "tap 提交", "expect 已成功提交");
                string run = Admin(backend, new[] { "expect 已连接服务", "tap 修改工作记录", "expect 已连接服务", "tap 扫描", "scan B24010001", "expect 上领",
                    "type 管理员： 9003", "type 密码： 333" },
                    "pick 1", "tap 过数", "expect 请扫员工授权码", "tap 扫描", "scan " + Code(backend, "9001"), "expect 请读取转入员工的授权码",
                    "tap 扫描", "scan " + Code(backend, "9002"), "expect 请按确定按钮完成操作", "tap 确定", "expect 过数成功", "answer 关闭",
                    "tap 退出", "tap 普通登记", "expect 已连接服务", "tap 手动录入", "type 条码号 B24010001", "tap 确定", "expect 上袖",
                    "tap 扎工序", "expect 演示质检");
                // Row layout: index, tick image, employee number, name, procedure number,
                // procedure name, quantity.
                Assert.Contains("1. (Image_Unchecked.png) 9001 演示工人 1 合肩 20", Screen.After(run, "expect 上领"));
                // Accept stays disabled while only the first of the two codes has been read.
                Assert.Contains("[确定] (off)", Screen.After(run, "expect 请读取转入员工的授权码"));
                string bundle = Screen.After(run, "expect 演示质检");
                // 演示质检 is 9002's name, so procedure 1 now shows the receiver; the trailing newline
                // rules out a second name joined after a comma.
                Assert.Contains("1. 1 合肩 演示质检\n", bundle);
                Assert.Contains("2. 2 上领 演示工人\n", bundle);
                // Ordering by ProcedureNo keeps the comparison independent of list order:
                // procedure 1 has moved to 9002, procedure 2 stays with 9001, and both keep a
                // quantity of 20.
                Assert.Equal(new[] { ("1", "9002", 20), ("2", "9001", 20) },
                    backend.Store.WorkRecords.OrderBy(r => r.ProcedureNo).Select(r => (r.ProcedureNo, r.EmpNo, r.Qty)));
            }
        }

        [Fact]
        public void TheWorkersRefreshedCodeAuthorisesADeleteAndTheReplacedOneDoesNot()
        {
            using (var backend = new TestBackend())
            {
                string worker = TestPhone.Ems(backend).LoggedIn("9001").Run("ems", "expect 已连接服务", "tap 普通登记", "expect 已连接服务",
                    "tap 手动录入", "type 条码号 B24010001", "tap 确定", "expect 合肩", "pick 1", "tap 提交", "expect 已成功提交", "back",
                    "tap 授权码", "expect barcode: A", "tap 刷新", "wait 1");
                // Takes the first token after "barcode: " on each screen; the NotEqual check
                // confirms that the refresh really replaced the code.
                string old = Regex.Match(Screen.After(worker, "expect barcode: A"), @"barcode: (\w+)").Groups[1].Value;
                string code = Regex.Match(Screen.After(worker, "wait 1"), @"barcode: (\w+)").Groups[1].Value;
                Assert.NotEqual(old, code);
                string run = Admin(backend, OpenCard("B24010001"), "pick 1", "tap 删除记录", "expect 请扫员工授权码",
                    "tap 扫描", "scan " + old, "expect 验证失败", "answer 关闭",
                    "tap 扫描", "scan " + code, "expect 请按确定按钮完成操作", "tap 确定", "expect 删除记录成功", "answer 关闭");
                Assert.Contains("[确定] (off)", Screen.After(run, "expect 验证失败"));
                // The worker's only record was procedure 1, so deleting it leaves the list empty.
                Assert.Empty(backend.Store.WorkRecords);
            }
        }

        [Fact]
        public void ACodeOfAnotherCompanyKeepsAcceptOff()
        {
            using (var backend = new TestBackend())
            {
                Record(backend, "1", "合肩", "9001", "演示工人");
                string run = Admin(backend, OpenCard("B24010001"), "pick 1", "tap 删除记录", "expect 请扫员工授权码",
                    "tap 扫描", "scan " + Code(backend, "1001"), "expect 公司编号不匹配");
                Assert.Contains("[确定] (off)", Screen.After(run, "expect 公司编号不匹配"));
                Assert.Single(backend.Store.WorkRecords);
            }
        }

        [Fact]
        public void AWrongAdminPasswordStopsBeforeAuthorisation()
        {
            using (var backend = new TestBackend())
            {
                Record(backend, "1", "合肩", "9001", "演示工人");
                string run = Admin(backend, OpenCard("B24010001", "999"), "pick 1", "tap 删除记录", "expect 用户名或密码错误", "answer 关闭",
                    "type 新扎数量： 10", "tap 提交", "expect 管理员用户名或密码错误");
                Assert.DoesNotContain("[AuthorizePage]", run);
                Assert.Single(backend.Store.WorkRecords);
                Assert.Equal(20, backend.Store.MOs[0].Bundles[0].Qty);
            }
        }

        [Fact]
        public void NoneOrMixedWorkersSelectedAreRefused()
        {
            using (var backend = new TestBackend())
            {
                Record(backend, "1", "合肩", "9001", "演示工人");
                Record(backend, "2", "上领", "9002", "演示质检");
                string run = Admin(backend, OpenCard("B24010001"), "tap 过数", "expect 请选择工序", "answer 关闭",
                    "pick 1", "pick 2", "tap 过数", "expect 只能选择同一个人的工序", "answer 关闭", "tap 删除记录", "expect 只能选择同一个人的工序");
                Assert.DoesNotContain("[AuthorizePage]", run);
                Assert.Equal(2, backend.Store.WorkRecords.Count);
            }
        }

        [Fact]
        public void SubmitSetsTheBundleQuantityAndTheWholeBundleRecords()
        {
            using (var backend = new TestBackend())
            {
                Record(backend, "1", "合肩", "9001", "演示工人");
                Admin(backend, OpenCard("B24010001"), "type 新扎数量： 15", "tap 提交", "expect 已更改扎数量");
                Assert.Equal(15, backend.Store.MOs[0].Bundles[0].Qty);
                Assert.Equal(15, backend.Store.WorkRecords.Single().Qty);
            }
        }

        [Fact]
        public void AssignedProceduresAreWhatTheWorkerIsOffered()
        {
            using (var backend = new TestBackend())
            {
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 分配工序", "expect 请获取员工信息",
                    "type 请获取制单信息…… E9001000", "tap 查询", "expect 工号：9001", "type 请获取制单信息…… MO2401", "tap 查询", "expect 制单：MO2401",
                    "pick 3", "pick 4", "tap 提交", "expect 已成功分配工序");
                Assert.Contains("4. (on) 4 锁边 演示工人", Screen.After(run, "expect 已成功分配工序"));
                string worker = TestPhone.Ems(backend).LoggedIn("9001").Run("ems", "expect 已连接服务", "tap 普通登记", "expect 已连接服务",
                    "tap 扫描", "scan B24010002", "expect 锁边");
                string record = Screen.After(worker, "expect 锁边");
                Assert.Contains("上袖", record);
                Assert.DoesNotContain("合肩", record);
                Assert.DoesNotContain("上领", record);
            }
        }

        [Fact]
        public void AFailedRecordLoadLeavesTransferAndDeleteHarmless()
        {
            using (var backend = new TestBackend())
            {
                // The backend fails every work record request, as a dropped network would.
                backend.Store.WorkRecords = null;
                string run = Admin(backend, OpenCard("B24010001"), "expect 无法获取数据", "answer 关闭", "tap 过数", "tap 删除记录", "wait 1", "show");
                Assert.DoesNotContain("the app crashed", run);
                Assert.DoesNotContain("[AuthorizePage]", run);
            }
        }

        [Fact]
        public void AnEmptyQuantityTransfersNoCountAndTheScannerOpensAfterManualInput()
        {
            using (var backend = new TestBackend())
            {
                Record(backend, "1", "合肩", "9001", "演示工人");
                string run = Admin(backend, OpenCard("B24010001"), "type 新扎数量：", "pick 1", "tap 过数", "expect 请扫员工授权码", "tap 取消",
                    "expect [AdminMainPage]", "tap 扫描", "expect [ZXingScannerPage]", "scan B24010002", "expect entry : 18");
                Assert.DoesNotContain("the app crashed", run);
                Assert.Contains("转出数量：\r\n", Screen.After(run, "expect 请扫员工授权码"));
                Assert.Contains("[ZXingScannerPage]", Screen.After(run, "tap 扫描"));
                // A transfer that was cancelled changes nothing, so the seeded quantity of 20
                // remains.
                Assert.Equal(20, backend.Store.WorkRecords.Single().Qty);
            }
        }

        [Fact]
        public void TheReaderReadsTheBundleOnTheAdminPageAndTheWorkerOnAssignProcedures()
        {
            using (var backend = new TestBackend())
            {
                Record(backend, "1", "合肩", "9001", "演示工人");
                var phone = TestPhone.Ems(backend).LoggedIn("9003").With("com.brilenor.ems.mobile", ("IsUsingBle", "True"));
                phone.Options = "--reader A1B2C3D4E5F6";
                string run = phone.Run("ems", "expect 已连接服务", "tap 修改工作记录", "expect [AdminMainPage]", "expect 已连接服务", "card B2401001",
                    "tap 扫描", "expect 合肩", "tap 退出", "expect [MenuPage]", "tap 分配工序", "expect 请获取员工信息", "card E9001000", "tap 扫描",
                    "expect 工号：9001");
                Assert.Contains("1. (Image_Unchecked.png) 9001 演示工人 1 合肩 20", Screen.After(run, "expect 合肩"));
                Assert.Contains("工号：9001,  姓名：演示工人", Screen.After(run, "expect 工号：9001"));
            }
        }

        [Fact]
        public void TheScanButtonOnAssignProceduresReadsTheWorkerAndTheOrder()
        {
            using (var backend = new TestBackend())
            {
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", "expect 已连接服务", "tap 分配工序", "expect 请获取员工信息", "tap 扫描", "scan E9001000", "expect 工号：9001",
                    "tap 扫描", "scan MO2401", "expect 制单：MO2401");
                Assert.Contains("4. (off) 4 锁边", Screen.After(run, "expect 制单：MO2401"));
            }
        }

        [Fact]
        public void TheAdminPageOpensTheProgressOfTheBundleTypedIn()
        {
            using (var backend = new TestBackend())
            {
                string run = Admin(backend, new[] { "expect 已连接服务", "tap 修改工作记录", "expect 已连接服务" }, "tap 设置", "expect 请先扫码获取产品信息",
                    "answer 关闭", "tap 手工录入", "type 单号 MO2401", "type 扎号 2", "tap 确定", "expect entry : 18", "tap 设置", "expect [BundleProgressPage]");
                Assert.Contains("制单号：MO2401      扎号：2", Screen.After(run, "expect [BundleProgressPage]"));
            }
        }
    }
}
