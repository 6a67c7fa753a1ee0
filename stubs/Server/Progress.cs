// The backend stand-in's progress reports computed from the work records.
namespace Server
{
    public static partial class MobileService
    {
        /// <summary>Answers this part's calls; null for a call it does not serve.</summary>
        static Reply Progress(string name, Args a, Store store)
        {
            return null;
        }
    }
}

namespace Server
{
    public static partial class WebApp
    {
        /// <summary>The web app's MobileNet_WorkRecord function: the user's own work records, as a page.</summary>
        static string WorkRecordFunction(Employee user, Store store)
        {
            return Page("个人工作记录", "");
        }
    }
}
