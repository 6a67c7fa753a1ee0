/*
 * Builds printer commands on top of the TCP printer connection: cutting, line output, character
 * scaling, barcode dimensions and two barcode forms, each written as an escape sequence over the
 * open stream. The static Print opens a fresh connection with code page 936 on a worker thread,
 * sends prepared bytes through the chunked Write, and closes it.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace Brilenor.Ems.Mobile
{
    public class GPPrinter : EthernetPrinter
    {
        public static async Task Print(string ip, byte[] data)
        {
            await Task.Run(() =>
            {
                var printer = new GPPrinter();
                printer.Open(ip,936);
                printer.Write(data);
                printer.Close();
            });
        }

        public void Cut()
        {
            this.Write("\x1dVB\x01");
        }

        public void WriteLine(string str)
        {
            this.Write(str + "\n");
        }

        public void Scale(int n)
        {
            // n is clamped to 0–255 and then multiplied by 0x11, so both nibbles of the size byte
            // carry n; n = 2 gives 0x22.
            n = Math.Max(0, Math.Min(n, 255));
            this.Write("\x1d!" + ((char)(0x11 * n)).ToString());
        }

        public void SetBarcodeParam(int height, int width)
        {
            // 设置条码的width
            byte[] widthChar = { 0x1d, (byte)'w', (byte)width };
            this.Write(widthChar);
            this.Write("\n");

            // 设置条码的height
            byte[] heightChar = { 0x1d, (byte)'h', (byte)height };
            this.Write(heightChar);
        }

        public void PrintBarCode(BarcodeType type, string str)
        {
            switch (type)
            {
                case BarcodeType.Code128B:
                    // The length byte counts the two-character "{B" prefix plus the data, so "ABC"
                    // gives 5.
                    int len = 2 + str.Length;
                    string code128Command = "\x1dkI" + ((char)len).ToString() + "{B" + str + "\x00";
                    // ASCII encoding turns any non-ASCII character in the data into '?'.
                    this.Write(Encoding.ASCII.GetBytes(code128Command));
                    break;
                case BarcodeType.Code39:
                    string code39Command = "\x1dk\x04" + str + "\x00";
                    this.Write(Encoding.ASCII.GetBytes(code39Command));
                    break;
            }
        }
    }
}
