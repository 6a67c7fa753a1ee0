// The piece-work part of the backend stand-in: orders (MOs) with their procedures and bundles, the
// work records workers register on bundle cards, and the product images and process sheets.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class MOProcedure
    {
        public int Id;
        public string No;
        public string Name;
    }

    public class Bundle
    {
        public string BundleNo;
        public string CardNo;
        /// <summary>The ID a card reader reads off the bundle's card (8 hex digits), where the card has one.</summary>
        public string NfcCardNo;
        public string Color = "";
        public string Size = "";
        public int Qty;
        /// <summary>The employee number of the worker who has the card open, if any.</summary>
        [JsonIgnore] public string LockedBy = "";
        /// <summary>The employee number of the QC user who has the card open, if any.</summary>
        [JsonIgnore] public string QCLockedBy = "";
    }

    public partial class MO
    {
        public string CompanyNo = "";
        public string ManOrder;
        public string StyleNo = "";
        public string SeriesNo = "";
        public string Client = "";
        public bool Closed;
        public List<string> Colors = new List<string>();
        public List<string> Sizes = new List<string>();
        public string ImageName = "";
        public string ProcessFileName = "";
        public List<MOProcedure> Procedures = new List<MOProcedure>();
        public string QCProcedureName = "";
        public string FinishProcedureName = "";
        public List<Bundle> Bundles = new List<Bundle>();
    }

    public class WorkRecordRow
    {
        public string ManOrder;
        public string BundleNo;
        public string ProcedureNo;
        public string ProcedureName;
        public string EmpNo;
        public string EmpName;
        public int Qty;
        public DateTime Time = DateTime.Now;
    }

    public partial class Store
    {
        public List<MO> MOs = new List<MO>();
        public List<WorkRecordRow> WorkRecords = new List<WorkRecordRow>();
        /// <summary>Product images and process sheets, by file name, as Base64.</summary>
        public Dictionary<string, string> Files = new Dictionary<string, string>();

        /// <summary>The bundle a card names: its card number, the ID a reader reads off it, or "MO,bundle number".</summary>
        public (MO mo, Bundle bundle) Card(string cardNo)
        {
            cardNo = (cardNo ?? "").Trim();
            string[] parts = cardNo.Split(',');
            foreach (var mo in MOs)
                foreach (var b in mo.Bundles)
                    if (b.CardNo == cardNo || b.NfcCardNo == cardNo || parts.Length == 2 && mo.ManOrder == parts[0].Trim() && b.BundleNo == parts[1].Trim())
                        return (mo, b);
            return (null, null);
        }

        public IEnumerable<WorkRecordRow> RecordsOf(MO mo, Bundle b)
        {
            return WorkRecords.Where(r => r.ManOrder == mo.ManOrder && r.BundleNo == b.BundleNo);
        }
    }

    public static partial class MobileService
    {
        static object Result(int value, string message, string data = "") { return new { Value = value, Message = message, Data = data }; }

        /// <summary>Zipped answers are the JSON text, GZipped and Base64'd, sent as a JSON string.</summary>
        static Reply Zipped(object value) { return Reply.Json(ZipHelper.GZipCompressString(JsonConvert.SerializeObject(value))); }

        /// <summary>The bundle with its procedures; a worker's own registrations are ticked.</summary>
        static object GetWorkRecord(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            var (mo, b) = store.Card(a["cardNo"]);
            if (e == null) return new { Result = Result(1, "未登录或工号无效。"), Procedures = new object[0] };
            if (b == null) return new { Result = Result(1, "无效的扎卡：" + a["cardNo"]), Procedures = new object[0] };
            string message = "";
            if (b.LockedBy != "" && b.LockedBy != e.No)
                message = "该扎正由" + store.Employees.First(x => x.No == b.LockedBy).Name + "登记。";
            else
                b.LockedBy = e.No;
            // A bundle without colour, size or quantity asks for them: Data lists the order's colours and sizes.
            string data = b.Color == "" || b.Size == "" || b.Qty == 0 ? JsonConvert.SerializeObject(new[] { mo.Colors, mo.Sizes }) : "";
            var result = Result(message == "" ? 0 : 1, message, data);
            var records = store.RecordsOf(mo, b).ToList();
            return new
            {
                EmpName = e.Name,
                WorkPos = e.Workgroup,
                mo.ManOrder,
                mo.StyleNo,
                mo.SeriesNo,
                BundleColor = b.Color,
                BundleSize = b.Size,
                b.BundleNo,
                BundleQty = b.Qty.ToString(),
                mo.ImageName,
                mo.ProcessFileName,
                Result = result,
                Procedures = store.ProceduresFor(mo, e)
                    .Where(p => !records.Any(r => r.ProcedureNo == p.No && r.EmpNo != e.No))
                    .Select(p => new { ProcedureNo = p.No, ProcedureName = p.Name, Selected = records.Any(r => r.ProcedureNo == p.No && r.EmpNo == e.No) })
            };
        }

        /// <summary>Replaces the worker's registrations on the bundle with the ticked procedures.</summary>
        static object SetWorkRecord(Args a, Store store, string workRecordJson)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            var (mo, b) = store.Card(a["cardNo"]);
            if (e == null) return Result(1, "未登录或工号无效。");
            if (b == null) return Result(1, "无效的扎卡：" + a["cardNo"]);
            if (b.LockedBy != "" && b.LockedBy != e.No) return Result(1, "该扎正由其他员工登记。");
            var wr = JObject.Parse(workRecordJson);
            var ticked = wr["Procedures"].Where(p => (bool)p["Selected"]).Select(p => (string)p["ProcedureNo"]).ToList();
            if (ticked.Count == 0) return Result(1, "没有选择工序。");
            var taken = store.RecordsOf(mo, b).Where(r => r.EmpNo != e.No && ticked.Contains(r.ProcedureNo)).ToList();
            if (taken.Count > 0) return Result(1, "工序" + taken[0].ProcedureName + "已由" + taken[0].EmpName + "登记。");
            // The worker's page fills in what the bundle lacked (CreateBundlePage).
            if (b.Color == "") b.Color = (string)wr["BundleColor"] ?? "";
            if (b.Size == "") b.Size = (string)wr["BundleSize"] ?? "";
            if (b.Qty == 0 && int.TryParse((string)wr["BundleQty"], out int qty)) b.Qty = qty;
            store.WorkRecords.RemoveAll(r => r.ManOrder == mo.ManOrder && r.BundleNo == b.BundleNo && r.EmpNo == e.No);
            foreach (var no in ticked)
            {
                var p = mo.Procedures.First(x => x.No == no);
                store.WorkRecords.Add(new WorkRecordRow { ManOrder = mo.ManOrder, BundleNo = b.BundleNo, ProcedureNo = p.No, ProcedureName = p.Name, EmpNo = e.No, EmpName = e.Name, Qty = b.Qty });
            }
            b.LockedBy = "";
            return Result(0, "");
        }

        static object AbandonWorkRecord(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            var (mo, b) = store.Card(a["cardNo"]);
            if (b == null) return Result(1, "无效的扎卡：" + a["cardNo"]);
            if (e == null || b.LockedBy != "" && b.LockedBy != e.No) return Result(1, "该扎不是由您打开的。");
            b.LockedBy = "";
            return Result(0, "");
        }

        static object GetFile(Args a, Store store)
        {
            return store.Files.TryGetValue(a["fileName"], out string data) ? Result(0, "", data) : Result(1, "没有文件：" + a["fileName"]);
        }

        static object GetBundleProcedures(Args a, Store store)
        {
            var (mo, b) = store.Card(a["bundleCardNo"]);
            if (b == null) return new { Result = Result(1, "无效的扎卡：" + a["bundleCardNo"]), BundleProcedureList = new object[0] };
            var records = store.RecordsOf(mo, b).ToList();
            return new
            {
                Result = Result(0, ""),
                BundleProcedureList = mo.Procedures.Select(p => new
                {
                    ProcedureNo = p.No,
                    ProcedureName = p.Name,
                    EmpName = string.Join(",", records.Where(r => r.ProcedureNo == p.No).Select(r => r.EmpName))
                })
            };
        }
    }

    public partial class Store
    {
        /// <summary>The procedures of an order that a worker may register: those assigned to the worker, if any are.</summary>
        public IEnumerable<MOProcedure> ProceduresFor(MO mo, Employee e)
        {
            var assigned = Assignments.Where(x => x.ManOrder == mo.ManOrder && x.EmpNo == e.No).Select(x => x.ProcedureNo).ToList();
            return assigned.Count == 0 ? mo.Procedures : mo.Procedures.Where(p => assigned.Contains(p.No));
        }
    }
}
