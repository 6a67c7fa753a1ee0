/*
 * Drives the TRM driver app through self-registration (自助登记) with scripted GPS fixes, photos and a
 * roadside camera. It then checks what reaches the backend: passing records in Store.Passings and
 * photo bytes in Store.Objects. DriverOnMainPage logs in driver 1001 of C01, and Then appends a
 * test's own commands to it. Records and photos are sent in the background, so tests wait several
 * seconds before reading the store. Camera tests run the phone inside a StationNetwork namespace
 * with a Server.Camera on the network host, and stop the camera in finally so that a failed
 * assertion still frees it.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Xunit;

namespace Brilenor.Tests
{
    public class PassingTests
    {
        /// <summary>A driver of C01 logs in on the settings page and opens 自助登记.</summary>
        internal static readonly string[] DriverOnMainPage = { "expect 请先登录", "answer 关闭", "type CompanyNoInput C01", "type EmployeeNoInput 1001",
            "type CardNoInput 123", "type CarNoInput 粤B12345", "tap 登录", "expect 条记录未上传", "tap 自助登记", "expect [MainPage]" };

        /// <summary>
        /// Appends the test's commands after the login steps, so each run starts on the main page.
        /// </summary>
        static string[] Then(params string[] commands) { return DriverOnMainPage.Concat(commands).ToArray(); }

        // Station 一号站: its assistant point, then its registration point 300 m on.
        const string Assistant = "gps 22.5404 114.0579 5";
        /// <summary>
        /// The two points differ only in latitude, 22.5404 and 22.5431. Tests append a further
        /// number to each fix, and a fix at the assistant point followed by one at the registration
        /// point is what the tests expect to register.
        /// </summary>
        const string Station = "gps 22.5431 114.0579 5";

        [Fact]
        public void PassingAStationByGpsRegistersAndTheRecordGoesOut()
        {
            using (var backend = new TestBackend())
            {
                // The first fix is far away and must not register. After the station fix
                // registers, a far fix at 700 is followed by 8 seconds for the upload to run, and
                // then the app exits.
                string run = TestPhone.Trm(backend).Run("trm", Then("gps 22.7 114.3 5", "wait 0.5", Assistant + " 10", Station + " 20",
                    "expect 登记成功，一号站", "gps 22.7 114.3 5 700", "wait 8", "tap 退出"));
                // The text after the far fix must show no success, so a passing only registers
                // once the station points are reached.
                Assert.DoesNotContain("登记成功", Screen.After(run, "gps 22.7 114.3 5"));
                Assert.Contains("今天共运送  1  车", Screen.After(run, "expect 登记成功，一号站"));
                var passing = backend.Store.Passings.Single();
                Assert.Equal(1, passing.StationId);
                // The memo marks this as a GPS registration, which distinguishes it from photo
                // registrations.
                Assert.Contains("GPS登记", passing.Memo);
                Assert.Contains("[MenuPage]", Screen.After(run, "tap 退出"));
            }
        }

        [Fact]
        public void APhonePhotoRegistersAndItsBytesReachObjectStorage()
        {
            using (var backend = new TestBackend())
            {
                // The phone photo is taken after the GPS registration. Waiting 8 seconds lets both
                // the record and its photo go out.
                TestPhone.Trm(backend).Run("trm", Then(Assistant + " 10", Station + " 20", "expect 登记成功，一号站", "tap 手机拍照",
                    "expect 手机补照片", "wait 8"));
                var passing = backend.Store.Passings.Single();
                var photo = backend.Store.Objects.Single();
                // The object key ends with the record's PhotoName plus ".jpg". This is how a
                // record is tied to its photo in storage.
                Assert.EndsWith(passing.PhotoName + ".jpg", photo.Key);
                // The MD5 the record carries must equal the MD5 of the stored bytes. Both sides
                // are lowercased, so only the hex digits are compared.
                Assert.Equal(passing.Md5.ToLowerInvariant(), Convert.ToHexString(MD5.HashData(photo.Value)).ToLowerInvariant());
            }
        }

        [Fact]
        public void UnsentRecordsGoOutAfterARestartAndAFailedSaveIsRetried()
        {
            using (var backend = new TestBackend())
            {
                // With this many failures, every save in the first run fails, so nothing reaches
                // Passings.
                backend.Store.FailingSaves = 1000;
                var phone = TestPhone.Trm(backend);
                phone.Run("trm", Then(Assistant + " 10", Station + " 20", "expect 登记成功，一号站", "tap 手机拍照", "expect 手机补照片", "wait 6"));
                Assert.Empty(backend.Store.Passings);
                // The next save fails once more, and the attempt after it succeeds.
                backend.Store.FailingSaves = 1;
                // The second Run is a restart of the same phone. Its start-up shows unsent
                // records, so they were kept on the device and are sent again.
                phone.Run("trm", "expect 条记录未上传", "wait 8");
                Assert.Single(backend.Store.Passings);
                // Calls also logs failed saves, so more than two shows that the app retried after
                // failing.
                Assert.True(backend.Store.Calls.Count(c => c == "SavePassingStationRecord") > 2);
            }
        }

        [Fact]
        public void APhotoWhoseETagDoesNotMatchStaysUnsent()
        {
            using (var backend = new TestBackend())
            {
                // The storage then answers the photo put with an ETag that does not match the
                // photo's MD5.
                backend.Store.WrongETag = "0123456789abcdef0123456789abcdef";
                string run = TestPhone.Trm(backend).Run("trm", Then(Assistant + " 10", Station + " 20", "expect 登记成功，一号站", "tap 手机拍照",
                    "expect 手机补照片", "expect 0条记录未上传", "wait 6"));
                // The record itself is sent, since 0 records remain unsent, but the photo stays
                // counted as not uploaded.
                Assert.Contains("1张图片未上传", Screen.After(run, "wait 6"));
                // The header put is tried again on a later pass, not given up after the first
                // mismatch.
                Assert.True(backend.Store.Calls.Count(c => c == "PutObjectHeader") >= 2);
            }
        }

        [Fact]
        public void ARecordWithoutPhotosDoesNotHoldBackTheNextPhoto()
        {
            using (var backend = new TestBackend())
            {
                // A GPS passing (no photo, confirmed ten minutes on), then a phone photo near the station later.
                TestPhone.Trm(backend).Run("trm", Then(Assistant + " 10", Station + " 20", "expect 登记成功，一号站", "gps 22.7 114.3 5 700",
                    "gps 22.5426 114.0579 5 710", "wait 0.5", "tap 手机拍照", "expect 手机拍照", "wait 12"));
                // Two records went out but only one photo was stored. The GPS record with no photo
                // did not block the photo that came after it.
                Assert.Equal(2, backend.Store.Passings.Count);
                Assert.Single(backend.Store.Objects);
            }
        }

        [Fact]
        public void TheRememberSelectionSwitchShowsTheSavedChoice()
        {
            using (var backend = new TestBackend())
            {
                // The saved preference alone, with no user action, must set the switch on.
                var phone = TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("IsRememberSelection", "True"));
                Assert.Contains("switch : on", Screen.After(phone.Run("trm", Then("wait 0.5")), "wait 0.5"));
            }
        }

        [Fact]
        public void WithoutStationPositionsAFixShowsNoError()
        {
            using (var backend = new TestBackend())
            {
                // Clearing every station's points makes the app warn at start-up that stations are
                // not calibrated.
                foreach (var s in backend.Store.Stations) s.StandardGpsStr = s.AssistantGpsStr = "";
                string run = TestPhone.Trm(backend).Run("trm", Then("expect 站点位置未标定", "answer 关闭", Station, "wait 1"));
                // After that warning is closed, a fix at the station opens no further dialog.
                Assert.DoesNotContain("dialog", Screen.After(run, "wait 1"));
            }
        }

        [Fact]
        public void ARecordKeptByAnOlderVersionWithoutADriverGoesOut()
        {
            using (var backend = new TestBackend())
            {
                // The records table as a version before DriverId and CurrentQty kept it, with one confirmed record not sent.
                var records = new System.Data.DataSet();
                // The columns match the older version's schema. This row's record is unsent
                // (IsRecUploaded false) while its image counts as sent (IsImgUploaded true), so
                // only the record should go out.
                var table = records.Tables.Add("Records");
                foreach (var (name, type) in new[] { ("PassingId", typeof(Guid)), ("SchemeId", typeof(int)), ("StationId", typeof(int)), ("CompanyId", typeof(string)),
                    ("EmployeeNo", typeof(string)), ("CarId", typeof(string)), ("InDate", typeof(DateTime)), ("OutDate", typeof(DateTime)), ("PhotoName", typeof(string)),
                    ("Md5", typeof(string)), ("Memo", typeof(string)), ("IsAllRight", typeof(bool)), ("IsRecUploaded", typeof(bool)), ("IsImgUploaded", typeof(bool)) })
                    table.Columns.Add(name, type);
                table.Rows.Add(Guid.NewGuid(), 6, 1, "C01", "1001", Guid.NewGuid().ToString(), DateTime.Now, DateTime.Now, "", "", "旧版记录", true, false, true);
                // The records are kept as DataSet XML with its schema, gzip-compressed and then
                // base64-encoded into the "Records" preference.
                var zipped = new System.IO.MemoryStream();
                // The using block closes the gzip stream before ToArray, so the compressed data is
                // complete. MemoryStream.ToArray still works after the stream is closed.
                using (var zip = new System.IO.Compression.GZipStream(zipped, System.IO.Compression.CompressionLevel.Optimal))
                    records.WriteXml(zip, System.Data.XmlWriteMode.WriteSchema);
                var phone = TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("Records", Convert.ToBase64String(zipped.ToArray())));
                // Take(8) runs the login up to the unsent-records message, and the wait then lets
                // one upload pass send the old record.
                phone.Run("trm", DriverOnMainPage.Take(8).Append("wait 7").ToArray());
                Assert.Equal("旧版记录", backend.Store.Passings.Single().Memo);
            }
        }

        /// <summary>A TRM phone in the station network's namespace, pointed at the backend and the camera on its other end.</summary>
        static TestPhone StationPhone(StationNetwork network, TestBackend backend)
        {
            // The phone gets no backend from TestPhone.Trm. Server, web app and camera all point
            // at the network host, and accepting the privacy policy keeps the policy prompt from
            // appearing at start-up.
            string host = StationNetwork.Host;
            var phone = new TestPhone().With("com.brilenor.trm.mobile", ("IsAcceptedPrivacyPolicy", "True"), ("ServerAddress", host),
                ("ServerPort", backend.Port.ToString()), ("WebAppAddress", "http://" + host + ":" + backend.Port + "/Trm/"), ("CameraIp", host));
            // The namespace puts the phone on the station network, where the host is reachable.
            phone.Namespace = network.Name;
            return phone;
        }

        [Fact]
        public void OnTheStationsNetworkTheRoadsideCameraRegistersAndTakesThePhoto()
        {
            // The phone joins the station's network; the backend and the camera stand-in listen on the other end.
            using (var network = new StationNetwork())
            using (var backend = new TestBackend(StationNetwork.Host))
            {
                var camera = new Server.Camera(IPAddress.Parse(StationNetwork.Host), "c0ffee00-0000-4000-8000-000000000001");
                try
                {
                    var phone = StationPhone(network, backend);
                    // Only the assistant point is fixed. The camera photo then completes the
                    // registration without a fix at the registration point.
                    string run = phone.Run("trm", Then(Assistant + " 200", "wait 1", "tap 获取摄像头照片", "expect 自动取照片完成登记", "wait 8"));
                    Assert.Contains("image CameraImage: picture", Screen.After(run, "expect 自动取照片完成登记"));
                    // The camera must have received a snap command, so the photo came from the
                    // camera and not from the phone.
                    Assert.Contains(camera.Commands, c => c.StartsWith("snap^"));
                    var passing = backend.Store.Passings.Single();
                    Assert.Equal(1, passing.StationId);
                    // The camera's photo stands in object storage with its bytes.
                    var photo = backend.Store.Objects.Single();
                    Assert.EndsWith(passing.PhotoName + ".jpg", photo.Key);
                    Assert.Equal(passing.Md5.ToLowerInvariant(), Convert.ToHexString(MD5.HashData(photo.Value)).ToLowerInvariant());
                }
                finally { camera.Stop(); }
            }
        }

        [Fact]
        public void TheRoadsideCameraRegistersAtAStationWithoutARegistrationPoint()
        {
            using (var network = new StationNetwork())
            using (var backend = new TestBackend(StationNetwork.Host))
            {
                // Station 1 now has only its assistant point, and the camera registration must
                // still name the station.
                backend.Store.Stations.Single(s => s.StationId == 1).StandardGpsStr = null;
                var camera = new Server.Camera(IPAddress.Parse(StationNetwork.Host), "c0ffee00-0000-4000-8000-000000000001");
                try
                {
                    var phone = StationPhone(network, backend);
                    string run = phone.Run("trm", Then(Assistant + " 200", "wait 1", "tap 获取摄像头照片", "expect 自动取照片完成登记", "wait 1"));
                    Assert.Contains("自动取照片完成登记，一号站", Screen.After(run, "wait 1"));
                    Assert.DoesNotContain("crashed", run);
                }
                finally { camera.Stop(); }
            }
        }

        [Fact]
        public void ACameraWhoseIdIsShortDoesNotCloseTheApp()
        {
            using (var network = new StationNetwork())
            using (var backend = new TestBackend(StationNetwork.Host))
            {
                // Unlike the other camera tests, this camera's id is only "cam-7".
                var camera = new Server.Camera(IPAddress.Parse(StationNetwork.Host), "cam-7");
                try
                {
                    var phone = StationPhone(network, backend);
                    string run = phone.Run("trm", Then("wait 3", "tap 获取摄像头照片", "wait 1"));
                    // After the camera tap, the app stays on the main page and nothing crashes.
                    Assert.Contains("[MainPage]", Screen.After(run, "wait 1"));
                    Assert.DoesNotContain("crashed", run);
                }
                finally { camera.Stop(); }
            }
        }
    }
}
