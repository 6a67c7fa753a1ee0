// The mobile service of the backend stand-in: each answer is computed from the store and the request,
// in the shapes the apps deserialise (003/src/Models.cs). Result.Value 0 is success; Message and Data
// are never null.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Server
{
    public static partial class MobileService
    {
        public static object Ok(string data = "", string message = "") { return new { Value = 0, Message = message, Data = data }; }
        public static object Error(string message) { return new { Value = 1, Message = message, Data = "" }; }

        public static Reply Handle(string name, Args a, Store store)
        {
            switch (name)
            {
                case "CheckConnection": return Reply.Json(Ok(store.ServiceVersion, ""));
                case "CommonLogin": return Reply.Json(CommonLogin(a, store));
                case "Verificate": return Reply.Json(Verificate(a, store));
                case "GetUserToken": return Reply.Json(GetUserToken(a, store));
                case "GetUserRights": return Reply.Json(GetUserRights(a, store));
                case "SetQCPrinterAddress": return Reply.Json(SetQCPrinterAddress(a, store));
                case "GetWorkRecord": return Reply.Json(GetWorkRecord(a, store));
                case "GetWorkRecordZipped": return Zipped(GetWorkRecord(a, store));
                case "SetWorkRecordPost": return Reply.Json(SetWorkRecord(a, store, a["workRecordString"]));
                case "SetWorkRecordPostZipped": return Reply.Json(SetWorkRecord(a, store, ZipHelper.GZipDecompressString(a["workRecordStringZipped"])));
                case "AbandonWorkRecord": return Reply.Json(AbandonWorkRecord(a, store));
                case "GetProductImage":
                case "GetProcessFile": return Reply.Json(GetFile(a, store));
                case "GetBundleProcedures":
                case "GetBundleProcedures_V1": return Reply.Json(GetBundleProcedures(a, store));
                case "QCGetWorkRecord": return Reply.Json(QCGetWorkRecord(a, store));
                case "QCGetWorkRecordZipped": return Zipped(QCGetWorkRecord(a, store));
                case "QCSetWorkRecordPost": return Reply.Json(QCSetWorkRecord(a, store, a["workRecordString"]));
                case "QCSetWorkRecordPostZipped": return Reply.Json(QCSetWorkRecord(a, store, ZipHelper.GZipDecompressString(a["workRecordStringZipped"])));
                case "QCPrintPost": return Reply.Json(QCPrint(a, store));
                case "QCPrintBTPost":
                case "QCPrintBTPostZipped": return Reply.Json(QCLabel(a, store, out byte[] label));
                case "QCAbandonWorkRecord": return Reply.Json(QCAbandon(a, store));
                case "GetAttachWorkRecord": return Reply.Json(GetAttachWorkRecord(a, store));
                case "SetAttachWorkRecord": return Reply.Json(SetAttachWorkRecord(a, store));
            }
            return Admin(name, a, store) ?? Progress(name, a, store) ?? Orders(name, a, store) ?? Reply.NotFound();
        }

        static object LoginResult(object result, Employee e)
        {
            return new
            {
                Result = result,
                BleNo = e?.BleNo ?? "",
                CompanyNo = e?.CompanyNo ?? "",
                EmpNo = e?.No ?? "",
                CardNo = e?.CardNo ?? "",
                EmpType = e?.Type ?? "",
                EmpName = e?.Name ?? "",
                Workgroup = e?.Workgroup ?? ""
            };
        }

        /// <summary>By card number, or by company, employee number and password.</summary>
        static object CommonLogin(Args a, Store store)
        {
            Employee e;
            if (a["cardNo"] != "")
            {
                e = store.Employees.FirstOrDefault(x => x.CardNo == a["cardNo"]);
                if (e == null) return LoginResult(Error("卡号无效：" + a["cardNo"]), null);
            }
            else
            {
                e = store.Employees.FirstOrDefault(x => x.No == a["employeeNo"] && x.CompanyNo == a["companyNo"]);
                if (e == null || e.Password != a["password"]) return LoginResult(Error("工号或密码错误。"), null);
            }
            store.Devices[a["deviceId"]] = e;
            return LoginResult(Ok(), e);
        }

        /// <summary>Checks an employee's card or authorisation code, or a user name and password.</summary>
        static object Verificate(Args a, Store store)
        {
            Employee e = a["cardNo"] != ""
                ? store.CardOrCode(a["cardNo"])
                : store.Employees.FirstOrDefault(x => x.No == a["userName"] && x.Password == a["password"] && x.CompanyNo == a["companyNo"]);
            if (e == null) return LoginResult(Error(a["cardNo"] != "" ? "授权码无效。" : "用户名或密码错误。"), null);
            return LoginResult(Ok(), e);
        }

        static object GetUserToken(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            if (e == null) return Error("未登录或工号无效。");
            return Ok(store.TokenFor(e).ToString());
        }

        static object GetUserRights(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            if (e == null) return Error("未登录或工号无效。");
            return Ok(JsonConvert.SerializeObject(new List<Dictionary<string, string>> { e.Rights }));
        }

        static object SetQCPrinterAddress(Args a, Store store)
        {
            var e = store.Employee(a["employeeNo"], a["deviceId"]);
            if (e == null) return Error("未登录或工号无效。");
            e.QCPrinterAddress = a["printerAddress"];
            return Ok();
        }
    }

    public partial class Store
    {
        /// <summary>The employee whose card number or issued authorisation code this is.</summary>
        public Employee CardOrCode(string code) { return Employees.FirstOrDefault(x => x.CardNo == code) ?? (Codes.TryGetValue(code, out Employee e) ? e : null); }
    }
}
