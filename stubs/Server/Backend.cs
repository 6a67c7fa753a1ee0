// The backend stand-in's web server: one ASP.NET Core program on 127.0.0.1 that serves the mobile
// service (under both the EMS and the TRM service paths) and the web app (Home/..., Trm/...) under
// whatever prefix the app's WebAppAddress carries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>One request's parameters, from its query string and its flat JSON body.</summary>
    public sealed class Args
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Args(HttpRequest request, string body)
        {
            UserAgent = request.Headers.UserAgent.ToString();
            Host = request.Host.Host;
            foreach (var kv in request.Query) values[kv.Key] = kv.Value.ToString();
            if (!string.IsNullOrWhiteSpace(body) && body.TrimStart().StartsWith("{"))
                foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(body))
                    values[kv.Key] = kv.Value?.ToString() ?? "";
        }
        /// <summary>The browser's user agent, as the request gave it.</summary>
        public string UserAgent { get; }
        /// <summary>The host name the request was sent to.</summary>
        public string Host { get; }
        /// <summary>The request's body as it came.</summary>
        public byte[] Body { get; set; }
        public string this[string name] { get { return values.TryGetValue(name, out string v) ? v : ""; } }
    }

    /// <summary>What a handler answers: JSON, HTML, plain text or bytes.</summary>
    public sealed class Reply
    {
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body;
        public int Status = 200;
        public static Reply Json(object value) { return new Reply { Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) }; }
        public static Reply Text(string text, string type = "text/plain; charset=utf-8") { return new Reply { ContentType = type, Body = Encoding.UTF8.GetBytes(text) }; }
        public static Reply Html(string html) { return Text(html, "text/html; charset=utf-8"); }
        public static Reply Bytes(byte[] bytes) { return new Reply { ContentType = "application/octet-stream", Body = bytes }; }
        public static Reply NotFound() { return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") }; }
    }

    public static partial class Backend
    {
        public const string ServicePath = "/MobileService/web/";

        /// <summary>The certificate of the upload host (emscomm.example), shipped beside the backend.</summary>
        public static readonly Lazy<X509Certificate2> Certificate = new Lazy<X509Certificate2>(() =>
            X509Certificate2.CreateFromPemFile(Path.Combine(AppContext.BaseDirectory, "emscomm.crt"), Path.Combine(AppContext.BaseDirectory, "emscomm.key")));

        /// <summary>Starts the backend on host:port with the seed's data, and with HTTPS on httpsPort if given.</summary>
        public static WebApplication Start(int port, string seedPath, out Store store, string host = "127.0.0.1", int httpsPort = 0)
        {
            // Labels are GBK text (code page 936), as the printers take it.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var data = store = Store.Load(seedPath);
            data.Storage = new ObjectStorage(data, IPAddress.Parse(host));
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Listen(IPAddress.Parse(host), port);
                if (httpsPort > 0) kestrel.Listen(IPAddress.Parse(host), httpsPort, listen => listen.UseHttps(Certificate.Value));
            });
            var app = builder.Build();
            app.Run(context => Handle(context, data));
            app.StartAsync().Wait();
            return app;
        }

        static async Task Handle(HttpContext context, Store Store)
        {
            string path = context.Request.Path.Value ?? "";
            var raw = new MemoryStream();
            await context.Request.Body.CopyToAsync(raw);
            byte[] body = raw.ToArray();
            var args = new Args(context.Request, Encoding.UTF8.GetString(body)) { Body = body };
            Reply reply;
            lock (Store)
            {
                Store.Calls.Add(path.Substring(path.LastIndexOf('/') + 1));
                int service = path.IndexOf(ServicePath, StringComparison.OrdinalIgnoreCase);
                int update = path.IndexOf(UpdateService.Path, StringComparison.OrdinalIgnoreCase);
                if (service >= 0) reply = MobileService.Handle(path.Substring(service + ServicePath.Length), args, Store);
                else if (update >= 0) reply = UpdateService.Handle(path.Substring(update + UpdateService.Path.Length), args, Store);
                else reply = WebApp.Handle(path, args, Store);
            }
            Console.WriteLine(context.Request.Method + " " + path + " -> " + reply.Status);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            await context.Response.Body.WriteAsync(reply.Body);
        }
    }
}
