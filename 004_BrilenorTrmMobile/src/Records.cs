/*
 * Stores passing-station records locally in a DataSet and persists it as zipped base64 under the
 * "Records" preference after every change. The AddRecord overloads append rows with both upload
 * flags false and put photo bytes in Cache, keyed by their MD5. While the user is logged in, two
 * one-shot timers fire every five seconds. One uploads pending records to the server and the other
 * uploads their photos to object storage; each sets its flag under LockObj and raises an event
 * with the count still pending. Before records are uploaded, rows finished before today are
 * removed and rows left incomplete for over ten minutes are marked complete.
 */
using Android.Webkit;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static Android.Renderscripts.ScriptIntrinsicYuvToRGB;

namespace Brilenor.Trm.Mobile
{
	public class Records
	{
		/// <summary>
		/// Taken by the add, update, cleanup and flag-setting code around every change to the
		/// records table and every save.
		/// </summary>
		public static object LockObj = new object();
		/// <summary>
		/// Each timer is created with an infinite period, so it fires once and its callback re-arms
		/// it at the end; one pass never overlaps the next pass of the same timer.
		/// </summary>
		private static Timer SyncRecordsTimer = new Timer(SyncRecords, null, 5000, Timeout.Infinite);
		private static Timer SyncPhotosTimer = new Timer(SyncPhotos, null, 5000, Timeout.Infinite);

		public static event EventHandle SyncPhotoEvent;
		public static event EventHandle SyncRecordEvent;
		public static event EventHandle CountChangedEvent;

		/// <summary>
		/// True when any complete row still has its record or photo unsent; CountForSync counts the
		/// same rows.
		/// </summary>
		public static bool IsModified
		{
			get
			{
				return (Int32)RecordsDataSet.Tables["Records"].Compute("Count([StationId])", "IsAllRight='True' and (IsRecUploaded='False' or IsImgUploaded='False')") > 0;
			}
		}

		/// <summary>
		/// Counts today's rows for the current Global.CarId by comparing InDate with today's
		/// midnight, written as a yyyy-MM-dd string.
		/// </summary>
		public static int CountOfToday
		{
			get
			{
				return (Int32)RecordsDataSet.Tables["Records"].Compute("Count([StationId])", "CarId='" + Global.CarId.ToString() + "' and InDate>='" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "'");
			}
		}

		public static int CountOfAll
		{
			get
			{
				return RecordsDataSet.Tables["Records"].Rows.Count;
			}
		}

		public static int CountForSync
		{
			get
			{
				return (Int32)RecordsDataSet.Tables["Records"].Compute("Count([StationId])", "IsAllRight='True' and (IsRecUploaded='False' or IsImgUploaded='False')");
			}
		}

		/// <summary>
		/// Runs on the timer thread. The pending count is fixed at the start, and each iteration
		/// takes the first complete unsent row again, because a row marked uploaded no longer
		/// matches the filter. A failed upload leaves the row pending, and exceptions are
		/// swallowed, so the timer is re-armed for another try.
		/// </summary>
		private static void SyncRecords(object state)
		{
			if (Global.IsLogin)
			{
				try
				{
					DeleteFinishedRecords();
					CheckIncompleteRecords();

					int count = (Int32)RecordsDataSet.Tables["Records"].Compute("Count([StationId])", "IsAllRight='True' and IsRecUploaded='False'");

					if (SyncRecordEvent != null)
					{
						SyncRecordEvent(null, new SyncEventArgs(count));
					}

					for (int i = count; i > 0; --i)
					{
						var row = RecordsDataSet.Tables["Records"].Select("IsAllRight='True' and IsRecUploaded='False'").FirstOrDefault();

						// A null Md5, DriverId or CurrentQty is sent as an empty string,
						// Guid.Empty or 0.
						if (UploadRecord(Guid.Parse(row["PassingId"].ToString()), (int)row["SchemeId"], (int)row["StationId"],
							(string)row["CarId"], (DateTime)row["InDate"], (DateTime)row["OutDate"], (string)row["PhotoName"], row["Md5"] == DBNull.Value ? "" : (string)row["Md5"],
							(string)row["Memo"], (string)row["EmployeeNo"], (string)row["CompanyId"], row["DriverId"] == DBNull.Value ? Guid.Empty : Guid.Parse(row["DriverId"].ToString()), row["CurrentQty"] == DBNull.Value ? 0M : Convert.ToDecimal(row["CurrentQty"])))
						{
							lock (LockObj)
							{
								// The flag is set and saved at once, so a failure later in the
								// pass does not resend this record.
								row["IsRecUploaded"] = true;
								SaveDataSet();
								if (SyncRecordEvent != null)
								{
									// Reports what is still pending once this row is done, e.g. 3
									// pending gives 2, 1, 0.
									SyncRecordEvent(null, new SyncEventArgs(--count));
								}
							}
						}
					}
				}
				catch (Exception e)
				{
				}
			}

			SyncRecordsTimer.Change(5 * 1000, Timeout.Infinite);
		}

