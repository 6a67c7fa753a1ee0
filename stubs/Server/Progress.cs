// The backend stand-in's progress reports (the mobile service's GetProgress calls, as tables of
// 003/src/Models.cs) and the web app's page of a user's own work records, computed from the work records.
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Server
{
    public static partial class MobileService
    {
        /// <summary>Answers this part's calls; null for a call it does not serve.</summary>
        static Reply Progress(string name, Args a, Store store)
        {
            switch (name)
            {
                case "GetProgress":
                case "GetProgress_V1":
                case "GetMOProgress":
                case "GetMOBundleProgress":
                case "GetProcedureProgress":
                case "GetBundleProgress":
                    var e = store.Employee(a["employeeNo"], a["deviceId"]);
                    if (e == null) return Reply.Json(new { Result = Result(1, "未登录或工号无效。"), Columns = new object[0], Data = new string[0][] });
                    var mos = store.MOs.Where(m => m.CompanyNo == e.CompanyNo).ToList();
                    return Reply.Json(ProgressTable(name, a, store, mos));
            }
            return null;
        }

        static object Column(string text, int width, int hAlign) { return new { Text = text, Width = width, HAlign = hAlign }; }

        static object Table(string message, object[] columns, IEnumerable<string[]> rows)
        {
            return new { Result = Result(message == "" ? 0 : 1, message), Columns = columns, Data = rows.ToArray() };
        }

        static object ProgressTable(string name, Args a, Store store, List<MO> mos)
        {
            if (name == "GetProgress" || name == "GetProgress_V1")
            {
                // The older call takes no order number and lists every order. 已开工 counts the bundles with
                // any registration; 已完成 what the finish procedure (else the last one) registered.
                string orderNo = a["orderNo"].Trim();
                return Table("", new[] { Column("制单号", 100, -1), Column("款号", 80, -1), Column("计划", 60, 1), Column("已开工", 60, 1), Column("已完成", 60, 1) },
                    mos.Where(m => m.ManOrder.Contains(orderNo)).Select(m =>
                    {
                        var records = store.WorkRecords.Where(r => r.ManOrder == m.ManOrder).ToList();
                        string finish = m.Procedures.FirstOrDefault(p => p.Name == m.FinishProcedureName)?.No ?? m.Procedures.LastOrDefault()?.No;
                        return new[]
                        {
                            m.ManOrder, m.StyleNo, m.Bundles.Sum(b => b.Qty).ToString(),
                            m.Bundles.Where(b => records.Any(r => r.BundleNo == b.BundleNo)).Sum(b => b.Qty).ToString(),
                            records.Where(r => r.ProcedureNo == finish).Sum(r => r.Qty).ToString()
                        };
                    }));
            }
            // The other calls name an order.
            var mo = mos.FirstOrDefault(m => m.ManOrder == a["manOrder"]);
            if (mo == null) return Table("没有制单：" + a["manOrder"], new object[0], new string[0][]);
            var records = store.WorkRecords.Where(r => r.ManOrder == mo.ManOrder).ToList();
            switch (name)
            {
                case "GetMOProgress":
                    // The procedure number is the row's key for the tap, not shown.
                    return Table("", new[] { Column("工序号", 0, -1), Column("工序", 100, -1), Column("计划", 60, 1), Column("已完成", 60, 1), Column("未完成", 60, 1) },
                        mo.Procedures.Select(p =>
                        {
                            int plan = mo.Bundles.Sum(b => b.Qty), done = records.Where(r => r.ProcedureNo == p.No).Sum(r => r.Qty);
                            return new[] { p.No, p.Name, plan.ToString(), done.ToString(), (plan - done).ToString() };
                        }));
                case "GetMOBundleProgress":
                    return Table("", new[] { Column("扎号", 50, -1), Column("颜色", 50, -1), Column("尺码", 50, -1), Column("数量", 50, 1), Column("已做工序", 80, 1) },
                        mo.Bundles.Select(b => new[]
                        {
                            b.BundleNo, b.Color, b.Size, b.Qty.ToString(),
                            records.Where(r => r.BundleNo == b.BundleNo).Select(r => r.ProcedureNo).Distinct().Count() + "/" + mo.Procedures.Count
                        }));
                case "GetProcedureProgress":
                    return Table("", new[] { Column("扎号", 50, -1), Column("数量", 50, 1), Column("已完成", 60, 1), Column("员工", 80, -1) },
                        mo.Bundles.Select(b =>
                        {
                            var done = records.Where(r => r.BundleNo == b.BundleNo && r.ProcedureNo == a["procedureNo"]).ToList();
                            return new[] { b.BundleNo, b.Qty.ToString(), done.Sum(r => r.Qty).ToString(), string.Join(",", done.Select(r => r.EmpName)) };
                        }));
                case "GetBundleProgress":
                    var bundle = mo.Bundles.FirstOrDefault(b => b.BundleNo == a["bundleNo"]);
                    if (bundle == null) return Table("没有扎号：" + a["bundleNo"], new object[0], new string[0][]);
                    return Table("", new[] { Column("工序", 100, -1), Column("员工", 80, -1), Column("数量", 50, 1), Column("时间", 120, -1) },
                        mo.Procedures.SelectMany(p =>
                        {
                            var done = records.Where(r => r.BundleNo == bundle.BundleNo && r.ProcedureNo == p.No).ToList();
                            return done.Count == 0
                                ? new[] { new[] { p.Name, "", "0", "" } }
                                : done.Select(r => new[] { p.Name, r.EmpName, r.Qty.ToString(), r.Time.ToString("MM-dd HH:mm") });
                        }));
            }
            return null;
        }
    }
}

namespace Server
{
    public static partial class WebApp
    {
        /// <summary>The web app's MobileNet_WorkRecord function: the user's own work records, as a page.</summary>
        static string WorkRecordFunction(Employee user, Store store)
        {
            var rows = store.WorkRecords.Where(r => r.EmpNo == user.No).OrderByDescending(r => r.Time).ToList();
            if (rows.Count == 0) return Page("个人工作记录", "<p>" + WebUtility.HtmlEncode(user.Name) + "：没有工作记录。</p>");
            string body = "<p>" + WebUtility.HtmlEncode(user.Name) + "：共" + rows.Count + "条，" + rows.Sum(r => r.Qty) + "件</p><table>"
                + "<tr><th>制单号</th> <th>扎号</th> <th>工序</th> <th>数量</th> <th>时间</th></tr>"
                + string.Concat(rows.Select(r => "<tr><td>" + string.Join("</td> <td>", new[] { r.ManOrder, r.BundleNo, r.ProcedureNo + " " + r.ProcedureName,
                    r.Qty.ToString(), r.Time.ToString("yyyy-MM-dd HH:mm") }.Select(WebUtility.HtmlEncode)) + "</td></tr>"))
                + "</table>";
            return Page("个人工作记录", body);
        }
    }
}
