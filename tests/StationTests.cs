/*
 * Tests the TRM app's station pages: listing and downloading stations, calibrating a station's
 * registration and assistant points from GPS fixes, binding a camera, saving changes through an
 * upload queue, and publishing notes that make drivers' phones download stations again. Each run
 * starts the device process anew with scripted commands, while state lives in the phone's data
 * folder and the backend store between runs. The camera test puts each phone in its own Linux
 * network namespace built by Network and Ip and deleted in finally, so it needs the rights to run
 * ip netns.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Xunit;

namespace Brilenor.Tests
{
    public class StationTests
    {
        /// <summary>
        /// Dismisses the login prompt, fills company C01, employee 1001, card number and plate, and
        /// waits for the main screen's count of unuploaded records.
        /// </summary>
        static readonly string[] DriverLogin = { "expect 请先登录", "answer 关闭", "type CompanyNoInput C01", "type EmployeeNoInput 1001",
            "type CardNoInput 123", "type CarNoInput 粤B12345", "tap 登录", "expect 条记录未上传" };

        /// <summary>The admin of C01 logs in and opens the station list.</summary>
        static readonly string[] AdminOnStations = { "expect 请先登录", "answer 关闭", "type CompanyNoInput C01", "type EmployeeNoInput 3001",
            "type CardNoInput 000", "tap 管理员登录", "expect 条记录未上传", "tap 站点资料", "expect 二号站" };

        static string[] Admin(params string[] commands) { return AdminOnStations.Concat(commands).ToArray(); }

        /// <summary>Three fixes a metre or so apart, good enough to keep.</summary>
        static string[] Fixes(string lat, string lon)
        {
            // Appending 1 to a coordinate string shifts it in the fifth decimal, 22.6200 becoming
            // 22.62001, so the unshifted first fix lies nearest both others; each fix has accuracy
            // 3, and wait 0.5 lets them be taken in.
            return new[] { "tap 获取位置", "gps " + lat + " " + lon + " 3", "gps " + lat + "1 " + lon + " 3", "gps " + lat + " " + lon + "1 3", "wait 0.5" };
        }

        [Fact]
        public void TheStationListShowsTheStoredStationsAndDownloadsThemAgain()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Trm(backend);
                phone.Run("trm", DriverLogin);
                // Station 3 is added on the server after the driver's login, so it reaches the
                // phone only through 下载站点资料.
                backend.Store.Stations.Add(new Server.Station { CompanyNo = "C01", StationId = 3, StationName = "三号站" });
                string run = phone.Run("trm", "expect 条记录未上传", "tap 站点资料", "expect 二号站", "tap 下载站点资料", "expect 下载站点资料已完成",
                    "answer 关闭", "pick 1 ListView", "wait 0.5");
                // Before the download the list still holds only the two stations the phone had
                // stored.
                string stored = Screen.After(run, "expect 二号站");
                Assert.Contains("list ListView (2 rows", stored);
                Assert.DoesNotContain("三号站", stored);
                Assert.Contains("3. 三号站 3", Screen.After(run, "answer 关闭"));
                // A driver's tap on a station opens nothing.
                Assert.Contains("[AssignProceduresPage]", Screen.After(run, "wait 0.5"));
            }
        }

        static void Ip(string args)
        {
            // Standard error is redirected so a failing ip command's message goes into the
            // assertion text.
            using (var p = Process.Start(new ProcessStartInfo("ip", args) { RedirectStandardError = true, UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, "ip " + args + ": " + p.StandardError.ReadToEnd());
            }
        }

        /// <summary>A network namespace for a phone, joined to this machine by a veth pair; the phone's routes go through the host's end.</summary>
        static void Network(string ns, string hostAddress, string phoneAddress)
        {
            Ip("netns add " + ns);
            // The veth ends are named after the namespace, h for this machine's side and p for the
            // phone's side.
            Ip("link add " + ns + "h type veth peer name " + ns + "p");
            // Moving the p end into the namespace leaves the h end on this machine.
            Ip("link set " + ns + "p netns " + ns);
            Ip("addr add " + hostAddress + "/24 dev " + ns + "h");
            Ip("link set " + ns + "h up");
            Ip("netns exec " + ns + " ip addr add " + phoneAddress + "/24 dev " + ns + "p");
            Ip("netns exec " + ns + " ip link set " + ns + "p up");
            Ip("netns exec " + ns + " ip link set lo up");
            // The default route through the host's end lets the phone reach addresses outside its
            // /24, such as the backend on the other namespace's host end.
            Ip("netns exec " + ns + " ip route add default via " + hostAddress);
        }

        [Fact]
        public void AnAdminCalibratesAndBindsTheCameraPublishesAndADriversPhoneRegistersAtTheNewPoints()
        {
            // The admin's phone is on the station's network (as in PassingTests); the driver's is on
            // another network, away from the camera, and reaches the backend through this machine.
            string id = Guid.NewGuid().ToString("N").Substring(0, 7);
            // Seven hex characters keep interface names such as brl plus id plus h within Linux's
            // 15-character limit and differ between runs.
            string ns = "brl" + id, road = "brr" + id;
            // Both networks use documentation address ranges; the backend and camera listen on the
            // station network's host end.
            string host = "203.0.113.20", camId = "c0ffee00-0000-4000-8000-000000000001";
            try
            {
                Network(ns, host, "203.0.113.10");
                Network(road, "198.51.100.1", "198.51.100.10");
                using (var backend = new TestBackend(host))
                {
                    var camera = new Server.Camera(IPAddress.Parse(host), camId);
                    try
                    {
                        (string, string)[] settings = { ("IsAcceptedPrivacyPolicy", "True"), ("ServerAddress", host), ("ServerPort", backend.Port.ToString()),
                            ("WebAppAddress", "http://" + host + ":" + backend.Port + "/Trm/"), ("CameraIp", host) };
                        // driver and admin share the same settings and differ only in the
                        // namespace each device runs in.
                        var driver = new TestPhone().With("com.brilenor.trm.mobile", settings);
                        driver.Namespace = road;
                        // The driver logs in before the admin publishes, so its later start has a
                        // note to hear of.
                        driver.Run("trm", DriverLogin);

                        var admin = new TestPhone().With("com.brilenor.trm.mobile", settings);
                        admin.Namespace = ns;
                        // Station 2 gets its registration point from fixes at 22.6200 and its
                        // assistant point from fixes at 22.6150; the camera picture is taken, the
                        // camera bound, the change saved until the upload count goes from 1 to 0,
                        // and then published.
                        string run = admin.Run("trm", Admin(new[] { "pick 2 ListView", "expect [StationSettingPage]" }
                            .Concat(Fixes("22.6200", "114.1000")).Append("tap 标定登记点")
                            .Concat(Fixes("22.6150", "114.1000")).Append("tap 标定辅助点")
                            .Concat(new[] { "tap 获取摄像头照片", "expect image CameraImage: picture", "tap 绑定登记摄像头", "tap 保存", "expect 还有  1  条",
                                "expect 还有  0  条", "tap 发布站点资料", "expect 成功发布通知" }).ToArray()));
                        Assert.Contains(camera.Commands, c => c.StartsWith("snap^"));
                        var second = backend.Store.Stations.Single(s => s.StationId == 2);
                        // Trailing zeros are dropped in the stored string, 22.6200 becoming 22.62,
                        // and the unshifted fix is the one kept.
                        Assert.Equal("Latitude:22.62,Longitude:114.1,Accuracy:3", second.StandardGpsStr);
                        Assert.Equal("Latitude:22.615,Longitude:114.1,Accuracy:3", second.AssistantGpsStr);
                        Assert.Equal(camId, second.StandardCamId);
                        // The camera belongs to one station only: 一号站 gave it up.
                        Assert.Equal("", backend.Store.Stations.Single(s => s.StationId == 1).StandardCamId);

                        // The driver's phone, started again, hears of the note and passes 二号站 at its new points.
                        run = driver.Run("trm", "expect 已成功更新站点资料", "tap 自助登记", "expect [MainPage]", "gps 22.6150 114.1000 5 10",
                            "gps 22.6200 114.1000 5 20", "expect 登记成功，二号站", "gps 22.7 114.3 5 700", "expect 0条记录未上传", "wait 1");
                        Assert.True(backend.Store.Passings.Count == 1, run);
                        Assert.Equal(2, backend.Store.Passings.Single().StationId);
                    }
                    finally { camera.Stop(); }
                }
            }
            finally
            {
                // Deleting a namespace destroys the veth end inside it and with it the host's end;
                // this runs even when the test fails.
                Ip("netns del " + ns);
                Ip("netns del " + road);
            }
        }

        [Fact]
        public void FixesWorseThanFiveMetresSetNoPointAndOfThreeTheOneNearestTheOthersIsKept()
        {
            using (var backend = new TestBackend())
            {
                // Four fixes of accuracy 8 are all worse than 5 metres, so 标定登记点 sets nothing and
                // show prints the unchanged point; 中断操作 is tapped before the next position run.
                string run = TestPhone.Trm(backend).Run("trm", Admin("pick 1 ListView", "expect [StationSettingPage]", "tap 获取位置",
                    "gps 22.5600 114.0579 8", "gps 22.5600 114.0579 8", "gps 22.5600 114.0579 8", "gps 22.5600 114.0579 8", "wait 0.5", "tap 标定登记点",
                    "show", "tap 中断操作", "tap 获取位置", "gps 22.5500 114.0579 3", "gps 22.5501 114.0579 3", "gps 22.5600 114.0579 3", "wait 0.5",
                    "tap 标定登记点", "tap ClearAssGps", "tap 保存", "expect 还有  1  条", "expect 还有  0  条"));
                Assert.Contains("登记点位置：\nLatitude:22.5431,Longitude:114.0579,Accuracy:5\n", Screen.After(run, "show"));
                var first = backend.Store.Stations.Single(s => s.StationId == 1);
                // Of 22.5500, 22.5501 and 22.5600, 22.5501 lies 0.0001 and 0.0099 from the others,
                // the least total, so it is kept; ClearAssGps emptied the assistant point.
                Assert.Equal("Latitude:22.5501,Longitude:114.0579,Accuracy:3", first.StandardGpsStr);
                Assert.Equal("", first.AssistantGpsStr);
            }
        }

        [Fact]
        public void AChangeSavedWhileTheServerIsAwayIsKeptAndSentAfterARestart()
        {
            using (var backend = new TestBackend())
            {
                // While RefusingStations is set the backend turns down station changes, so the
                // saved toggle stays queued on the phone.
                backend.Store.RefusingStations = true;
                var phone = TestPhone.Trm(backend);
                string run = phone.Run("trm", Admin("pick 2 ListView", "expect [StationSettingPage]", "toggle AllowPhoneCamRegSwitch", "tap 保存",
                    "expect 还有  1  条", "wait 6"));
                // After 6 seconds the change is still unsent: publishing is off, the store keeps
                // false, and the SetStationCapParam call shows the phone did try.
                Assert.Contains("[发布站点资料] (off)", Screen.After(run, "wait 6"));
                Assert.False(backend.Store.Stations.Single(s => s.StationId == 2).AllowPhoneCamReg);
                Assert.Contains("SetStationCapParam", backend.Store.Calls);

                backend.Store.RefusingStations = false;
                // A new start sends the queued change when the station list opens, bringing the
                // count to 0 and the stored flag to true.
                run = phone.Run("trm", "expect 条记录未上传", "tap 站点资料", "expect 还有  0  条");
                Assert.True(backend.Store.Stations.Single(s => s.StationId == 2).AllowPhoneCamReg);
            }
        }

        [Fact]
        public void ANoteAlreadySeenDoesNotDownloadTheStationsAgain()
        {
            using (var backend = new TestBackend())
            {
                // A refresh time of 1 lets a 9-second run poll GetNotes at least three times.
                backend.Store.NoteRefreshTime = 1;
                var phone = TestPhone.Trm(backend);
                phone.Run("trm", DriverLogin);
                // The note is published after the driver's first run, so the next start downloads
                // the stations.
                backend.Store.Notes.Add(new Server.Note { CompanyNo = "C01", NoteKey = "StationInfo", PublishTime = DateTime.Now });
                phone.Run("trm", "expect 已成功更新站点资料", "wait 1");
                int logins = backend.Store.Calls.Count(c => c == "Login"), polls = backend.Store.Calls.Count(c => c == "GetNotes");
                // One Login from the first run and one from the second, which downloaded the
                // stations.
                Assert.Equal(2, logins);

                phone.Run("trm", "expect 条记录未上传", "wait 9");
                // The third run keeps polling but adds no Login, taken here to mean a note already
                // seen triggers no new download.
                Assert.True(backend.Store.Calls.Count(c => c == "GetNotes") >= polls + 3);
                Assert.Equal(logins, backend.Store.Calls.Count(c => c == "Login"));
            }
        }
    }
}
