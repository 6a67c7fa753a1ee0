// Stand-in for Plugin.BLE: the adapter finds the BLE devices the stand-in device is given
// (StandIn.Ble.Devices); a device's characteristics keep what is written and notify what it answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    public enum DeviceState { Disconnected, Connecting, Connected, Limited }
    public enum AdvertisementRecordType { Flags = 1, CompleteLocalName = 9, ManufacturerSpecificData = 0xFF }
    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data) { Type = type; Data = data; }
        public AdvertisementRecordType Type { get; }
        public byte[] Data { get; }
    }
    public class ConnectParameters
    {
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false) { AutoConnect = autoConnect; ForceBleTransport = forceBleTransport; }
        public bool AutoConnect { get; }
        public bool ForceBleTransport { get; }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs { public IDevice Device { get; set; } }
    public class DeviceErrorEventArgs : DeviceEventArgs { public string ErrorMessage { get; set; } }
    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic) { Characteristic = characteristic; }
        public ICharacteristic Characteristic { get; }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public enum BluetoothState { Unknown, Unavailable, Unauthorized, TurningOn, On, TurningOff, Off }
    public interface IBluetoothLE { BluetoothState State { get; } IAdapter Adapter { get; } }
    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        event EventHandler<DeviceEventArgs> DeviceConnected;
        event EventHandler<DeviceEventArgs> DeviceDisconnected;
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        IReadOnlyList<IDevice> ConnectedDevices { get; }
        Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default(CancellationToken));
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = null, CancellationToken cancellationToken = default(CancellationToken));
        Task DisconnectDeviceAsync(IDevice device);
    }
    public interface IDevice
    {
        string Name { get; }
        DeviceState State { get; }
        IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }
        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default(CancellationToken));
    }
    public interface IService
    {
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
        Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync();
    }
    public interface ICharacteristic
    {
        byte[] Value { get; }
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        Task StartUpdatesAsync();
        Task<bool> WriteAsync(byte[] data);
    }
}

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new StandIn.Ble();
    }
}

namespace StandIn
{
    public sealed class Ble : IBluetoothLE, IAdapter
    {
        /// <summary>The BLE devices in range of the stand-in phone.</summary>
        public static readonly List<BleDevice> Devices = new List<BleDevice>();
        public static BluetoothState PowerState = BluetoothState.On;
        public BluetoothState State { get { return PowerState; } }
        public IAdapter Adapter { get { return this; } }
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        bool scanning;

        public IReadOnlyList<IDevice> ConnectedDevices
        {
            get { lock (Devices) return Devices.Where(d => d.State == DeviceState.Connected).ToList<IDevice>(); }
        }

        /// <summary>
        /// Service UUIDs, the device filter and the token are ignored, and the scan ends once each
        /// in-range device has been reported once, whereas Plugin.BLE filters what it reports and
        /// keeps scanning until its scan timeout or a stop.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            scanning = true;
            List<BleDevice> found;
            lock (Devices) found = Devices.Where(d => d.InRange).ToList();
            foreach (var d in found)
            {
                if (!scanning) break;
                await Task.Yield();
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = d });
            }
            scanning = false;
        }
        public Task StopScanningForDevicesAsync() { scanning = false; return Task.CompletedTask; }
        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var d = (BleDevice)device;
            // A failed connect throws a plain Exception rather than Plugin.BLE's
            // DeviceConnectionException, so a handler that catches only that type lets it through
            // here.
            if (!d.InRange) throw new Exception("Could not connect to " + d.Name);
            d.State = DeviceState.Connected;
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = d });
            return Task.CompletedTask;
        }
        public Task DisconnectDeviceAsync(IDevice device)
        {
            ((BleDevice)device).State = DeviceState.Disconnected;
            DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = device });
            return Task.CompletedTask;
        }
        /// <summary>The device goes out of range while connected.</summary>
        public void Lose(BleDevice device)
        {
            device.InRange = false;
            device.State = DeviceState.Disconnected;
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device, ErrorMessage = "connection lost" });
        }
    }

    public sealed class BleDevice : IDevice, IService
    {
        public BleDevice(string name, Guid service, Guid characteristic, Func<byte[], byte[]> answer = null)
        {
            Name = name; ServiceId = service; Characteristic = new BleCharacteristic(this, characteristic, answer);
        }
        public string Name { get; }
        public Guid ServiceId { get; }
        public bool InRange { get; set; } = true;
        public DeviceState State { get; set; }
        public BleCharacteristic Characteristic { get; }
        public List<AdvertisementRecord> Advertisement { get; } = new List<AdvertisementRecord>();
        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get { return Advertisement; } }
        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default(CancellationToken)) { return Task.FromResult<IService>(id == ServiceId ? this : null); }
        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) { return Task.FromResult<ICharacteristic>(id == Characteristic.Id ? Characteristic : null); }
        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync() { return Task.FromResult<IReadOnlyList<ICharacteristic>>(new List<ICharacteristic> { Characteristic }); }
    }

    public sealed class BleCharacteristic : ICharacteristic
    {
        readonly Func<byte[], byte[]> answer;
        readonly BleDevice device;
        public BleCharacteristic(BleDevice device, Guid id, Func<byte[], byte[]> answer) { this.device = device; Id = id; this.answer = answer; }
        public Guid Id { get; }
        /// <summary>Everything written to the characteristic, in order.</summary>
        public List<byte> Written { get; } = new List<byte>();
        public byte[] Value { get; private set; } = new byte[0];
        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        /// <summary>
        /// Does nothing here: Notify raises ValueUpdated whether or not updates were started, while
        /// a real characteristic notifies only after StartUpdatesAsync has subscribed.
        /// </summary>
        public Task StartUpdatesAsync() { return Task.CompletedTask; }
        /// <summary>Writes reach the device only over a connection.</summary>
        public Task<bool> WriteAsync(byte[] data)
        {
            if (device.State != DeviceState.Connected) throw new Exception("Characteristic write failed: " + device.Name + " is not connected");
            lock (Written) Written.AddRange(data);
            var reply = answer?.Invoke(data);
            if (reply != null) Notify(reply);
            return Task.FromResult(true);
        }
        /// <summary>The device sends a value to the phone.</summary>
        public void Notify(byte[] value)
        {
            Value = value;
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }
    }
}
