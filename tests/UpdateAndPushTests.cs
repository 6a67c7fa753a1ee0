/*
 * Covers automatic updates and push registration for the ems and trm apps. Package writes one
 * random package into a fresh update folder and points the backend at it. UpdatingPhone and
 * TrmUpdatingPhone make phones whose update server is already saved, so the check runs as soon as
 * the app starts. Tests judge the download by the exact bytes of the installed file and by the
 * names that the backend records in Store.Calls. The push tests vary the brand and API level
 * through phone.Options.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Brilenor.Tests
{
    public class UpdateAndPushTests
    {
        /// <summary>An update folder holding one package of the program code (EMS's 012 unless given) at the given version.</summary>
        static byte[] Package(TestBackend backend, int version, string programCode = "012")
        {
            string folder = Path.Combine(Path.GetTempPath(), "brilenor-updates-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var bytes = new byte[40000];
            new Random(version).NextBytes(bytes);
            // The file name is the program code, a dash, then the version, for example "012-2.apk"
            // for Package(backend, 2).
            File.WriteAllBytes(Path.Combine(folder, programCode + "-" + version + ".apk"), bytes);
            backend.Store.UpdatesFolder = folder;
            return bytes;
        }

        static TestPhone UpdatingPhone(TestBackend backend)
        {
            // Logged in as 9001 with the update server already saved, so no settings taps are
            // needed before the update check.
            return TestPhone.Ems(backend).LoggedIn("9001").With("com.brilenor.ems.mobile", ("UpdateServerAddress", "127.0.0.1"), ("UpdateServerPort", backend.Port.ToString()));
        }

        /// <summary>
        /// Where the ems app leaves a downloaded package for the installer.
        /// </summary>
        static string Installed(TestPhone phone) { return Path.Combine(phone.DataDir, "external", "Download", "com.brilenor.ems.mobile.apk"); }

        static TestPhone TrmUpdatingPhone(TestBackend backend)
        {
            // The trm phone is not logged in. Only the update server is seeded.
            return TestPhone.Trm(backend).With("com.brilenor.trm.mobile", ("UpdateServerAddress", "127.0.0.1"), ("UpdateServerPort", backend.Port.ToString()));
        }

        [Fact]
        public void ANewerPackageIsDownloadedAndHandedToTheInstaller()
        {
            using (var backend = new TestBackend())
            {
                byte[] package = Package(backend, 2);
                var phone = UpdatingPhone(backend);
                // The expect waits for the installer's content type, so the run ends after the
                // package has been handed over.
                string run = phone.Run("ems", "expect application/vnd.android.package-archive");
                Assert.Contains("-- started: Intent android.intent.action.VIEW content://com.brilenor.ems.mobile.fileProvider/", run);
                Assert.Equal(package, File.ReadAllBytes(Installed(phone)));
            }
        }

        [Fact]
        public void TheSettingsCheckButtonFetchesEmssOwnPackageNotTrms()
        {
            using (var backend = new TestBackend())
            {
                byte[] package = Package(backend, 3);
                // Another program's package with a higher version (7) goes into the same folder.
                // The ems check has to ignore it and install its own version 3.
                File.WriteAllBytes(Path.Combine(backend.Store.UpdatesFolder, "033-7.apk"), new byte[100]);
                var phone = TestPhone.Ems(backend);
                phone.Run("ems", new[] { "expect 请先登录", "answer 关闭" }.Concat(Enumerable.Repeat("tap 关于", 10)).Concat(new[] {
                    "type UpdateServerAddressInput 127.0.0.1", "type UpdateServerPortInput " + backend.Port, "tap SaveUpdateServerInfoButton",
                    "tap 检查更新", "expect application/vnd.android.package-archive" }).ToArray());
                Assert.Equal(package, File.ReadAllBytes(Installed(phone)));
            }
        }

        [Fact]
        public void WithAnEqualVersionNothingIsFetched()
        {
            using (var backend = new TestBackend())
            {
                Package(backend, 1);
                // "wait 2" gives the check time to run, so the absence of GetNewFileData means no
                // download was started rather than not yet started.
                string run = UpdatingPhone(backend).Run("ems", "expect 已连接服务", "wait 2");
                Assert.Contains("GetUpdataMustFileByIDDataSet", backend.Store.Calls);
                Assert.DoesNotContain("GetNewFileData", backend.Store.Calls);
                Assert.DoesNotContain("package-archive", run);
            }
        }

        [Fact]
        public void APartWhoseMd5DoesNotMatchIsFetchedAgain()
        {
            using (var backend = new TestBackend())
            {
                byte[] package = Package(backend, 2);
                // The backend damages one part, which the phone's per-part MD5 check has to catch
                // so it can ask for that part again.
                backend.Store.DamagedParts = 1;
                var phone = UpdatingPhone(backend);
                phone.Run("ems", "expect application/vnd.android.package-archive");
                Assert.Equal(package, File.ReadAllBytes(Installed(phone)));
                // Three parts and the empty end, with the damaged first part asked for twice.
                Assert.Equal(5, backend.Store.Calls.Count(c => c == "GetFileBytes"));
            }
        }

        [Fact]
        public void APackageWhoseMd5DoesNotMatchIsNotInstalled()
        {
            using (var backend = new TestBackend())
            {
                Package(backend, 2);
                // The backend now publishes an MD5 that this package does not have, so the
                // whole-package check has to fail.
                backend.Store.PublishedMd5 = "00000000000000000000000000000000";
                // "wait 6" leaves time for the whole download to finish before the transcript is
                // checked.
                string run = UpdatingPhone(backend).Run("ems", "expect 已连接服务", "wait 6");
                // GetFileBytes in the calls shows that the download ran; only installation must be
                // missing.
                Assert.Contains("GetFileBytes", backend.Store.Calls);
                Assert.DoesNotContain("package-archive", run);
            }
        }

        [Fact]
        public void AfterAPackageFailsItsCheckTheNextStartFetchesItAfresh()
        {
            using (var backend = new TestBackend())
            {
                byte[] package = Package(backend, 2);
                backend.Store.PublishedMd5 = "00000000000000000000000000000000";
                var phone = UpdatingPhone(backend);
                phone.Run("ems", "expect 已连接服务", "wait 6");
                // Three parts and the empty end, after which the package was checked.
                Assert.Equal(4, backend.Store.Calls.Count(c => c == "GetFileBytes"));
                // Clearing the override lets the second start's fresh download pass its check and
                // install.
                backend.Store.PublishedMd5 = null;
                phone.Run("ems", "expect application/vnd.android.package-archive");
                Assert.Equal(package, File.ReadAllBytes(Installed(phone)));
            }
        }

        [Fact]
        public void TrmStartsANewerVersionsDownloadFromAnEmptyFile()
        {
            using (var backend = new TestBackend())
            {
                byte[] package = Package(backend, 2, "033");
                var phone = TrmUpdatingPhone(backend);
                // The first run installs version 2, leaving its download on the phone.
                phone.Run("trm", "expect application/vnd.android.package-archive");
                // Version 3 is announced while version 2's download is still on the phone.
                package = new byte[10000];
                File.WriteAllBytes(Path.Combine(backend.Store.UpdatesFolder, "033-3.apk"), package);
                phone.Run("trm", "expect application/vnd.android.package-archive");
                string download = Path.Combine(phone.DataDir, "external", "Download", "com.brilenor.trm.mobile");
                // The installed package is version 3's 10000 bytes.
                Assert.Equal(package, File.ReadAllBytes(download + ".apk"));
                // The download holds version 3's parts only, not version 2's before them.
                Assert.True(new FileInfo(download).Length < 40000);
            }
        }

        [Fact]
        public void TrmFetchesAPackageAgainAfterOneWhoseMd5DidNotMatch()
        {
            using (var backend = new TestBackend())
            {
                byte[] package = Package(backend, 2, "033");
                backend.Store.PublishedMd5 = "00000000000000000000000000000000";
                var phone = TrmUpdatingPhone(backend);
                // The first run waits six seconds with the override in place and must not hand
                // anything to the installer.
                Assert.DoesNotContain("package-archive", phone.Run("trm", "wait 6"));
                backend.Store.PublishedMd5 = null;
                phone.Run("trm", "expect application/vnd.android.package-archive");
                Assert.Equal(package, File.ReadAllBytes(Path.Combine(phone.DataDir, "external", "Download", "com.brilenor.trm.mobile.apk")));
            }
        }

        [Fact]
        public void AnOppoPhonesTokenReachesTheWebAppAndTheChannelIsCreated()
        {
            using (var backend = new TestBackend())
            {
                // The phone is logged in as 9002, and the brand option decides which push client
                // registers.
                var phone = TestPhone.Ems(backend).LoggedIn("9002");
                phone.Options = "--brand oppo";
                string run = phone.Run("ems", "expect 已连接服务", "wait 1");
                var user = backend.Store.Employees.First(e => e.No == "9002");
                // The token the phone registers must reach the web app's user record, prefixed
                // with the brand name and a dash.
                Assert.StartsWith("oppo-", user.PushToken);
                Assert.Contains("-- notification channel WorkMessage (工作状态通知)", run);
                // A new oppo phone, not logged in, starts again after accepting the policy.
                var fresh = new TestPhone { Options = "--brand oppo" };
                // A phone that is not logged in accepts the policy; the second run must then show
                // the login prompt and not stop at the first start.
                fresh.Run("ems", "tap 接受", "wait 1");
                Assert.Contains("请先登录", fresh.Run("ems", "wait 1"));
            }
        }

        [Fact]
        public void ABrandWithNoPushServiceGetsNoTokenAndOldPhonesNoChannel()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Ems(backend).LoggedIn("9001");
                // This brand has no push client, and Android notification channels only exist from
                // API level 26, so at API 25 no channel is created.
                phone.Options = "--brand acme --api 25";
                string run = phone.Run("ems", "expect 已连接服务", "wait 1");
                // The token is stored as an empty string, not left missing.
                Assert.Equal("", backend.Store.Employees.First(e => e.No == "9001").PushToken);
                Assert.DoesNotContain("notification channel", run);
            }
        }

        [Fact]
        public void TheBindingLibrariesPushClientsRunOnTheStandIn()
        {
            using (var backend = new TestBackend())
            {
                // Each brand is paired with the channel its push client is expected to create. The
                // same backend serves both iterations.
                foreach (var (brand, channel) in new[] { ("selvabex", "WorkMessage"), ("bratelix", "107318") })
                {
                    var phone = TestPhone.Ems(backend).LoggedIn("9001");
                    phone.Options = "--brand " + brand;
                    string run = phone.Run("ems", "expect 已连接服务", "wait 0.5");
                    // The trailing space ends the channel id, so a longer id that starts with the
                    // same text does not match.
                    Assert.Contains("-- notification channel " + channel + " ", run);
                    Assert.DoesNotContain("crashed", run);
                }
            }
        }
    }
}
