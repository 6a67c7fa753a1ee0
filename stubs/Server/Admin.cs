// The backend stand-in's modifying, transferring and deleting work records under authorisation, and assigning procedures:
// the mobile service's GetAdminWorkRecord, TransWorkRecordPost, DelWorkRecordPost, AjustWorkRecordQtyPost, GetAuthorizeCode,
// GetCardInfo, GetManOrderProcedures(Zipped) and AssignProceduresPost(Zipped).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A procedure of an order assigned to an employee.</summary>
    public class Assignment
    {
        public string ManOrder;
        public string ProcedureNo;
        public string EmpNo;
    }

    public partial class Store
    {
        public List<Assignment> Assignments = new List<Assignment>();
        /// <summary>Authorisation codes handed out, to their employee; each employee holds the last one.</summary>
        [JsonIgnore] public readonly Dictionary<string, Employee> Codes = new Dictionary<string, Employee>();
        readonly Random random = new Random();

        /// <summary>A new authorisation code for the employee, which replaces the one before.</summary>
        public string IssueCode(Employee e)
        {
            foreach (var old in Codes.Where(c => c.Value == e).Select(c => c.Key).ToList()) Codes.Remove(old);
            string code;
            do code = "A" + random.Next(10000000, 100000000); while (Codes.ContainsKey(code));
            Codes[code] = e;
            return code;
        }
    }

    public static partial class MobileService
    {
        /// <summary>Answers this part's calls; null for a call it does not serve.</summary>
        static Reply Admin(string name, Args a, Store store)
        {
            switch (name)
            {
                case "GetAuthorizeCode": return Reply.Json(GetAuthorizeCode(a, store));
                case "GetAdminWorkRecord": return Reply.Json(GetAdminWorkRecord(a, store));
                case "TransWorkRecordPost": return Reply.Json(TransWorkRecord(a, store));
                case "DelWorkRecordPost": return Reply.Json(DelWorkRecord(a, store));
                case "AjustWorkRecordQtyPost": return Reply.Json(AjustWorkRecordQty(a, store));
                case "GetCardInfo": return Reply.Json(GetCardInfo(a, store));
                case "GetManOrderProcedures": return Reply.Json(ManOrderProcedures(a, store, null));
                case "GetManOrderProceduresZipped": return Zipped(ManOrderProcedures(a, store, null));
                case "AssignProceduresPost": return Reply.Json(ManOrderProcedures(a, store, a["workRecordString"]));
                case "AssignProceduresPostZipped": return Zipped(ManOrderProcedures(a, store, ZipHelper.GZipDecompressString(a["workRecordStringZipped"])));
            }
            return null;
        }

        static object NoRecord(string message) { return new { Result = Result(1, message), Procedures = new object[0] }; }

        /// <summary>The employee the request comes from, if an admin (type "3").</summary>
        static Employee AdminOf(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            return e != null && e.Type == "3" ? e : null;
        }

        /// <summary>The bundle a posted record names by its order and bundle number, in the admin's company.</summary>
        static (MO mo, Bundle b) BundleOf(Store store, Employee admin, JObject wr)
        {
            var (mo, b) = store.Card((string)wr["ManOrder"] + "," + (string)wr["BundleNo"]);
            return mo != null && mo.CompanyNo == admin.CompanyNo ? (mo, b) : (null, null);
        }

        /// <summary>The ticked rows of a posted record, as (procedure, employee).</summary>
        static List<(string procedure, string emp)> Ticked(JObject wr)
        {
            return wr["Procedures"].Where(p => (bool)p["Selected"]).Select(p => ((string)p["ProcedureNo"], (string)p["EmpNo"])).ToList();
        }

        /// <summary>The employee's card number goes as the password: it is checked when sent.</summary>
        static object GetAuthorizeCode(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            if (e == null) return Error("未登录或工号无效。");
            if (a["password"] != "" && a["password"] != e.CardNo) return Error("卡号不符。");
            return Ok(store.IssueCode(e));
        }

        /// <summary>Who registered which procedure of the bundle, with the quantities.</summary>
        static object GetAdminWorkRecord(Args a, Store store)
        {
            var admin = AdminOf(a, store);
            if (admin == null) return NoRecord("只有管理员可以修改工作记录。");
            var (mo, b) = store.Card(a["cardNo"]);
            if (b == null || mo.CompanyNo != admin.CompanyNo) return NoRecord("无效的扎卡：" + a["cardNo"]);
            return new
            {
                mo.ManOrder,
                mo.StyleNo,
                mo.SeriesNo,
                BundleColor = b.Color,
                BundleSize = b.Size,
                b.BundleNo,
                BundleQty = b.Qty.ToString(),
                Result = Result(0, ""),
                Procedures = store.RecordsOf(mo, b).OrderBy(r => r.ProcedureNo).ThenBy(r => r.EmpNo).Select(r => new
                {
                    r.EmpNo,
                    r.EmpName,
                    WorkPos = store.Employees.FirstOrDefault(x => x.No == r.EmpNo)?.Workgroup ?? "",
                    r.ProcedureNo,
                    r.ProcedureName,
                    Qty = r.Qty.ToString(),
                    Selected = false
                })
            };
        }

        /// <summary>Moves qty of each ticked procedure of employeeNo1 on the bundle to employeeNo2.</summary>
        static object TransWorkRecord(Args a, Store store)
        {
            var admin = AdminOf(a, store);
            if (admin == null) return Result(1, "只有管理员可以修改工作记录。");
            var wr = JObject.Parse(a["workRecordString"]);
            var (mo, b) = BundleOf(store, admin, wr);
            if (b == null) return Result(1, "无效的扎卡。");
            var to = store.Employees.FirstOrDefault(x => x.No == a["employeeNo2"] && x.CompanyNo == admin.CompanyNo);
            if (to == null) return Result(1, "转入员工无效：" + a["employeeNo2"]);
            if (to.No == a["employeeNo1"]) return Result(1, "转出和转入员工相同。");
            if (!int.TryParse(a["qty"], out int qty) || qty <= 0) return Result(1, "转出数量无效：" + a["qty"]);
            var ticked = Ticked(wr).Where(t => t.emp == a["employeeNo1"]).Select(t => t.procedure).ToList();
            if (ticked.Count == 0) return Result(1, "没有选择转出员工的工序。");
            var from = store.RecordsOf(mo, b).Where(r => r.EmpNo == a["employeeNo1"] && ticked.Contains(r.ProcedureNo)).ToList();
            if (from.Count < ticked.Distinct().Count()) return Result(1, "工作记录已变更，请重新扫描。");
            var under = from.FirstOrDefault(r => r.Qty < qty);
            if (under != null) return Result(1, "工序" + under.ProcedureName + "只登记了" + under.Qty + "件。");
            foreach (var r in from)
            {
                r.Qty -= qty;
                if (r.Qty == 0) store.WorkRecords.Remove(r);
                var into = store.RecordsOf(mo, b).FirstOrDefault(x => x.ProcedureNo == r.ProcedureNo && x.EmpNo == to.No);
                if (into != null) into.Qty += qty;
                else store.WorkRecords.Add(new WorkRecordRow { ManOrder = mo.ManOrder, BundleNo = b.BundleNo, ProcedureNo = r.ProcedureNo, ProcedureName = r.ProcedureName, EmpNo = to.No, EmpName = to.Name, Qty = qty });
            }
            return Result(0, "");
        }

        /// <summary>Deletes the ticked rows' records.</summary>
        static object DelWorkRecord(Args a, Store store)
        {
            var admin = AdminOf(a, store);
            if (admin == null) return Result(1, "只有管理员可以修改工作记录。");
            var wr = JObject.Parse(a["workRecordString"]);
            var (mo, b) = BundleOf(store, admin, wr);
            if (b == null) return Result(1, "无效的扎卡。");
            var ticked = Ticked(wr);
            if (ticked.Count == 0) return Result(1, "没有选择工序。");
            int removed = store.WorkRecords.RemoveAll(r => r.ManOrder == mo.ManOrder && r.BundleNo == b.BundleNo && ticked.Contains((r.ProcedureNo, r.EmpNo)));
            return removed == 0 ? Result(1, "没有可删除的工作记录。") : Result(0, "");
        }

        /// <summary>Sets the bundle's quantity, under the admin's user name and password; registrations of the
        /// whole bundle follow it, and no procedure may then hold more than the bundle.</summary>
        static object AjustWorkRecordQty(Args a, Store store)
        {
            var admin = AdminOf(a, store);
            if (admin == null) return Result(1, "只有管理员可以修改工作记录。");
            if (!store.Employees.Any(x => x.No == a["userName"] && x.Password == a["password"] && x.CompanyNo == admin.CompanyNo && x.Type == "3"))
                return Result(1, "管理员用户名或密码错误。");
            var (mo, b) = store.Card(a["cardNo"]);
            if (b == null || mo.CompanyNo != admin.CompanyNo) return Result(1, "无效的扎卡：" + a["cardNo"]);
            if (!int.TryParse(a["newBundleQty"], out int qty) || qty <= 0) return Result(1, "扎数量无效：" + a["newBundleQty"]);
            var records = store.RecordsOf(mo, b).ToList();
            foreach (var g in records.GroupBy(r => r.ProcedureName))
                if (g.Sum(r => r.Qty == b.Qty ? qty : r.Qty) > qty) return Result(1, "工序" + g.Key + "的登记数量超过新扎数量。");
            foreach (var r in records.Where(r => r.Qty == b.Qty)) r.Qty = qty;
            b.Qty = qty;
            return Result(0, "");
        }

        /// <summary>An employee's card or number (Field1 "1": number, name, workgroup), or an order or one of
        /// its bundle cards (Field1 "2": order, style, series), in the caller's company.</summary>
        static object GetCardInfo(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            if (e == null) return new { Result = Error("未登录或工号无效。") };
            string card = a["cardNo"].Trim();
            var emp = store.Employees.FirstOrDefault(x => x.CompanyNo == e.CompanyNo && (x.CardNo == card || x.No == card));
            if (emp != null) return new { Result = Result(0, ""), Field1 = "1", Field2 = emp.No, Field3 = emp.Name, Field4 = emp.Workgroup, Field5 = "", Field6 = "" };
            var mo = store.MOs.FirstOrDefault(m => m.ManOrder == card) ?? store.Card(card).mo;
            if (mo != null && mo.CompanyNo == e.CompanyNo)
                return new { Result = Result(0, ""), Field1 = "2", Field2 = mo.ManOrder, Field3 = mo.StyleNo, Field4 = mo.SeriesNo, Field5 = "", Field6 = "" };
            return new { Result = Result(1, "无效的卡号：" + card) };
        }

        /// <summary>The order's procedures, those assigned to empNo ticked, each naming who holds it; with a
        /// posted record, first replaces empNo's assignments on the order with its ticked procedures.</summary>
        static object ManOrderProcedures(Args a, Store store, string workRecordJson)
        {
            var admin = AdminOf(a, store);
            if (admin == null) return NoRecord("只有管理员可以分配工序。");
            var mo = store.MOs.FirstOrDefault(m => m.ManOrder == a["manOrder"] && m.CompanyNo == admin.CompanyNo);
            if (mo == null) return NoRecord("无效的制单：" + a["manOrder"]);
            var emp = store.Employees.FirstOrDefault(x => x.No == a["empNo"] && x.CompanyNo == admin.CompanyNo);
            if (emp == null) return NoRecord("无效的员工：" + a["empNo"]);
            if (workRecordJson != null)
            {
                var ticked = Ticked(JObject.Parse(workRecordJson)).Select(t => t.procedure).ToList();
                store.Assignments.RemoveAll(x => x.ManOrder == mo.ManOrder && x.EmpNo == emp.No);
                foreach (var p in mo.Procedures.Where(p => ticked.Contains(p.No)))
                    store.Assignments.Add(new Assignment { ManOrder = mo.ManOrder, ProcedureNo = p.No, EmpNo = emp.No });
            }
            var holders = store.Assignments.Where(x => x.ManOrder == mo.ManOrder).ToList();
            return new
            {
                mo.ManOrder,
                mo.StyleNo,
                mo.SeriesNo,
                BundleColor = "",
                BundleSize = "",
                BundleNo = "",
                BundleQty = "",
                Result = Result(0, ""),
                Procedures = mo.Procedures.Select(p =>
                {
                    var who = holders.Where(x => x.ProcedureNo == p.No).Select(x => store.Employees.First(y => y.No == x.EmpNo)).ToList();
                    return new
                    {
                        EmpNo = string.Join(",", who.Select(y => y.No)),
                        EmpName = string.Join(",", who.Select(y => y.Name)),
                        WorkPos = "",
                        ProcedureNo = p.No,
                        ProcedureName = p.Name,
                        Qty = "",
                        Selected = who.Contains(emp)
                    };
                })
            };
        }
    }
}
