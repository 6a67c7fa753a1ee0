// The web app's functions (Home/SubmitDataSet?args=<function>;@name,value...) of the backend stand-in:
// plain HTML pages over the store, whose links are the xaml: calls the apps handle.
using System;
using System.Linq;
using System.Net;

namespace Server
{
    public static partial class WebApp
    {
        static Reply SubmitDataSet(Args a, Store store)
        {
            var user = store.ByToken(a["userid"]);
            string function = a["args"].Split(';')[0];
            if (user == null) return Reply.Html(Page("请先登录", "<p>用户令牌无效。</p>"));
            switch (function)
            {
                case "MobileNet_WorkRecord": return Reply.Html(WorkRecordFunction(user, store));
            }
            return Reply.Html(Page(function, "<p>没有这个功能。</p>"));
        }
    }
}
