/*
 * Keeps a local copy of the station table and a list of stations whose capture settings still need
 * uploading, and stores both in user preferences as compressed strings. GetRemoteStations logs in,
 * downloads the station DataSet, stores it and fills the Global session fields. SetStationCapParam
 * edits rows locally, marks each changed station and saves both caches. A timer then uploads
 * marked stations one at a time, removes each from the list once the server accepts it, and raises
 * SyncEvent with the remaining count. The lookup helpers read Trm_Station rows and turn GPS
 * strings into Position values.
 */
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Brilenor.Trm.Mobile
{
    public class Stations
    {
        public delegate void EventHandle(object sender, SyncEventArgs e);

        public delegate void ModifyHandle(object sender, EventArgs e);

        public static event EventHandle SyncEvent;

        /// <summary>
        /// One-shot timer: it first fires 5000 ms after creation and has no period. SyncStations
        /// re-arms it when it finishes, so runs never overlap and each starts 5 s after the
        /// previous one ended.
        /// </summary>
        private static Timer SyncStationsTimer = new Timer(SyncStations, null, 5000, Timeout.Infinite);

        public static event ModifyHandle ModifyEvent;

        private static DataSet _StationsDataSet = null;

        /// <summary>
        /// Backing cache for StationsChangList: station id mapped to station name. It stays null
        /// until that property first loads it from preferences.
        /// </summary>
        public static Dictionary<int, string> _StationsChangList;

        /// <summary>
        /// True while at least one station is waiting to be uploaded.
        /// </summary>
        public static bool IsModified {
            get {
                return StationsChangList.Keys.Count > 0;
            }
        }

        public static int CountForSync {
            get {
                return StationsChangList.Keys.Count;
            }
        }

        /// <summary>
        /// Runs only for a logged-in admin. A failed upload stops the loop with `break`, so that
        /// station and any later ones stay queued for the next tick. Every exception is swallowed
        /// here, which leaves the pending list as it was.
        /// </summary>
        private static void SyncStations(object state)
        {
            if(Global.IsLogin && Global.IsAdmin)
            {
                try
                {
                    // Snapshot of the count, so the loop runs at most this many times even if
                    // SetStationCapParam queues more entries during the run.
                    int c = CountForSync;
                    if(SyncEvent != null)
                        SyncEvent(null, new SyncEventArgs(CountForSync));

                    for (int i = c; i > 0; i--)
                    {
                        // Takes whichever key the dictionary enumerates first. Successful entries
                        // are removed, so the next pass gets a different station. If the row is
                        // missing, First throws and the whole run ends in the catch.
                        int id = StationsChangList.Keys.First();
                        DataRow dr = StationsDataSet.Tables["Trm_Station"].Select("StationId=" + id.ToString()).First();
                        // A DBNull value counts as not allowed.
                        bool allowPhoneCamReg = dr["AllowPhoneCamReg"] != DBNull.Value && Convert.ToBoolean(dr["AllowPhoneCamReg"]);
                        string msg = "";
                        if (!UpdateStationCapParam(out msg, id, dr["StandardCamId"].ToString(),
                            dr["AssistantCamId"].ToString(),
                            dr["StandardGpsStr"].ToString(),
                            dr["AssistantGpsStr"].ToString(), allowPhoneCamReg))
                            break;
                        else
                        {
                            // The removal is written to preferences right after each accepted
                            // upload, so the stored list reflects only unconfirmed stations.
                            StationsChangList.Remove(id);
                            App.UserPreferences.SetString("StationsChangList", XMLClass.ZipDictionary(StationsChangList));
                            // Pre-decrement reports what is left: with c = 3, the first success
                            // raises the event with 2.
                            if (SyncEvent != null)
                                SyncEvent(null, new SyncEventArgs(--c));
                        }
                    }
                }
                catch(Exception)
                {}
            }
            // Sits outside the login check and the try, so the timer keeps polling even when
            // nobody is logged in or a run failed.
            SyncStationsTimer.Change(5000, Timeout.Infinite);
        }

        /// <summary>
        /// Loaded lazily from the "StationsChangList" preference. A missing or empty value gives an
        /// empty dictionary.
        /// </summary>
        private static Dictionary<int, string> StationsChangList {
            get {
                if (_StationsChangList == null)
                {
                    string stationsChangList = App.UserPreferences.GetString("StationsChangList");
                    if (!string.IsNullOrEmpty(stationsChangList))
                        _StationsChangList = XMLClass.UnZipDictionary(stationsChangList);
                    else
                        _StationsChangList = new Dictionary<int, string>();
                }
                return _StationsChangList;
            }
            set {
                _StationsChangList = value;
                // Serialized before Task.Run, so the background write stores the state as it was
                // at assignment.
                string str = XMLClass.ZipDictionary(_StationsChangList);
                Task.Run(() =>
                {
                    App.UserPreferences.SetString("StationsChangList", str);
                });
            }
        }

        /// <summary>
        /// Returns null when no "Stations" preference exists. Every lookup below dereferences it,
        /// so they depend on a login or an earlier save having filled it.
        /// </summary>
        public static DataSet StationsDataSet {
            get {
                if(_StationsDataSet == null)
                {
                    string strStations = App.UserPreferences.GetString("Stations");
                    
                    // An unset preference is null.
                    if (!string.IsNullOrEmpty(strStations))
                    {
                        // The stored value is Base64 of the compressed DataSet bytes, the same
                        // form GetRemoteStations writes from the raw server response.
                        _StationsDataSet = XMLClass.UnZipDataSet(Convert.FromBase64String(strStations));
                    }
                }
                
                return _StationsDataSet;
            }
            set{
                _StationsDataSet = value;
                byte[] zippedStations = XMLClass.ZipDataSet(_StationsDataSet);
                string str = Convert.ToBase64String(zippedStations);
                Task.Run(() =>
                {
                    App.UserPreferences.SetString("Stations", str);
                });
            }
        }

        /// <summary>
        /// Blocking login. The response is a compressed DataSet whose Return table carries
        /// UserToken and Msg. Only a non-empty token counts as success: the DataSet becomes the
        /// cache and the session fields in Global are filled. Otherwise it returns false, with msg
        /// holding the server message or the exception text.
        /// </summary>
        public static bool GetRemoteStations(out string msg, string companyNo, string employeeNo, string password, string carNo, string loginType)
        {
            bool result = false;
            msg = "";
            DataSet dataSet = null;
            byte[] bytes = null;
            try
            {
                HttpClient client = new HttpClient();
                string url = Global.WebAppAddress + "Trm/Login?deviceId=" + EscapeQueryValue(Global.DeviceId.ToString())
                    + "&employeeNo=" + EscapeQueryValue(employeeNo)
                    + "&password=" + EscapeQueryValue(password)
                    + "&CarNo=" + EscapeQueryValue(carNo)
                    + "&isManager=" + EscapeQueryValue(loginType)
                    + "&companyCode=" + EscapeQueryValue(companyNo);
                // `.Result` blocks the calling thread, and a failure surfaces as an
                // AggregateException whose message goes into msg.
                bytes = client.GetByteArrayAsync(url).Result;
            }
            catch (Exception e)
            {
                msg = e.Message;
            }

            if (bytes != null && bytes.Length > 0)
            {
                try
                {
                    dataSet = XMLClass.UnZipDataSet(bytes);
                    // Assigned before the check, so a rejected login overwrites any earlier token
                    // with Guid.Empty.
                    Global.UserToken = (Guid)dataSet.Tables["Return"].Rows[0]["UserToken"];
                    msg = dataSet.Tables["Return"].Rows[0]["Msg"].ToString();
                    if (Global.UserToken != Guid.Empty)
                    {
                        _StationsDataSet = dataSet;
                        // Re-encodes the received bytes directly rather than re-compressing the
                        // parsed DataSet.
                        string strBase64StationsDataSet = Convert.ToBase64String(bytes);
                        Task.Run(() =>
                        {
                            App.UserPreferences.SetString("Stations", strBase64StationsDataSet);
                        });

                        // loginType "1" means manager. Any other value is treated as a driver
                        // login, and a driver row is required.
                        if (loginType == "1")
                        {
                            Global.IsAdmin = true;
                        }
                        else
                        {
                            Global.IsAdmin = false;
                            // If the value does not parse, driverId stays Guid.Empty.
                            Guid.TryParse(dataSet.Tables["Trm_Driver"].Rows[0]["DriverId"].ToString(), out Guid driverId);
                            Global.DriverId = driverId;
                        }
                        Global.IsLogin = true;
                        Global.CompanyId = dataSet.Tables["Trm_Company"].Rows[0]["CompanyId"].ToString();
                        Global.CarId = dataSet.Tables["Trm_Company"].Rows[0]["CarId"].ToString();
                        Global.PayLoad = Convert.ToDecimal(dataSet.Tables["Trm_Company"].Rows[0]["PayLoad"]);
                        Global.CompanyNo = companyNo;
                        Global.EmployeeNo = employeeNo;
                        Global.Password = password;
                        Global.CarNo = carNo;
                        result = true;
                    }

                }
                catch (Exception e)
                {
                    msg = e.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Requests a fresh token using the credentials Global kept from the last successful login.
        /// The JSON reply holds UserToken and Message. It returns Guid.Empty on any failure and
        /// does not assign Global.UserToken itself.
        /// </summary>
        public static Guid GetUserToken(out string msg)
        {
            Guid userToken = Guid.Empty;
            msg = "";
            try
            {
                HttpClient client = new HttpClient();

                string url = Global.WebAppAddress + "Trm/GetUserToken?deviceId=" + EscapeQueryValue(Global.DeviceId.ToString())
                    + "&employeeNo=" + EscapeQueryValue(Global.EmployeeNo)
                    + "&password=" + EscapeQueryValue(Global.Password)
                    + "&CarNo=" + EscapeQueryValue(Global.CarNo)
                    + "&companyCode=" + EscapeQueryValue(Global.CompanyNo);
                string getResult = client.GetStringAsync(url).Result;

                if (getResult != null)
                {
                    Newtonsoft.Json.Linq.JObject jobj = Newtonsoft.Json.Linq.JObject.Parse(getResult);

                    Guid _userToken = jobj["UserToken"].ToObject<Guid>();
                    msg = jobj["Message"].ToObject<string>();
                    userToken = _userToken;
                }

            }
            catch (Exception e)
            {
                msg = e.Message;
            }

            return userToken;
        }

        /// <summary>
        /// Sends one station's camera and GPS settings with the current user token. It returns the
        /// JSON "Result" flag and yields false on any exception or parse error.
        /// </summary>
        private static bool UpdateStationCapParam(out string msg, int stationId, string stdCamId, string assCamId, string stdGpsStr, string assGpsStr, bool allowPhoneCamReg)
        {
            bool result = false;
            msg = "";
            try
            {
                HttpClient client = new HttpClient();

                // bool.ToString gives "True" or "False", which is the form the server receives.
                string url = Global.WebAppAddress + "Trm/SetStationCapParam?userToken=" + EscapeQueryValue(Global.UserToken.ToString())
                    + "&stationId=" + stationId.ToString()
                    + "&stdCamId=" + EscapeQueryValue(stdCamId)
                    + "&assCamId=" + EscapeQueryValue(assCamId)
                    + "&stdGpsStr=" + EscapeQueryValue(stdGpsStr)
                    + "&assGpsStr=" + EscapeQueryValue(assGpsStr)
                    + "&allowPhoneCamReg=" + allowPhoneCamReg.ToString();
                string getResult = client.GetStringAsync(url).Result;

                if (getResult != null)
                {
                    Newtonsoft.Json.Linq.JObject jobj = Newtonsoft.Json.Linq.JObject.Parse(getResult);

                    msg = jobj["Message"].ToObject<string>();
                    result = jobj["Result"].ToObject<bool>();
                }

            }
            catch (Exception e)
            {
                msg = e.Message;
            }

            return result;
        }

        /// <summary>
        /// A camera id may sit in only one slot on the device. Before the target row is written,
        /// that id is blanked from every station's standard and assistant slots, and each touched
        /// station is queued. Example: camera C1 is the standard camera of station 5. Assigning C1
        /// as the assistant camera of station 7 clears station 5's StandardCamId and queues
        /// stations 5 and 7. Upload happens later through the timer.
        /// </summary>
        public static void SetStationCapParam(int stationId, string stdCamId, string assCamId, string stdGpsStr, string assGpsStr, bool allowPhoneCamReg)
        {
            if (!string.IsNullOrEmpty(stdCamId))
            {
                // Doubling single quotes keeps a quote in the id inside the filter's string
                // literal.
                string stdCamFilter = stdCamId.Replace("'", "''");
                StationsDataSet.Tables["Trm_Station"].Select("StandardCamId='" + stdCamFilter + "'").ForEach(r =>
                {
                    r["StandardCamId"] = "";
                    if (!StationsChangList.ContainsKey((int)r["StationId"]))
                        StationsChangList.Add((int)r["StationId"], r["StationName"].ToString());
                });
                StationsDataSet.Tables["Trm_Station"].Select("AssistantCamId='" + stdCamFilter + "'").ForEach(r =>
                {
                    r["AssistantCamId"] = "";
                    if (!StationsChangList.ContainsKey((int)r["StationId"]))
                        StationsChangList.Add((int)r["StationId"], r["StationName"].ToString());
                });
            }
            if (!string.IsNullOrEmpty(assCamId))
            {
                string assCamFilter = assCamId.Replace("'", "''");
                StationsDataSet.Tables["Trm_Station"].Select("StandardCamId='" + assCamFilter + "'").ForEach(r =>
                {
                    r["StandardCamId"] = "";
                    if (!StationsChangList.ContainsKey((int)r["StationId"]))
                        StationsChangList.Add((int)r["StationId"], r["StationName"].ToString());
                });
                StationsDataSet.Tables["Trm_Station"].Select("AssistantCamId='" + assCamFilter + "'").ForEach(r =>
                {
                    r["AssistantCamId"] = "";
                    if (!StationsChangList.ContainsKey((int)r["StationId"]))
                        StationsChangList.Add((int)r["StationId"], r["StationName"].ToString());
                });
            }

            // First throws if stationId is not in the table. In that case the blanking above has
            // already happened, but nothing is saved.
            DataRow dr = StationsDataSet.Tables["Trm_Station"].Select("StationId=" + stationId.ToString()).First();
            dr["StandardCamId"] = stdCamId;
            dr["AssistantCamId"] = assCamId;
            dr["StandardGpsStr"] = stdGpsStr;
            dr["AssistantGpsStr"] = assGpsStr;
            dr["AllowPhoneCamReg"] = allowPhoneCamReg;

            if (!StationsChangList.ContainsKey(stationId))
                StationsChangList.Add(stationId, dr["StationName"].ToString());

            // Persists both caches. ModifyEvent follows, but SyncEvent is left to the next timer
            // run.
            SaveDataSet();

            if (ModifyEvent != null)
                ModifyEvent(null, new EventArgs());
        }

        /// <summary>
        /// Treats null as an empty value and percent-encodes everything else.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        /// <summary>
        /// The DataSet is compressed on the calling thread, but the change list is compressed
        /// inside the task. That write captures the list as it is when the task runs.
        /// </summary>
        private static void SaveDataSet()
        {
            byte[] zippedStations = XMLClass.ZipDataSet(_StationsDataSet);
            string str64 = Convert.ToBase64String(zippedStations);
            Task.Run(() =>
            {
                App.UserPreferences.SetString("Stations", str64);
                App.UserPreferences.SetString("StationsChangList", XMLClass.ZipDictionary(StationsChangList));
            });
        }

        /// <summary>
        /// Keys are "&lt;StationId&gt;_0" for the standard position and "&lt;StationId&gt;_1" for
        /// the assistant one; station 12 with both set gives "12_0" and "12_1". Empty GPS strings
        /// are skipped.
        /// </summary>
        public static Dictionary<string, Position> GetAllPositions()
        {
            Dictionary<string, Position> allPositions = new Dictionary<string, Position>();

            foreach(DataRow dr in StationsDataSet.Tables["Trm_Station"].Rows)
            {
                string key = dr["StationId"].ToString() + "_0";
                string gpsStr = dr["StandardGpsStr"].ToString();
                if(!string.IsNullOrEmpty(gpsStr))
                {
                    Position pos = GpsStrToPos(gpsStr);
                    allPositions.Add(key, pos);
                }
                key = dr["StationId"].ToString() + "_1";
                gpsStr = dr["AssistantGpsStr"].ToString();
                if(!string.IsNullOrEmpty(gpsStr))
                {
                    Position pos = GpsStrToPos(gpsStr);
                    allPositions.Add(key, pos);
                }
            }

            return allPositions;
        }

        /// <summary>
        /// Expects "label:lat,label:lon". For example, "Lat:31.2,Lon:121.5" gives 31.2 and 121.5,
        /// parsed with the current culture. An empty string returns null. A malformed string, or a
        /// parse exception, returns a Position already created with default coordinates.
        /// </summary>
        private static Position GpsStrToPos(string gpsStr)
        {
            Position result = null;
            try
            {
                if (!string.IsNullOrEmpty(gpsStr))
                {
                    result = new Position();
                    string[] strs = gpsStr.Split(',');
                    if (strs.Length >= 2)
                    {
                        string[] strLat = strs[0].Split(':');
                        if (strLat.Length >= 2)
                        {
                            double dGpsLat = double.Parse(strLat[1]);
                            string[] strLon = strs[1].Split(':');
                            if (strLon.Length >= 2)
                            {
                                double dGpsLon = double.Parse(strLon[1]);
                                result.Latitude = dGpsLat;
                                result.Longitude = dGpsLon;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return result;
        }

        public static string GetStationName(int stationId)
        {
            // Ids of zero or below return "" without a lookup. An unknown id also returns "".
            if (stationId <= 0)
                return "";
            string result = "";
            DataRow rowStation = StationsDataSet.Tables["Trm_Station"].Select("StationId=" + stationId.ToString())
                .FirstOrDefault();
            if (rowStation != null)
                result = rowStation["StationName"].ToString();
            return result;
        }

        public static string GetStdCamId(int stationId)
        {
            if (stationId <= 0)
                return "";
            string result = "";
            DataRow rowStation = StationsDataSet.Tables["Trm_Station"].Select("StationId=" + stationId.ToString())
                .FirstOrDefault();
            if (rowStation != null)
                result = rowStation["StandardCamId"].ToString();
            return result;
        }

        /// <summary>
        /// Matches only StandardCamId and returns the first matching row's id. It returns -1 for an
        /// empty camId or when nothing matches.
        /// </summary>
        public static int GetStationIdFromStdCamId(string camId)
        {
            if (string.IsNullOrEmpty(camId))
                return -1;
            int result = -1;
            DataRow rowStation = StationsDataSet.Tables["Trm_Station"].Select("StandardCamId='" + camId.Replace("'", "''") + "'")
                .FirstOrDefault();
            if (rowStation != null)
                result = (int)rowStation["StationId"];
            return result;
        }

        /// <summary>
        /// Uses only the standard GPS string. It returns null when the row is missing or that
        /// string is empty.
        /// </summary>
        public static Position GetStationPosition(int stationId)
        {
            Position result = null;
            DataRow rowStation = StationsDataSet.Tables["Trm_Station"].Select("StationId='" + stationId.ToString() + "'").FirstOrDefault();
            if(rowStation != null)
            {
                result = GpsStrToPos(rowStation["StandardGpsStr"].ToString());
            }
            return result;
        }

        /// <summary>
        /// False when the station is missing or its AllowPhoneCamReg value is DBNull.
        /// </summary>
        public static bool StationAllowPhoneCamReg(int stationId)
        {
            bool result = false;
            DataRow rowStation = StationsDataSet.Tables["Trm_Station"].Select("StationId='" + stationId.ToString() + "'").FirstOrDefault();
            if (rowStation != null)
            {
                result = rowStation["AllowPhoneCamReg"] != DBNull.Value && Convert.ToBoolean(rowStation["AllowPhoneCamReg"]);
            }
            return result;
        }
    }
}
