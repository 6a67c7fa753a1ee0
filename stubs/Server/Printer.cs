// Stand-in for the ESC/POS network label printer: a TCP listener (port 9100 as the app's
// EthernetPrinter dials) that keeps each job's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Server
{
    public sealed class Printer
    {
        readonly TcpListener listener;
        /// <summary>The bytes of each connection, in order.</summary>
        public readonly List<byte[]> Jobs = new List<byte[]>();
        public event Action<byte[]> Printed;

        public Printer(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            listener.Start();
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { return; }
                _ = Task.Run(async () =>
                {
                    using (client)
                    using (var buffer = new MemoryStream())
                    {
                        await client.GetStream().CopyToAsync(buffer);
                        byte[] job = buffer.ToArray();
                        lock (Jobs) Jobs.Add(job);
                        Printed?.Invoke(job);
                    }
                });
            }
        }

        public void Stop() { listener.Stop(); }
    }
}
