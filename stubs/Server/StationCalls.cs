// The backend stand-in's web app calls for station calibration and notes (Trm/SetStationCapParam, Trm/PublishNote, Trm/GetNotes).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Server
{
    /// <summary>A note an admin published to the phones of a company: one per company and key, its time the last publish.</summary>
    public class Note
    {
        public Guid NoteId = Guid.NewGuid();
        public string CompanyNo;
        public string NoteKey;
        public DateTime PublishTime;
    }

    public partial class Store
    {
        public List<Note> Notes = new List<Note>();
        /// <summary>Seconds the phones wait before they ask for notes again.</summary>
        public int NoteRefreshTime = 60;
        /// <summary>While set, station changes are refused, as when the server is away.</summary>
        public bool RefusingStations;
    }

    public static partial class WebApp
    {
        /// <summary>Answers this part's Trm/ calls; null for a call it does not serve.</summary>
        static Reply StationCalls(string name, Args a, Store store)
        {
            switch (name)
            {
                case "SetStationCapParam":
                    {
                        if (store.RefusingStations) return new Reply { Status = 503, Body = System.Text.Encoding.UTF8.GetBytes("away") };
                        var e = store.ByToken(a["userToken"]);
                        var s = store.Stations.FirstOrDefault(x => e != null && x.CompanyNo == e.CompanyNo && x.StationId.ToString() == a["stationId"]);
                        if (e == null || e.Type != "3") return Reply.Json(new { Message = "没有权限。", Result = false });
                        if (s == null) return Reply.Json(new { Message = "站点不存在。", Result = false });
                        s.StandardCamId = a["stdCamId"];
                        s.AssistantCamId = a["assCamId"];
                        s.StandardGpsStr = a["stdGpsStr"];
                        s.AssistantGpsStr = a["assGpsStr"];
                        s.AllowPhoneCamReg = bool.TryParse(a["allowPhoneCamReg"], out bool allow) && allow;
                        return Reply.Json(new { Message = "", Result = true });
                    }
                case "PublishNote":
                    {
                        var e = store.ByToken(a["userToken"]);
                        var company = CompanyOf(e, a["companyId"], store);
                        if (e == null || e.Type != "3" || company == null) return Reply.Json(new { Message = "没有权限。", Result = false });
                        var note = store.Notes.FirstOrDefault(n => n.CompanyNo == company.No && n.NoteKey == a["noteKey"]);
                        if (note == null) store.Notes.Add(note = new Note { CompanyNo = company.No, NoteKey = a["noteKey"] });
                        note.PublishTime = DateTime.Now;
                        return Reply.Json(new { Message = "", Result = true });
                    }
                case "GetNotes":
                    {
                        var ds = new DataSet("TrmNotes");
                        var ret = ds.Tables.Add("Return");
                        ret.Columns.Add("Result", typeof(bool));
                        ret.Columns.Add("Msg", typeof(string));
                        var notes = ds.Tables.Add("Notes");
                        notes.Columns.Add("NoteId", typeof(Guid));
                        notes.Columns.Add("CompanyId", typeof(string));
                        notes.Columns.Add("NoteKey", typeof(string));
                        notes.Columns.Add("PublishTime", typeof(DateTime));
                        ds.Tables.Add("RefreshTime").Columns.Add("NextTime", typeof(int));
                        var company = CompanyOf(store.ByToken(a["userToken"]), a["companyId"], store);
                        ret.Rows.Add(company != null, company != null ? "" : "用户令牌无效。");
                        if (company != null)
                            foreach (var n in store.Notes.Where(n => n.CompanyNo == company.No))
                                notes.Rows.Add(n.NoteId, company.Id.ToString(), n.NoteKey, n.PublishTime);
                        ds.Tables["RefreshTime"].Rows.Add(store.NoteRefreshTime);
                        return Reply.Bytes(XMLClass_ZipDataSet(ds));
                    }
            }
            return null;
        }

        /// <summary>The company a call names by id, if the token's user belongs to it.</summary>
        static Company CompanyOf(Employee e, string companyId, Store store)
        {
            var company = store.Company(e?.CompanyNo);
            return company != null && company.Id.ToString().Equals(companyId, StringComparison.OrdinalIgnoreCase) ? company : null;
        }
    }
}