		/// <summary>
		/// Follows the same pattern as SyncRecords but for photos, which go under
		/// /tsfimages/yyyyMM/yyyyMMdd/ built from the row's InDate.
		/// </summary>
		private static void SyncPhotos(object state)
		{
			if (Global.IsLogin)
			{
				try
				{
					int count = (Int32)RecordsDataSet.Tables["Records"].Compute("Count([StationId])", "IsAllRight='True' and IsImgUploaded='False'");

					if (SyncPhotoEvent != null)
					{
						SyncPhotoEvent(null, new SyncEventArgs(count));
					}

					for (int i = count; i > 0; --i)
					{
						var row = RecordsDataSet.Tables["Records"].Select("IsAllRight='True' and IsImgUploaded='False'").FirstOrDefault();
						string photoName = (string)row["PhotoName"];
						string inMonth = ((DateTime)row["InDate"]).ToString("yyyyMM");
						string inDate = ((DateTime)row["InDate"]).ToString("yyyyMMdd");
						bool good = false;

						// A non-empty Md5 means one photo, named PhotoName.jpg. Otherwise
						// PhotoName lists "file,md5" pairs separated by semicolons:
						// "a.jpg,m1;b.jpg,m2" uploads two objects, and the row counts as done only
						// if both succeed.
						if (row["Md5"] != DBNull.Value && row["Md5"].ToString() != "")
						{
							string photoLocation = "/tsfimages/" + inMonth + "/" + inDate + "/" + photoName + ".jpg";
							string photoMd5 = (string)row["Md5"];


							good = UploadImage(photoLocation, photoMd5);
						}
						else
						{
							bool allGood = true;
							// Every pair is tried even after one fails; an empty PhotoName gives
							// no pairs and counts as success.
							foreach (string subPhoto in photoName.Split(';', StringSplitOptions.RemoveEmptyEntries))
							{
								string[] splitStr = subPhoto.Split(',');
								string photoLocation = "/tsfimages/" + inMonth + "/" + inDate + "/" + splitStr[0];
								string photoMd5 = splitStr[1];
								if (!UploadImage(photoLocation, photoMd5))
								{
									allGood = false;
								}
							}
							good = allGood;
						}

						if (good)
						{
							lock (LockObj)
							{
								row["IsImgUploaded"] = true;
								SaveDataSet();
								if (SyncPhotoEvent != null)
								{
									SyncPhotoEvent(null, new SyncEventArgs(--count));
								}
							}
						}
					}
				}
				catch (Exception e)
				{
				}
			}
			SyncPhotosTimer.Change(5 * 1000, Timeout.Infinite);
		}

		/// <summary>
		/// Reads the photo from Cache by its MD5 and stores it under name. When the cache has no
		/// copy, the result is true, so the row can still be marked uploaded.
		/// </summary>
		private static bool UploadImage(string name, string md5)
		{
			bool good = false;

			string b64 = Cache.GetFile(md5);

			if (b64 != null)
			{
				byte[] buf = Convert.FromBase64String(b64);
				ObjectStorage os = new ObjectStorage();
				good = os.PutObject(name, buf);

			}
			else
			{
				good = true;
			}

			return good;
		}

		public static Dictionary<Int32, String> _RecordsChangList = null;

		/// <summary>
		/// Loaded lazily from the "RecordsChangList" preference; the setter persists a zipped copy
		/// in the background.
		/// </summary>
		private static Dictionary<Int32, String> RecordsChangList
		{
			get
			{
				if (_RecordsChangList == null)
				{
					string str = App.UserPreferences.GetString("RecordsChangList");
					if (str != "")
					{
						_RecordsChangList = XMLClass.UnZipDictionary(str);
					}
					else
					{
						_RecordsChangList = new Dictionary<Int32, String>();
					}
				}
				return _RecordsChangList;
			}
			set
			{
				_RecordsChangList = value;

				var b64 = XMLClass.ZipDictionary(_RecordsChangList);

				Task task = Task.Run(() =>
				{
					App.UserPreferences.SetString("RecordsChangList", b64);
				});
			}
		}

