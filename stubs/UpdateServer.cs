/*
 * Stands in for the vendor's update server (api/update/version), which can't be had. It listens on
 * 127.0.0.1 and answers the version query from the release list it is started with: a JSON list of
 * the releases newer than the "version" asked for, newest first, each with "version",
 * "release_note" and "download_url" (the fields the program reads). Point
 * CheckUpdateAPI.Properties.Settings.UpdateApiUrl at its Url.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace CheckUpdateAPI
{
    public class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<Dictionary<string, string>> releases;

        public string Url { get; }

        public UpdateServer(IEnumerable<Dictionary<string, string>> releases)
        {
            this.releases = releases.OrderByDescending(r => new Version(r["version"])).ToList();
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Url = "http://127.0.0.1:" + port + "/api/update/version";
            new Thread(serve) { IsBackground = true }.Start();
        }

        private void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Version asked;
                Version.TryParse(context.Request.QueryString["version"] ?? "", out asked);
                var newer = releases.Where(r => asked == null || new Version(r["version"]) > asked);
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(newer));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
