// Stands in for the studio's cross-promotion ad service (not rebuilt): answers on localhost under /v1/ads/.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace AdServerStandIn
{
    public class AdServer : IDisposable
    {
        // game_key, game_id, video_id, link, video, name
        static readonly string[][] inventory = {
            new[] { "a1b2c3", "11", "101", "https://play.example.com/store/apps/details?id=com.example.rollingblocks", "https://cdn.example.com/promo/rollingblocks.mp4", "Rolling Blocks" },
            new[] { "d4e5f6", "12", "102", "https://play.example.com/store/apps/details?id=com.example.skyhopper", "https://cdn.example.com/promo/skyhopper.mp4", "Sky Hopper" },
            new[] { "0a9b8c", "13", "103", "https://play.example.com/store/apps/details?id=com.example.paintdash", "https://cdn.example.com/promo/paintdash.mp4", "Paint Dash" },
        };

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, int> devices = new Dictionary<string, int>();
        int next;

        public List<string> Queries { get; } = new List<string>();

        public AdServer(int port = 3000) {
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public void Start() {
            listener.Start();
            Task.Run(async () => {
                while (listener.IsListening) {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                    Answer(ctx);
                }
            });
        }

        public void Stop() {
            if (listener.IsListening) listener.Stop();
        }

        public void Dispose() {
            Stop();
            listener.Close();
        }

        void Answer(HttpListenerContext ctx) {
            lock (Queries) Queries.Add(ctx.Request.RawUrl);
            string path = ctx.Request.Url.AbsolutePath;
            int status = 200;
            string body;
            if (path == "/v1/ads/request") {
                body = "{\"data\": " + PickAd(ctx.Request.QueryString["device_key"] ?? "") + "}";
            } else if (path == "/v1/ads/display" || path == "/v1/ads/click") {
                body = "{\"data\": null}";
            } else {
                status = 404;
                body = "{\"error\": \"not found\"}";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            try {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            } catch (Exception) { }
        }

        // The next ad of the inventory, with the id this server gives the asking device.
        string PickAd(string deviceKey) {
            int device;
            string[] ad;
            lock (devices) {
                if (!devices.TryGetValue(deviceKey, out device)) devices[deviceKey] = device = devices.Count + 1;
                ad = inventory[next++ % inventory.Length];
            }
            return "{\"game_key\": \"" + ad[0] + "\", \"game_id\": " + ad[1] + ", \"video_id\": " + ad[2] + ", \"device_id\": " + device
                + ", \"link\": \"" + ad[3] + "\", \"video\": \"" + ad[4] + "\", \"name\": \"" + ad[5] + "\"}";
        }
    }
}
