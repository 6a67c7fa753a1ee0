/*
 * Polls an update service every hour, and when it offers a version code above the installed one,
 * downloads the package in numbered parts. Each part's MD5 is checked before the part is appended
 * to a file in the public Downloads folder, and progress is saved to preferences so an interrupted
 * download resumes at the same part. A zero-length part marks the end: the parts are read as a zip
 * archive, its first entry is extracted with an .apk suffix and hashed, and a match leads to
 * installation. UpdateApp drives the flow, while AppUpdateFile holds the persisted version,
 * validity and part count and does the file work.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brilenor.Ems.Mobile.Droid;
using Xamarin.Forms;
using Application = Android.App.Application;
using Environment = Android.OS.Environment;
using ICSharpCode.SharpZipLib.Zip;

namespace Brilenor.Ems.Mobile
{
    public class UpdateApp
    {
        /// <summary>
        /// Set at the start of Check and cleared at its end, so a pass that finds a check still
        /// running skips straight to the next wait.
        /// </summary>
        static bool IsRunning;
        /// <summary>
        /// Never returns: each pass runs Check unless one is in progress, then waits 3,600,000 ms
        /// (one hour).
        /// </summary>
        public static async Task CheckForUpdate()
        {
            while (true)
            {
                if (!IsRunning)
                {
                    await Check();
                }
                await Task.Delay(3600000);
            }
        }

        static async Task Check()
        {
            IsRunning = true;
            try
            {
                // Saved progress is loaded first, so a download interrupted in an earlier run can
                // continue from its stored part count.
                AppUpdateFile UpdateFile = new AppUpdateFile();
                UpdateFile.LoadInfo();
                int currentVersion = Global.AppVersion.GetVersionCode();
                var client = new HttpClient();
                string _url = $"{Global.UpdateServiceBaseAddress}GetUpdataMustFileByIDDataSet?companyCode={Global.CompanyNo}&Terminal={Global.DeviceId.ToString()}&programcode=012";
                var result = await client.GetStringAsync(_url);
                LastUpDataSet LastUpDateSet = JsonConvert.DeserializeObject
                    <LastUpDataSet>(result);
                string return_value = LastUpDateSet.Result.Message;
                int return_int = LastUpDateSet.Result.Value;
                // An update counts as offered only when the result value is zero and at least one
                // entry is listed; only the first entry is used.
                if (return_int == 0 && LastUpDateSet.LastUpDataList.Count > 0)
                {
                    LastUpData data = LastUpDateSet.LastUpDataList[0];
                    int newVer = 0;
                    // An unparseable version string leaves newVer at 0, which is not greater than
                    // any positive installed version code, so nothing is downloaded.
                    Int32.TryParse(data.Versions, out newVer);
                    if (newVer > currentVersion)
                    {
                        // A version newer than the partly downloaded one discards old progress by
                        // recreating the part file and resetting the counters; an equal version
                        // keeps the stored count, e.g. a saved count of 7 resumes at partialId 7.
                        if (newVer > UpdateFile.VersionCode)
                        {
                            await UpdateFile.CreateFolder();
                            UpdateFile.VersionCode = newVer;
                            UpdateFile.IsValid = false;
                            UpdateFile.CountOfParts = 0;
                        }
                            
                        
                        client = new HttpClient();
                        _url = $"{Global.UpdateServiceBaseAddress}GetNewFileData?FileNames={data.FileNames}&Verify={data.Verify}";
                        result = await client.GetStringAsync(_url);
                        UpdataNewFileContentSet updataNewFileContentSet = JsonConvert.DeserializeObject
                        <UpdataNewFileContentSet>(result);
                        return_int = updataNewFileContentSet.Result.Value;
                        // Parts are fetched only when the service flags the file as big
                        // (isHaveBigFile) and lists at least one file content.
                        if (return_int == 0 && updataNewFileContentSet.dtReturn.isHaveBigFile &&
                            updataNewFileContentSet.UpdataNewFileContentList.Count > 0)
                        {
                            UpdataNewFileContent fileContent =
                                updataNewFileContentSet.UpdataNewFileContentList[0];
                            // Loops until the assembled file validates; a failed validation breaks
                            // out and leaves the retry to a later pass, while an exception waits
                            // ten seconds and requests the same part again.
                            while (!UpdateFile.IsValid)
                            {
                                try
                                {
                                    client = new HttpClient();
                                    // partialId is the stored part count, so each accepted part
                                    // moves the next request to the following index.
                                    string _url2 =
                                        $"{Global.UpdateServiceBaseAddress}GetFileBytes?verify={fileContent.Verify}&downLoadId={updataNewFileContentSet.dtReturn.DownloadId}&partialId={UpdateFile.CountOfParts.ToString()}";
                                    result = await client.GetStringAsync(_url2);
                                    DownloadFileResult fileResult = JsonConvert.DeserializeObject
                                    <DownloadFileResult>(result);
                                    MD5CryptoServiceProvider MD5CSP = new MD5CryptoServiceProvider();
                                    byte[] fileBytes = Convert.FromBase64String(fileResult.FileContent);
                                    string bytesMd5 = "";
                                    // A non-empty part is appended and counted only when
                                    // BitConverter's text form of its MD5 equals the Md5 value
                                    // returned with it; otherwise the count stays and the same
                                    // part is requested after the pause.
                                    if (fileBytes.Length != 0)
                                    {
                                        bytesMd5 = BitConverter.ToString(MD5CSP.ComputeHash(fileBytes));
                                        if (bytesMd5 == fileResult.Md5)
                                        {
                                            await UpdateFile.AppendFilePart(fileBytes);
                                            UpdateFile.CountOfParts++;
                                        }
                                    }
                                    else
                                    {
                                        // An empty part means no parts remain, so the collected
                                        // file is unpacked and checked against the expected value
                                        // from the update list.
                                        UpdateFile.IsValid = await UpdateFile.ValidateAndBuild(data.Verify);
                                        if (UpdateFile.IsValid == false)
                                        {
                                            // ValidateAndBuild has already reset the state on
                                            // failure; saving it makes the next run start again
                                            // from part 0.
                                            UpdateFile.SaveInfo();
                                            break;
                                        }

                                    }

                                    // Progress is saved after every part so a restart resumes
                                    // where the download stopped.
                                    UpdateFile.SaveInfo();
                                    await Task.Delay(1000);
                                }
                                catch (Exception ex)
                                {
                                    await Task.Delay(10000);

                                }
                            }
                        }
                    }
                }

                // Also reached when nothing was downloaded this pass, so an earlier validated
                // package still newer than the installed app is sent to installation again.
                if (UpdateFile.IsValid && UpdateFile.VersionCode > currentVersion)
                {
                    // Same path ValidateAndBuild writes: the package name inside public Downloads,
                    // with the .apk suffix added below.
                    Java.IO.File apkFile = new Java.IO.File(Environment.GetExternalStoragePublicDirectory(
                        Environment.DirectoryDownloads), Android.App.Application.Context.ApplicationContext.PackageName);
                    DroidUpdate.InstallApk(apkFile.AbsolutePath + ".apk");
                }

            }
            catch (Exception e)
            {
            }

            // Reached even after a failure because every exception is caught above, which lets the
            // next hourly pass run.
            IsRunning = false;
        }
    }

    /// <summary>
    /// Persisted download state together with the operations on the part file, whose path is the
    /// app's package name inside the public Downloads folder.
    /// </summary>
    public class AppUpdateFile
    {
        public int VersionCode;
        public bool IsValid;
        public int CountOfParts;

        /// <summary>
        /// Stores the state as IsValid, CountOfParts and VersionCode joined by commas, e.g.
        /// False,7,42, under the DownloadInfo preference.
        /// </summary>
        public void SaveInfo()
        {
            String toSave = IsValid.ToString() + "," + CountOfParts.ToString() + "," + VersionCode.ToString();
            App.UserPreferences.SetString("DownloadInfo", toSave);
        }

        public void LoadInfo()
        {
            // A missing preference becomes an empty string, which splits into a single value, so
            // the fields keep their defaults; any text not made of exactly three parts is ignored
            // the same way.
            string somedata = App.UserPreferences.GetString("DownloadInfo") ?? "";
            string[] values = somedata.Split(',');
            if (values.Length == 3)
            {
                IsValid = bool.Parse(values[0]);
                CountOfParts = Int32.Parse(values[1]);
                VersionCode = Int32.Parse(values[2]);
            }
        }

        /// <summary>
        /// Deletes any existing part file and creates an empty one at the same path, so appended
        /// parts start from zero bytes.
        /// </summary>
        public async Task CreateFolder()
        {
            try
            {
                Java.IO.File externalDir =
                    Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads);
                externalDir = new Java.IO.File(externalDir, Application.Context.ApplicationContext.PackageName);
                if (externalDir.Exists())
                {
                    externalDir.Delete();
                }
                externalDir.CreateNewFile();
            }
            catch (Exception ex)
            {
            }
        }

        public async Task AppendFilePart(byte[] bytes)
        {
            try
            {
                Java.IO.File externalDir =
                    Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads);
                externalDir = new Java.IO.File(externalDir, Application.Context.ApplicationContext.PackageName);
                using (var stream = File.OpenWrite(externalDir.AbsolutePath))
                {
                    // OpenWrite starts at position 0, so seeking to the end keeps earlier parts
                    // from being overwritten.
                    stream.Seek(stream.Length, SeekOrigin.Begin);
                    await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Reads the part file as a zip archive, extracts its first entry next to it with an .apk
        /// suffix, and compares the uppercase hyphen-free hex MD5 of that output with md5string
        /// uppercased. A match deletes the part file and returns true; a mismatch or error
        /// recreates the part file and resets the version, validity and part count.
        /// </summary>
        public async Task<bool> ValidateAndBuild(string md5string)
        {
            bool result = false;
            try
            {
                Java.IO.File externalDir =
                    Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads);
                externalDir = new Java.IO.File(externalDir, Application.Context.ApplicationContext.PackageName);
                
                try
                {
                    using(FileStream fsz = File.OpenRead(externalDir.AbsolutePath)){
                        using (FileStream fs = File.Open(externalDir.AbsolutePath + ".apk", FileMode.Create, FileAccess.ReadWrite))
                        {
                            byte[] buffer = new byte[4096];
                            using (var zipFile = new ZipFile(fsz))
                            {
                                ZipEntry zipEntry = zipFile[0];
                                Stream zippedStream = zipFile.GetInputStream(zipEntry);
                                int bytesRead;
                                while ((bytesRead = zippedStream.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    fs.Write(buffer, 0, bytesRead);
                                }

                                fs.Flush();
                                // Rewinds after writing so the hash covers the extracted file from
                                // its first byte.
                                fs.Seek(0, SeekOrigin.Begin);
                                MD5CryptoServiceProvider MD5CSPfs = new MD5CryptoServiceProvider();
                                string filebytesMd5 = BitConverter.ToString(MD5CSPfs.ComputeHash(fs)).Replace("-", "");
                                if (filebytesMd5 == md5string.ToUpper())
                                {
                                    result = true;
                                }
                                fs.Close();
                                
                            }                            
                        }
                        fsz.Close();
                        // Only the zipped parts are deleted after a successful check; the .apk
                        // stays for installation.
                        if (result) externalDir.Delete();
                    }
                }
                catch (Exception ie)
                {
                    //error in build apk from parts-->delete and try again
                }

                if (!result)
                {
                    await CreateFolder();                    
                    // Resetting VersionCode to 0 makes any offered version newer than the stored
                    // one, so the next check recreates the part file and starts again at part 0.
                    VersionCode = 0;
                    IsValid = false;
                    CountOfParts = 0;
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }
    }

    #region FilePart

    public class FilePart
    {
        public bool IsValid;
        public string FileName;
        public FilePart()
        {
            
        }
    }
    #endregion
}
