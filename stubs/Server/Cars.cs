// The backend stand-in's web app calls for the company's car numbers (Trm/GetCarNos).
using System;
using System.Data;
using System.Linq;

namespace Server
{
    public static partial class WebApp
    {
        /// <summary>Answers this part's Trm/ calls; null for a call it does not serve.</summary>
        static Reply Cars(string name, Args a, Store store)
        {
            if (name != "GetCarNos") return null;
            return Reply.Bytes(XMLClass_ZipDataSet(CarNos(a, store)));
        }

        /// <summary>The cars of the user's company, when companyId names it: Return{Result,Msg},
        /// CarNos{CarNo,CarId,PayLoad}.</summary>
        static DataSet CarNos(Args a, Store store)
        {
            var ds = new DataSet("CarNos");
            var ret = ds.Tables.Add("Return");
            ret.Columns.Add("Result", typeof(bool));
            ret.Columns.Add("Msg", typeof(string));
            var cars = ds.Tables.Add("CarNos");
            cars.Columns.Add("CarNo", typeof(string));
            cars.Columns.Add("CarId", typeof(Guid));
            cars.Columns.Add("PayLoad", typeof(decimal));
            var user = store.ByToken(a["userToken"]);
            var company = user == null ? null : store.Company(user.CompanyNo);
            if (user == null) ret.Rows.Add(false, "用户令牌无效。");
            else if (company == null || !Guid.TryParse(a["companyId"], out Guid id) || id != company.Id) ret.Rows.Add(false, "公司不正确。");
            else
            {
                ret.Rows.Add(true, "");
                foreach (var c in store.Cars.Where(c => c.CompanyNo == company.No)) cars.Rows.Add(c.CarNo, c.CarId, c.PayLoad);
            }
            return ds;
        }
    }
}
