// The update service of the backend stand-in: it serves the packages in a folder, named
// <program code>-<version>.apk, zipped as the apps expect and sent in parts, with the version
// taken from the name and every MD5 computed from the bytes.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace Server
{
    public partial class Store
    {
        /// <summary>The folder of update packages; none are served while it is null.</summary>
        public string UpdatesFolder;
        /// <summary>How many of the next parts go out with a wrong MD5, as a damaged transfer would.</summary>
        public int DamagedParts;
        /// <summary>Answer this MD5 for the packages instead of theirs, as a wrongly published package would.</summary>
        public string PublishedMd5;
    }

    public static class UpdateService
    {
        public const string Path = "/UpdataService_Web/web/";
        const int PartSize = 16 * 1024;

        static object Result(int value, string message) { return new { Value = value, Message = message, Data = "" }; }

        static string Md5(byte[] bytes, string separator)
        {
            return BitConverter.ToString(MD5.HashData(bytes)).Replace("-", separator);
        }

        /// <summary>The newest package of a program code: its file, version and the MD5 of its bytes.</summary>
        static (string file, int version) Newest(Store store, string programCode)
        {
            if (store.UpdatesFolder == null || !Directory.Exists(store.UpdatesFolder)) return (null, 0);
            return Directory.GetFiles(store.UpdatesFolder, programCode + "-*.apk")
                .Select(f => (file: f, version: int.TryParse(System.IO.Path.GetFileNameWithoutExtension(f).Substring(programCode.Length + 1), out int v) ? v : 0))
                .OrderByDescending(p => p.version).FirstOrDefault();
        }

        static (string file, int version) ByName(Store store, string fileName)
        {
            string file = store.UpdatesFolder == null ? null : System.IO.Path.Combine(store.UpdatesFolder, System.IO.Path.GetFileName(fileName ?? ""));
            return file != null && File.Exists(file) ? (file, 0) : (null, 0);
        }

        /// <summary>The package zipped, its first entry the package itself.</summary>
        static byte[] Zipped(string file)
        {
            using (var buffer = new MemoryStream())
            {
                using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create))
                using (var entry = zip.CreateEntry(System.IO.Path.GetFileName(file)).Open())
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    entry.Write(bytes, 0, bytes.Length);
                }
                return buffer.ToArray();
            }
        }

        public static Reply Handle(string name, Args a, Store store)
        {
            switch (name)
            {
                case "GetUpdataMustFileByIDDataSet":
                    {
                        var (file, version) = Newest(store, a["programcode"]);
                        if (file == null) return Reply.Json(new { Result = Result(0, ""), LastUpDataList = new object[0] });
                        return Reply.Json(new
                        {
                            Result = Result(0, ""),
                            LastUpDataList = new[] { new { FileNames = System.IO.Path.GetFileName(file), Verify = store.PublishedMd5 ?? Md5(File.ReadAllBytes(file), ""), Versions = version.ToString(), Path = "" } }
                        });
                    }
                case "GetNewFileData":
                    {
                        var (file, _) = ByName(store, a["FileNames"]);
                        if (file == null) return Reply.Json(new { Result = Result(1, "没有文件：" + a["FileNames"]), dtReturn = new { isHaveBigFile = false, DownloadId = "" } });
                        string verify = Md5(File.ReadAllBytes(file), "");
                        return Reply.Json(new
                        {
                            dtReturn = new { isHaveBigFile = true, DownloadId = System.IO.Path.GetFileName(file) },
                            Result = Result(0, ""),
                            UpdataNewFileContentList = new[] { new { FileID = "1", FileNames = System.IO.Path.GetFileName(file), Versions = "", UpLoadTime = File.GetLastWriteTime(file).ToString("yyyy-MM-dd HH:mm:ss"), Verify = verify, FileContent = "" } }
                        });
                    }
                case "GetFileBytes":
                    {
                        var (file, _) = ByName(store, a["downLoadId"]);
                        if (file == null) return Reply.Json(new { FileContent = "", Md5 = "" });
                        byte[] zip = Zipped(file);
                        int part = int.Parse(a["partialId"]);
                        byte[] bytes = zip.Skip(part * PartSize).Take(PartSize).ToArray();
                        string md5 = bytes.Length == 0 ? "" : Md5(bytes, "-");
                        if (bytes.Length > 0 && store.DamagedParts > 0)
                        {
                            store.DamagedParts--;
                            md5 = Md5(new byte[] { 0 }, "-");
                        }
                        return Reply.Json(new { FileContent = Convert.ToBase64String(bytes), Md5 = md5 });
                    }
            }
            return Reply.NotFound();
        }
    }
}
