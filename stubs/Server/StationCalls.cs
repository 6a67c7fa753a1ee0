// The backend stand-in's web app calls for station calibration and notes (Trm/SetStationCapParam, Trm/PublishNote, Trm/GetNotes).
namespace Server
{
    public static partial class WebApp
    {
        /// <summary>Answers this part's Trm/ calls; null for a call it does not serve.</summary>
        static Reply StationCalls(string name, Args a, Store store)
        {
            return null;
        }
    }
}
