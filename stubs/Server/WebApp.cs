// The web app of the backend stand-in: the Home/ pages and calls the apps load, and the Trm/ calls,
// under whatever prefix the app's WebAppAddress carries.
using System;
using System.Data;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Server
{
    public static partial class WebApp
    {
        public static Reply Handle(string path, Args a, Store store)
        {
            int home = path.LastIndexOf("/Home/", StringComparison.OrdinalIgnoreCase);
            int trm = path.LastIndexOf("/Trm/", StringComparison.OrdinalIgnoreCase);
            if (home >= 0 && home > trm) return Home(path.Substring(home + 6), a, store);
            if (trm >= 0) return Trm(path.Substring(trm + 5), a, store);
            return Reply.NotFound();
        }

        static Reply Home(string name, Args a, Store store)
        {
            switch (name)
            {
                case "PrivacyPolicy":
                    return Reply.Html(Page("隐私政策", "<p>本应用收集您的工号、设备编号和登记记录，仅用于计件、质检和运输登记。</p>"
                        + "<p>我们不会向第三方提供您的个人信息。</p>"));
                case "GetOtherSetting":
                    {
                        var company = store.Company(store.ByToken(a["userid"])?.CompanyNo);
                        bool require = company != null && company.RequireAuthorizeCodeToModify;
                        return Reply.Text("{\"公司配置\":[{\"修改工作记录需要员工授权码\":\"" + require.ToString().ToLower() + "\"}]}", "application/json; charset=utf-8");
                    }
                case "GetPushBrand":
                    return Reply.Text(store.ByToken(a["userid"])?.PushBrand ?? "");
                case "SubmitDataSet":
                    return SubmitDataSet(a, store);
                case "MenuPage":
                    return Reply.Html(MenuPage(a, store));
                case "About":
                    return Reply.Html(About(store.ByToken(a["userid"]), store, a.UserAgent));
                case "FindManOrder":
                    return Reply.Html(FindManOrder(store.ByToken(a["userid"]), store));
                case "ReportList":
                    return Reply.Html(ReportList(store.ByToken(a["userid"]), store));
                case "GetObject":
                    return store.Files.TryGetValue(a["id"], out string data) ? Reply.Bytes(Convert.FromBase64String(data)) : Reply.NotFound();
                case "UploadFile":
                    return Reply.Text(UploadFile(a, store));
                case "PutFileUrl":
                    return Reply.Text(PutFileUrl(a, store));
                case "GetFileUrl":
                    return Reply.Text(GetFileUrl(a, store));
                case "NoteTokenRefresh":
                    {
                        var user = store.ByToken(a["userid"]);
                        if (user == null) return Reply.Text("用户令牌无效。");
                        user.PushToken = a["noteToken"];
                        user.PhoneBrand = a["phoneBrand"];
                        return Reply.Text("");
                    }
            }
            return Reply.NotFound();
        }

        public static string Page(string title, string body)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
        }

        static Reply Trm(string name, Args a, Store store)
        {
            switch (name)
            {
                case "Login": return Reply.Bytes(XMLClass_ZipDataSet(Login(a, store)));
                case "GetUserToken":
                    {
                        var e = TrmUser(a, store, out string msg);
                        return Reply.Json(new { UserToken = e == null ? Guid.Empty : store.TokenFor(e), Message = msg });
                    }
            }
            return Passings(name, a, store) ?? Cars(name, a, store) ?? StationCalls(name, a, store) ?? Reply.NotFound();
        }

        static byte[] XMLClass_ZipDataSet(DataSet ds) { return Brilenor.Trm.Mobile.XMLClass.ZipDataSet(ds); }

        /// <summary>The user of a Trm/ call: by card (CarNo with no employee number), else by company,
        /// number and password; isManager "1" asks for an admin and "2" for a QC user.</summary>
        static Employee TrmUser(Args a, Store store, out string msg)
        {
            msg = "";
            Employee e;
            if (a["employeeNo"] == "")
            {
                e = store.Employees.FirstOrDefault(x => x.CardNo != "" && x.CardNo == a["CarNo"]);
                if (e == null) msg = "卡号无效。";
                return e;
            }
            e = store.Employees.FirstOrDefault(x => x.No == a["employeeNo"] && x.CompanyNo == a["companyCode"]);
            if (e == null || e.Password != a["password"]) { msg = "公司编号、工号或密码错误。"; return null; }
            if (a["isManager"] == "1" && e.Type != "3") { msg = "该账号不是管理员。"; return null; }
            if (a["isManager"] == "2" && e.Type != "2") { msg = "该账号不是质检员。"; return null; }
            return e;
        }

        static DataSet Login(Args a, Store store)
        {
            var ds = new DataSet("TrmLogin");
            var ret = ds.Tables.Add("Return");
            ret.Columns.Add("UserToken", typeof(Guid));
            ret.Columns.Add("Msg", typeof(string));
            var e = TrmUser(a, store, out string msg);
            if (e == null)
            {
                ret.Rows.Add(Guid.Empty, msg);
                return ds;
            }
            store.Devices[a["deviceId"]] = e;
            ret.Rows.Add(store.TokenFor(e), msg);
            var driver = ds.Tables.Add("Trm_Driver");
            driver.Columns.Add("DriverId", typeof(Guid));
            driver.Rows.Add(e.Id);
            var company = ds.Tables.Add("Trm_Company");
            company.Columns.Add("CompanyId", typeof(Guid));
            company.Columns.Add("CarId", typeof(Guid));
            company.Columns.Add("PayLoad", typeof(decimal));
            var car = store.Cars.FirstOrDefault(c => c.CompanyNo == e.CompanyNo && c.CarNo == a["CarNo"]);
            company.Rows.Add(store.Company(e.CompanyNo)?.Id ?? Guid.Empty, car?.CarId ?? Guid.Empty, car?.PayLoad ?? 0m);
            var stations = ds.Tables.Add("Trm_Station");
            stations.Columns.Add("StationId", typeof(int));
            stations.Columns.Add("StationName", typeof(string));
            stations.Columns.Add("StandardCamId", typeof(string));
            stations.Columns.Add("AssistantCamId", typeof(string));
            stations.Columns.Add("StandardGpsStr", typeof(string));
            stations.Columns.Add("AssistantGpsStr", typeof(string));
            stations.Columns.Add("AllowPhoneCamReg", typeof(bool));
            foreach (var s in store.Stations.Where(s => s.CompanyNo == e.CompanyNo))
                stations.Rows.Add(s.StationId, s.StationName, s.StandardCamId, s.AssistantCamId, s.StandardGpsStr, s.AssistantGpsStr, s.AllowPhoneCamReg);
            return ds;
        }
    }
}
