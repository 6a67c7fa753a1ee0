// The backend stand-in's manufacturing orders, their bundles and procedures.
namespace Server
{
    public static partial class MobileService
    {
        /// <summary>Answers this part's calls; null for a call it does not serve.</summary>
        static Reply Orders(string name, Args a, Store store)
        {
            return null;
        }
    }
}
