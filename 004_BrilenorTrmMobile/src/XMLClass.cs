using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace Brilenor.Trm.Mobile
{
    /// <summary>
    /// The zipped forms that Trm/Login, Trm/GetNotes and Trm/GetCarNos answer in, and that the
    /// device keeps in its preferences: a DataSet as GZip of its XML with the schema (so each
    /// column keeps its type), and a dictionary as Base64 of GZipped JSON.
    /// </summary>
    public static class XMLClass
    {
        public static byte[] ZipDataSet(DataSet dataSet)
        {
            using (var buffer = new MemoryStream())
            {
                using (var zip = new GZipStream(buffer, CompressionLevel.Optimal))
                    dataSet.WriteXml(zip, XmlWriteMode.WriteSchema);
                return buffer.ToArray();
            }
        }

        public static DataSet UnZipDataSet(byte[] bytes)
        {
            var dataSet = new DataSet();
            using (var zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                dataSet.ReadXml(zip, XmlReadMode.ReadSchema);
            return dataSet;
        }

        public static string ZipDictionary(Dictionary<int, string> dictionary)
        {
            return ZipHelper.GZipCompressString(JsonConvert.SerializeObject(dictionary));
        }

        public static Dictionary<int, string> UnZipDictionary(string zipped)
        {
            return JsonConvert.DeserializeObject<Dictionary<int, string>>(ZipHelper.GZipDecompressString(zipped));
        }
    }
}
