/*
 * Keeps a local, persisted table of server notes and acts on them in the background. One timer
 * pulls the note list from the web app every NoteRefreshTime seconds and merges it into the Notes
 * table, flagging new or republished keys as unprocessed. A second timer checks every five seconds
 * for unprocessed rows and, for the StationInfo key, refreshes station data. Both timers are
 * one-shot and re-arm themselves at the end of their callbacks, so a slow run delays that timer's
 * next run instead of overlapping it. The table lives in NotesDataSet and is persisted as a
 * zipped, Base64-encoded DataSet under the "Notes" preference key.
 */
using System;
using System.Data;
using System.Threading;
using Xamarin.Forms;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace Brilenor.Trm.Mobile
{
	public class Notes
	{
		#region 主机通知备忘录
		/// <summary>
		/// A due time of 5000 with period Infinite fires once; SyncNotes re-arms it with
		/// NoteRefreshTime*1000 after each pass.
		/// </summary>
		private static Timer SyncNotesTimer = new Timer(new TimerCallback(SyncNotes), null, 5000, Timeout.Infinite);
		private static Timer ProcessNotesTimer = new Timer(new TimerCallback(ProcessNotes), null, 5000, Timeout.Infinite);
		private static object lockObj=new object();
		/// <summary>
		/// Seconds between syncs; starts at 60 and is replaced by the server's RefreshTime.NextTime
		/// after each successful GetNotes.
		/// </summary>
		static int NoteRefreshTime = 60;
		// With a static constructor the timers above start at the first call of Load; without one .NET defers them to the first field use.
		static Notes() { }

		public static void Load()
		{

		}
		/// <summary>
		/// 获取note发布的时间
		/// </summary>
		/// <param name="noteKey"></param>
		/// <returns></returns>
		public static DateTime GetNotePublishTime(string noteKey)
		{
			// Returns DateTime.MinValue when no row has this key; with several matches only the
			// first counts.
			DateTime r = DateTime.MinValue;
			DataRow[] rows = NotesDataSet.Tables["Notes"].Select("NoteKey='"+noteKey+"'");
			if (rows.Length > 0)
			{
				r = Convert.ToDateTime(rows[0]["PublishTime"]);
			}
			return r;
		}
		/// <summary>
		/// 每隔5秒处理未处理的note 
		/// </summary>
		/// <param name="state"></param>
		private static void ProcessNotes(object state)
		{
			if (Global.IsLogin) 
			{
				string msg = "";
				// The filter compares the Boolean IsProcessed column with the string 'False',
				// which the DataTable expression engine converts.
				DataRow[] rows = NotesDataSet.Tables["Notes"].Select("IsProcessed='False'");
				foreach (DataRow r in rows)
				{
					// Only StationInfo is handled, and only for non-admin users; other unprocessed
					// rows stay unprocessed and are seen again on every pass.
					if (Convert.ToString(r["NoteKey"]) == "StationInfo" && !Global.IsAdmin)
					{
						// Inside this branch IsAdmin is false, so the last argument is always "0".
						if (Stations.GetRemoteStations(out msg, Global.CompanyNo, Global.EmployeeNo, Global.Password,Global.CarNo,Global.IsAdmin?"1":"0"))
						{
							r["IsProcessed"] = true;
							SaveDataSet();
                            Global.TrigerErrorEvent("已成功更新站点资料。版本："+ GetNotePublishTime("StationInfo").ToString("yyyy-MM-dd HH:mm:ss"));
						}
						else
						{
							// The row keeps IsProcessed false, so the download is retried, and
							// this message raised again, every five seconds for as long as it
							// fails.
							Global.TrigerErrorEvent("站点资料更新失败，请手动刷新站点资料。");
						}
					}
					SaveDataSet();
				}
			}
			// Re-armed even when not logged in, so processing resumes within five seconds of a
			// login.
			ProcessNotesTimer.Change(5000, Timeout.Infinite);
		}
		/// <summary>
		/// 按服务器给定的间隔同步note 
		/// </summary>
		/// <param name="state"></param>
		private static void SyncNotes(object state)
		{
			string msg;
			if (Global.IsLogin)
			{
				//读取服务器端的Note
				if (!GetNotes(out msg, Global.UserToken, Global.CompanyId))
				{
					Global.TrigerErrorEvent("没有连接服务器。");
				}
			}
			// Uses the interval GetNotes may just have set, so the server controls the delay
			// before the next sync.
			SyncNotesTimer.Change(NoteRefreshTime*1000, Timeout.Infinite);
		}
		private static DataSet _NotesDataSet = null;
		public static DataSet NotesDataSet
		{
			get
			{
				// First access loads the saved copy; without one it builds an empty Notes table
				// with the five columns the rest of the class reads and writes.
				if (_NotesDataSet == null)
				{
					string b64 = App.UserPreferences.GetString("Notes");
					if (!String.IsNullOrEmpty(b64))
					{
						//Convert the file contents into a memory steam.
						byte[] tempDS = System.Convert.FromBase64String(b64);
						_NotesDataSet = XMLClass.UnZipDataSet(tempDS);
					}
					else
					{
						_NotesDataSet = new DataSet();
                        DataTable dt = _NotesDataSet.Tables.Add("Notes");
						dt.Columns.Add("NoteId", typeof(Guid));
						dt.Columns.Add("CompanyId", typeof(string));
						dt.Columns.Add("NoteKey", typeof(string));
						dt.Columns.Add("PublishTime", typeof(DateTime));
                        dt.Columns.Add("IsProcessed", typeof(Boolean));
					}
				}
                return _NotesDataSet;
			}
			set
			{
				_NotesDataSet = value;
                byte[] tempDS = XMLClass.ZipDataSet(_NotesDataSet);
                string b64=System.Convert.ToBase64String(tempDS);
				// The Base64 string is built before Task.Run, so the background write stores the
				// data as it was at assignment; this write does not take lockObj.
				System.Threading.Tasks.Task.Run(() => { App.UserPreferences.SetString("Notes", b64); });

			}
		}

		public static bool PublishNote(out string msg, Guid userToken, string companyId, string noteKey)
		{
			bool Result = false;
			msg = "";
			try
			{
				HttpClient client = new HttpClient();
				var u = Global.WebAppAddress+ "Trm/PublishNote?userToken=" + Global.UserToken.ToString() + "&companyId=" + companyId + "&noteKey=" + noteKey;
				// .Result blocks the caller until the reply arrives; any failure, including a
				// non-success status or bad JSON, ends in the catch with msg set to the exception
				// text and false returned.
				string rep = client.GetStringAsync(u).Result;
				if (rep != null)
				{
					Newtonsoft.Json.Linq.JObject j = Newtonsoft.Json.Linq.JObject.Parse(rep);
					msg = j["Message"].ToObject<string>();
					Result = j["Result"].ToObject<bool>();
				}
			}
			catch (Exception e)
			{
				msg = e.Message;
			}
			return Result;
		}

		public static bool GetNotes(out string msg, Guid userToken, string companyId)
		{
			bool result = false;
			msg = "";
			try
			{
				HttpClient client = new HttpClient();
                var u = Global.WebAppAddress + "Trm/GetNotes?userToken=" + userToken.ToString() + "&companyId=" + companyId;
                // The reply is a zipped DataSet with a Return table (Result, Msg), a Notes table
                // and a RefreshTime table (NextTime); only the first row of Return and RefreshTime
                // is read.
                byte[] d = client.GetByteArrayAsync(u).Result;
                if (d != null && d.Length > 0)
                {
                    DataSet rep = XMLClass.UnZipDataSet(d);
                    result = System.Convert.ToBoolean(rep.Tables["Return"].Rows[0]["Result"]);
                    msg = System.Convert.ToString(rep.Tables["Return"].Rows[0]["Msg"]);
                    if (result)
                    {
                        DataTable nds = NotesDataSet.Tables["Notes"];
                        bool needSave = false;
                        //在报告中过滤重复内容
                        foreach (DataRow nr in rep.Tables["Notes"].Rows)
                        {
                            // Server rows are matched to local rows on CompanyId plus NoteKey, not
                            // on NoteId.
                            string fr = "CompanyId='"+nr["CompanyId"].ToString()+"' and NoteKey='"+nr["NoteKey"].ToString()+"'";
                            DataRow[] inrs = nds.Select(fr);
                            if(inrs.Length> 0)
                            {
                                DataRow ir = inrs[0];
                                // A different PublishTime means the note was republished, so the
                                // row goes back to unprocessed for ProcessNotes; an equal time
                                // leaves the row and its flag untouched.
                                if(System.Convert.ToDateTime(ir["PublishTime"])!=System.Convert.ToDateTime(nr["PublishTime"]))
                                {
                                    ir["PublishTime"] = nr["PublishTime"];
                                    ir["IsProcessed"] = false;
                                    needSave = true;
                                }
                            }else{
                                DataRow ir = nds.NewRow();
                                ir["NoteId"] = nr["NoteId"];
                                ir["CompanyId"] = nr["CompanyId"];
                                ir["NoteKey"] = nr["NoteKey"];
                                ir["PublishTime"] = nr["PublishTime"];
                                ir["IsProcessed"] = false;
                                nds.Rows.Add(ir);
                                needSave = true;
                            }
                        }
                        if(needSave)
                        {
                            SaveDataSet();
                        }

                        // Only reached when Result is true, so a failed sync keeps the previous
                        // interval.
                        NoteRefreshTime = System.Convert.ToInt32(rep.Tables["RefreshTime"].Rows[0]["NextTime"]);
                    }
                }
			}
			catch(Exception e)
			{
				msg = e.Message;
			}
			return result;
		}


		private static void SaveDataSet()
		{

			// Serializes writers that go through this method, such as the two timer callbacks.
			lock (lockObj)
			{
				byte[] tempDS = XMLClass.ZipDataSet(_NotesDataSet);
				string b64 = System.Convert.ToBase64String(tempDS);
				App.UserPreferences.SetString("Notes", b64);
			}

		}
		#endregion
	}
}
