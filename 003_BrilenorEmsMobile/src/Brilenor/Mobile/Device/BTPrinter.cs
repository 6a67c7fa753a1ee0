/*
 * Sends raw bytes to a printer chosen by its Bluetooth name, either over BLE or over a paired
 * classic RFCOMM socket, depending on a global flag. One shared instance listens to the Plugin.BLE
 * adapter. A scan finds the advertised device with the configured name, the discovery handler
 * stops scanning and connects, and the connect handler caches the write characteristic. Write
 * starts that chain and then polls the cached characteristic instead of awaiting it, so it relies
 * on the event handlers running while it waits. Disconnect and connection-loss events clear the
 * cache, so the next write scans again.
 */
using System;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using System.Threading.Tasks;
using Java.Util;
using Android.Bluetooth;
using System.Linq;
using Android;

namespace Brilenor.Mobile.Device
{
    public class BTPrinter
    {
        public delegate void EventHandle(object sender, ReadCardEventArgs e);
        public event EventHandle ReadCardEvent;

        public delegate void FindDeviceToRegisterEventHandle(object sender, ReadCardEventArgs e);
        public event FindDeviceToRegisterEventHandle FindDeviceToRegisterEvent;

        /// <summary>
        /// When true, discovery connects only to the device whose name equals ValidBleNo. If
        /// ValidBleNo is empty, the found name is reported through FindDeviceToRegisterEvent
        /// instead.
        /// </summary>
        public bool IsLimitedBleNo = false;
        private IDevice Device;
        /// <summary>
        /// Write target cached by the connect handler. Write treats null as not yet connected and
        /// polls until it is set.
        /// </summary>
        private ICharacteristic Characteristic;
        private IAdapter Adapter;
        private IBluetoothLE BluetoothLE;

        // Singleton instance.
        private static BTPrinter _Printer;

        /// <summary>
        /// Returns the one shared instance and creates it on first call. The private constructor
        /// keeps all adapter event subscriptions on this single object.
        /// </summary>
        public static BTPrinter CreateInstance()
        {
            if (_Printer == null)
            {
                _Printer = new BTPrinter();
            }

            return _Printer;
        }

        public string MacAdress = "";
        public string ValidBleNo = "";
        /// <summary>
        /// Name of the current printer. Every adapter handler ignores devices with another name,
        /// and Write returns at once while this is empty.
        /// </summary>
        private string Name="";
        private BTPrinter()
        {
            // Subscribes to the adapter events once per instance. Any exception while doing so is
            // caught and ignored.
            try
            {
                BluetoothLE = CrossBluetoothLE.Current;
                Adapter = CrossBluetoothLE.Current.Adapter;
                Adapter.DeviceDiscovered += BluetoothAdapter_DeviceDiscovered;
                Adapter.DeviceConnected += BluetoothAdapter_DeviceConnected;
                Adapter.DeviceDisconnected += BluetoothAdapter_DeviceDisconnected;
                Adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;
            }
            catch (Exception ex)
            {
            }
        }
        
        public void SetCurrentPrinter(string name)
        {
            Name = name;
        }

        private void Adapter_DeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
        {
            // Clearing both references makes StartScanningForDevices rescan and makes Write wait
            // for a fresh characteristic.
            if (e.Device.Name == Name)
            {
                this.Device = null;
                Characteristic = null;
            }
        }

        private void BluetoothAdapter_DeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            if (e.Device.Name == Name)
            {
                this.Device = null;
                Characteristic = null;
            }
        }

        public bool IsEnable
        {
            get
            {
                return this.BluetoothLE.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.On;
            }
        }

        /// <summary>
        /// Scans only when no device is held or the held one is disconnected. Characteristic is
        /// cleared first so that Write waits for the new connection. Because this is async void,
        /// callers resume at its first await and scan errors are discarded.
        /// </summary>
        public async void StartScanningForDevices()
        {
            if (this.Device == null || Device.State == Plugin.BLE.Abstractions.DeviceState.Disconnected)
            {
                Characteristic = null;
                try
                {
                    await this.Adapter.StartScanningForDevicesAsync();
                }
                catch (Exception ex)
                {
                }
            }
        }

