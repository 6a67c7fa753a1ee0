// The web app's pages and functions (Home/MenuPage, Home/SubmitDataSet?args=<function>;@name,value...)
// of the backend stand-in: plain HTML over the store, whose links are the xaml: calls the apps handle
// and whose small scripts answer the calls the apps make into the page (ScanCall, PassData...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Server
{
    public static partial class WebApp
    {
        static string Link(string href, string text) { return "<p><a href=\"" + WebUtility.HtmlEncode(href) + "\">" + WebUtility.HtmlEncode(text) + "</a></p>"; }

        /// <summary>The script part every function page shares: what the app calls back into the page.</summary>
        const string Bridge = "<script>var log = [];"
            + "function ScanCall(f, code) { log.push('scan ' + f + ' ' + code); return log.length; }"
            + "function FileUploadEvent(f, etag, name) { log.push('upload ' + f + ' ' + etag + ' ' + (name || '')); return log.length; }"
            + "function AfterPrint(printer, f) { log.push('printed ' + printer + ' ' + f); return log.length; }"
            + "function SetAppVersion(v) { log.push('version ' + v); return v; }"
            + "function ShowPublicDevice(b) { log.push('public ' + b); return b; }"
            + "function WebViewLoadImage(id, uri) { log.push('image ' + id + ' ' + uri.length); return uri.length; }"
            + "</script>";

        /// <summary>Values passed after the function name: ";@name,value".</summary>
        static Dictionary<string, string> Values(string args)
        {
            return args.Split(';').Skip(1).Where(p => p.StartsWith("@") && p.Contains(","))
                .ToDictionary(p => p.Substring(1, p.IndexOf(',') - 1), p => p.Substring(p.IndexOf(',') + 1));
        }

        /// <summary>The web menu of a company's user: a link for each page the user's rights name.</summary>
        static string MenuPage(Args a, Store store)
        {
            var user = store.ByToken(a["userid"]);
            if (user == null) return Page("请先登录", "<p>用户令牌无效。</p>");
            var values = Values(a["args"]);
            var images = store.MOs.Where(m => m.CompanyNo == user.CompanyNo && m.ImageName != "").Select(m => m.ImageName);
            var body = new StringBuilder("<p>" + WebUtility.HtmlEncode(user.Name + "，" + (store.Company(user.CompanyNo)?.Name ?? "")) + "</p>");
            body.Append("<p>版本 " + WebUtility.HtmlEncode(values.GetValueOrDefault("AppVersion", "")) + "，设备 "
                + WebUtility.HtmlEncode(values.GetValueOrDefault("DeviceInfo", "")) + "</p>");
            foreach (var right in user.Rights.Where(r => r.Key.EndsWith("Page") && r.Key != "FreeRegPage" && r.Key != "AboutPage" && r.Key != "ProgressPage" && r.Key != "SendToPackingPage"))
                body.Append(Link("xaml:Page:" + right.Key, right.Value));
            body.Append(Link("xaml:SubmitDataSet:MobileNetFunctionList", "其他功能"));
            body.Append(Link("xaml:FindManOrder", "查找制单"));
            body.Append(Link("xaml:About", "关于"));
            body.Append(Link("xaml:CheckPublicDevice", "公共设备"));
            body.Append(Link("xaml:GetAppVersion", "版本"));
            body.Append(Link("xaml:LoadImage", "款式图片"));
            body.Append(Link("xaml:Page:LoginPage", "退出登录"));
            body.Append(Bridge + "<script>function PassData() { return '" + string.Join(",", images) + "'; }</script>");
            return Page("聚宝库", body.ToString());
        }

        static Reply SubmitDataSet(Args a, Store store)
        {
            var user = store.ByToken(a["userid"]);
            string function = a["args"].Split(';')[0];
            if (user == null) return Reply.Html(Page("请先登录", "<p>用户令牌无效。</p>"));
            switch (function)
            {
                case "MobileNet_WorkRecord": return Reply.Html(WorkRecordFunction(user, store));
                case "MobileNetFunctionList": return Reply.Html(FunctionList(user, store));
                case "MobileNet_关于聚宝库": return Reply.Html(About(user, store, a.UserAgent));
                case "MobileNet_Send_FindManOrder": return Reply.Html(FindManOrder(user, store));
                case "MobileNetReportList": return Reply.Html(ReportList(user, store));
                case "MobileNet_Purchase":
                case "MobileNet_Sale":
                case "MobileNet_Warehouse": return Reply.Html(Stock(function, user, store));
            }
            return Reply.Html(Page(function, "<p>没有这个功能。</p>"));
        }

        /// <summary>The function list: the bridge's calls a page can make into the app.</summary>
        static string FunctionList(Employee user, Store store)
        {
            string label = Convert.ToBase64String(Encoding.UTF8.GetBytes("! 0 200 200 210 1\r\nTEXT 4 0 30 40 " + user.Name + "\r\nPRINT\r\n"));
            return Page("其他功能",
                Link("xaml:scan:OnCard", "扫描扎卡")
                + Link("xaml:UploadFile:OnPhoto", "上传照片")
                + Link("xaml:UploadFileL:OnPhotoL:x:" + user.Id + ":" + user.No + ":现场照片", "上传照片（大文件）")
                + Link("xaml:PrintCpcl:BT_PRINTER:OnPrinted:" + label, "打印标签")
                + Link("xaml:Sound:Ok", "提示音")
                + Link("xaml:Page:MainPage", "普通工序登记")
                + Link("xaml:Page:EditMOBundlesPage", "制单与扎")
                + Link("tel:4008001234", "客服电话")
                + Bridge);
        }

        static string About(Employee user, Store store, string userAgent)
        {
            return Page("关于聚宝库", "<p>聚宝库计件系统。</p><p>" + WebUtility.HtmlEncode(store.Company(user?.CompanyNo)?.Name ?? "") + "</p><p>浏览器："
                + WebUtility.HtmlEncode(userAgent) + "</p>" + Bridge);
        }

        /// <summary>The company's orders, each with its bundles' count and quantity.</summary>
        static string FindManOrder(Employee user, Store store)
        {
            var rows = store.MOs.Where(m => user != null && m.CompanyNo == user.CompanyNo)
                .Select(m => "<li>" + WebUtility.HtmlEncode(m.ManOrder + " " + m.StyleNo + " " + m.Client + " 扎数:" + m.Bundles.Count + " 数量:" + m.Bundles.Sum(b => b.Qty)) + "</li>");
            return Page("查找制单", "<ul>" + string.Concat(rows) + "</ul>" + Bridge);
        }

        /// <summary>Registered quantities per order and procedure.</summary>
        static string ReportList(Employee user, Store store)
        {
            var rows = store.MOs.Where(m => user != null && m.CompanyNo == user.CompanyNo)
                .SelectMany(m => m.Procedures.Select(p => "<li>" + WebUtility.HtmlEncode(m.ManOrder + " " + p.Name + " 已完成:"
                    + store.WorkRecords.Where(r => r.ManOrder == m.ManOrder && r.ProcedureNo == p.No).Sum(r => r.Qty)) + "</li>"));
            return Page("报表查询", "<ul>" + string.Concat(rows) + "</ul>" + Bridge);
        }

        /// <summary>Purchase, sale and warehouse: the company's finished quantities per style.</summary>
        static string Stock(string function, Employee user, Store store)
        {
            var rows = store.MOs.Where(m => m.CompanyNo == user.CompanyNo)
                .Select(m => "<li>" + WebUtility.HtmlEncode(m.StyleNo + " " + m.ManOrder + " 数量:" + m.Bundles.Sum(b => b.Qty)) + "</li>");
            string title = function == "MobileNet_Purchase" ? "采购" : function == "MobileNet_Sale" ? "销售" : "仓库";
            return Page(title, "<ul>" + string.Concat(rows) + "</ul>" + Bridge);
        }
    }
}
