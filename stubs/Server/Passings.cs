// The transport registrations of the backend stand-in: the passings the phones save
// (Trm/SavePassingStationRecord) and the photos they put in object storage. Object storage is a
// small listener that takes the raw HTTP request whose head Trm/PutObjectHeader handed out (or the
// PUT to the address Home/PutFileUrl answered, over TLS), keeps the bytes under their path and
// answers with their MD5 as ETag, as the app checks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Server
{
    public class Passing
    {
        public Guid PassingId;
        public int StationId;
        public string CarId;
        public string CompanyId;
        public string InDate;
        public string OutDate;
        public string PhotoName;
        public string Md5;
        public string Memo;
        public string EmployeeNo;
        public string DriverId;
        public string CurQty;
    }

    public partial class Store
    {
        public List<Passing> Passings = new List<Passing>();
        /// <summary>Object storage: the bytes of each object, by its path.</summary>
        public readonly Dictionary<string, byte[]> Objects = new Dictionary<string, byte[]>();
        /// <summary>How many of the next saves fail, as when the server is busy.</summary>
        public int FailingSaves;
        /// <summary>When set, object storage answers this ETag instead of the bytes' MD5.</summary>
        public string WrongETag;
        [Newtonsoft.Json.JsonIgnore] public ObjectStorage Storage;
    }

    public sealed class ObjectStorage : TcpDevice
    {
        readonly Store store;
        public int Port { get { return EndPoint.Port; } }
        public string Host { get { return EndPoint.Address.ToString(); } }

        public ObjectStorage(Store store, IPAddress address) : base(address, 0)
        {
            this.store = store;
            Start();
        }

        public static string Md5(byte[] bytes) { return BitConverter.ToString(MD5.HashData(bytes)).Replace("-", "").ToLowerInvariant(); }

        protected override void Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                // A TLS handshake first: the upload host's links (https://emscomm.example:<port>/...).
                var first = new byte[1];
                if (client.Client.Receive(first, SocketFlags.Peek) == 1 && first[0] == 0x16)
                {
                    var tls = new System.Net.Security.SslStream(stream);
                    tls.AuthenticateAsServer(Backend.Certificate.Value);
                    stream = tls;
                }
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0) return;
                    head.Append((char)b);
                }
                string[] lines = head.ToString().Split("\r\n");
                string[] request = lines[0].Split(' ');
                string path = request[1].Split('?')[0];
                // Only Content-Length sizes a body here. A PUT sent with chunked transfer coding
                // is stored as an empty object, whereas an HTTP/1.1 server decodes the chunks.
                int length = lines.Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)).Select(l => int.Parse(l.Substring(15).Trim())).FirstOrDefault();
                string answer;
                byte[] body = new byte[0];
                // Every method other than PUT is answered as a GET. This includes HEAD, which then
                // gets the object's bytes, whereas under HTTP a HEAD answer carries no body.
                if (request[0] == "PUT")
                {
                    var data = new byte[length];
                    int read = 0;
                    while (read < length)
                    {
                        int n = stream.Read(data, read, length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    lock (store) store.Objects[path] = data;
                    Console.WriteLine("object storage: PUT " + path + " (" + data.Length + " bytes)");
                    answer = "HTTP/1.1 200 OK\r\nETag: \"" + (store.WrongETag ?? Md5(data)) + "\"\r\nContent-Length: 0\r\n\r\n";
                }
                else
                {
                    byte[] data;
                    lock (store) store.Objects.TryGetValue(path, out data);
                    if (data == null) answer = "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n";
                    else
                    {
                        body = data;
                        answer = "HTTP/1.1 200 OK\r\nETag: \"" + Md5(data) + "\"\r\nContent-Length: " + data.Length + "\r\n\r\n";
                    }
                }
                var bytes = Encoding.ASCII.GetBytes(answer).Concat(body).ToArray();
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    public static partial class WebApp
    {
        static string Head(string method, string name, Store store, long length)
        {
            return method + " /trm" + name + " HTTP/1.1\r\nHost: " + store.Storage.Host + ":" + store.Storage.Port + "\r\n"
                + (method == "PUT" ? "Content-Length: " + length + "\r\n" : "") + "Connection: close\r\n\r\n";
        }

        static Reply Passings(string name, Args a, Store store)
        {
            var user = store.ByToken(a["userToken"]);
            switch (name)
            {
                case "SavePassingStationRecord":
                    if (user == null) return Reply.Json(new { Message = "用户令牌无效。", Result = false });
                    if (store.FailingSaves > 0)
                    {
                        store.FailingSaves--;
                        return Reply.Json(new { Message = "服务器忙，请稍后再试。", Result = false });
                    }
                    var passingId = Guid.Parse(a["passingID"]);
                    store.Passings.RemoveAll(p => p.PassingId == passingId);
                    store.Passings.Add(new Passing
                    {
                        PassingId = passingId, StationId = int.Parse(a["stationID"]), CarId = a["carID"], CompanyId = a["companyID"],
                        InDate = a["inDate"], OutDate = a["outDate"], PhotoName = a["photoName"], Md5 = a["MD5"], Memo = a["memo"],
                        EmployeeNo = a["employeeNo"], DriverId = a["driverId"], CurQty = a["curQty"]
                    });
                    return Reply.Json(new { Message = "", Result = true });
                case "PutObjectHeader":
                    if (user == null) return Reply.Json(new { ip = "", port = 0, header = "" });
                    return Reply.Json(new { ip = store.Storage.Host, port = store.Storage.Port, header = Head("PUT", a["name"], store, long.Parse(a["dataLength"])) });
                case "GetObjectHeader":
                    if (user == null) return Reply.Json(new { UserToken = Guid.Empty, ip = "", port = 0, header = "" });
                    return Reply.Json(new { UserToken = store.TokenFor(user), ip = store.Storage.Host, port = store.Storage.Port, header = Head("GET", a["name"], store, 0) });
            }
            return null;
        }
    }
}