        private async void BluetoothAdapter_DeviceConnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            if (e.Device.Name != Name) return;
            // Takes the characteristic from the connected printer if it offers service 18F0 while
            // none is cached.
            if (this.Characteristic == null)
            {
                Device = e.Device;
                // If the service or the characteristic is absent, Characteristic stays null, so a
                // waiting Write gives up after its timeout and throws.
                var services = await e.Device.GetServiceAsync(Guid.Parse("000018F0-0000-1000-8000-00805F9B34FB"));
                if (services != null)
                {
                    await services.GetCharacteristicsAsync();
                    var characteristic = await services.GetCharacteristicAsync(Guid.Parse("00002af1-0000-1000-8000-00805f9b34fb"));
                    if (characteristic!=null)
                    {
                        this.Characteristic = characteristic;
                    }
                }
            }
            else
            {
                // A reconnect while a characteristic is still cached only re-enables its
                // notifications.
                await Characteristic.StartUpdatesAsync();
            }
        }

        private async void BluetoothAdapter_DeviceDiscovered(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            var deviceName = e.Device.Name;
            if (deviceName == null) return;
            if (Name != deviceName) return;
            try
            {
                // Registration mode: when the limit is on but no number is registered, the found
                // name is reported and no connection is made.
                if (IsLimitedBleNo && (ValidBleNo == null || ValidBleNo == ""))
                {
                    await Adapter.StopScanningForDevicesAsync();
                    FindDeviceToRegisterEvent?.Invoke(this, new ReadCardEventArgs(deviceName));
                    return;
                }
                // Connects when no limit is set or when the name matches ValidBleNo. Scanning is
                // stopped before connecting.
                if (ValidBleNo == deviceName || !IsLimitedBleNo)
                {
                    await Adapter.StopScanningForDevicesAsync();
                    Device = e.Device;
                    await Adapter.ConnectToDeviceAsync(e.Device, new Plugin.BLE.Abstractions.ConnectParameters(true, true));
                }
            }
            catch (Exception ex)
            {

            }
        }

        public async Task Write(byte[] data)
        {
            if (Name == "") return;
            if (Brilenor.Ems.Mobile.Global.IsBlePrinter)
            {
                try
                {
                    int cnt = 0;
                    // This call is not awaited and returns at its first await. The connect handler
                    // later sets Characteristic, while this loop polls every 100 ms for at most
                    // 100 rounds (about 10 s), followed by a 200 ms pause.
                    StartScanningForDevices();
                    while (Characteristic == null && cnt < 100)
                    {
                        await Task.Delay(100);
                        cnt++;
                    };
                    await Task.Delay(200);
                    if (Characteristic == null)
                    {
                        throw new Exception(Name + "：连接打印机失败。请检查该打印机是否在附近，名称是否正确，电源开关是否已打开。");
                    }
                    // Sends fixed 20-byte packets and zero-pads the last one. For 45 bytes the
                    // offsets are 0, 20 and 40, and the third packet holds 5 data bytes followed
                    // by 15 zeros.
                    for (int i = 0; i < data.Length; i += 20)
                    {
                        var cLen = Math.Min(20, data.Length - i);
                        byte[] buf = new byte[20];
                        Array.Copy(data, i, buf, 0, cLen);
                        await Characteristic.WriteAsync(buf);
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            else
            {
                // Classic path: needs an existing, enabled adapter and a bonded device whose name
                // equals Name. Each missing condition throws its own user message.
                using (BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter)
                {
                    if (adapter == null)
                    {
                        throw new Exception("手机蓝牙功能不存在。");
                    }
                    if (!adapter.IsEnabled)
                    {
                        throw new Exception("手机蓝牙功能未打开。");
                    }
                    var dev = adapter.BondedDevices
                        .Where(bd => bd.Name == Name)
                        .FirstOrDefault();
                    if (dev == null)
                    {
                        throw new Exception(Name + "：未配对，请在蓝牙设置里配对打印机，PIN码0000。");
                    }
                    var uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
                    try
                    {
                        // A socket is opened, used and closed on every call. Any failure inside it
                        // is rethrown as the single connection-failure message.
                        using (BluetoothSocket socket = dev.CreateRfcommSocketToServiceRecord(uuid))
                        {
                            socket.Connect();
                            int maxPos = 16;
                            int pos = 0;

                            // Writes and flushes at most 16 bytes at a time, so 40 bytes go out as
                            // 16, 16, then 8. pos always advances by 16, which on the short last
                            // chunk simply ends the loop.
                            while (pos < data.Length)
                            {
                                int len = 0;
                                if (pos + maxPos >= data.Length)
                                {
                                    len = data.Length - pos;
                                }
                                else
                                {
                                    len = maxPos;
                                }

                                socket.OutputStream.Write(data, pos, len);
                                socket.OutputStream.Flush();
                                pos += maxPos;
                            }
                            socket.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                       throw new Exception(Name + "：连接打印机失败。请检查该打印机是否在附近，名称是否正确，电源开关是否已打开。");
                    }
                }
            }
        }
    }
}