		static DataSet _RecordsDataSet = null;

		public static DataSet RecordsDataSet
		{
			get
			{
				if (_RecordsDataSet == null)
				{
					string str = App.UserPreferences.GetString("Records");
					if (!string.IsNullOrEmpty(str))
					{
						_RecordsDataSet = XMLClass.UnZipDataSet(Convert.FromBase64String(str));
						DataTable table = _RecordsDataSet.Tables["Records"];
						// Stored tables that lack these columns get them added, null in existing
						// rows; SyncRecords sends such nulls as Guid.Empty and 0.
						if (!table.Columns.Contains("DriverId"))
						{
							table.Columns.Add("DriverId", typeof(Guid));
						}
						if (!table.Columns.Contains("CurrentQty"))
						{
							table.Columns.Add("CurrentQty", typeof(decimal));
						}
					}
					else
					{
						// Column order matters because AddRecord passes its values by position in
						// this order.
						_RecordsDataSet = new DataSet();

						DataTable table = _RecordsDataSet.Tables.Add("Records");
						table.Columns.Add("PassingId", typeof(Guid));
						table.Columns.Add("SchemeId", typeof(Int32));
						table.Columns.Add("StationId", typeof(Int32));
						table.Columns.Add("CompanyId", typeof(String));
						table.Columns.Add("EmployeeNo", typeof(String));
						table.Columns.Add("CarId", typeof(String));
						table.Columns.Add("InDate", typeof(DateTime));
						table.Columns.Add("OutDate", typeof(DateTime));
						table.Columns.Add("PhotoName", typeof(String));
						table.Columns.Add("Md5", typeof(String));
						table.Columns.Add("Memo", typeof(String));
						table.Columns.Add("IsAllRight", typeof(Boolean));
						table.Columns.Add("IsRecUploaded", typeof(Boolean));
						table.Columns.Add("IsImgUploaded", typeof(Boolean));
						table.Columns.Add("DriverId", typeof(Guid));
						table.Columns.Add("CurrentQty", typeof(Decimal));
					}
				}
				return _RecordsDataSet;
			}

			set
			{
				_RecordsDataSet = value;

				var buf = XMLClass.ZipDataSet(_RecordsDataSet);
				string b64 = Convert.ToBase64String(buf);

				Task task = Task.Run(() =>
				{
					App.UserPreferences.SetString("Records", b64);
				});
			}
		}

		/// <summary>
		/// Stays at MinValue until assigned; until then CheckIncompleteRecords does nothing.
		/// </summary>
		public static DateTime CredibleTime = DateTime.MinValue;

		/// <summary>
		/// The photo is cached under its MD5, and the row records a fresh GUID as PhotoName.
		/// SchemeId is fixed at 6, InDate and OutDate both take regTime, car and driver come from
		/// Global, and CurrentQty stays null.
		/// </summary>
		public static void AddRecord(Guid passingId, int stationId, DateTime regTime, byte[] imgBytes, string memo, bool isAllRight)
		{
			lock (LockObj)
			{
				string photoName = "";
				string md5 = "";

				if (imgBytes != null && imgBytes.Length > 0)
				{
					photoName = Guid.NewGuid().ToString();
					md5 = Global.GetMd5(imgBytes);

					string b64 = Convert.ToBase64String(imgBytes);
					Cache.AddFile(md5, b64);
				}
				RecordsDataSet.Tables["Records"].Rows.Add(passingId, 6, stationId, Global.CompanyId, Global.EmployeeNo, Global.CarId, regTime, regTime, photoName, md5, memo, isAllRight, false, false, Global.DriverId);
				SaveDataSet();

				if (CountChangedEvent != null)
				{
					CountChangedEvent(null, new SyncEventArgs(CountOfToday));
				}
			}
		}

