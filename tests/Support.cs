using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brilenor.Tests
{
    /// <summary>The backend stand-in, started in the test on a free port with the shipped seed.</summary>
    public sealed class TestBackend : IDisposable
    {
        readonly WebApplication app;
        public readonly Server.Store Store;
        public readonly int Port;

        public TestBackend(string host = "127.0.0.1", int httpsPort = 0)
        {
            // A port found free can be taken before the backend binds it (by a connection's own end); another is tried then.
            for (int attempt = 1; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Parse(host), 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                try
                {
                    app = Server.Backend.Start(Port, Path.Combine(AppContext.BaseDirectory, "seed.json"), out Store, host, httpsPort);
                    return;
                }
                catch (AggregateException) when (attempt < 3) { Store.Storage.Stop(); }
            }
        }

        public string WebApp { get { return "http://127.0.0.1:" + Port + "/jbk/"; } }

        public void Dispose()
        {
            app.StopAsync().Wait();
            // Disposing the application releases its configuration's file watchers.
            app.DisposeAsync().AsTask().Wait();
            Store.Storage.Stop();
        }
    }

    /// <summary>The station network: a network namespace of the phone's own (address 203.0.113.10), joined by a
    /// veth pair to this machine's end (Host), where the backend and the camera listen; the namespace's hosts
    /// file names that end emscomm.example, so the phone reaches the upload host there and finds a name for it.</summary>
    public sealed class StationNetwork : IDisposable
    {
        public const string Host = "203.0.113.20";
        public readonly string Name = "brl" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public StationNetwork()
        {
            Ip("netns add " + Name);
            Directory.CreateDirectory("/etc/netns/" + Name);
            File.WriteAllText("/etc/netns/" + Name + "/hosts", "127.0.0.1 localhost\n" + Host + " emscomm.example\n");
            Ip("link add " + Name + "h type veth peer name " + Name + "p");
            Ip("link set " + Name + "p netns " + Name);
            Ip("addr add " + Host + "/24 dev " + Name + "h");
            Ip("link set " + Name + "h up");
            Ip("netns exec " + Name + " ip addr add 203.0.113.10/24 dev " + Name + "p");
            Ip("netns exec " + Name + " ip link set " + Name + "p up");
            Ip("netns exec " + Name + " ip link set lo up");
        }

        static void Ip(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("ip", args) { RedirectStandardError = true, UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, "ip " + args + ": " + p.StandardError.ReadToEnd());
            }
        }

        public void Dispose()
        {
            Ip("netns del " + Name);
            Directory.Delete("/etc/netns/" + Name, true);
        }
    }

    /// <summary>A phone: a data folder, and the device stand-in run on it with typed commands.</summary>
    public sealed class TestPhone
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "brilenor-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Writes settings into the app's preferences file before a start, as a person could.</summary>
        public TestPhone With(string package, params (string key, string value)[] settings)
        {
            string dir = Path.Combine(DataDir, "shared_prefs");
            Directory.CreateDirectory(dir);
            File.AppendAllLines(Path.Combine(dir, package + ".txt"), settings.Select(s => s.key + "\t" + s.value));
            return this;
        }

        /// <summary>EMS with the policy accepted and pointed at the backend.</summary>
        public static TestPhone Ems(TestBackend backend)
        {
            return new TestPhone().With("com.brilenor.ems.mobile", ("IsAcceptedPrivacyPolicy", "True"), ("ServerAddress", "127.0.0.1"),
                ("ServerPort", backend.Port.ToString()), ("WebAppAddress", backend.WebApp));
        }

        /// <summary>TRM with the policy accepted and pointed at the backend.</summary>
        public static TestPhone Trm(TestBackend backend)
        {
            return new TestPhone().With("com.brilenor.trm.mobile", ("IsAcceptedPrivacyPolicy", "True"), ("ServerAddress", "127.0.0.1"),
                ("ServerPort", backend.Port.ToString()), ("WebAppAddress", "http://127.0.0.1:" + backend.Port + "/Trm/"));
        }

        /// <summary>The app's preference as the phone keeps it, or null.</summary>
        public string Preference(string package, string key)
        {
            string file = Path.Combine(DataDir, "shared_prefs", package + ".txt");
            return File.ReadAllLines(file).Where(l => l.StartsWith(key + "\t")).Select(l => l.Substring(key.Length + 1)).LastOrDefault();
        }

        /// <summary>The device as it is after the employee logged in on it.</summary>
        public TestPhone LoggedIn(string employeeNo)
        {
            return With("com.brilenor.ems.mobile", ("IsLogin", "True"), ("EmployeeNo", employeeNo));
        }

        /// <summary>Starts the app, gives the commands, quits, and returns what the screen showed.</summary>
        /// <summary>Options the device is started with (--brand, --api).</summary>
        public string Options = "";
        /// <summary>The network namespace the device runs in, if not this machine's own.</summary>
        public string Namespace;

        public string Run(string app, params string[] commands)
        {
            string device = "\"" + Path.Combine(AppContext.BaseDirectory, "Device.dll") + "\" " + app + " \"" + DataDir + "\" " + Options;
            var start = Namespace == null ? new ProcessStartInfo("dotnet", device) : new ProcessStartInfo("ip", "netns exec " + Namespace + " dotnet " + device);
            // The phone trusts the upload host's certificate.
            start.Environment["SSL_CERT_FILE"] = Path.Combine(AppContext.BaseDirectory, "emscomm.crt");
            start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
            start.UseShellExecute = false;
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                foreach (var c in commands) process.StandardInput.WriteLine(c);
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEndAsync().Result;
                Assert.True(process.WaitForExit(120000), "the device did not finish");
                return output + error.Result;
            }
        }
    }

    public static class Screen
    {
        /// <summary>The last screen printed after the given command.</summary>
        public static string After(string transcript, string command)
        {
            int at = transcript.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
            Assert.True(at >= 0, "no command \"" + command + "\" in:\n" + transcript);
            int next = transcript.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
            return next < 0 ? transcript.Substring(at) : transcript.Substring(at, next - at);
        }
    }
}
