/*
 * Drives the EMS app's report pages against a test backend and checks the text they print: the
 * order list, an order's procedures, a procedure's bundles, a bundle's procedures and a worker's
 * own records. Work records reach the store either through the phone's normal registration flow or
 * directly through Register. Each test then opens the pages in a fresh device run under another
 * login and compares rows in the screen that follows a given command. OpenOrder is the shared path
 * into order MO2401's progress page.
 */
using System.Linq;
using Server;
using Xunit;

namespace Brilenor.Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// Searches the report pages for MO2401, opens the first hit, and waits for 锁边 so the
        /// order's whole procedure list is on screen before later commands or Screen.After read it.
        /// </summary>
        static readonly string[] OpenOrder = { "expect 已连接服务", "tap 报表查询", "expect [ProgressPage]", "type 单号 MO2401", "tap 查询", "expect MO2401",
            "pick 1", "expect [MOProgressPage]", "expect 锁边" };

        /// <summary>
        /// Adds a work record straight to the store, as if the employee had registered the whole
        /// bundle for that procedure; the procedure name, employee name and quantity come from the
        /// seeded order and employee, and First throws if any number is unknown.
        /// </summary>
        static void Register(TestBackend backend, string bundleNo, string procedureNo, string empNo)
        {
            var mo = backend.Store.MOs.First(m => m.ManOrder == "MO2401");
            var e = backend.Store.Employees.First(x => x.No == empNo);
            backend.Store.WorkRecords.Add(new WorkRecordRow { ManOrder = mo.ManOrder, BundleNo = bundleNo, ProcedureNo = procedureNo,
                ProcedureName = mo.Procedures.First(p => p.No == procedureNo).Name, EmpNo = e.No, EmpName = e.Name, Qty = mo.Bundles.First(b => b.BundleNo == bundleNo).Qty });
        }

        [Fact]
        public void AnOrdersProgressShowsTheRegisteredQuantitiesAgainstThePlan()
        {
            using (var backend = new TestBackend())
            {
                // Employee 9001 registers card B24010001 (bundle 1, 20 pieces) for procedures 1
                // and 2 through the app, so 合肩 and 上领 each get 20.
                TestPhone.Ems(backend).LoggedIn("9001").Run("ems", "expect 已连接服务", "tap 普通登记", "expect 已连接服务", "tap 扫描", "scan B24010001",
                    "expect 合肩", "pick 1", "pick 2", "tap 提交", "expect 已成功提交");
                // Bundle 2 holds 18 pieces, so 锁边 gets 18.
                Register(backend, "2", "4", "9002");
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", OpenOrder);
                Assert.Contains("1. MO2401 | T100 | 38 | 38 | 18", Screen.After(run, "expect MO2401"));
                string order = Screen.After(run, "expect 锁边");
                Assert.Contains("制单号：MO2401      计划数：38", order);
                // Each procedure row reads plan, registered, remaining: 合肩 has 38 − 20 = 18 left,
                // and 上袖, with nothing registered, keeps all 38.
                Assert.Contains("1. 合肩 | 38 | 20 | 18\n  2. 上领 | 38 | 20 | 18\n  3. 上袖 | 38 | 0 | 38\n  4. 锁边 | 38 | 18 | 20", order);
            }
        }

        [Fact]
        public void AnOrdersProcedureShowsEachBundlesCountAndABundleWhoDidWhat()
        {
            using (var backend = new TestBackend())
            {
                // Bundle 1 gets procedures 1 and 2 and bundle 2 only procedure 1, so the bundle
                // list shows 2/4 and 1/4 of the order's four procedures.
                Register(backend, "1", "1", "9001");
                Register(backend, "1", "2", "9002");
                Register(backend, "2", "1", "9002");
                // A bare pick on the order page takes a procedure; pick 1 BundleListView names the
                // bundle list instead, after back has left the procedure page.
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", OpenOrder.Concat(new[] { "pick 1", "expect [ProcedureProgressPage]",
                    "expect 演示质检", "back", "expect [MOProgressPage]", "pick 1 BundleListView", "expect [BundleProgressPage]", "expect 上领" }).ToArray());
                Assert.Contains("1. 1 | 红 | M | 20 | 2/4\n  2. 2 | 蓝 | L | 18 | 1/4\n  3. 3 |  |  | 0 | 0/4", Screen.After(run, "expect 锁边"));
                string procedure = Screen.After(run, "expect 演示质检");
                Assert.Contains("制单号：MO2401      工序名称：合肩", procedure);
                // For 合肩 each bundle row shows its quantity, the registered quantity and who
                // registered it; bundle 3 has quantity 0 and no worker.
                Assert.Contains("1. 1 | 20 | 20 | 演示工人\n  2. 2 | 18 | 18 | 演示质检\n  3. 3 | 0 | 0 | ", procedure);
                string bundle = Screen.After(run, "expect 上领");
                Assert.Contains("制单号：MO2401      扎号：1", bundle);
                Assert.Contains("1. 合肩 | 演示工人 | 20 | ", bundle);
                Assert.Contains("2. 上领 | 演示质检 | 20 | ", bundle);
                // 上袖 has no record for bundle 1, so its worker is blank and its quantity 0.
                Assert.Contains("3. 上袖 |  | 0 | \n", bundle);
            }
        }

        [Fact]
        public void AWorkersRecordsListWhatTheySubmitted()
        {
            using (var backend = new TestBackend())
            {
                // A record by another employee on the same bundle must stay out of 9001's list.
                Register(backend, "2", "4", "9002");
                string run = TestPhone.Ems(backend).LoggedIn("9001").Run("ems", "expect 已连接服务", "tap 普通登记", "expect 已连接服务", "tap 扫描",
                    "scan B24010002", "expect 合肩", "pick 1", "pick 3", "tap 提交", "expect 已成功提交", "back", "expect [MenuPage]", "tap 个人工作记录",
                    "expect [WorkRecordPage]", "expect 共2条");
                string page = Screen.After(run, "expect 共2条");
                // Two records of 18 pieces, bundle 2 under procedures 1 and 3, total 36.
                Assert.Contains("演示工人：共2条，36件", page);
                Assert.Contains("MO2401 2 1 合肩 18 ", page);
                Assert.Contains("MO2401 2 3 上袖 18 ", page);
                Assert.DoesNotContain("锁边", page);
            }
        }

        [Fact]
        public void AnOrderWithNoRecordsShowsNothingDoneWhileAnotherOrdersRecordsStayTheirs()
        {
            using (var backend = new TestBackend())
            {
                // A second order, MO2403, with a record by 9001, checks that progress is summed
                // per order: MO2401 still shows nothing registered.
                var other = new MO { ManOrder = "MO2403", StyleNo = "T300" };
                other.Procedures.Add(new MOProcedure { Id = 1, No = "10", Name = "合肩" });
                other.Bundles.Add(new Bundle { BundleNo = "1", CardNo = "B24030001", Qty = 30 });
                backend.Store.MOs.Add(other);
                backend.Store.WorkRecords.Add(new WorkRecordRow { ManOrder = "MO2403", BundleNo = "1", ProcedureNo = "10", ProcedureName = "合肩",
                    EmpNo = "9001", EmpName = "演示工人", Qty = 30 });
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", OpenOrder.Concat(new[] { "pick 1", "expect [ProcedureProgressPage]",
                    "expect 1 | 20" }).ToArray());
                // The search for MO2401 returns only that order, with 0 registered.
                Assert.Contains("list ListView (1 rows, pick <n>)\n  1. MO2401 | T100 | 38 | 0 | 0", Screen.After(run, "expect MO2401"));
                string order = Screen.After(run, "expect 锁边");
                Assert.Contains("1. 合肩 | 38 | 0 | 38", order);
                Assert.Contains("3. 3 |  |  | 0 | 0/4", order);
                // expect 1 | 20 waits for the procedure page's first bundle row; MO2403's
                // procedure 10 shares the name 合肩, yet its 30 pieces do not count here.
                Assert.Contains("1. 1 | 20 | 0 | \n  2. 2 | 18 | 0 | \n  3. 3 | 0 | 0 | ", Screen.After(run, "expect 1 | 20"));
            }
        }

        [Fact]
        public void AColumnOfWidthZeroIsHiddenButItsCellStillPicksTheProcedure()
        {
            using (var backend = new TestBackend())
            {
                Register(backend, "2", "3", "9001");
                // pick 3 selects the third row, 上袖, although its number column is not displayed.
                string run = TestPhone.Ems(backend).LoggedIn("9003").Run("ems", OpenOrder.Concat(new[] { "pick 3", "expect [ProcedureProgressPage]",
                    "expect 演示工人" }).ToArray());
                string order = Screen.After(run, "expect 锁边");
                // The header goes straight from 工序 to 计划 with the number column gone, and rows
                // start with the name.
                Assert.Contains("\n工序\n计划\n", order);
                Assert.DoesNotContain("工序号", order);
                Assert.Contains("3. 上袖 | 38 | 18 | 20", order);
                Assert.DoesNotContain("3 | 上袖", order);
                string procedure = Screen.After(run, "expect 演示工人");
                Assert.Contains("工序名称：上袖", procedure);
                // The record added above for bundle 2 and procedure 3 appears under 上袖, showing
                // the hidden cell still picked procedure 3.
                Assert.Contains("2. 2 | 18 | 18 | 演示工人", procedure);
            }
        }
    }
}
