// Stand-in for the roadside camera at a station: a TCP listener on port 63210 that greets each
// connection with its id ("TSFCAM^<version>^<36-character id>"), then answers "snap^<time>#"
// with a blank placeholder JPEG, takes "set_guid:<id>" as its new id, and closes on "Hello" or "quit".
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Server
{
    public sealed class Camera : TcpDevice
    {
        public const int Port = 63210;
        public string Id;
        /// <summary>The commands the phone sent, in order.</summary>
        public readonly List<string> Commands = new List<string>();

        public Camera(IPAddress address, string id) : base(address, Port)
        {
            Id = id;
            Start();
        }

        protected override void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                byte[] greeting = Encoding.ASCII.GetBytes("TSFCAM^1.0^" + Id);
                stream.Write(greeting, 0, greeting.Length);
                var buffer = new byte[256];
                int n;
                try { n = stream.Read(buffer, 0, buffer.Length); }
                catch (Exception) { return; }
                string command = Encoding.ASCII.GetString(buffer, 0, n);
                lock (Commands) Commands.Add(command);
                if (command.StartsWith("snap^"))
                {
                    byte[] jpeg = Jpeg();
                    stream.Write(jpeg, 0, jpeg.Length);
                }
                else if (command.StartsWith("set_guid:")) Id = command.Substring(9).Trim();
            }
        }

        /// <summary>A blank 8x8 grey JPEG.</summary>
        static byte[] Jpeg()
        {
            return Convert.FromBase64String("/9j/2wBDAAEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQH/wAALCAAIAAgBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAA/8QAFBABAAAAAAAAAAAAAAAAAAAA/9oACAEBAAA/AD//2Q==");
        }
    }
}
