// Stand-in for the ESC/POS network label printer: a TCP listener (port 9100 as the app's
// EthernetPrinter dials) that keeps each job's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Server
{
    public sealed class Printer : TcpDevice
    {
        /// <summary>The bytes of each connection, in order.</summary>
        public readonly List<byte[]> Jobs = new List<byte[]>();
        public event Action<byte[]> Printed;

        public Printer(IPAddress address, int port) : base(address, port)
        {
            Start();
        }

        protected override void Serve(TcpClient client)
        {
            using (client)
            using (var buffer = new MemoryStream())
            {
                client.GetStream().CopyTo(buffer);
                byte[] job = buffer.ToArray();
                lock (Jobs) Jobs.Add(job);
                Printed?.Invoke(job);
            }
        }
    }
}
