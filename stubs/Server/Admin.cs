// The backend stand-in's modifying, transferring and deleting work records under authorisation, and assigning procedures.
namespace Server
{
    public static partial class MobileService
    {
        /// <summary>Answers this part's calls; null for a call it does not serve.</summary>
        static Reply Admin(string name, Args a, Store store)
        {
            return null;
        }
    }
}
