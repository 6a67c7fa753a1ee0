// The upload host's calls of the backend stand-in (emscomm.example: Home/UploadFile, Home/PutFileUrl,
// Home/GetFileUrl), for the web functions' photos: each file is named by its MD5 and sent by a known
// user token; a whole upload is kept among the files, a large one goes to object storage.
using System;
using System.Text.RegularExpressions;

namespace Server
{
    public static partial class WebApp
    {
        /// <summary>A photo posted whole: kept among the files (Home/GetObject serves it); its name is the answer.</summary>
        static string UploadFile(Args a, Store store)
        {
            if (store.ByToken(a["userId"]) == null) return "用户令牌无效。";
            if (!a["fileName"].Equals(ObjectStorage.Md5(a.Body), StringComparison.OrdinalIgnoreCase)) return "文件校验失败：" + a["fileName"];
            store.Files[a["fileName"]] = Convert.ToBase64String(a.Body);
            return a["fileName"];
        }

        /// <summary>A file's address in object storage, on the host the request was sent to, with the scheme it asks for.</summary>
        static string FileUrl(Args a, Store store)
        {
            return (a["proType"] == "https" ? "https" : "http") + "://" + a.Host + ":" + store.Storage.Port + "/jbk/" + a["fileName"];
        }

        /// <summary>Where a large file is to be put.</summary>
        static string PutFileUrl(Args a, Store store)
        {
            if (store.ByToken(a["userId"]) == null) return "用户令牌无效。";
            if (!Regex.IsMatch(a["fileName"], "^[0-9a-fA-F]{32}$")) return "文件名无效：" + a["fileName"];
            return FileUrl(a, store);
        }

        /// <summary>Where a file that was put can be read.</summary>
        static string GetFileUrl(Args a, Store store)
        {
            if (store.ByToken(a["userId"]) == null) return "用户令牌无效。";
            return store.Objects.ContainsKey("/jbk/" + a["fileName"]) ? FileUrl(a, store) : "没有文件：" + a["fileName"];
        }
    }
}
