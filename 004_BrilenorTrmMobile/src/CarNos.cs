/*
 * Keeps a local list of car numbers with their ids and payloads in a DataSet, loaded once from the
 * "CarNos" preference as zipped base64 or created empty. GetRemoteCarNos swaps in the server's
 * list and stores the same bytes back, so the getter can read them on a later start. Lookups run
 * DataTable filter expressions, and user text is escaped first so quotes and wildcard characters
 * match literally.
 */
using Android;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Brilenor.Trm.Mobile
{
	public class CarNos
	{
		static DataSet _CarNosDataSet;

		/// <summary>
		/// Built lazily on first read; a stored set that lacks PayLoad gets the column added so
		/// GetCarPayLoad can read it.
		/// </summary>
		public static DataSet CarNosDataSet
		{
			get
			{
				if (_CarNosDataSet == null)
				{
					string str = App.UserPreferences.GetString("CarNos");
					if (!string.IsNullOrEmpty(str))
					{
						_CarNosDataSet = XMLClass.UnZipDataSet(Convert.FromBase64String(str));
						DataTable table = _CarNosDataSet.Tables["CarNos"];
						if (!table.Columns.Contains("PayLoad"))
						{
							table.Columns.Add("PayLoad", typeof(decimal));
						}
					}
					else
					{
						_CarNosDataSet = new DataSet();

						DataTable table = _CarNosDataSet.Tables.Add("CarNos");
						table.Columns.Add("CarNo", typeof(String));
						table.Columns.Add("CarId", typeof(Guid));
						table.Columns.Add("PayLoad", typeof(decimal));

					}
				}
				return _CarNosDataSet;
			}

			// The zipped snapshot is taken here, so the background write saves the set as it was
			// when assigned.
			set
			{
				_CarNosDataSet = value;

				var buf = XMLClass.ZipDataSet(_CarNosDataSet);
				string b64 = Convert.ToBase64String(buf);

				Task task = Task.Run(() =>
				{
					App.UserPreferences.SetString("CarNos", b64);
				});
			}
		}

		/// <summary>
		/// Returns Guid.Empty when no row matches; when car numbers repeat, the first match wins.
		/// </summary>
		public static Guid GetCarId(string carNo)
		{
			var carId = Guid.Empty;
			var rows = CarNosDataSet.Tables["CarNos"].Select("CarNo='" + EscapeFilterValue(carNo) + "'");
			if (rows.Length > 0)
			{
				carId = (Guid)rows[0]["carId"];
			}

			return carId;
		}

		/// <summary>
		/// 获取与车辆关联的载重
		/// </summary>
		/// <param name="carNo"></param>
		/// <returns></returns>
		public static decimal GetCarPayLoad(string carNo)
		{
			decimal payLoad = 0;

			var rows = CarNosDataSet.Tables["CarNos"].Select("CarNo='" + EscapeFilterValue(carNo) + "'");
			if (rows.Length > 0)
			{
				// A missing row and a null PayLoad both give 0.
				payLoad = rows[0]["PayLoad"] == DBNull.Value ? 0M : Convert.ToDecimal(rows[0]["PayLoad"]);
			}

			return payLoad;
		}

		/// <summary>
		/// Blocks on the HTTP call. The reply is a zipped DataSet whose Return table holds Result
		/// and Msg. It replaces the cache only when Result is true, and any exception returns false
		/// with its message in msg.
		/// </summary>
		public static bool GetRemoteCarNos(out string msg, Guid userToken, string companyId)
		{
			bool result = false;
			msg = "";
			DataSet ds = null;
			byte[] buf = null;
			try
			{
				var client = new HttpClient();
				string url = Global.WebAppAddress + "Trm/GetCarNos?userToken=" + userToken.ToString() + "&companyId=" + companyId;
				buf = client.GetByteArrayAsync(url).Result;

				if (buf != null && buf.Length > 0)
				{
					ds = XMLClass.UnZipDataSet(buf);
					result = (bool)ds.Tables["Return"].Rows[0]["Result"];
					msg = ds.Tables["Return"].Rows[0]["Msg"].ToString();

					if (result)
					{
						_CarNosDataSet = ds;

						string b64 = Convert.ToBase64String(buf);

						Task task = Task.Run(() =>
						{
							App.UserPreferences.SetString("CarNos", b64);
						});
					}

				}
			}
			catch (Exception e)
			{
				msg = e.Message;
			}

			return result;
		}

		private static void SaveDataSet()
		{
			var buf = XMLClass.ZipDataSet(_CarNosDataSet);
			string b64 = Convert.ToBase64String(buf);

			Task task = Task.Run(() =>
			{
				App.UserPreferences.SetString("CarNos", b64);
			});
		}

		internal static List<string> GetMatchCarNos(string text)
		{
			List<string> ret = new List<string>();
			// Substring match, so "12" finds "AB123".
			var rows = CarNosDataSet.Tables["CarNos"].Select("CarNo like '%" + EscapeLikeValue(text) + "%'");
			foreach (var row in rows)
			{
				ret.Add(row["CarNo"].ToString());
			}

			return ret;
		}

		private static string EscapeFilterValue(string value)
		{
			// Null becomes empty, and each quote is doubled: O'B becomes O''B.
			return (value ?? "").Replace("'", "''");
		}

		private static string EscapeLikeValue(string value)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in value ?? "")
			{
				// Wildcard and bracket characters are wrapped in brackets so LIKE matches them
				// literally, e.g. A%1 becomes A[%]1.
				if (c == '*' || c == '%' || c == '[' || c == ']')
				{
					sb.Append('[').Append(c).Append(']');
				}
				else if (c == '\'')
				{
					sb.Append("''");
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

	}
}
