// The device stand-in's console: `dotnet run --project stubs/Device -- ems [data folder]`.
using System;
using System.IO;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] != "ems" && args[0] != "trm")
            {
                Console.WriteLine("usage: Device ems|trm [data folder] [--brand <maker>] [--api <level>] [--reader <mac>] [--printer <name>] [--ble-printer <name>]");
                return 2;
            }
            // Options: --brand <maker> and --api <level> set what the phone reports; --reader <mac> puts a BLE NFC
            // card reader near it, --printer <name> a paired classic Bluetooth printer, --ble-printer <name> a BLE one.
            var rest = new System.Collections.Generic.List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--brand" && i + 1 < args.Length) StandIn.Phone.Brand = args[++i];
                else if (args[i] == "--api" && i + 1 < args.Length) StandIn.Phone.SdkInt = int.Parse(args[++i]);
                else if (args[i] == "--reader" && i + 1 < args.Length) Bluetooth.AddReader(args[++i].ToUpperInvariant());
                else if (args[i] == "--printer" && i + 1 < args.Length) Bluetooth.AddPrinter(args[++i], false);
                else if (args[i] == "--ble-printer" && i + 1 < args.Length) Bluetooth.AddPrinter(args[++i], true);
                else rest.Add(args[i]);
            }
            string dataDir = rest.Count > 0 ? rest[0] : Path.Combine(Environment.CurrentDirectory, "phone-data", args[0]);
            Console.WriteLine("phone data: " + Path.GetFullPath(dataDir));
            Console.WriteLine(Phone.Help);
            var phone = Phone.Start(args[0], dataDir);
            phone.Settle(800);
            Console.Write(phone.Render());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Console.WriteLine("> " + line);
                string said = phone.Do(line);
                if (said != null) Console.WriteLine(said);
                phone.Settle();
                Console.Write(phone.Render());
            }
            return 0;
        }
    }
}
