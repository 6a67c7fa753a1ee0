/*
 * Drives the EMS app's order page (制单与扎) on a scripted TestPhone against a TestBackend, then
 * checks both the text the run printed and the backend store. A test builds one command list from
 * OpenOrders for navigation, Open for the keyword search, and then page-specific commands. Run
 * prepends the navigation, and Screen.After cuts the output down to the screen shown after a given
 * command. Order seeds a bare order with known procedure numbers, while other tests use orders the
 * backend already holds, such as MO2401 and MO2402. Each test makes its own backend in a using
 * block, so store changes stay within that test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Brilenor.Tests
{
    public class OrderTests
    {
        /// <summary>The web app's function list opens the order page: 其他功能, then link 7 (制单与扎).</summary>
        static readonly string[] OpenOrders = { "expect 已连接服务", "tap 其他功能", "expect link 7: 制单与扎", "link 7", "expect [EditMOBundlesPage]" };

        /// <summary>
        /// Runs the "ems" app with the navigation first and the caller's commands after it. The
        /// phone must already be logged in, so each caller passes a user number through LoggedIn.
        /// </summary>
        static string Run(TestPhone phone, params string[] commands) { return phone.Run("ems", OpenOrders.Concat(commands).ToArray()); }

        /// <summary>
        /// The trailing expect both waits for the query to finish and checks that the order loaded.
        /// Later commands therefore act on a page that already shows the order, as "B24010003"
        /// shows MO2401's third bundle.
        /// </summary>
        static string[] Open(string mo, string shown) { return new[] { "type 制单或款号 " + mo, "tap 查询", "expect " + shown }; }

        /// <summary>An order of no company with procedures numbered 1 to 3 and no bundles.</summary>
        static Server.MO Order(TestBackend backend, string manOrder)
        {
            // The procedures use Id and No 1 to 3, with No kept as a string. There is no CompanyNo
            // and no Bundles, so the order has neither a company nor any bundles.
            var mo = new Server.MO { ManOrder = manOrder, StyleNo = "P9", Procedures = new List<Server.MOProcedure>
            {
                new Server.MOProcedure { Id = 1, No = "1", Name = "裁片" }, new Server.MOProcedure { Id = 2, No = "2", Name = "合缝" },
                new Server.MOProcedure { Id = 3, No = "3", Name = "包装" },
            } };
            // The order goes straight into the store, so the app finds it on its next query. The
            // caller keeps the reference, and later assertions read the changes the backend made
            // to it.
            backend.Store.MOs.Add(mo);
            return mo;
        }

        [Fact]
        public void AnOrderFoundByKeywordShowsItsInformationAndBundles()
        {
            using (var backend = new TestBackend())
            {
                // User 9003 searches with only "T1", and the page loads the order whose style is
                // T100. This shows that a partial keyword matches.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("T1", "B24010002"));
                // Everything after the bundle number appears, so the information block and the
                // bundle list are both loaded.
                string page = Screen.After(run, "expect B24010002");
                Assert.Contains("款号:\nT100\n制单:\nMO2401\n系列:\n夏季\n客户:\n华联", page);
                // Rows read "index. number | bundle | colour | size | qty". The 18 here is the
                // second bundle's quantity, which matches the 20, 18, 0 that other tests read from
                // the store.
                Assert.Contains("2. 2 | B24010002 | 蓝 | L | 18", page);
            }
        }

        [Fact]
        public void ANewOrderBelongsToTheUsersCompanyAndIsEdited()
        {
            using (var backend = new TestBackend())
            {
                // The CompanyNo preference of C01 is what the new order should take as its
                // company.
                var phone = TestPhone.Ems(backend).LoggedIn("3001").With("com.brilenor.ems.mobile", ("CompanyNo", "C01"));
                // For this user, 其他功能 appears as link 8, so the test navigates itself instead of
                // using OpenOrders. The order is created first, then edited to change the client
                // and tick AllowEditMO.
                string run = phone.Run("ems", "expect link 8: 其他功能", "link 8", "expect link 7: 制单与扎", "link 7", "expect [EditMOBundlesPage]",
                    "tap 新建制单", "expect [CreateMOPage]", "type 款号： K300", "type 制单： MO2503", "type 系列： 冬季", "type 客户： 万达", "tap 确定",
                    "expect MO2503", "tap 编辑制单", "expect [CreateMOPage]", "type 客户： 华联", "tap AllowEditMO", "tap 确定", "expect 华联");
                var mo = backend.Store.MOs.Single(m => m.ManOrder == "MO2503");
                // One tuple checks all four sources at once: the company from the preference, the
                // style and series from the create step, the client from the edit, and
                // AllowEditBundles from the tick.
                Assert.Equal(("C01", "K300", "冬季", "华联", true), (mo.CompanyNo, mo.StyleNo, mo.SeriesNo, mo.Client, mo.AllowEditBundles));
                Assert.Contains("image : Image_Checked.png", Screen.After(run, "expect 华联"));
            }
        }

        [Fact]
        public void BundlesAreAddedInABatchAndARangeIsEdited()
        {
            using (var backend = new TestBackend())
            {
                // MO2401 has three bundles, so a batch of 3 red XL bundles of 10 becomes bundles 4
                // to 6, ending at B24010006. The range 5 to 6 is then changed to quantity 12.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2401", "B24010003").Concat(new[] {
                    "tap 批量添加扎", "expect [CreateBundleBatchPage]", "tap 选择颜色", "answer 红", "type BundleSizeInput XL", "type 扎数 3",
                    "type 装件数量 10", "tap 确定", "expect B24010006",
                    "tap 批量修改", "expect [EditBundleBatchPage]", "type 扎号从 5", "type 到 6", "tap 选择尺码", "answer XL", "type 装件数量 12",
                    "tap 确定", "expect 6 | B24010006 | 红 | XL | 12" }).ToArray());
                Assert.Contains("4. 4 | B24010004 | 红 | XL | 10", Screen.After(run, "expect B24010006"));
                var mo = backend.Store.MOs[0];
                // The quantities read as the three original bundles (20, 18, 0), then bundle 4
                // still at 10 because it was outside the range, then 12 and 12 for bundles 5 and
                // 6.
                Assert.Equal(new[] { 20, 18, 0, 10, 12, 12 }, mo.Bundles.Select(b => b.Qty));
                // XL is appended after the order's existing sizes S, M and L.
                Assert.Equal(new[] { "S", "M", "L", "XL" }, mo.Sizes);
                // Looking up the card by the new bundle number returns the same bundle object the
                // order holds, so added bundles can be scanned.
                Assert.Equal(mo.Bundles[3], backend.Store.Card("B24010004").bundle);
            }
        }

        /// <summary>The procedure list's rows on a screen, as number and name.</summary>
        static string[] Rows(string screen) { return Regex.Matches(screen, @"^  \d+\. (\d+) \| (.+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray(); }

        [Fact]
        public void ProceduresAddedEditedAndDeletedInAnyOrderStayAsOnThePageAndAreMarked()
        {
            using (var backend = new TestBackend())
            {
                // The work record, assignment, inspection defect and attached list added next all
                // name procedure 1 (裁片). Renumbering must carry them along to wherever that
                // procedure ends up.
                var mo = Order(backend, "MO2601");
                backend.Store.WorkRecords.Add(new Server.WorkRecordRow { ManOrder = "MO2601", BundleNo = "1", ProcedureNo = "1", ProcedureName = "裁片", EmpNo = "9001" });
                backend.Store.Assignments.Add(new Server.Assignment { ManOrder = "MO2601", ProcedureNo = "1", EmpNo = "9001" });
                backend.Store.Inspections.Add(new Server.Inspection { ManOrder = "MO2601", BundleNo = "1", Defects = { ["1"] = 2 } });
                backend.Store.Attached["MO2601,1"] = new List<string> { "1" };
                // A blank number adds before the last row; an edit moves its row; a delete and an add at 1 shift the rest.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2601", "P9").Concat(new[] {
                    "tap 设置工序", "expect 3. 3 | 包装", "type 名称 整烫", "tap 添加工序", "expect 4. 4 | 包装",
                    "pick 1", "type 序号#2 3", "type 名称#2 裁剪", "tap 更改", "expect 3. 3 | 裁剪", "pick 2", "tap 删除", "answer 确定", "expect 3 rows",
                    "type 名称 锁边", "tap 添加工序", "expect 4. 4 | 包装", "type 名称 验布", "type 序号 1", "tap 添加工序", "expect 1. 1 | 验布",
                    "pick 3", "tap 设为质检", "answer 关闭", "pick 5", "tap 设为产出", "answer 关闭", "back", "tap 设置工序", "expect [EditMOProceduresPage]", "wait 1" }).ToArray());
                // A trace of the steps: 裁片 合缝 包装; adding 整烫 gives 裁片 合缝 整烫 包装; editing row 1 to
                // number 3 as 裁剪 gives 合缝 整烫 裁剪 包装; deleting 整烫 leaves 3 rows; adding 锁边 gives 合缝
                // 裁剪 锁边 包装; adding 验布 at 1 puts it first. Finally 裁剪 (row 3) is set as QC and 包装
                // (row 5) as output.
                var backendRows = mo.Procedures.Select(p => p.No + " " + p.Name).ToArray();
                Assert.Equal(new[] { "1 验布", "2 合缝", "3 裁剪", "4 锁边", "5 包装" }, backendRows);
                // The screen matches the store both right after the last add and after leaving and
                // reopening the page. The rows the page shows are therefore the backend's order,
                // not only the page's local list.
                Assert.Equal(backendRows, Rows(Screen.After(run, "expect 1. 1 | 验布")));
                Assert.Equal(backendRows, Rows(Screen.After(run, "wait 1")));
                // The original procedure 1, renamed 裁剪, now sits at number 3. Every record that
                // referred to it has followed it from "1" to "3".
                Assert.Equal("3", backend.Store.WorkRecords.Single().ProcedureNo);
                Assert.Equal("3", backend.Store.Assignments.Single().ProcedureNo);
                Assert.Equal(new[] { "3" }, backend.Store.Inspections.Single().Defects.Keys);
                Assert.Equal(new[] { "3" }, backend.Store.Attached["MO2601,1"]);
                Assert.Equal(("裁剪", "包装"), (mo.QCProcedureName, mo.FinishProcedureName));
                Assert.Contains("质检:\n裁剪\n产出:\n包装", Screen.After(run, "wait 1"));
            }
        }

        [Fact]
        public void ANewOrdersBundlesAndCopiedProceduresAreWhatAWorkerScans()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).LoggedIn("9003");
                // The local function adds one bundle of 10 with typed colour and size, and waits
                // for a row with that colour and size. MO2501 gets 白 S and 灰 M, then two 灰 S
                // bundles of 8 picked from the sheets, making bundles 3 and 4 (B25010004).
                string[] batch(string color, string size) => new[] { "tap 批量添加扎", "expect [CreateBundleBatchPage]", "type BundleColorInput " + color,
                    "type BundleSizeInput " + size, "type 扎数 1", "type 装件数量 10", "tap 确定", "expect | " + color + " | " + size + " |" };
                // On the empty list, blank-numbered adds each go before the last row: 查衫, then 合肩
                // 查衫, then 合肩 上领 查衫. So pick 3 makes 查衫 the QC procedure. MO2502 then gets two 黑 L
                // bundles and copies MO2501's procedures, found through the style T300.
                Run(phone, new[] { "tap 新建制单", "type 款号： T300", "type 制单： MO2501", "tap 确定", "expect MO2501" }
                    .Concat(batch("白", "S")).Concat(batch("灰", "M")).Concat(new[] { "tap 批量添加扎", "tap 选择颜色", "answer 灰",
                        "tap 选择尺码", "answer S", "type 扎数 2", "type 装件数量 8", "tap 确定", "expect B25010004",
                        "tap 设置工序", "type 名称 查衫", "tap 添加工序", "expect 查衫", "type 名称 合肩", "tap 添加工序", "expect 合肩",
                        "type 名称 上领", "tap 添加工序", "expect 上领", "pick 3", "tap 设为质检", "answer 关闭", "back",
                        "tap 新建制单", "type 款号： T300", "type 制单： MO2502", "tap 确定", "expect MO2502",
                        "tap 批量添加扎", "type BundleColorInput 黑", "type BundleSizeInput L", "type 扎数 2", "type 装件数量 8", "tap 确定", "expect B25020002",
                        "tap 设置工序", "type 制单或款号 T300", "tap 复制工序", "answer MO2501", "expect 3. 3 | 查衫" }).ToArray());
                var first = backend.Store.MOs.Single(m => m.ManOrder == "MO2501");
                // 灰 and S were chosen again for the third batch, but each appears only once in the
                // order's lists.
                Assert.Equal(new[] { "白", "灰" }, first.Colors);
                Assert.Equal(new[] { "S", "M" }, first.Sizes);
                // The copy carries the QC designation over to MO2502.
                Assert.Equal("查衫", backend.Store.MOs.Single(m => m.ManOrder == "MO2502").QCProcedureName);
                // The same phone then switches to worker registration and scans MO2502's second
                // bundle. This checks that the new bundle and the copied procedures reach the scan
                // screen.
                string run = phone.Run("ems", "expect 已连接服务", "tap 普通登记", "expect [MainPage]", "expect 已连接服务", "tap 扫描",
                    "scan B25020002", "expect 查衫");
                Assert.Contains("1. 1 合肩 (Image_Unchecked.png)\n  2. 2 上领 (Image_Unchecked.png)\n  3. 3 查衫", Screen.After(run, "expect 查衫"));
            }
        }

        [Fact]
        public void ABundleRangeThatDoesNotExistChangesNothing()
        {
            using (var backend = new TestBackend())
            {
                // MO2401 has only bundles 1 to 3, so the range 2 to 4 is refused with an error.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2401", "B24010003").Concat(new[] {
                    "tap 批量修改", "type 扎号从 2", "type 到 4", "type 装件数量 5", "tap 确定", "expect 错误" }).ToArray());
                Assert.Contains("扎号2到4不全存在", Screen.After(run, "expect 错误"));
                // No quantity changed, not even for bundles 2 and 3, which do exist. The range
                // edit is all or nothing.
                Assert.Equal(new[] { 20, 18, 0 }, backend.Store.MOs[0].Bundles.Select(b => b.Qty));
            }
        }

        [Fact]
        public void ProceduresAreNotCopiedFromAnOrderTheUserCannotSee()
        {
            using (var backend = new TestBackend())
            {
                var mo = Order(backend, "MO2601");
                // MO2402 belongs to company C01, not to user 9003, so the search for it finds no
                // order.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2601", "P9").Concat(new[] {
                    "tap 设置工序", "expect 3. 3 | 包装", "type 制单或款号 MO2402", "tap 复制工序", "expect 没有找到匹配的制单" }).ToArray());
                Assert.Equal(new[] { "裁片", "合缝", "包装" }, mo.Procedures.Select(p => p.Name));
                // Store.Calls logs the backend methods the app called. The copy must never reach
                // the backend, not merely fail there.
                Assert.DoesNotContain("CopyMOProcudures", backend.Store.Calls);
            }
        }

        [Fact]
        public void AddingWhileTheProceduresFailedToLoadDoesNothing()
        {
            using (var backend = new TestBackend())
            {
                // The backend fails (500) on this order's procedures, which it keeps no list of.
                backend.Store.MOs.Add(new Server.MO { ManOrder = "MO2609", StyleNo = "P9", Procedures = null });
                // The add is tried after the load error has been dismissed. It must neither crash
                // the app nor call the backend.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2609", "P9").Concat(new[] {
                    "tap 设置工序", "expect 无法获取数据", "answer 关闭", "type 名称 验布", "tap 添加工序", "wait 1" }).ToArray());
                Assert.DoesNotContain("the app crashed", run);
                Assert.Contains("[EditMOProceduresPage]", Screen.After(run, "wait 1"));
                Assert.DoesNotContain("AddMOProcudure", backend.Store.Calls);
            }
        }

        [Fact]
        public void ADismissedDeleteKeepsTheProcedureAndANumberThatIsNoNumberAddsFirst()
        {
            using (var backend = new TestBackend())
            {
                var mo = Order(backend, "MO2601");
                // The delete confirmation is dismissed with back instead of being answered. The
                // number 1.5 is not a whole number, and the procedure is still added at position
                // 1.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2601", "P9").Concat(new[] {
                    "tap 设置工序", "expect 3. 3 | 包装", "pick 2", "tap 删除", "back", "type 名称 验布", "type 序号 1.5", "tap 添加工序", "expect 1. 1 | 验布" }).ToArray());
                Assert.Equal(new[] { "验布", "裁片", "合缝", "包装" }, mo.Procedures.Select(p => p.Name));
                Assert.DoesNotContain("DelMOProcudure", backend.Store.Calls);
                Assert.DoesNotContain("the app crashed", run);
            }
        }

        [Fact]
        public void ADismissedColourOrSizeSheetKeepsTheChoiceOnTheBatchPages()
        {
            using (var backend = new TestBackend())
            {
                // Each sheet is opened twice, and the second opening is dismissed with back. The
                // value picked the first time must stay on both batch pages.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2401", "B24010003").Concat(new[] {
                    "tap 批量添加扎", "expect [CreateBundleBatchPage]", "tap 选择颜色", "answer 红", "tap 选择颜色", "back", "tap 选择尺码", "answer L",
                    "tap 选择尺码", "back", "type 扎数 1", "type 装件数量 10", "tap 确定", "expect B24010004",
                    "tap 批量修改", "expect [EditBundleBatchPage]", "type 扎号从 4", "tap 选择颜色", "answer 蓝", "tap 选择颜色", "back", "tap 选择尺码",
                    "answer M", "tap 选择尺码", "back", "type 装件数量 12", "tap 确定", "expect 4. 4 | B24010004 | 蓝 | M | 12" }).ToArray());
                // Only the start of the range, 4, is typed for the batch edit, and row 4 alone is
                // expected to change from 红 L 10 to 蓝 M 12.
                Assert.Contains("4. 4 | B24010004 | 红 | L | 10", Screen.After(run, "expect B24010004"));
                var bundle = backend.Store.MOs[0].Bundles[3];
                Assert.Equal(("蓝", "M", 12), (bundle.Color, bundle.Size, bundle.Qty));
            }
        }

        [Fact]
        public void ARefusedNewOrderLeavesTheLoadedOrderAndItsBundles()
        {
            using (var backend = new TestBackend())
            {
                // MO2402 belongs to company C01, so 9003's new order of that number is refused.
                string run = Run(TestPhone.Ems(backend).LoggedIn("9003"), Open("MO2401", "B24010003").Concat(new[] {
                    "tap 新建制单", "expect [CreateMOPage]", "type 款号： K300", "type 制单： MO2402", "tap 确定", "expect 制单号已被使用", "answer 关闭",
                    "tap 批量添加扎", "expect [CreateBundleBatchPage]", "tap 选择颜色" }).ToArray());
                // After the refusal is closed, the page still shows MO2401 and its third bundle.
                string page = Screen.After(run, "answer 关闭");
                Assert.Contains("制单:\nMO2401", page);
                Assert.Contains("3. 3 | B24010003", page);
                // The batch page still offers MO2401's colours 红 and 蓝, so it works on the order
                // that stayed loaded.
                Assert.Contains("红 | 蓝", Screen.After(run, "tap 选择颜色"));
            }
        }
    }
}
