/*
 * Reads NFC card ids from a BLE reader that advertises the name BLE_NFC and returns each id as an
 * uppercase hex string. One shared instance hooks the Plugin.BLE adapter. Discovery extracts a MAC
 * from manufacturer data and may connect, the connect handler caches characteristic FFF1 and
 * subscribes to its notifications, and each 7-byte notification sets CardNo and raises
 * ReadCardEvent. Read scans if needed, sends the read command repeatedly and polls CardNo, so
 * results arrive through the notification handler rather than from the write itself. Disconnect
 * events clear the cached device and characteristic.
 */
using System; using Plugin.BLE; using Plugin.BLE.Abstractions.Contracts; using System.Threading.Tasks; using System.Threading; using System.Linq; using Galvorio.Hms.Scan; using Xamarin.Forms;using System.Text;

namespace Brilenor.Mobile.Device
{
	public class BleNfc
    {
        public delegate void EventHandle(object sender, ReadCardEventArgs e);
        public event EventHandle ReadCardEvent;

		public delegate void FindDeviceToRegisterEventHandle(object sender, ReadCardEventArgs e);
		public event FindDeviceToRegisterEventHandle FindDeviceToRegisterEvent;

		/// <summary>
		/// When true, only the reader whose advertised MAC equals ValidBleNo is connected. If
		/// ValidBleNo is empty, the first MAC found is offered through FindDeviceToRegisterEvent.
		/// </summary>
		public bool IsLimitedBleNo = false;
        private IDevice Device;
        private ICharacteristic Characteristic;
        private IAdapter Adapter;
        private IBluetoothLE BluetoothLE;

        // Singleton instance.
        private static BleNfc _BleNfc;

        public static BleNfc CreateInstance()
        {
            if (_BleNfc == null)
            {
                _BleNfc = new BleNfc();
            }

            return _BleNfc;
        }

		public string MacAdress = "";
		public string ValidBleNo = "";
		/// <summary>
		/// Last card id set by the notification handler. Read clears it and then polls for a new
		/// value.
		/// </summary>
		private string CardNo = "";

        private BleNfc()
        {
            BluetoothLE = CrossBluetoothLE.Current;
            Adapter = CrossBluetoothLE.Current.Adapter;
            Adapter.DeviceDiscovered += BluetoothAdapter_DeviceDiscovered;
            Adapter.DeviceConnected += BluetoothAdapter_DeviceConnected;
            Adapter.DeviceDisconnected += BluetoothAdapter_DeviceDisconnected;
            Adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;
        }

		private void Adapter_DeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
		{
			if (e.Device.Name == "BLE_NFC")
			{
				this.Device = null;
				Characteristic = null;
			}
		}
		
		private void BluetoothAdapter_DeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
		{
			if (e.Device.Name == "BLE_NFC" )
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

        public async void StartScanningForDevices()
        {
			if 	( this.Device == null || Device.State == Plugin.BLE.Abstractions.DeviceState.Disconnected)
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

		/// <summary>
		/// Uses the manufacturer-data record rendered as byte-reversed hex and keeps its first 12
		/// characters; a later qualifying record overrides an earlier one. For data 01 02 03 04 05
		/// 06 07 08 the hex is "0807060504030201" and the MAC is "080706050403". If no record
		/// yields 12 characters, both the result and MacAdress become "".
		/// </summary>
		private string GetMacAddress(IDevice device)
		{
			string mac = "";

			foreach (var record in device.AdvertisementRecords)
			{
				if (record.Type == Plugin.BLE.Abstractions.AdvertisementRecordType.ManufacturerSpecificData)
				{
					var s = ByteArrayToHexStringConvers(record.Data);
					if (s.Length >= 12)
                    {
						mac=s.Substring(0,12);
                    }
				}
			}
			MacAdress=mac;
			return mac;
		}

		private async void BluetoothAdapter_DeviceConnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
			if (e.Device.Name != "BLE_NFC") return;
			if (this.Characteristic == null)
			{
				Device = e.Device;
				var services = await e.Device.GetServiceAsync(Guid.Parse("0000FFF0-0000-1000-8000-00805F9B34FB"));
				var characteristic = await services.GetCharacteristicAsync(Guid.Parse("0000FFF1-0000-1000-8000-00805F9B34FB"));
				this.Characteristic = characteristic;
				// Subscribing only when nothing is cached gives each characteristic object one
				// handler. A disconnect clears the cache, so a new object gets its own
				// subscription.
				characteristic.ValueUpdated += Characteristic_ValueUpdated;
				await characteristic.StartUpdatesAsync();
			}
			else
			{
				await Characteristic.StartUpdatesAsync();
			}
		}
		
		private void Characteristic_ValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs e)
		{
            byte[] bytes = Characteristic.Value;
			// Only 7-byte frames count, and bytes 3 to 6 form the id in reversed order. A frame
			// ending 11 22 33 44 gives "44332211".
			if (bytes != null && bytes.Length==7)
			{
				byte[] idByte=new byte[4];
				Array.Copy(bytes, 3, idByte, 0,idByte.Length);
				string s = ByteArrayToHexStringConvers(idByte);
				CardNo = s;
				// Raised on a thread-pool thread, so subscribers that touch the UI must switch
				// threads themselves.
				Task.Run(() => OnReadECardEvent(this, new ReadCardEventArgs(s)));
			}
		}

