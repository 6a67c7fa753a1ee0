// The backend stand-in's command line: `dotnet run --project stubs/Server -- [--port 5080] [--seed seed.json] [--printer-port 9100] [--updates <folder>] [--host <address>] [--camera <address>] [--https <port>]`.
using System;
using System.IO;
using System.Net;
using Microsoft.Extensions.Hosting;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080, printerPort = 9100, httpsPort = 0;
            string updates = null, host = "127.0.0.1", camera = null;
            string seed = Path.Combine(AppContext.BaseDirectory, "seed.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--seed": seed = args[i + 1]; break;
                    case "--printer-port": printerPort = int.Parse(args[i + 1]); break;
                    case "--updates": updates = args[i + 1]; break;
                    case "--host": host = args[i + 1]; break;
                    case "--camera": camera = args[i + 1]; break;
                    case "--https": httpsPort = int.Parse(args[i + 1]); break;
                }
            }
            var app = Backend.Start(port, seed, out Store store, host, httpsPort);
            store.UpdatesFolder = updates;
            Console.WriteLine("backend: http://" + host + ":" + port + "/ (service .../MobileService/web/, web app .../jbk/ and .../Trm/)"
                + (httpsPort > 0 ? ", https://" + host + ":" + httpsPort + "/ (the upload host emscomm.example)" : ""));
            if (printerPort > 0)
            {
                var printer = new Printer(IPAddress.Loopback, printerPort);
                printer.Printed += job => Console.WriteLine("printer: received " + job.Length + " bytes: " + BitConverter.ToString(job, 0, Math.Min(job.Length, 48)));
                Console.WriteLine("printer: 127.0.0.1:" + printerPort);
            }
            if (camera != null)
            {
                // The camera of station 一号站 in the seed.
                new Camera(IPAddress.Parse(camera), "c0ffee00-0000-4000-8000-000000000001");
                Console.WriteLine("camera: " + camera + ":" + Camera.Port);
            }
            app.WaitForShutdown();
            return 0;
        }
    }
}
