// The host: plays one round of the Game scene on the engine stand-in, or, with `ad`, runs the
// cross-promotion ad module against the ad server stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using AdServerStandIn;
using DigitalRubyShared;
using SytaVex;
using SytaVex.GameUtils;
using UnityEngine;

namespace SytaVexHost
{
    /// <summary>
    /// Main picks the mode from the first argument. The round mode parses options, registers
    /// prefabs before building the scene, then steps the engine frame by frame and prints the
    /// result.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each step advances the engine 1/60 s, so the default 300 s round is 18000 steps.
        /// </summary>
        public const float FRAME = 1f / 60;

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "ad")
            {
                return RunAd();
            }

            // --seconds N caps the round, --seed N seeds Unity's random, and any other argument is
            // a drag "x,y,duration". For example, "40,0,2" moves the finger to (40,0) and holds it
            // there for 2 s. Floats parse with the invariant culture, so a decimal point works on
            // any locale.
            float seconds = 300;
            List<float[]> drags = new List<float[]>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds")
                {
                    seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--seed")
                {
                    UnityEngine.Random.InitState(int.Parse(args[++i]));
                }
                else
                {
                    drags.Add(Array.ConvertAll(args[i].Split(','), s => float.Parse(s, CultureInfo.InvariantCulture)));
                }
            }

            GameScene.RegisterPrefabs();
            GameScene scene = GameScene.Build();
            Console.WriteLine("Level " + DataManager.GetLevel());

            HashSet<APlayer> present = new HashSet<APlayer>();
            float time = 0;
            int drag = 0;
            float dragEnd = 0;
            // With at least one drag, the finger goes down at (0,0) before the first frame. Drag
            // positions are therefore also distances from the down point, which is what pans
            // report.
            bool down = drags.Count > 0;
            if (down)
            {
                FingersScript.Instance.FingerDown(0, 0);
            }
            while (Engine.LoadedScene != "MainMenu" && time < seconds)
            {
                // dragEnd is the time the current drag ends. Drags "10,0,1" and "0,10,2" move the
                // finger to (10,0) at t 0 and to (0,10) at t ≈ 1, then lift it at t ≈ 3. Each move
                // happens before Step, so that frame's pan already sees it.
                if (down && time >= dragEnd)
                {
                    if (drag < drags.Count)
                    {
                        FingersScript.Instance.FingerMove(drags[drag][0], drags[drag][1]);
                        dragEnd += drags[drag++][2];
                    }
                    else
                    {
                        FingersScript.Instance.FingerUp();
                        down = false;
                    }
                }
                Engine.Step(FRAME);
                time += FRAME;
                // Joins and eliminations are printed only on frames after which the engine reports
                // no loaded scene.
                if (Engine.LoadedScene == null)
                {
                    PrintChanges(scene, present);
                }
            }

            Console.WriteLine("End screen: " + scene.endText.text);
            Console.WriteLine("Ranking:");
            foreach (UnityEngine.UI.Text row in scene.scoreRows)
            {
                Console.WriteLine("  " + row.text);
            }
            // The level is read again here, so a round that calls NextLevel shows a saved level
            // one above the one printed at the start.
            Console.WriteLine("Saved level: " + DataManager.GetLevel());
            return 0;
        }

        /// <summary>Prints each player who joined or left the game since the last call.</summary>
        public static void PrintChanges(GameScene scene, HashSet<APlayer> present)
        {
            // present is the caller's set, kept across calls. The first call prints every player
            // as joining. Looping over a copy lets present lose players during the loop. When the
            // elimination record's playerEliminate is empty, the player's own name is printed
            // instead.
            List<APlayer> now = new List<APlayer>(scene.game.GetPlayers());
            foreach (APlayer p in new List<APlayer>(present))
            {
                if (!now.Contains(p))
                {
                    PlayerElimination.EleminationInformation e = p.GetEliminationInformation();
                    Console.WriteLine("Eliminated: " + (e.playerEliminate == "" ? p.name : e.playerEliminate)
                        + " by " + e.playerHowEliminateHim + " (" + e.how + ")");
                    present.Remove(p);
                }
            }
            foreach (APlayer p in now)
            {
                // HashSet.Add returns false for a player already present, so each player is
                // announced once.
                if (present.Add(p))
                {
                    Console.WriteLine("Player " + p.name + (p == scene.player ? " (you)" : ""));
                }
            }
        }

        /// <summary>The ad module's object: Config in dev mode, Ads and Utils wired, then activated.</summary>
        public static SytaVex.GameUtils.Utils BuildAdModule()
        {
            // The object stays inactive while the components are added and wired, so config and
            // ads are set before any of them wakes.
            GameObject module = new GameObject("GameUtils");
            module.SetActive(false);
            Config config = module.AddComponent<Config>();
            config.isDevMode = true;
            config.gameKey = "sytavex";
            SytaVex.GameUtils.Utils utils = module.AddComponent<SytaVex.GameUtils.Utils>();
            utils.config = config;
            utils.ads = module.AddComponent<Ads>();
            module.SetActive(true);
            return utils;
        }

        /// <summary>Requests an ad and runs frames until Utils hands the answer over; false when none came.</summary>
        public static bool RequestAd(SytaVex.GameUtils.Utils utils, out AdJson answer)
        {
            // Polls at most 500 times, sleeping 10 ms and stepping one frame each time, so it
            // gives up after at least about 5 s. answered, not received, decides the result, so an
            // answer that is null still counts as answered.
            AdJson received = null;
            bool answered = false;
            utils.RequestAd(ad => { received = ad; answered = true; });
            for (int i = 0; i < 500 && !answered; i++)
            {
                Thread.Sleep(10);
                Engine.Step(FRAME);
            }
            answer = received;
            return answered;
        }

        /// <summary>Waits up to 5 s for the server to have received that many queries.</summary>
        public static void WaitForQueries(AdServer server, int count)
        {
            // Returns once count queries have arrived or after 500 polls of 10 ms, whichever comes
            // first; the caller is not told which.
            for (int i = 0; i < 500 && server.Queries.Count < count; i++)
            {
                Thread.Sleep(10);
            }
        }

        static int RunAd()
        {
            // using disposes the server, which stops the listener, on every return path.
            using (AdServer server = new AdServer(3000))
            {
                server.Start();
                SytaVex.GameUtils.Utils utils = BuildAdModule();
                Ads ads = utils.ads;
                Engine.Step(FRAME);

                // The answer is written straight into the Ads component, the ad whose ids Utils
                // sends with display and click.
                RequestAd(utils, out ads.ad);
                AdJson ad = ads.ad;
                Console.WriteLine(ad == null ? "No ad" : "Ad: " + ad.name + " (game " + ad.game_id + ", video " + ad.video_id + ") " + ad.link);
                if (ad != null)
                {
                    utils.DisplayAd();
                    utils.ClickAd();
                }
                // Three queries are expected: request, display and click. Without an ad, display
                // and click are not called, so the wait can run its full 5 s.
                WaitForQueries(server, 3);
                Console.WriteLine("Server received:");
                // The server thread adds queries under this same lock, so the list cannot change
                // while it is printed.
                lock (server.Queries)
                {
                    server.Queries.ForEach(query => Console.WriteLine("  " + query));
                }
                // The exit code is 1 when no ad came, else 0.
                return ads.ad == null ? 1 : 0;
            }
        }
    }
}
