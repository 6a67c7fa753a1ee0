/*
 * Drives the TRM app's 专人登记 page as admin 3001 of C01, using a car list loaded from the backend
 * and a GPS fix at 一号站. A test picks a car by part of its number, takes phone or camera photos,
 * adjusts the quantity with ┿ and ━, and submits. It then checks the car list shown, the quantity
 * entry, and the records and objects in the store. Then appends to the admin steps, while tests
 * that need a different start take a prefix with Take(n).
 */
using System;
using System.Linq;
using Xunit;

namespace Brilenor.Tests
{
    public class ProRegTests
    {
        /// <summary>The admin of C01 logs in, opens 专人登记, loads the car list and gets a GPS fix at 一号站.</summary>
        static readonly string[] AdminOnProRegPage = { "expect 请先登录", "answer 关闭", "type CompanyNoInput C01", "type EmployeeNoInput 3001",
            "type CardNoInput 000", "tap 管理员登录", "expect 条记录未上传", "tap 专人登记", "expect [ProRegPage]", "tap 刷新车号列表",
            "expect 更新车号完成", "answer 关闭", "gps 22.5431 114.0579 5", "expect 一号站（登记点）" };

        /// <summary>
        /// Appends the test's commands after the admin reaches the registration page with a fix at
        /// 一号站.
        /// </summary>
        static string[] Then(params string[] commands) { return AdminOnProRegPage.Concat(commands).ToArray(); }

        // The phone uploads records and photos every 5 s; "wait 7" lets one pass go out.
        [Fact]
        public void AnotherCarPickedByPartOfItsNumberIsRegisteredWithTwoPhotosAndItsQuantity()
        {
            using (var backend = new TestBackend())
            {
                // Typing 678 narrows the list to 粤B67890. Picking it fills in its payload of 20,
                // two photos are taken, and one tap of ━ lowers the quantity by 0.5 before the
                // record is submitted.
                string run = TestPhone.Trm(backend).Run("trm", Then("type CarNoInput 678", "pick 1", "tap 手机拍照", "expect image CameraImage: picture",
                    "tap 第二照片", "expect image CameraImage2: picture", "tap ━", "tap 提交", "expect 已成功提交",
                    "wait 7"));
                string list = Screen.After(run, "type CarNoInput 678");
                Assert.Contains("粤B67890", list);
                Assert.DoesNotContain("粤B12345", list);
                Assert.Contains("entry CurLoadInput: 20", Screen.After(run, "pick 1"));
                var car = backend.Store.Cars.Single(c => c.CarNo == "粤B67890");
                var passing = backend.Store.Passings.Single();
                Assert.Equal(car.CarId.ToString(), passing.CarId);
                Assert.Equal(1, passing.StationId);
                // One ━ step from 20 gives "19.5", and the quantity is sent as text with one
                // decimal place.
                Assert.Equal("19.5", passing.CurQty);
                // PhotoName lists the photos separated by ';', and each entry holds its file name
                // before a ','. Each name must end an object key in storage.
                var photos = passing.PhotoName.Split(';');
                Assert.Equal(2, photos.Length);
                Assert.Equal(2, backend.Store.Objects.Count);
                foreach (var photo in photos)
                    Assert.Contains(backend.Store.Objects.Keys, k => k.EndsWith("/" + photo.Split(',')[0]));
            }
        }

        [Fact]
        public void AStationNamedWithAHashKeepsItsWholeMemoAndQuantity()
        {
            using (var backend = new TestBackend())
            {
                // A '#' in the station name must not cut off the memo.
                backend.Store.Stations.Single(s => s.StationId == 1).StationName = "1#站";
                // Take(13) keeps the GPS fix but drops the expect for the old name "一号站" and waits
                // for "1#站" instead.
                TestPhone.Trm(backend).Run("trm", AdminOnProRegPage.Take(13).Concat(new[] { "expect 1#站（登记点）", "type CarNoInput 678", "pick 1",
                    "tap 手机拍照", "expect image CameraImage: picture", "tap 提交", "expect 已成功提交", "wait 7" }).ToArray());
                var passing = backend.Store.Passings.Single();
                // The memo keeps "1#站" followed by a comma, so the text after the '#' survived.
                Assert.Contains("手机拍照。1#站,", passing.Memo);
                // No adjustment was made, so the car's payload of 20 is sent as "20.0".
                Assert.Equal("20.0", passing.CurQty);
            }
        }