		private void BluetoothAdapter_DeviceDiscovered(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
			if (e.Device.Name != "BLE_NFC") return;
			string mac=GetMacAddress(e.Device);
			if (mac == "") return;
			if (IsLimitedBleNo && ( ValidBleNo==null || ValidBleNo=="") )
            {
				// The stop and connect calls here are not awaited. The handler returns before
				// either finishes, and the connect handler picks up when the connection is made.
				Adapter.StopScanningForDevicesAsync();
				FindDeviceToRegisterEvent?.Invoke(this, new ReadCardEventArgs(mac));
				return;
			}
			if (ValidBleNo == mac || !IsLimitedBleNo )
            {
				Adapter.StopScanningForDevicesAsync();
				Device = e.Device;
				Adapter.ConnectToDeviceAsync(e.Device);
            }
        }
		
        public void SignMessage()
        {
        }
        public string LabelText
		{
			get
			{
                return "Hello";
			}
			set
			{
            }
		}

		/// <summary>
		/// First waits up to about 10.2 s for a characteristic. Then it makes up to 10 attempts,
		/// each sending the read command, waiting 100 ms and polling CardNo up to ten more times at
		/// 100 ms. Returns "" if no card arrives within roughly 11 s of attempts.
		/// </summary>
		public async Task<string> Read()
		{
			CardNo = "";
			int cnt = 0;
			if (Characteristic == null)
			{
				StartScanningForDevices();
				while (Characteristic == null && cnt < 100)
				{
					await Task.Delay(100);
					cnt++;
				};
				await Task.Delay(200);
			}
			if (Characteristic != null)
			{
				cnt = 0;
				while (CardNo == "" && cnt < 10)
				{
					await ReadCard();
					await Task.Delay(100);
					for (int i = 0; CardNo == "" && i < 10; i++)
                    {
                        await Task.Delay(100);
                    }
					cnt++;
				}
			}
			return CardNo;
		}

		public async Task ReadCard()
		{
			try
			{
				if (Characteristic != null )
				{
					byte[] buffer = { 0xAA, 0x01, 0x01 };
					await Characteristic.WriteAsync(buffer);
				}
			}
			catch (Exception ex)
			{
			}
		}

		protected void OnReadECardEvent(object sender, ReadCardEventArgs e)
		{
			ReadCardEvent?.Invoke(this, e);
		}

		public async Task Close()
		{
			// Disconnects every connected device, not only the reader. The loop ends only once
			// each disconnect removes the device from ConnectedDevices.
			while (Adapter.ConnectedDevices.Count > 0)
			{
				await Adapter.DisconnectDeviceAsync(Adapter.ConnectedDevices[0]);
			}
		}

		private byte[] HexStringToByteArray(string hexStr)
		{
			// Takes two characters per byte and drops an odd trailing character, so "ABC" gives
			// {0xAB}. A non-hex pair makes Convert.ToByte throw FormatException.
			int len = hexStr.Length / 2;
			byte[] buffer = new byte[len];
			for (int i = 0; i < len; ++i)
			{
				string strHex = hexStr.Substring(2 * i, 2);
				buffer[i] = Convert.ToByte(strHex, 16);
			}
			return buffer;
		}

		private string ByteArrayToHexStringConvers(byte[] data)
        {
			// Inserting each pair at the front reverses the byte order: {0x12, 0x34} gives "3412".
			StringBuilder sb = new StringBuilder(data.Length * 3);
			foreach (byte b in data)
				sb.Insert(0, Convert.ToString(b, 16).PadLeft(2, '0'));
			return sb.ToString().ToUpper();
		}
		
		private string ByteArrayToHexString(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 3);
			// Keeps the byte order: {0x12, 0x34} gives "1234".
			foreach (byte b in data)
				sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
			return sb.ToString().ToUpper();
		}


	}
}
