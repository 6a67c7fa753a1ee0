/*
 * Plain data classes carry work, quality-check, admin, login, update and table results between the
 * app and its services, and many of them hold a Result with an int code, a message and an optional
 * data string. Three item classes (Procedure, AdminProcedure and QCProcedure) raise
 * PropertyChanged, so a bound list redraws when an item's image or defect count changes. In
 * Procedure and AdminProcedure, setting Selected swaps ImageSrc between a checked and an unchecked
 * picture, and that swap is what raises the event. MobileDataTable and MobileDataSet keep their
 * rows and tables in lists and start with a Result of (0, ""). DroidUpdate reads the app's
 * signing-certificate fingerprint and hands an APK file to the Android package installer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Brilenor.Ems.Mobile
{
	/// <summary>
	/// One bundle's work details, with every field a string, BundleQty included; Procedures starts
	/// as an empty list, so callers can add to it without a null check.
	/// </summary>
	public class WorkRecord
	{
		public string EmpName { get; set; }
		public string WorkPos { get; set; }
		public string ManOrder { get; set; }
		public string StyleNo { get; set; }
		public string SeriesNo { get; set; }
		public string BundleColor { get; set; }
		public string BundleSize { get; set; }
		public string BundleNo { get; set; }
		public string BundleQty { get; set; }
		public string ImageName { get; set; }
		public string ProcessFileName { get; set; }
		public Result Result { get; set; }
		public List<Procedure> Procedures { get; set; } = new List<Procedure>();
	}

	/// <summary>
	/// A checkable procedure item whose Selected flag decides which image a bound view shows.
	/// </summary>
	public class Procedure : INotifyPropertyChanged
	{
		private string _ImageSrc;
		private bool _Selected;

		public string ProcedureNo { get; set; }
		public string ProcedureName { get; set; }
		/// <summary>
		/// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
		/// </summary>
		public string ImageSrc
		{
			get { return _ImageSrc; }
			set
			{
				_ImageSrc = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Selected raises no event of its own, so listeners see the change only as an ImageSrc
		/// change.
		/// </summary>
		public bool Selected
		{
			get { return _Selected; }
			set
			{
				_Selected = value;
				// For example, true gives "Image_Checked.png" and false gives
				// "Image_Unchecked.png".
				ImageSrc = value ? "Image_Checked.png" : "Image_Unchecked.png";
			}
		}

		public Procedure(string no, string name, bool selected)
		{
			ProcedureNo = no;
			ProcedureName = name;
			// This assigns through the property, so ImageSrc is already set when construction
			// ends; no handler can be attached yet, so nobody is notified of that first value.
			Selected = selected;
		}
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills propertyName with the caller's name, so a call from the ImageSrc
		/// setter reports "ImageSrc".
		/// </summary>
		void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// A service outcome. The parameterless constructor leaves Value at 0 and Message and Data
	/// null.
	/// </summary>
	public class Result
	{
		public int Value { get; set; }
		public string Message { get; set; }
		public string Data { get; set; }

		public Result()
		{
		}

		public Result(int val, string message)
		{
			Value = val;
			Message = message;
		}
		
		public Result(int val, string message, string data)
		{
			Value = val;
			Message = message;
			Data = data;
		}
	}

    public class LastUpData
    {
		public string FileNames { get; set; }
		public string Verify { get; set; }
		public string Versions { get; set; }
		public string Path { get; set; }
	}

	/// <summary>
	/// Pairs the outcome of a file-list query with its entries; the list starts empty, not null.
	/// </summary>
	public class LastUpDataSet
	{
		public Result Result { get; set; }
		public List<LastUpData> LastUpDataList { get; set; } = new List<LastUpData>();
	}

	public class UpdataNewFileContent
	{
		public string FileID { get; set; }
		public string FileNames { get; set; }
		public string Versions { get; set; }
		public string UpLoadTime { get; set; }
		public string Verify { get; set; }
		public string FileContent { get; set; }
	}

	/// <summary>
	/// Carries a dtReturn next to the file-content list; the dtReturn is not created here and stays
	/// null until set.
	/// </summary>
	public class UpdataNewFileContentSet
	{
		public dtReturn dtReturn { get; set; }
		public Result Result { get; set; }
		public List<UpdataNewFileContent> UpdataNewFileContentList { get; set; } = new List<UpdataNewFileContent>();
	}

    public class LoginResult
    {
		public Result Result { get; set; }
		public string BleNo { get; set; }
		public string CompanyNo { get; set; }
		public string EmployeeNo { get; set; }
		public string CardNo { get; set; }
		public string EmpType { get; set; }
    }

	/// <summary>
	/// A flag and a DownloadId string, carried by UpdataNewFileContentSet.
	/// </summary>
	public class dtReturn
	{
		public bool isHaveBigFile { get; set; }
		public string DownloadId { get; set; }
	}

	public class DownloadFileResult
    {
		public string FileContent { get; set; }
		public string Md5 { get; set; }
    }

	public class BundleProcedure
	{
		public string ProcedureNo { get; set; }
		public string ProcedureName { get; set; }
		public string EmpName { get; set; }

		public BundleProcedure(string procedureNo, string procedureName, string empName)
		{
			ProcedureNo = procedureNo;
			ProcedureName = procedureName;
			EmpName = empName;
		}
	}

	/// <summary>
	/// BundleProcedureList has no initializer, so it is null until assigned; the same holds for
	/// EmployeeWorkRecordSet's list.
	/// </summary>
	public class BundleProcedureSet
	{
		public List<BundleProcedure> BundleProcedureList { get; set; }
		public Result Result { get; set; }
	}

	/// <summary>
	/// Unlike the string-only records, Seq and Count are ints and Money is a decimal.
	/// </summary>
	public class EmployeeWorkRecord
	{
		public int Seq { get; set; }
		public string StatKey { get; set; }
		public string QueryString { get; set; }
		public int Count { get; set; }
		public decimal Money { get; set; }
	}

	public class EmployeeWorkRecordSet
	{
		public List<EmployeeWorkRecord> WorkRecordStatList { get; set; }
		public Result Result { get; set; }
	}

	/// <summary>
	/// A procedure row in a quality check; only DefectsQty notifies listeners, and the other
	/// properties change silently.
	/// </summary>
	public class QCProcedure : System.ComponentModel.INotifyPropertyChanged
	{
		private int _DefectsQty;
		public string ProcedureNo { get; set; }
		public string ProcedureName { get; set; }
		public int DefectsQty
		{
			get { return _DefectsQty; }
			set
			{
				_DefectsQty = value;
				OnPropertyChanged();
			}
		}
		public string Field1 { get; set; }
		public string Field2 { get; set; }
		public string Field3 { get; set; }
		public string Field4 { get; set; }
		public string Field5 { get; set; }
		public string Field6 { get; set; }

		public QCProcedure(string no, string name, int defectsQty)
		{
			ProcedureNo = no;
			ProcedureName = name;
			// Set through the property, so the setter's notification path also runs at
			// construction.
			DefectsQty = defectsQty;
		}
		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Holds its quantities (BundleQty, QCQty, RejectsQty) as ints, where WorkRecord keeps
	/// BundleQty as a string.
	/// </summary>
	public class QCWorkRecord
	{
        public string EmpName { get; set; }
        public string WorkPos { get; set; }
        public string ManOrder { get; set; }
        public string StyleNo { get; set; }
        public string SeriesNo { get; set; }
        public string BundleColor { get; set; }
        public string BundleSize { get; set; }
        public string BundleNo { get; set; }
		public bool isExistsHistory { get; set; }
		public int BundleQty { get; set; }
		public int QCQty { get; set; }
        public int RejectsQty { get; set; }
		public Result Result { get; set; }
        public List<QCProcedure> Procedures { get; set; } = new List<QCProcedure>();
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        public string Field4 { get; set; }
        public string Field5 { get; set; }
        public string Field6 { get; set; }
    }

	public class AdminWorkRecord
	{
        public string ManOrder { get; set; }
        public string StyleNo { get; set; }
        public string SeriesNo { get; set; }
        public string BundleColor { get; set; }
        public string BundleSize { get; set; }
        public string BundleNo { get; set; }
        public string BundleQty { get; set; }
        public Result Result { get; set; }
        public List<AdminProcedure> Procedures { get; set; } = new List<AdminProcedure>();
	}

	/// <summary>
	/// Same Selected/ImageSrc pairing as Procedure, plus the employee and a quantity string; the
	/// constructor does not set WorkPos, so it stays null until assigned.
	/// </summary>
	public class AdminProcedure : INotifyPropertyChanged
	{
        private string _ImageSrc;
        private bool _Selected;

        public string EmpNo { get; set; }
        public string EmpName { get; set; }
        public string WorkPos { get; set; }
        public string ProcedureNo { get; set; }
        public string ProcedureName { get; set; }
        public string Qty { get; set; }
        public string ImageSrc
        {
            get { return _ImageSrc; }
            set
            {
                _ImageSrc = value;
                OnPropertyChanged();
            }
        }
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                _Selected = value;
                ImageSrc = value ? "Image_Checked.png" : "Image_Unchecked.png";
            }
        }

        public AdminProcedure(string no, string name, bool selected, string empNo, string empName, string qty)
        {
            ProcedureNo = no;
            ProcedureName = name;
            Selected = selected;
            Qty = qty;
            EmpName = empName;
            EmpNo = empNo;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

	public class CommonLoginResult
    {
		public Result Result { get; set; }
		public string BleNo { get; set; }
		public string CompanyNo { get; set; }
		public string EmpNo { get; set; }
		public string CardNo { get; set; }
		public string EmpType { get; set; }
		public string EmpName { get; set; }
		public string Workgroup { get; set; }

    }

	public class CommonResult
    {
		public Result Result { get; set; }
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        public string Field4 { get; set; }
        public string Field5 { get; set; }
        public string Field6 { get; set; }
    }

	/// <summary>
	/// One display column: header text, an int width and an int alignment code.
	/// </summary>
	public class TableColumn
    {
		public string Text { get; set; }
		public int Width { get; set; }
		public int HAlign { get; set; }

		public TableColumn(string text, int width, int hAlign)
        {
			Text = text;
			Width = width;
			HAlign = hAlign;
        }
    }

	/// <summary>
	/// Holds its cells as a jagged array, where MobileDataTable builds them as a list of rows.
	/// </summary>
	public class Table
    {
		public Result Result { get; set; }
		public List<TableColumn> Columns { get; set; }
		public string[][] Data { get; set; }
	}

	public class MobileDataTable
    {
		public Result Result { get; set; }
		public List<TableColumn> Columns { get; set; }
		public List<string[]> Rows { get; set; }
		/// <summary>
		/// Each read builds a new outer array that holds the same row arrays as Rows, so changing a
		/// cell in the result also changes Rows. Three rows give an array of length three; if Rows
		/// is set to null, reading Data throws.
		/// </summary>
		public string[][] Data
        {
			get
            {
				string[][] array = new string[Rows.Count][];
				for (int i = 0; i < Rows.Count; i++)
                {
					array[i] = Rows[i];
                }
				return array;
			}
        }

		/// <summary>
		/// These are public fields, not properties; by default Name is null and KeyIndex is 0.
		/// </summary>
		public string Name;
		public int KeyIndex;
		
		/// <summary>
		/// Starts empty with a success-style Result of (0, ""), so readers need no null checks on
		/// the collections.
		/// </summary>
		public MobileDataTable()
        {
			Columns = new List<TableColumn>();
			Rows = new List<string[]>();
			Result = new Result(0,"");
        }
    }

	// MobileDataSet is a compound data structure consistent with a DataSet class
	// or DataSet typed object
	public class MobileDataSet
    {
		public Result Result { get; set; }
		public List<MobileDataTable> Tables { get; set; }

		/// <summary>
		/// Starts with no tables and a Result of (0, ""), like MobileDataTable.
		/// </summary>
		public MobileDataSet()
        {
			Tables = new List<MobileDataTable>();
			Result = new Result(0, "");
		}
    }
}
namespace Brilenor.Ems.Mobile
{
	using Android.App;
	using Android.OS;
	using Android.Content;
	using Java.IO;
	using System;
	using System.Net.Http;
	using Android.Content.PM;
	using Java.Security;
    using AndroidX.Core.Content;

    /// <summary>
    /// Static Android helpers for the app's signature fingerprint and for installing an update
    /// package.
    /// </summary>
    public class DroidUpdate
	{
		/// <summary>
		/// Returns the uppercase hex MD5 of the app's first signing certificate, or "" if any step
		/// throws, for example when the package has no signatures.
		/// </summary>
		public static string GetAppMD5(Context context)
		{
			string str = "";
			try
			{
				// The Signatures flag is what fills info.Signatures; without it, the array is not
				// filled.
				PackageInfo info = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.Signatures);
				str = DoFingerprint(info.Signatures[0].ToByteArray(), "MD5");
			}
			catch (Exception)
			{

			}
			return str;
		}

		/// <summary>
		/// Hashes the bytes with the named algorithm and joins two hex digits per byte, so a
		/// 16-byte MD5 digest gives 32 characters.
		/// </summary>
		private static string DoFingerprint(byte[] certificateBytes, string algorithm)
		{
			var messageDigest = MessageDigest.GetInstance(algorithm);
			messageDigest.Update(certificateBytes);
			byte[] digest = messageDigest.Digest();
			string reValue = "";
			for (int i = 0; i < digest.Length; i++)
			{
				// The mask keeps each value in 0 to 255 before it is formatted.
				int value = digest[i] & 0xFF;
				// "X2" pads to two uppercase digits, so 10 becomes "0A" and every byte adds
				// exactly two characters.
				var hex = value.ToString("X2");
				reValue += hex;
			}
			return reValue;
		}

		/// <summary>
		/// Builds an update-service query URI from Global.UpdateServiceBaseAddress and fixed query
		/// values; any exception in the block is caught and dropped.
		/// </summary>
		public static void CheckForUpdate()
		{
			try
			{
				HttpClient client = new HttpClient();
				var uri = Global.UpdateServiceBaseAddress + "GetUpdataMustFileByIDDataSet?companyCode=" + "1234" + "&Terminal=" + "00000000-0000-0000-0000-000000000000" + "&programcode=" + "001";
            }
			catch(Exception)
			{

			}
		}

		/// <summary>
		/// Opens the system installer for the APK at filePath, and does nothing if there is no
		/// application context.
		/// </summary>
		public static void InstallApk(string filePath)
		{
			var context = Android.App.Application.Context;
			if (context == null)
			{
				return;
			}

			File file = new File(filePath);
			string downPath = Android.OS.Environment.DirectoryDownloads.ToString();

			if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
			{
				Android.Net.Uri contentUri = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".fileProvider", file);
				Intent intentNew = new Intent(Android.Content.Intent.ActionView);
				intentNew.SetDataAndType(contentUri, "application/vnd.android.package-archive");
				var intent = new Intent(Intent.ActionInstallPackage);
				// NewTask is needed because this starts from an application context, not an
				// activity; the read grant lets the installer open the content URI.
				intentNew.SetFlags(ActivityFlags.NewTask);
				intentNew.AddFlags(ActivityFlags.GrantReadUriPermission);
				context.StartActivity(intentNew);
			}
			else
			{
				Intent intent = new Intent(Intent.ActionView);
				intent.SetDataAndType(Android.Net.Uri.Parse("file://" + file.Path), "application/vnd.android.package-archive");
				intent.SetFlags(ActivityFlags.NewTask);
				context.StartActivity(intent);
			}
		}

	}

}
