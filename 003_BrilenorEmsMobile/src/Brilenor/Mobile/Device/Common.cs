/*
 * Converts between hex strings and byte arrays, keeping the byte order in both directions.
 */
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace Brilenor.Mobile.Device
{
	public class Common
	{
        public byte[] HexStringToByteArray(string hexStr)
        {
			int nLen = hexStr.Length / 2;
			byte[] buffer = new byte[nLen];
			for (int i = 0; i < nLen; ++i)
			{
				// Two characters per byte, ignoring an odd last character: "0aB" gives {0x0A}. A
				// non-hex pair throws FormatException.
				string strHex = hexStr.Substring(2 * i, 2);
				buffer[i] = Convert.ToByte(strHex, 16);
			}
			return buffer;
		}

		public string ByteArrayToHexString(byte[] data)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(data.Length * 3);
			foreach (byte b in data)
				sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
			return sb.ToString().ToUpper();
		}

	}
}