		/// <summary>
		/// Same as above but stores the given carId.
		/// </summary>
		public static void AddRecord(Guid passingId, int stationId, DateTime regTime, byte[] imgBytes, string memo, bool isAllRight, Guid carId)
		{
			lock (LockObj)
			{
				string photoName = "";
				string md5 = "";

				if (imgBytes != null && imgBytes.Length > 0)
				{
					photoName = Guid.NewGuid().ToString();
					md5 = Global.GetMd5(imgBytes);

					string b64 = Convert.ToBase64String(imgBytes);
					Cache.AddFile(md5, b64);
				}
				RecordsDataSet.Tables["Records"].Rows.Add(passingId, 6, stationId, Global.CompanyId, Global.EmployeeNo, carId, regTime, regTime, photoName, md5, memo, isAllRight, false, false, Global.DriverId);
				SaveDataSet();

				if (CountChangedEvent != null)
				{
					CountChangedEvent(null, new SyncEventArgs(CountOfToday));
				}
			}
		}

		/// <summary>
		/// Also stores the given driver and quantity.
		/// </summary>
		public static void AddRecord(Guid passingId, int stationId, DateTime regTime, byte[] imgBytes, string memo, bool isAllRight, Guid carId, Guid driverId, decimal curQty)
		{
			lock (LockObj)
			{
				string photoName = "";
				string md5 = "";

				if (imgBytes != null && imgBytes.Length > 0)
				{
					photoName = Guid.NewGuid().ToString();
					md5 = Global.GetMd5(imgBytes);

					string b64 = Convert.ToBase64String(imgBytes);
					Cache.AddFile(md5, b64);
				}
				RecordsDataSet.Tables["Records"].Rows.Add(passingId, 6, stationId, Global.CompanyId, Global.EmployeeNo, carId, regTime, regTime, photoName, md5, memo, isAllRight, false, false, driverId, curQty);
				SaveDataSet();

				if (CountChangedEvent != null)
				{
					CountChangedEvent(null, new SyncEventArgs(CountOfToday));
				}
			}
		}

		/// <summary>
		/// With a second photo, the single-photo fields are folded into the list form. PhotoName
		/// becomes "g1.jpg,md5;g2.jpg,md52" and Md5 is emptied, which is how SyncPhotos tells the
		/// two forms apart.
		/// </summary>
		public static void AddRecord(Guid passingId, int stationId, DateTime regTime, byte[] imgBytes, string memo, bool isAllRight, Guid carId, Guid driverId, decimal curQty, byte[] imgBytes2)
		{
			lock (LockObj)
			{
				string photoName = "";
				string md5 = "";

				if (imgBytes != null && imgBytes.Length > 0)
				{
					photoName = Guid.NewGuid().ToString();
					md5 = Global.GetMd5(imgBytes);

					string b64 = Convert.ToBase64String(imgBytes);
					Cache.AddFile(md5, b64);
				}

				if (imgBytes2 != null && imgBytes2.Length > 0)
				{
					string md5two = Global.GetMd5(imgBytes2);
					photoName = photoName + ".jpg," + md5 + ";" + Guid.NewGuid().ToString() + ".jpg," + md5two;
					md5 = "";
					string b64 = Convert.ToBase64String(imgBytes2);
					Cache.AddFile(md5two, b64);
				}
				RecordsDataSet.Tables["Records"].Rows.Add(passingId, 6, stationId, Global.CompanyId, Global.EmployeeNo, carId, regTime, regTime, photoName, md5, memo, isAllRight, false, false, driverId, curQty);

				SaveDataSet();

				if (CountChangedEvent != null)
				{
					CountChangedEvent(null, new SyncEventArgs(CountOfToday));
				}
			}
		}


		/// <summary>
		/// Replaces the photo of the row with this PassingId and appends memo after a comma, so "a"
		/// plus "b" gives "a,b".
		/// </summary>
		public static void UpdateImage(Guid passingId, byte[] imgBytes, string memo, bool isAllRight)
		{
			lock (LockObj)
			{
				string photoName = "";
				string md5 = "";

				if (imgBytes != null && imgBytes.Length > 0)
				{
					photoName = Guid.NewGuid().ToString();
					md5 = Global.GetMd5(imgBytes);

					string b64 = Convert.ToBase64String(imgBytes);
					Cache.AddFile(md5, b64);
				}

				var row = RecordsDataSet.Tables["Records"].Select("passingId='" + passingId.ToString() + "'").FirstOrDefault();
				row["PhotoName"] = photoName;
				row["Md5"] = md5;
				row["memo"] = row["memo"]?.ToString() + "," + memo;
				row["isAllRight"] = isAllRight;
				SaveDataSet();
			}
		}

