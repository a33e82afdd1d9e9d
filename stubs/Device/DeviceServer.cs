// Stand-in for the issue-area device, which is not here: it serves /api/v1/info on port 80.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Device
{
    /// <summary>
    /// Holds one status document: GET answers it; POST stores order number and text and activates.
    /// </summary>
    public class DeviceServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JsonObject _document = new JsonObject
        {
            ["state"] = "Deactivated",
            ["last activation"] = Now(),
            ["order_number"] = "",
            ["text"] = "",
            ["color"] = 0,
            ["effect"] = 0
        };
        private volatile bool _stopped;

        public DeviceServer(string address)
        {
            _listener.Prefixes.Add("http://" + address + ":80/api/v1/info/");
        }

        public static void Main(string[] args)
        {
            new DeviceServer(args.Length > 0 ? args[0] : "127.0.0.1").Start();
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _stopped = true;
            _listener.Close();
        }

        private static string Now()
        {
            return DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = _listener.GetContext();
                    if (context.Request.HttpMethod == "POST")
                    {
                        JsonNode body = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                        _document["order_number"] = (string)body["order_number"];
                        _document["text"] = (string)body["text"];
                        _document["state"] = "Activated";
                        _document["last activation"] = Now();
                    }

                    byte[] bytes = Encoding.UTF8.GetBytes(_document.ToJsonString());
                    context.Response.ContentType = "application/json";
                    context.Response.Close(bytes, false);
                }
            }
            catch (Exception) when (_stopped)
            {
                // Stop closed the listener.
            }
        }
    }
}
