// The device stand-in's console: `dotnet run --project stubs/Device -- ems [data folder]`.
using System;
using System.IO;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] != "ems")
            {
                Console.WriteLine("usage: Device ems [data folder]");
                return 2;
            }
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "phone-data", args[0]);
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