		/// <summary>
		/// Sends the record as query parameters of a GET request and reads Result and Message from
		/// the JSON reply. A false Result or any exception raises the global error event and
		/// returns false, which leaves the row pending.
		/// </summary>
		private static bool UploadRecord(Guid passingId, int schemeId, int stationId, string carId, DateTime inDate, DateTime outDate, string photoName, string md5, string memo, string employeeNo, string companyId, Guid driverId, Decimal curQty)
		{
			string msg = "";
			bool result = false;
			try
			{
				var client = new HttpClient();
				// The memo is URL-encoded, and dates use the current culture's ToString format.
				string url = Global.WebAppAddress + "Trm/SavePassingStationRecord?userToken=" + Global.UserToken.ToString() + "&schemeID=" + schemeId.ToString()
					 + "&carID=" + carId + "&passingID=" + passingId.ToString() + "&stationID=" + stationId.ToString() + "&companyID=" + companyId + "&inDate=" + inDate.ToString()
					 + "&outDate=" + outDate.ToString() + "&photoName=" + photoName + "&MD5=" + md5 + "&memo=" + Uri.EscapeDataString(memo) + "&employeeNo=" + employeeNo + "&driverId=" + driverId.ToString() + "&curQty=" + curQty.ToString();

				var strRet = client.GetStringAsync(url).Result;
				if (strRet != null)
				{
					var jsonRet = JObject.Parse(strRet);
					msg = jsonRet["Message"].ToObject<string>();
					result = jsonRet["Result"].ToObject<bool>();
					if (!result)
					{
						Global.TrigerErrorEvent(msg);
					}
				}
			}
			catch (Exception e)
			{
				msg = e.Message;
				Global.TrigerErrorEvent(msg);
			}
			return result;
		}

		/// <summary>
		/// Every caller here holds LockObj. Serializing happens on the caller's thread, and only
		/// the preference write runs in the background, without being awaited.
		/// </summary>
		private static void SaveDataSet()
		{
			var buf = XMLClass.ZipDataSet(_RecordsDataSet);
			string b64 = Convert.ToBase64String(buf);

			Task task = Task.Run(() =>
			{
				App.UserPreferences.SetString("Records", b64);
			});
		}

		/// <summary>
		/// Marks an incomplete row complete once CredibleTime is more than 600 seconds past its
		/// InDate. For example, InDate 10:00 and CredibleTime 10:11 give 660 s, so the row becomes
		/// eligible for upload.
		/// </summary>
		private static void CheckIncompleteRecords()
		{
			if (CredibleTime == DateTime.MinValue)
			{
				return;
			}

			lock (LockObj)
			{
				var rows = RecordsDataSet.Tables["Records"].Select("IsAllRight='False'");
				foreach (var row in rows)
				{
					if (row["InDate"] != null && row["InDate"] != DBNull.Value)
					{
						var inDate = Convert.ToDateTime(row["InDate"]);
						var span = CredibleTime - inDate;
						if (span.TotalSeconds > 10 * 60)
						{
							row["IsAllRight"] = true;
						}
					}
				}

				SaveDataSet();
			}
		}

		/// <summary>
		/// Removes rows that are complete and fully uploaded and whose InDate is before today's
		/// midnight; today's rows stay, so the daily counts still include them.
		/// </summary>
		private static void DeleteFinishedRecords()
		{
			lock (LockObj)
			{
				var todayStr = DateTime.Now.Date.ToString("yyyy-MM-dd");
				var rows = RecordsDataSet.Tables["Records"].Select("IsAllRight='True' and IsRecUploaded='True' and IsImgUploaded='True' and InDate<'" + todayStr + "'");
				foreach (var row in rows)
				{
					RecordsDataSet.Tables["Records"].Rows.Remove(row);
				}

				SaveDataSet();
			}
		}

		/// <summary>
		/// Like CountOfToday but for a given car.
		/// </summary>
		public static int GetCountOfToday(Guid carId)
		{
			return (Int32)RecordsDataSet.Tables["Records"].Compute("Count([StationId])", "CarId='" + carId.ToString() + "' and InDate>='" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "'");
		}


		/// <summary>
		/// Signature of the three sync and count events; every raise here passes a null sender.
		/// </summary>
		public delegate void EventHandle(object sender, SyncEventArgs e);
	}
}
