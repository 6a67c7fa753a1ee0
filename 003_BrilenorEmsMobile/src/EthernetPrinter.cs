/*
 * Opens a TCP connection to a network printer on port 9100 and sends it either text, encoded with
 * the code page given at open time, or raw bytes. Callers open, write any number of times, then
 * close. Both Write overloads return false and send nothing when no client has been created.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Brilenor.Ems.Mobile
{
    public class EthernetPrinter
    {
        TcpClient PrinterClient;
        int CodePage;

        public bool Open(string lptStr)
        {
            return Open(lptStr, 0);
        }

        /// <summary>
        /// The code page is stored before connecting, so later string writes use it even if the
        /// connection fails. Any connect error is caught and reported only as false.
        /// </summary>
        public bool Open(string lptStr, int codePage)
        {
            CodePage = codePage;
            try
            {
                PrinterClient = new TcpClient(lptStr, 9100);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool Write(string source)
        {
            if (PrinterClient != null)
            {
                byte[] data = Encoding.GetEncoding(CodePage).GetBytes(source);
                PrinterClient.GetStream().Write(data, 0, data.Length);
                return true;
            }
            return false;
        }

        public bool Write(byte[] source)
        {
            if (PrinterClient != null)
            {
                var stream = PrinterClient.GetStream();

                // Sends the buffer in pieces of at most 20 bytes, so a 45-byte array goes out as
                // 20, 20 and 5.
                for (int i = 0, end = source.Length; i < end; i += 20)
                {
                    int size = Math.Min(20, end - i);
                    byte[] tmpChunk = new byte[20];
                    Array.Copy(source, i, tmpChunk, 0, size);
                    stream.Write(tmpChunk, 0, size);
                }
                return true;
            }

            return false;
        }

        public void Close()
        {
            if (PrinterClient != null)
                PrinterClient.Close();
        }

        public enum BarcodeType
        {
            Code128B,
            Code39,
        }
    }
}
