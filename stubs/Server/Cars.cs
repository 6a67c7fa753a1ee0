// The backend stand-in's web app calls for the company's car numbers (Trm/GetCarNos).
namespace Server
{
    public static partial class WebApp
    {
        /// <summary>Answers this part's Trm/ calls; null for a call it does not serve.</summary>
        static Reply Cars(string name, Args a, Store store)
        {
            return null;
        }
    }
}
