/*
 * Checks a remote update service every hour, downloads a newer app package in numbered parts, and
 * installs it. CheckForUpdate loops forever and calls Check, which compares the service's version
 * with the installed one, resumes or restarts a part-by-part download through AppUpdateFile, and
 * checks each part's MD5. AppUpdateFile keeps download progress in user preferences so a download
 * can resume after a restart. It appends the parts to one file, named after the package, in the
 * public Downloads folder. At the end it extracts the first zip entry into an .apk and checks that
 * file's MD5 before installation.
 */
using Android.OS;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Brilenor.Trm.Mobile
{
    public class UpdateApp
    {
        /// <summary>
        /// Stops a second Check from starting while one is still running; CheckForUpdate tests it
        /// before each call.
        /// </summary>
        static bool IsRunning = false;

        public static async Task CheckForUpdate()
        {
            while (true)
            {
                if (!IsRunning)
                {
                    await Check();
                }
                // Waits 3,600,000 ms, which is one hour, between checks; the first check runs
                // immediately.
                await Task.Delay(3600000);
            }
        }

        private static async Task Check()
        {
            IsRunning = true;
            try
            {
                AppUpdateFile UpdateFile = new AppUpdateFile();
                // Restores the progress saved by SaveInfo, so a download interrupted in an earlier
                // run resumes at part CountOfParts instead of starting over.
                UpdateFile.LoadInfo();
                int currentVersion = Global.AppVersion.GetVersionCode();

                var client = new System.Net.Http.HttpClient();
                var api = Global.UpdateServiceBaseAddress + "GetUpdataMustFileByIDDataSet?companyCode=" + Global.CompanyNo + "&Terminal=" + Global.DeviceId.ToString() + "&programcode=033";
                var response = await client.GetStringAsync(api);
                var result = JsonConvert.DeserializeObject<LastUpDataSet>(response);
                if (result.Result.Value == 0 && result.LastUpDataList.Count > 0)
                {
                    var lastUpData = result.LastUpDataList[0];
                    var s = lastUpData.Versions;
                    int newVersion = 0;
                    // A non-numeric Versions value parses as 0, which is never above a positive
                    // installed version, so no update follows.
                    int.TryParse(s, out newVersion);
                    if (newVersion > currentVersion)
                    {
                        // Only a version newer than the one already partly downloaded wipes the
                        // file and the counters. For the same version the saved part count is
                        // kept, so with a saved VersionCode of 120 and 3 parts, the download
                        // continues at part 3.
                        if (newVersion > UpdateFile.VersionCode)
                        {
                            await UpdateFile.CreateFolder();
                            UpdateFile.VersionCode = newVersion;
                            UpdateFile.IsValid = false;
                            UpdateFile.CountOfParts = 0;
                        }

                        client = new System.Net.Http.HttpClient();
                        api = Global.UpdateServiceBaseAddress + "GetNewFileData?FileNames=" + lastUpData.FileNames + "&Verify=" + lastUpData.Verify;
                        response = await client.GetStringAsync(api);
                        var fileContentSet = JsonConvert.DeserializeObject<UpdataNewFileContentSet>(response);
                        if (fileContentSet.Result.Value == 0 && fileContentSet.dtReturn.isHaveBigFile)
                        {
                            if (fileContentSet.UpdataNewFileContentList.Count > 0)
                            {
                                var fileContent = fileContentSet.UpdataNewFileContentList[0];

                                // Each pass requests part number CountOfParts. A part is appended
                                // and the counter advanced only when its MD5 matches, so a
                                // mismatched part is requested again on the next pass.
                                while (!UpdateFile.IsValid)
                                {
                                    try
                                    {
                                        client = new System.Net.Http.HttpClient();
                                        api = Global.UpdateServiceBaseAddress + "GetFileBytes?verify=" + fileContent.Verify + "&downLoadId=" + fileContentSet.dtReturn.DownloadId + "&partialId=" + UpdateFile.CountOfParts.ToString();
                                        response = await client.GetStringAsync(api);
                                        var fileResult = JsonConvert.DeserializeObject<DownloadFileResult>(response);
                                        var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                                        var fileBytes = Convert.FromBase64String(fileResult.FileContent);
                                        if (fileBytes.Length > 0)
                                        {
                                            // BitConverter.ToString gives uppercase hex pairs
                                            // joined by hyphens, so the service's Md5 value must
                                            // use that same form to match.
                                            if (BitConverter.ToString(md5.ComputeHash(fileBytes)) == fileResult.Md5)
                                            {
                                                await UpdateFile.AppendFilePart(fileBytes);
                                                UpdateFile.CountOfParts++;
                                            }
                                        }
                                        else
                                        {
                                            // An empty part marks the end of the file, so
                                            // ValidateAndBuild then extracts and checks the
                                            // package. On failure it resets the fields, and they
                                            // are saved before the loop is left.
                                            UpdateFile.IsValid = await UpdateFile.ValidateAndBuild(lastUpData.Verify);
                                            if (!UpdateFile.IsValid)
                                            {
                                                // Keeps the reset download, so the next check starts it again.
                                                UpdateFile.SaveInfo();
                                                break;
                                            }
                                        }
                                        // Progress is saved after every pass, so a restart loses
                                        // at most the part being fetched at that moment.
                                        UpdateFile.SaveInfo();
                                        await Task.Delay(1000);
                                    }
                                    catch (Exception)
                                    {
                                        // Any failure, such as a network or decoding error, waits
                                        // 10 seconds and retries the same part; the loop ends only
                                        // through validation.
                                        await Task.Delay(10000);
                                    }
                                }

                            }
                        }
                    }
                }
                // This also installs a package validated in an earlier run, because IsValid and
                // VersionCode come from saved preferences, as long as the service calls above did
                // not throw.
                if (UpdateFile.IsValid && UpdateFile.VersionCode > currentVersion)
                {
                    var p = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
                    p = new Java.IO.File(p, Android.App.Application.Context.ApplicationContext.PackageName);

                    // The .apk path is the downloaded file's path with '.apk' added, which is
                    // where ValidateAndBuild wrote its output.
                    DroidUpdate.InstallApk(p.AbsolutePath + ".apk");
                }
            }
            catch (Exception)
            {
            }
            // Also reached after the catch, so a failed check does not block later hourly checks.
            IsRunning = false;
        }
    }

    /// <summary>
    /// Holds the download progress for one update version; SaveInfo and LoadInfo keep these three
    /// fields as one comma-separated string.
    /// </summary>
    public class AppUpdateFile
    {
        public int VersionCode = 0;
        public bool IsValid = false;
        public int CountOfParts = 0;

        public void SaveInfo()
        {
            // The format is IsValid, CountOfParts, VersionCode, so 'False,3,120' means three
            // checked parts of version 120.
            var s = IsValid.ToString() + "," + CountOfParts.ToString() + "," + VersionCode.ToString();
            App.UserPreferences.SetString("DownloadInfo", s);
        }

        public void LoadInfo()
        {
            var s = App.UserPreferences.GetString("DownloadInfo") ?? "";
            var ss = s.Split(',');
            // A missing value, or one with a different number of fields, leaves the defaults in
            // place. A three-field value with a bad boolean or number throws from Parse, and
            // Check's outer catch absorbs that exception.
            if (ss.Length == 3)
            {
                IsValid = bool.Parse(ss[0]);
                CountOfParts = int.Parse(ss[1]);
                VersionCode = int.Parse(ss[2]);
            }
        }

        /// <summary>
        /// Deletes the download file in the public Downloads folder and creates it again empty, so
        /// later parts are appended from byte zero. Errors are swallowed.
        /// </summary>
        public async Task CreateFolder()
        {
            try
            {
                var dd = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
                dd = new Java.IO.File(dd, Android.App.Application.Context.ApplicationContext.PackageName);
                dd.Delete();
                dd.CreateNewFile();
            }
            catch (Exception)
            {
            }


        }

        public async Task AppendFilePart(byte[] bytes)
        {
            try
            {
                var dd = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
                dd = new Java.IO.File(dd, Android.App.Application.Context.ApplicationContext.PackageName);
                // OpenWrite opens or creates the file without truncating it, and the seek to the
                // end makes each call append after the earlier parts.
                using (var stream = File.OpenWrite(dd.AbsolutePath))
                {
                    stream.Seek(stream.Length, SeekOrigin.Begin);
                    await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Treats the assembled download as a zip archive and writes its first entry to the same
        /// path with '.apk' added. It then compares the MD5 of that output, as uppercase hex
        /// without hyphens, with md5string ignoring case, and returns true on a match, leaving both
        /// files in place.
        /// </summary>
        public async Task<bool> ValidateAndBuild(string md5string)
        {
            try
            {
                var downloadsDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
                downloadsDir = new Java.IO.File(downloadsDir, Android.App.Application.Context.ApplicationContext.PackageName);

                try
                {
                    using (var input = File.OpenRead(downloadsDir.AbsolutePath))
                    {
                    using (var output = File.Open(downloadsDir.AbsolutePath + ".apk", FileMode.Create, FileAccess.Read | FileAccess.Write))
                    {
                        try
                        {
                            byte[] buffer = new byte[4 * 1024];
                            int bytesRead;
                            ZipFile zfFile = new ZipFile(input);
                            var zfEntry = zfFile[0];
                            var s = zfFile.GetInputStream(zfEntry);
                            while ((bytesRead = s.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                output.Write(buffer, 0, bytesRead);
                            }
                            output.Flush();
                            // Rewinds the output so that ComputeHash reads the whole extracted
                            // file from its start.
                            output.Seek(0, SeekOrigin.Begin);
                            if (BitConverter.ToString(new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(output)).Replace("-", "") == md5string.ToUpper())
                            {
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        output.Close();
                    }
                    input.Close();
                    }
                    // Reached only after a mismatch or a failed extraction, and removes the
                    // downloaded archive.
                    downloadsDir.Delete();
                }
                catch (Exception)
                {
                }

                // Resets the state so the caller's SaveInfo records a fresh start, and the next
                // check downloads again from part 0.
                if (VersionCode > 0)
                {
                    await CreateFolder();
                    VersionCode = 0;
                    IsValid = false;
                    CountOfParts = 0;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
    public class FilePart
    {
        public bool IsValid = false;
        public string FileName = "";
    }
}