        [Fact]
        public void ANumberOfNoCarListsNothingAndASubmitWithoutACarOrPhotoIsRefused()
        {
            using (var backend = new TestBackend())
            {
                // 粤Z matches no car, so submitting with it is refused. 555 picks 粤A55555, but the
                // submit is refused because no photo has been taken.
                string run = TestPhone.Trm(backend).Run("trm", Then("type CarNoInput 粤Z", "tap 提交", "expect 车号不正确", "answer 关闭",
                    "type CarNoInput 555", "pick 1", "tap 提交", "expect 缺少照片，请先拍照", "answer 关闭", "wait 1"));
                Assert.Contains("list CarNoListView (0 rows", Screen.After(run, "type CarNoInput 粤Z"));
                Assert.Contains("粤A55555", Screen.After(run, "pick 1"));
                Assert.Empty(backend.Store.Passings);
            }
        }

        [Fact]
        public void TheQuantityStaysBetweenZeroAndTheCarsPayload()
        {
            using (var backend = new TestBackend())
            {
                // ┿ at the payload leaves it at 20. After 0.5 is typed, two steps of ━ stop at 0.0
                // instead of going to -0.5.
                string run = TestPhone.Trm(backend).Run("trm", Then("type CarNoInput 678", "pick 1", "tap ┿", "type CurLoadInput 0.5", "tap ━",
                    "tap ━", "tap 手机拍照", "expect image CameraImage: picture", "tap 提交", "expect 已成功提交", "wait 7"));
                Assert.Contains("entry CurLoadInput: 20", Screen.After(run, "tap ┿"));
                Assert.Contains("entry CurLoadInput: 0.0", Screen.After(run, "tap ━"));
                // The clamped value, not the typed 0.5, is what gets sent.
                Assert.Equal("0.0", backend.Store.Passings.Single().CurQty);
            }
        }

        [Fact]
        public void WithoutStationPositionsAFixShowsNoError()
        {
            using (var backend = new TestBackend())
            {
                foreach (var s in backend.Store.Stations) s.StandardGpsStr = s.AssistantGpsStr = "";
                // Take(9) stops once the page opens, before the car list is refreshed. The
                // calibration warning is expected there, and a later fix opens no dialog.
                string run = TestPhone.Trm(backend).Run("trm", AdminOnProRegPage.Take(9).Concat(new[] { "expect 站点位置未标定", "answer 关闭",
                    "gps 22.5431 114.0579 5", "wait 1" }).ToArray());
                Assert.DoesNotContain("dialog", Screen.After(run, "wait 1"));
            }
        }

        [Fact]
        public void APhotoFromACameraOfNoStationIsNotSubmitted()
        {
            using (var network = new StationNetwork())
            using (var backend = new TestBackend(StationNetwork.Host))
            {
                string host = StationNetwork.Host;
                // This camera's id belongs to no station, so the app cannot tell which station the
                // photo came from.
                var camera = new Server.Camera(System.Net.IPAddress.Parse(host), "c0ffee00-0000-4000-8000-0000000000ff");
                try
                {
                    // The setup repeats the one used for other station-network phones: server, web
                    // app and camera all point at the network host.
                    var phone = new TestPhone().With("com.brilenor.trm.mobile", ("IsAcceptedPrivacyPolicy", "True"), ("ServerAddress", host),
                        ("ServerPort", backend.Port.ToString()), ("WebAppAddress", "http://" + host + ":" + backend.Port + "/Trm/"), ("CameraIp", host));
                    phone.Namespace = network.Name;
                    string run = phone.Run("trm", Then("wait 2", "type CarNoInput 678", "pick 1", "tap 获取摄像头照片", "expect image CameraImage: picture",
                        "tap 提交", "wait 1"));
                    // The submit is refused with 无法确定当前站点, and no record is made.
                    Assert.Contains("无法确定当前站点", Screen.After(run, "tap 提交"));
                    Assert.Empty(backend.Store.Passings);
                }
                finally { camera.Stop(); }
            }
        }

        [Fact]
        public void TheCarListIsKeptOnTheDevice()
        {
            using (var backend = new TestBackend())
            {
                var phone = TestPhone.Trm(backend);
                // The first run refreshes the car list once, through the admin steps.
                phone.Run("trm", Then("wait 1"));
                // After the restart, the page lists cars for 粤B without a refresh. GetCarNos was
                // called only once, so the list came from the device.
                string run = phone.Run("trm", "expect 条记录未上传", "tap 专人登记", "expect [ProRegPage]", "type CarNoInput 粤B", "wait 0.5");
                Assert.Equal(1, backend.Store.Calls.Count(c => c == "GetCarNos"));
                Assert.Contains("list CarNoListView (2 rows", Screen.After(run, "type CarNoInput 粤B"));
            }
        }
    }
}
