// The QC part of the backend stand-in: inspections per bundle with defects per procedure, the label
// each inspection prints (ESC/POS, GBK), and procedures attached to a bundle. The QC user who loads a
// bundle holds it until submit or abandon, as a worker holds one (WorkRecords.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Inspection
    {
        public string ManOrder;
        public string BundleNo;
        public string EmpNo;
        public string EmpName;
        public Dictionary<string, int> Defects = new Dictionary<string, int>();
        public DateTime Time = DateTime.Now;
    }

    public partial class Store
    {
        public List<Inspection> Inspections = new List<Inspection>();
        /// <summary>Procedures attached to a bundle, by "MO,bundle".</summary>
        public Dictionary<string, List<string>> Attached = new Dictionary<string, List<string>>();

        public Inspection InspectionOf(MO mo, Bundle b) { return Inspections.FirstOrDefault(i => i.ManOrder == mo.ManOrder && i.BundleNo == b.BundleNo); }

        public string AttachText(MO mo, Bundle b)
        {
            if (!Attached.TryGetValue(mo.ManOrder + "," + b.BundleNo, out List<string> nos) || nos.Count == 0) return "";
            return "附带工序：" + string.Join("、", mo.Procedures.Where(p => nos.Contains(p.No)).Select(p => p.Name));
        }

        /// <summary>The label of an inspection: the bundle, each procedure's defects, the inspector, then a cut.</summary>
        public byte[] Label(MO mo, Bundle b, Inspection i)
        {
            var text = new StringBuilder();
            text.Append("制单:" + mo.ManOrder + " 扎号:" + b.BundleNo + "\n");
            text.Append("颜色:" + b.Color + " 尺码:" + b.Size + " 数量:" + b.Qty + "\n");
            foreach (var p in mo.Procedures.Where(p => i.Defects.ContainsKey(p.No) && i.Defects[p.No] > 0))
                text.Append(p.Name + " 次品:" + i.Defects[p.No] + "\n");
            text.Append("质检:" + i.EmpName + " " + i.Time.ToString("yyyy-MM-dd HH:mm") + "\n\x1dVB\x01");
            return Encoding.GetEncoding(936).GetBytes(text.ToString());
        }
    }

    public static partial class MobileService
    {
        static object QCGetWorkRecord(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            var (mo, b) = store.Card(a["cardNo"]);
            if (e == null) return new { Result = Result(1, "未登录或工号无效。"), Procedures = new object[0] };
            if (b == null) return new { Result = Result(1, "无效的扎卡：" + a["cardNo"]), Procedures = new object[0] };
            string message = "";
            if (b.QCLockedBy != "" && b.QCLockedBy != e.No)
                message = "该扎正由" + store.Employees.First(x => x.No == b.QCLockedBy).Name + "质检。";
            else
                b.QCLockedBy = e.No;
            var inspection = store.InspectionOf(mo, b);
            bool forModify = a["isForModify"] == "True";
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
                isExistsHistory = inspection != null,
                BundleQty = b.Qty,
                QCQty = b.Qty,
                RejectsQty = forModify && inspection != null ? inspection.Defects.Values.Sum() : 0,
                Result = Result(message == "" ? 0 : 1, message, store.AttachText(mo, b)),
                Procedures = mo.Procedures.Select(p => new
                {
                    ProcedureNo = p.No,
                    ProcedureName = p.Name,
                    DefectsQty = forModify && inspection != null && inspection.Defects.TryGetValue(p.No, out int d) ? d : 0
                })
            };
        }

        /// <summary>Stores the inspection (a new one, or a change when isForModify) and answers its label.</summary>
        static object QCSetWorkRecord(Args a, Store store, string workRecordJson)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            var (mo, b) = store.Card(a["cardNo"]);
            if (e == null) return Result(1, "未登录或工号无效。");
            if (b == null) return Result(1, "无效的扎卡：" + a["cardNo"]);
            if (b.QCLockedBy != "" && b.QCLockedBy != e.No) return Result(1, "该扎正由其他员工质检。");
            var record = JObject.Parse(workRecordJson);
            var defects = record["Procedures"].ToDictionary(p => (string)p["ProcedureNo"], p => (int)p["DefectsQty"]);
            var over = defects.FirstOrDefault(d => d.Value < 0 || d.Value > b.Qty);
            if (over.Key != null) return Result(1, "工序" + over.Key + "的次品数" + over.Value + "不在0到扎数量" + b.Qty + "之间。");
            var inspection = store.InspectionOf(mo, b);
            if (inspection != null && a["isForModify"] != "True") return Result(1, "该扎已质检，请先取回修改。");
            if (inspection == null) store.Inspections.Add(inspection = new Inspection { ManOrder = mo.ManOrder, BundleNo = b.BundleNo });
            inspection.EmpNo = e.No;
            inspection.EmpName = e.Name;
            inspection.Defects = defects;
            inspection.Time = DateTime.Now;
            b.QCLockedBy = "";
            return Result(0, "", Convert.ToBase64String(store.Label(mo, b, inspection)));
        }

        static object QCLabel(Args a, Store store, out byte[] label)
        {
            label = null;
            var (mo, b) = store.Card(a["cardNo"]);
            if (b == null) return Result(1, "无效的扎卡：" + a["cardNo"]);
            var inspection = store.InspectionOf(mo, b);
            if (inspection == null) return Result(1, "该扎还没有质检记录。");
            label = store.Label(mo, b, inspection);
            return Result(0, "", Convert.ToBase64String(label));
        }

        /// <summary>The server prints the label on the employee's QC printer itself.</summary>
        static object QCPrint(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            var result = QCLabel(a, store, out byte[] label);
            if (label == null) return result;
            if (e == null || e.QCPrinterAddress == "") return Result(1, "没有设置质检打印机。");
            try
            {
                using (var client = new TcpClient(e.QCPrinterAddress, 9100))
                    client.GetStream().Write(label, 0, label.Length);
            }
            catch (SocketException ex) { return Result(1, "打印机" + e.QCPrinterAddress + "无法连接：" + ex.Message); }
            return Result(0, "");
        }

        static object QCAbandon(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            var (mo, b) = store.Card(a["cardNo"]);
            if (b == null) return Result(1, "无效的扎卡：" + a["cardNo"]);
            if (e == null || b.QCLockedBy != "" && b.QCLockedBy != e.No) return Result(1, "该扎不是由您打开的。");
            b.QCLockedBy = "";
            return Result(0, "");
        }

        static object GetAttachWorkRecord(Args a, Store store)
        {
            var (mo, b) = store.Card(a["cardNo"]);
            if (b == null) return new { Result = Result(1, "无效的扎卡：" + a["cardNo"]), Procedures = new object[0] };
            store.Attached.TryGetValue(mo.ManOrder + "," + b.BundleNo, out List<string> nos);
            return new
            {
                mo.ManOrder,
                b.BundleNo,
                Result = Result(0, ""),
                Procedures = mo.Procedures.Select(p => new { ProcedureNo = p.No, ProcedureName = p.Name, Selected = nos != null && nos.Contains(p.No) })
            };
        }

        static object SetAttachWorkRecord(Args a, Store store)
        {
            var (mo, b) = store.Card(a["cardNo"]);
            if (b == null) return Result(1, "无效的扎卡：" + a["cardNo"]);
            var record = JObject.Parse(a["workRecordString"]);
            store.Attached[mo.ManOrder + "," + b.BundleNo] = record["Procedures"].Where(p => (bool)p["Selected"]).Select(p => (string)p["ProcedureNo"]).ToList();
            return Result(0, "", store.AttachText(mo, b));
        }
    }
}
