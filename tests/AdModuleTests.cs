using System.Net;
using System.Text;
using System.Threading.Tasks;
using AdServerStandIn;
using SytaVex.GameUtils;
using SytaVexHost;
using UnityEngine;
using Xunit;

namespace SytaVex.Tests
{
    /// <summary>The cross-promotion ad module in dev mode, against the ad server stand-in.</summary>
    public class AdModuleTests
    {
        /// <summary>
        /// Fails the test unless RequestAd returns true, then returns the ad it gave out, which can
        /// be null; the no-server test relies on that.
        /// </summary>
        static AdJson Request(GameUtils.Utils utils)
        {
            Assert.True(Program.RequestAd(utils, out AdJson answer));
            return answer;
        }

        [Fact]
        public void RequestHandsTheDecodedAdToTheCallback()
        {
            Engine.Reset();
            using (AdServer server = new AdServer())
            {
                server.Start();
                AdJson ad = Request(Program.BuildAdModule());
                Assert.NotNull(ad);
                Assert.False(string.IsNullOrEmpty(ad.name));
                Assert.False(string.IsNullOrEmpty(ad.game_key));
                Assert.StartsWith("https://", ad.link);
                Assert.True(ad.game_id > 0 && ad.video_id > 0);
            }
        }

        [Fact]
        public void DisplayAndClickCarryThePlatformTheKeysAndTheAd()
        {
            Engine.Reset();
            using (AdServer server = new AdServer())
            {
                server.Start();
                GameUtils.Utils utils = Program.BuildAdModule();
                utils.ads.ad = Request(utils);
                utils.DisplayAd();
                utils.ClickAd();
                // Three queries means the ad request plus display and click; waiting for all of
                // them keeps the checks below from running on a partial list.
                Program.WaitForQueries(server, 3);
                AdJson ad = utils.ads.ad;
                string[] expected = {
                    "platform=0", "current_game_key=sytavex", "device_key=" + SystemInfo.deviceUniqueIdentifier,
                    "&game_key=" + ad.game_key, "game_id=" + ad.game_id, "device_id=" + ad.device_id, "video_id=" + ad.video_id
                };
                // Holding the lock keeps the query list from changing while it is counted and
                // searched.
                lock (server.Queries)
                {
                    Assert.Equal(3, server.Queries.Count);
                    foreach (string path in new[] { "/v1/ads/display?", "/v1/ads/click?" })
                    {
                        // Assert.Single fails if no query or more than one query starts with the
                        // path, so each call must be sent exactly once.
                        string query = Assert.Single(server.Queries, q => q.StartsWith(path));
                        Assert.All(expected, e => Assert.Contains(e, query));
                    }
                }
            }
        }

        [Fact]
        public void AnAnswerThatIsNotJsonDoesNotBlockTheNextRequest()
        {
            Engine.Reset();
            using (HttpListener server = new HttpListener())
            {
                // The module in dev mode must reach this prefix, or the scripted replies below are
                // never read.
                server.Prefixes.Add("http://localhost:3000/");
                server.Start();
                Task.Run(() => {
                    // Answers exactly two requests in order: first a body that is not JSON, then
                    // JSON whose data is null; after that the loop ends and nothing answers.
                    foreach (string body in new[] { "not json", "{\"data\": null}" })
                    {
                        HttpListenerContext ctx = server.GetContext();
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
                GameUtils.Utils utils = Program.BuildAdModule();
                // The reply that is not JSON makes RequestAd return false; the next call must
                // still be answered, which shows the failure left the module able to request
                // again.
                Assert.False(Program.RequestAd(utils, out AdJson ignored));
                Assert.True(Program.RequestAd(utils, out AdJson ad));
                Assert.Null(ad);
            }
        }

        [Fact]
        public void WithNoServerTheCallbackGetsNull()
        {
            Engine.Reset();
            // With nothing listening, RequestAd still returns true, and the ad it gives is null.
            Assert.Null(Request(Program.BuildAdModule()));
        }
    }
}
