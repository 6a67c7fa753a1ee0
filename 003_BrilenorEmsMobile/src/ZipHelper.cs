/*
 * Turns text into a compact transport string and back. Compressing writes the UTF-8 bytes through
 * GZip into memory and then Base64-encodes the buffer; decompressing decodes the Base64, inflates
 * it and reads the result as UTF-8.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Brilenor.Ems.Mobile
{
    /// <summary>
    /// The *Zipped endpoints' form of a JSON text: Base64 of its UTF-8 bytes, GZipped.
    /// </summary>
    public static class ZipHelper
    {
        public static string GZipCompressString(string text)
        {
            using (var buffer = new MemoryStream())
            {
                using (var zip = new GZipStream(buffer, CompressionLevel.Optimal))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    zip.Write(bytes, 0, bytes.Length);
                }
                // The buffer is read only after the GZip stream is disposed, which flushes the
                // last block and trailer; ToArray still works on the closed MemoryStream.
                return Convert.ToBase64String(buffer.ToArray());
            }
        }

        public static string GZipDecompressString(string zipped)
        {
            using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(zipped)), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
