// The listener the backend's network device stand-ins share (printer, camera, object storage): it
// takes each connection on a task of its own and hands it to the device.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Server
{
    public abstract class TcpDevice
    {
        readonly TcpListener listener;

        protected TcpDevice(IPAddress address, int port) { listener = new TcpListener(address, port); }

        protected IPEndPoint EndPoint { get { return (IPEndPoint)listener.LocalEndpoint; } }

        /// <summary>Starts listening, once the device is ready to answer.</summary>
        protected void Start()
        {
            listener.Start();
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        /// <summary>Answers one connection, and closes it.</summary>
        protected abstract void Serve(TcpClient client);

        public void Stop() { listener.Stop(); }
    }
}
