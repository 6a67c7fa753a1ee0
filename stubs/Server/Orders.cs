// The backend stand-in's manufacturing orders, their bundles and procedures: finding, creating and
// editing a company's orders, adding and editing bundles in batches, and an order's procedures with
// its QC and output steps (EditMOBundlesPage and the pages it opens). Procedure numbers are positions
// from 1, as EditMOProceduresPage keeps them: an add or edit puts the procedure at its number and the
// rest move along, a delete closes the gap, and what names a procedure by number follows it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Server
{
    public static partial class MobileService
    {
        /// <summary>Answers this part's calls; null for a call it does not serve.</summary>
        static Reply Orders(string name, Args a, Store store)
        {
            switch (name)
            {
                case "GetMOList":
                case "GetMOInfo":
                case "SetMOInfo":
                case "SetMOBundles":
                case "EditMOBundles":
                case "GetMOProcudures":
                case "CopyMOProcudures":
                case "AddMOProcudure":
                case "EditMOProcudure":
                case "DelMOProcudure":
                case "SetQCProcudure":
                case "SetFinishProcudure": break;
                default: return null;
            }
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            if (e == null) return Reply.Json(DataSet(Error("未登录或工号无效。")));
            if (name == "GetMOList")
                return Reply.Json(Ok(JsonConvert.SerializeObject(store.MOs.Where(m => m.CompanyNo == e.CompanyNo && (m.ManOrder.Contains(a["keyword"]) || m.StyleNo.Contains(a["keyword"]))).Select(m => m.ManOrder))));
            if (name == "SetMOInfo") return Reply.Json(SetMOInfo(JsonConvert.DeserializeObject<string[]>(a["moInfoString"]), e, store));
            var mo = store.OrderOf(e, a["mo"]);
            if (mo == null) return Reply.Json(DataSet(Error("没有制单：" + a["mo"])));
            string[] fields = name == "SetMOBundles" || name == "EditMOBundles" ? JsonConvert.DeserializeObject<string[]>(a["moBundlesString"]) : null;
            switch (name)
            {
                case "GetMOInfo": return Reply.Json(MOInfo("", mo));
                case "SetMOBundles": return Reply.Json(MOInfo(AddBundles(mo, fields, store), mo));
                case "EditMOBundles": return Reply.Json(MOInfo(EditBundles(mo, fields, store), mo));
                case "GetMOProcudures": return Reply.Json(MOProcedures("", mo));
                case "CopyMOProcudures":
                    var from = store.OrderOf(e, a["fromMO"]);
                    return Reply.Json(MOProcedures(from == null ? "没有制单：" + a["fromMO"] : CopyProcedures(from, mo, store), mo));
                case "AddMOProcudure":
                    var added = JsonConvert.DeserializeObject<string[]>(a["fileds"]);
                    return Reply.Json(PutProcedure(mo, new MOProcedure { Id = mo.Procedures.Select(p => p.Id).DefaultIfEmpty(0).Max() + 1 }, added[0], added[1], store));
                case "EditMOProcudure":
                    var rows = JsonConvert.DeserializeObject<string[][]>(a["fileds"]);
                    var edited = mo.Procedures.FirstOrDefault(p => p.Id.ToString() == rows[1][0]);
                    return Reply.Json(edited == null ? Error("没有这个工序。") : PutProcedure(mo, edited, rows[1][1], rows[1][2], store));
            }
            var row = JsonConvert.DeserializeObject<string[]>(a["fileds"]);
            var procedure = mo.Procedures.FirstOrDefault(p => p.Id.ToString() == row[0]);
            if (procedure == null) return Reply.Json(Error("没有这个工序。"));
            if (name == "SetQCProcudure") mo.QCProcedureName = procedure.Name;
            else if (name == "SetFinishProcudure") mo.FinishProcedureName = procedure.Name;
            else if (store.Registered(mo, procedure.No)) return Reply.Json(Error("工序" + procedure.Name + "已有工作记录，不能删除。"));
            else
            {
                mo.Procedures.Remove(procedure);
                store.Renumber(mo);
                if (mo.QCProcedureName == procedure.Name) mo.QCProcedureName = "";
                if (mo.FinishProcedureName == procedure.Name) mo.FinishProcedureName = "";
            }
            return Reply.Json(Ok());
        }

        static object DataSet(object result, params object[] tables) { return new { Result = result, Tables = tables }; }

        static object Table(IEnumerable<(string text, int width)> columns, IEnumerable<string[]> rows)
        {
            return new { Result = Ok(), Columns = columns.Select(c => new { Text = c.text, Width = c.width, HAlign = -1 }), Rows = rows, Name = "", KeyIndex = 0 };
        }

        /// <summary>The order's fields, colours and sizes as Data, and its bundles as the table.</summary>
        static object MOInfo(string error, MO mo)
        {
            var info = new[] { new[] { mo.StyleNo, mo.ManOrder, mo.SeriesNo, mo.Client, mo.AllowEditBundles.ToString() }, mo.Colors.ToArray(), mo.Sizes.ToArray() };
            return DataSet(Result(error == "" ? 0 : 1, error, JsonConvert.SerializeObject(info)),
                Table(new[] { ("扎号", 50), ("扎卡", 100), ("颜色", 60), ("尺码", 50), ("数量", 50) },
                    mo.Bundles.Select(b => new[] { b.BundleNo, b.CardNo, b.Color, b.Size, b.Qty.ToString() })));
        }

        /// <summary>The order's procedures as the table, its QC and output steps as Data.</summary>
        static object MOProcedures(string error, MO mo)
        {
            return DataSet(Result(error == "" ? 0 : 1, error, JsonConvert.SerializeObject(new[] { new[] { mo.QCProcedureName }, new[] { mo.FinishProcedureName } })),
                Table(new[] { ("", 0), ("序号", 50), ("工序", 200) }, mo.Procedures.Select(p => new[] { p.Id.ToString(), p.No, p.Name })));
        }

        /// <summary>Creates the order when its number is new, else changes the user's order of that number.</summary>
        static object SetMOInfo(string[] info, Employee e, Store store)
        {
            if (info[1].Trim() == "") return Error("必须填写制单号。");
            var mo = store.MOs.FirstOrDefault(m => m.ManOrder == info[1].Trim());
            if (mo != null && mo.CompanyNo != e.CompanyNo) return Error("制单号已被使用：" + info[1]);
            if (mo == null) store.MOs.Add(mo = new MO { CompanyNo = e.CompanyNo, ManOrder = info[1].Trim() });
            mo.StyleNo = info[0];
            mo.SeriesNo = info[2];
            mo.Client = info[3];
            mo.AllowEditBundles = bool.Parse(info[4]);
            return Ok();
        }

        /// <summary>Adds count bundles of the colour, size and quantity, numbered on from the last, each with a new card.</summary>
        static string AddBundles(MO mo, string[] f, Store store)
        {
            if (!int.TryParse(f[2], out int count) || count <= 0 || !int.TryParse(f[3], out int qty) || qty <= 0) return "扎数和装件数量必须是正整数。";
            if (!mo.AllowEditBundles && store.WorkRecords.Any(r => r.ManOrder == mo.ManOrder)) return "制单已开工，不允许新建扎。";
            int last = mo.Bundles.Select(b => int.TryParse(b.BundleNo, out int n) ? n : 0).DefaultIfEmpty(0).Max();
            for (int i = 1; i <= count; i++)
                mo.Bundles.Add(new Bundle { BundleNo = (last + i).ToString(), CardNo = store.NewCardNo(mo, last + i), Color = f[0].Trim(), Size = f[1].Trim(), Qty = qty });
            mo.Learn(f[0], f[1]);
            return "";
        }

        /// <summary>Sets the quantity, and the colour and size where given, of bundles no1 to no2 (or no1 alone).</summary>
        static string EditBundles(MO mo, string[] f, Store store)
        {
            string to = f[1].Trim() == "" ? f[0] : f[1];
            if (!int.TryParse(f[0], out int no1) || !int.TryParse(to, out int no2) || no1 > no2 || !int.TryParse(f[4], out int qty) || qty <= 0)
                return "扎号或数量无效。";
            var bundles = mo.Bundles.Where(b => int.TryParse(b.BundleNo, out int n) && n >= no1 && n <= no2).ToList();
            if (bundles.Count != no2 - no1 + 1) return "扎号" + no1 + "到" + no2 + "不全存在。";
            if (!mo.AllowEditBundles && bundles.Any(b => store.RecordsOf(mo, b).Any())) return "扎已开工，不允许修改。";
            foreach (var b in bundles)
            {
                if (f[2].Trim() != "") b.Color = f[2].Trim();
                if (f[3].Trim() != "") b.Size = f[3].Trim();
                b.Qty = qty;
            }
            mo.Learn(f[2], f[3]);
            return "";
        }

        /// <summary>Gives the procedure its name and puts it at its number's position (a new one joins the order), numbering all by position.</summary>
        static object PutProcedure(MO mo, MOProcedure p, string no, string name, Store store)
        {
            no = (no ?? "").Trim();
            if (!int.TryParse(no, out int n) || n <= 0 || (name ?? "").Trim() == "") return Error("工序号和名称无效。");
            if (mo.QCProcedureName == p.Name && p.Name != null) mo.QCProcedureName = name.Trim();
            if (mo.FinishProcedureName == p.Name && p.Name != null) mo.FinishProcedureName = name.Trim();
            p.Name = name.Trim();
            mo.Procedures.Remove(p);
            mo.Procedures.Insert(Math.Min(n, mo.Procedures.Count + 1) - 1, p);
            store.Renumber(mo);
            return Ok(p.Id.ToString());
        }

        /// <summary>Replaces the order's procedures, QC and output steps with those of another order.</summary>
        static string CopyProcedures(MO from, MO mo, Store store)
        {
            if (from == mo) return "不能从本制单复制工序。";
            if (store.WorkRecords.Any(r => r.ManOrder == mo.ManOrder)) return "制单已有工作记录，不能复制工序。";
            mo.Procedures = from.Procedures.Select(p => new MOProcedure { Id = p.Id, No = p.No, Name = p.Name }).ToList();
            mo.QCProcedureName = from.QCProcedureName;
            mo.FinishProcedureName = from.FinishProcedureName;
            return "";
        }
    }

    public partial class Store
    {
        /// <summary>The order of this number in the employee's company.</summary>
        public MO OrderOf(Employee e, string manOrder) { return MOs.FirstOrDefault(m => m.CompanyNo == e.CompanyNo && m.ManOrder == (manOrder ?? "").Trim()); }

        public bool Registered(MO mo, string procedureNo) { return WorkRecords.Any(r => r.ManOrder == mo.ManOrder && r.ProcedureNo == procedureNo); }

        /// <summary>Numbers the order's procedures 1, 2... in list order; their work records, assignments, QC defects and
        /// attached procedures take the new numbers (those of a deleted procedure go).</summary>
        public void Renumber(MO mo)
        {
            var now = mo.Procedures.Where(p => p.No != null).ToDictionary(p => p.No, p => (mo.Procedures.IndexOf(p) + 1).ToString());
            foreach (var r in WorkRecords.Where(r => r.ManOrder == mo.ManOrder && now.ContainsKey(r.ProcedureNo))) r.ProcedureNo = now[r.ProcedureNo];
            Assignments.RemoveAll(x => x.ManOrder == mo.ManOrder && !now.ContainsKey(x.ProcedureNo));
            foreach (var x in Assignments.Where(x => x.ManOrder == mo.ManOrder)) x.ProcedureNo = now[x.ProcedureNo];
            foreach (var i in Inspections.Where(i => i.ManOrder == mo.ManOrder))
                i.Defects = i.Defects.Where(d => now.ContainsKey(d.Key)).ToDictionary(d => now[d.Key], d => d.Value);
            foreach (var key in Attached.Keys.Where(k => k.StartsWith(mo.ManOrder + ",")).ToList())
                Attached[key] = Attached[key].Where(now.ContainsKey).Select(n => now[n]).ToList();
            for (int i = 0; i < mo.Procedures.Count; i++) mo.Procedures[i].No = (i + 1).ToString();
        }

        /// <summary>"B", the order number's digits, then the bundle number in four digits, as the seed's cards;
        /// past the largest card number in use when that is taken.</summary>
        public string NewCardNo(MO mo, int bundleNo)
        {
            string card = "B" + new string(mo.ManOrder.Where(char.IsDigit).ToArray()) + bundleNo.ToString("D4");
            var all = MOs.SelectMany(m => m.Bundles).Select(b => b.CardNo).ToList();
            if (!all.Contains(card)) return card;
            return "B" + (all.Select(c => long.TryParse(c.TrimStart('B'), out long n) ? n : 0).Max() + 1);
        }
    }

    public partial class MO
    {
        /// <summary>Whether bundles may be added or changed once work is registered on the order.</summary>
        public bool AllowEditBundles;

        /// <summary>A bundle's colour and size join the order's lists, which the pages offer to pick from.</summary>
        public void Learn(string color, string size)
        {
            if (color.Trim() != "" && !Colors.Contains(color.Trim())) Colors.Add(color.Trim());
            if (size.Trim() != "" && !Sizes.Contains(size.Trim())) Sizes.Add(size.Trim());
        }
    }
}
