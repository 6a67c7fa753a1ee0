// Stand-in for the Bluetooth devices near the phone: a BLE NFC card reader ("BLE_NFC", service FFF0,
// characteristic FFF1, its MAC in the advertisement's manufacturer data) that answers a read request
// with the card lying on it, and label printers, BLE (service 18F0, characteristic 2AF1) or classic
// (bonded, RFCOMM), that keep what they receive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using StandIn;

namespace Device
{
    public static class Bluetooth
    {
        static readonly List<(string name, Func<byte[]> received)> printers = new List<(string, Func<byte[]>)>();
        /// <summary>The card on the reader, 4 bytes as its number reads; null when none is.</summary>
        static volatile byte[] card;

        static Guid Uuid(string id) { return Guid.Parse("0000" + id + "-0000-1000-8000-00805F9B34FB"); }

        /// <summary>A reader with the given MAC (12 hex digits): a read request (AA 01 01) is answered
        /// with a 7-byte frame AA 01 04 and the card's 4 bytes, lowest first.</summary>
        public static void AddReader(string mac)
        {
            byte[] address = Hex(mac, 6) ?? throw new ArgumentException("a reader's MAC is 12 hex digits: " + mac);
            var reader = new BleDevice("BLE_NFC", Uuid("FFF0"), Uuid("FFF1"),
                request => request.SequenceEqual(new byte[] { 0xAA, 0x01, 0x01 }) && card != null
                    ? new byte[] { 0xAA, 0x01, 0x04 }.Concat(card.Reverse()).ToArray() : null);
            // The app reads the MAC from the manufacturer data with its bytes in reverse order.
            reader.Advertisement.Add(new Plugin.BLE.Abstractions.AdvertisementRecord(
                Plugin.BLE.Abstractions.AdvertisementRecordType.ManufacturerSpecificData, address.Reverse().ToArray()));
            lock (Ble.Devices) Ble.Devices.Add(reader);
        }

        public static void AddPrinter(string name, bool ble)
        {
            if (ble)
            {
                var printer = new BleDevice(name, Uuid("18F0"), Uuid("2AF1"));
                lock (Ble.Devices) Ble.Devices.Add(printer);
                printers.Add((name + " (BLE)", () => { lock (printer.Characteristic.Written) return printer.Characteristic.Written.ToArray(); }));
            }
            else
            {
                var printer = new BluetoothDevice(name);
                lock (BluetoothAdapter.Bonded) BluetoothAdapter.Bonded.Add(printer);
                printers.Add((name, () => printer.Received.ToArray()));
            }
        }

        static byte[] Hex(string digits, int length)
        {
            if (digits.Length != 2 * length || !digits.All(Uri.IsHexDigit)) return null;
            return Enumerable.Range(0, length).Select(i => byte.Parse(digits.Substring(2 * i, 2), NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>`card <number>` lays a card on the reader, `card` takes it away.</summary>
        public static string Card(string number)
        {
            if (number == "") { card = null; return null; }
            var bytes = Hex(number, 4);
            if (bytes == null) return "a card number is 8 hex digits";
            card = bytes;
            return null;
        }

        /// <summary>`away <device>`: out of range (a connected BLE device loses its connection); `near <device>`: back.</summary>
        public static string Range(string name, bool near)
        {
            BleDevice ble;
            BluetoothDevice classic;
            lock (Ble.Devices) ble = Ble.Devices.FirstOrDefault(d => d.Name == name);
            lock (BluetoothAdapter.Bonded) classic = BluetoothAdapter.Bonded.FirstOrDefault(d => d.Name == name);
            if (ble == null && classic == null) return "no Bluetooth device \"" + name + "\"";
            if (classic != null) classic.InRange = near;
            if (ble != null && !near && ble.State == Plugin.BLE.Abstractions.DeviceState.Connected) ((Ble)Plugin.BLE.CrossBluetoothLE.Current).Lose(ble);
            else if (ble != null) ble.InRange = near;
            return null;
        }

        /// <summary>What each printer has printed, as GBK text; control bytes show in hex, BLE padding is left out.</summary>
        public static void Render(StringBuilder sb)
        {
            foreach (var (name, received) in printers)
            {
                var bytes = received();
                if (bytes.Length == 0) continue;
                sb.AppendLine("-- printer " + name + " printed:");
                string text = Encoding.GetEncoding(936).GetString(bytes);
                foreach (var line in text.Split('\n'))
                {
                    string shown = string.Concat(line.Where(c => c != '\0' && c != '\r').Select(c => char.IsControl(c) ? "<" + ((int)c).ToString("X2") + ">" : c.ToString()));
                    if (shown != "") sb.AppendLine("   " + shown);
                }
            }
        }
    }
}
