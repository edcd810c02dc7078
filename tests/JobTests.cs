/*
 * End-to-end tests that play the Game scene through Round's helpers and check one gameplay job per
 * test. The jobs are round start and spawning, steering, shooting and reloading, hits and
 * knockback, opponent movement, winning and losing, the HUD, wall hazards and water colour, saved
 * items and pseudo, and the order of ad and analytics events. Every test begins with Round.Start
 * or Round.Playing under its own seed. Those reset the engine, so a test depends only on what it
 * sets up and on the saved data it writes. Chunk and wall counts are checked against the level
 * grid through Count.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DigitalRubyShared;
using SytaVexHost;
using UnityEngine;
using Xunit;

namespace SytaVex.Tests
{
    /// <summary>One test per job of the design, through the scene that the host builds.</summary>
    public class JobTests
    {
        /// <summary>
        /// Counts the grid cells whose character appears in kinds; for a row "fFF", kinds "fF"
        /// counts 3 and kinds "F" counts 2.
        /// </summary>
        static int Count(LevelJson level, string kinds)
        {
            return level.grid.Sum(row => row.Count(c => kinds.Contains(c)));
        }

        [Fact]
        public void StartRoundSpawnsEveryoneOnDistinctChunksThenPlays()
        {
            GameScene scene = Round.Start(1);
            // Half a second in, the round must still be waiting: play does not begin at once.
            Round.Run(0.5f);
            Assert.Equal(Game.Status.Waiting, scene.game.status);

            Assert.True(Round.Until(() => scene.game.status == Game.Status.Playing, 5));
            LevelJson level = Utils.GetMaps()[0];
            APlayer[] players = scene.game.GetPlayers();
            Assert.Equal(10, players.Length);
            // Ten distinct (x, z) pairs means no two players share a spawn point on the floor.
            Assert.Equal(10, players.Select(p => (p.transform.position.x, p.transform.position.z)).Distinct().Count());
            // Both 'f' and 'F' cells become map chunks, and only the 'F' ones become walls.
            Assert.Equal(Count(level, "fF"), scene.game.GetMapChunk().Length);
            Assert.Equal(Count(level, "F"), scene.game.GetWalls().Length);
            Assert.Equal(Utils.StringToColor(Utils.colors[0]), scene.player.color);

            // touch8 is shown at the start of play and must be hidden 2.1 s later.
            Assert.True(scene.touch8.gameObject.activeSelf);
            Round.Run(2.1f);
            Assert.False(scene.touch8.gameObject.activeSelf);

            // A new start while the last one's chunks and late opponents are still there.
            scene = Round.Start(1);
            Round.Run(0.5f);
            // Resetting the map during this start must not disturb spawning: the same counts hold
            // below.
            scene.game.map.Reset();
            Assert.True(Round.Until(() => scene.game.status == Game.Status.Playing, 5));
            players = scene.game.GetPlayers();
            Assert.Equal(10, players.Length);
            Assert.Equal(10, players.Select(p => (p.transform.position.x, p.transform.position.z)).Distinct().Count());
            Assert.Equal(Count(level, "fF"), scene.game.GetMapChunk().Length);
        }

        [Fact]
        public void SteerDragTurnsAndDrivesThePlayerWithTheCameraAndArrow()
        {
            GameScene scene = Round.Playing(2);
            Vector3 start = scene.player.transform.position;
            // A drag of +1 along the screen's second axis drives the player toward -z; about 3
            // units in one second, with heading 180°.
            FingersScript.Instance.FingerDown(0, 0);
            FingersScript.Instance.FingerMove(0, 1);
            Round.Run(1);

            Vector3 moved = scene.player.transform.position - start;
            Assert.InRange(moved.z, -3.1f, -2.8f);
            Assert.InRange(moved.x, -0.01f, 0.01f);
            Assert.Equal(180, scene.player.transform.eulerAngles.y, 1);
            // The camera follows at a fixed offset of (0, 20, 12) from the player.
            Assert.True(Vector3.Distance(scene.cam.transform.position, scene.player.transform.position + new Vector3(0, 20, 12)) < 0.1f);

            SpriteRenderer arrow = scene.player.GetComponentsInChildren<SpriteRenderer>().First(r => r.name.StartsWith("TargetArrow"));
            APlayer closest = scene.game.GetClosestPlayer(scene.player.transform.position);
            float distance = Vector3.Distance(scene.player.transform.position, closest.transform.position);
            // Alpha is 1 - distance/30, floored at 0.2: a distance of 15 gives 0.5, and 24 or more
            // gives 0.2. It is compared to one decimal place.
            Assert.Equal(Math.Max(0.2f, 1 - distance / 30), arrow.color.a, 1);
        }

        [Fact]
        public void ShootWhileMovingAndReloadStandingStill()
        {
            GameScene scene = Round.Playing(3);
            // A non-default projectile size lets the test check that the fired ball's scale
            // follows it.
            scene.player.projectilSize = 0.5f;
            Round.DriveToward(scene, Round.Center);
            // Driving alone must make the player fire within a second.
            Assert.True(Round.Until(() => scene.game.GetBalls().Any(b => b.player == scene.player), 1));
            Ball ball = scene.game.GetBalls().First(b => b.player == scene.player);
            Round.Run(0.35f);
            Assert.Equal(0.5f, ball.transform.localScale.x, 3);
            // The ball moves at speed 8 along the player's forward direction.
            Assert.True(Vector3.Distance(ball.rb.velocity, scene.player.transform.forward * 8) < 0.1f);
            Round.Run(0.7f);
            // A range, not a value, so one shot more or fewer from frame timing still passes.
            Assert.InRange(scene.player.nbAmmo, 25, 27);
            Round.Run(0.5f);
            // ball == null turns true once the ball is destroyed; by now it has been out for about
            // 1.5 s.
            Assert.True(ball == null);

            // Lifting the finger stops the player, and standing still must refill 4 to 6 ammo in
            // half a second.
            FingersScript.Instance.FingerUp();
            int ammo = scene.player.nbAmmo;
            Round.Run(0.5f);
            Assert.InRange(scene.player.nbAmmo - ammo, 4, 6);

            // With no ammo the player still drives; ammo stays 0, and the distance range fixes the
            // speed over half a second.
            scene.player.nbAmmo = 0;
            Vector3 start = scene.player.transform.position;
            Round.DriveToward(scene, Round.Center);
            Round.Run(0.5f);
            Assert.Equal(0, scene.player.nbAmmo);
            Assert.InRange(Vector3.Distance(start, scene.player.transform.position), 2.2f, 2.3f);
        }

        [Fact]
        public void BallsHitVehiclesKnockBackAndFallsEliminate()
        {
            GameScene scene = Round.Playing(4);
            IA[] ias = scene.game.GetIas();
            IA target = ias[0];
            Assert.True(Round.HitWithBall(scene, target));
            Assert.Equal(950, target.hp);
            Assert.Equal(0.22f, scene.player.projectilSize, 3);
            // The hit flashes the target's body white, and within 0.15 s it is back to its own
            // colour.
            Assert.Equal(Color.white, Round.Body(target).color);
            Round.Run(0.15f);
            Assert.Equal(target.color, Round.Body(target).color);

            Round.Run(0.1f);
            Vector3 start = scene.player.transform.position;
            // Placing an opponent 0.9 units to the player's +x side makes them collide on the next
            // frame, which must log a haptic warning and stun the player.
            ias[1].transform.position = start + new Vector3(0.9f, 0, 0);
            Round.Run(Program.FRAME);
            Assert.Contains("[Haptic] Warning", Round.Log.ToString());
            Assert.Equal(APlayer.EStatus.Stun, scene.player.Status);
            Round.Run(0.5f);
            // The knockback pushes the player 0.675 units toward -x, after which the status is
            // Reload.
            Assert.Equal(start.x - 0.675f, scene.player.transform.position.x, 2);
            Assert.Equal(APlayer.EStatus.Reload, scene.player.Status);

            IA faller = ias[2];
            Round.Drop(faller);
            // faller == null is the destroyed check; the C# reference below still reaches its
            // elimination information.
            Assert.True(Round.Until(() => faller == null, 2));
            PlayerElimination.EleminationInformation info = faller.GetEliminationInformation();
            Assert.Equal(PlayerElimination.EleminationType.Fall, info.how);
            Assert.Equal(faller.name, info.playerHowEliminateHim);
        }

        [Fact]
        public void OpponentsMoveAndBackOffFromTheEdge()
        {
            GameScene scene = Round.Playing(5);
            IA[] ias = scene.game.GetIas();
            Vector3[] before = ias.Select(ia => ia.transform.position).ToArray();
            Round.Run(1);
            // More than half must move over 0.5 units; ias.Length / 2 is integer division, so with
            // 9 opponents 5 must move.
            Assert.True(ias.Where((ia, i) => Vector3.Distance(before[i], ia.transform.position) > 0.5f).Count() > ias.Length / 2);

            // Skips any opponent destroyed during the last second.
            IA edge = ias.First(ia => ia != null);
            // Near the edge at x = -1.8 and turned toward -x, the opponent must turn back (x
            // grows) without falling (y stays above 0).
            edge.transform.position = new Vector3(-1.8f, 0.1f, 15);
            edge.SetStartAngle(270);
            Round.Run(0.5f);
            Assert.True(edge.transform.position.x > -1.8f);
            Assert.True(edge.transform.position.y > 0);
        }

        [Fact]
        public void WinningSavesTheNextLevelAndTheNextRoundPlaysIt()
        {
            GameScene scene = Round.Playing(6);
            Round.DropOpponents(scene);
            Assert.True(Round.Until(() => scene.game.status == Game.Status.Finnish, 3));
            Assert.Equal("1st", scene.endText.text);
            Assert.True(scene.endScreen.activeSelf);
            Assert.Equal(2, DataManager.GetLevel());
            Assert.True(StaticData.UnlockNewItem);
            // After 1.9 s no scene has been loaded yet, and MainMenu must load within the next 0.2
            // s.
            Round.Run(1.9f);
            Assert.Null(Engine.LoadedScene);
            Assert.True(Round.Until(() => Engine.LoadedScene == "MainMenu", 0.2f));

            // Built without Start, so the engine keeps the saved level 2 and the round uses the
            // second map.
            GameScene next = GameScene.Build();
            Assert.True(Round.Until(() => next.game.status == Game.Status.Playing, 5));
            Assert.Equal("2", next.levelText.text);
            Assert.Equal(Count(Utils.GetMaps()[1], "fF"), next.game.GetMapChunk().Length);
        }

        [Fact]
        public void EliminatedHumanRanksBehindTheSurvivors()
        {
            GameScene scene = Round.Playing(7);
            // Keeps the first two opponents and drops the rest, then drops the human, who must
            // rank 3rd behind the two survivors without the level advancing.
            Round.DropOpponents(scene, 2);
            Assert.True(Round.Until(() => scene.game.GetIas().Length == 2, 3));
            Round.Drop(scene.player);
            Assert.True(Round.Until(() => scene.game.status == Game.Status.Finnish, 3));
            Assert.Equal("3rd", scene.endText.text);
            Assert.Equal(1, DataManager.GetLevel());
            Assert.False(StaticData.UnlockNewItem);
        }

        [Fact]
        public void HudShowsPlatesRankingLevelAndFps()
        {
            GameScene scene = Round.Playing(8);
            foreach (APlayer p in scene.game.GetPlayers())
            {
                PlayerInformation plate = p.GetComponentInChildren<PlayerInformation>();
                Assert.Equal(p.name, plate.textName.text);
                Assert.Equal(p != scene.player, plate.flagSpriteRend.gameObject.activeSelf);
                if (p != scene.player)
                {
                    Assert.NotNull(plate.flagSpriteRend.sprite);
                    // Gives each opponent a distinct hp of 500 plus its ID; the ranking checked
                    // below must then put the player in row 0.
                    p.hp = 500 + p.ID;
                }
            }
            Round.Run(0.5f);
            Assert.Equal("1. " + scene.player.name, scene.scoreRows[0].text);
            Assert.Equal(scene.scorePanel.playerColor, scene.scoreRows[0].color);
            Assert.Equal(scene.scorePanel.otherColor, scene.scoreRows[1].color);
            Assert.StartsWith("2. ", scene.scoreRows[1].text);
            Assert.Equal("1", scene.levelText.text);
            // The frame time is fixed at Program.FRAME, so the counter must show 60.
            Assert.Equal("60 fps", scene.fpsText.text);
        }

        [Fact]
        public void WallsSwitchTheirHazardsAndTheWaterTakesTheLevelColour()
        {
            GameScene scene = Round.Playing(9);
            Wall[] walls = scene.game.GetWalls();
            // Records which walls have their particles playing at the start; after 5.1 s every one
            // of those must have stopped.
            bool[] on = walls.Select(w => w.GetComponentInChildren<ParticleSystem>().isPlaying).ToArray();
            Assert.Contains(true, on);
            Round.Run(5.1f);
            Assert.All(walls.Where((w, i) => on[i]), w => Assert.False(w.GetComponentInChildren<ParticleSystem>().isPlaying));
            Assert.Equal(Utils.StringToColor("#00A881"), scene.lowPolyWater.material.color);
        }

        [Fact]
        public void SavedItemsDressThePlayerAndOpponentsWearUnlockedOnes()
        {
            // The setup runs after the engine reset and before the scene is built, so these saved
            // item indices dress the player's vehicle.
            GameScene scene = Round.Playing(10, 3, () => {
                PlayerPrefs.SetInt("gun", 2);
                PlayerPrefs.SetInt("wing", 3);
                PlayerPrefs.SetInt("spoiler", 1);
                PlayerPrefs.SetInt("accessory", 4);
                PlayerPrefs.SetInt("color", 5);
            });
            string[] items = scene.player.skin.GetComponentsInChildren<Transform>().Select(t => t.name).ToArray();
            Assert.Contains("GunA2(Clone)", items);
            Assert.Contains("WingA3(Clone)", items);
            Assert.Contains("SpoilerA1(Clone)", items);
            Assert.Contains("AccessoryA4(Clone)", items);
            Assert.Equal(Utils.StringToColor(Utils.colors[5]), Round.Body(scene.player).color);

            // The pattern takes the one-digit index from names such as "WingA3(Clone)", giving 3.
            int[] worn = scene.game.GetIas().SelectMany(ia => ia.skin.GetComponentsInChildren<Transform>())
                .Select(t => Regex.Match(t.name, @"A(\d)\(Clone\)")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            // Each opponent must wear exactly four indexed items, and together they must use
            // exactly the indices 0, 1 and 2.
            Assert.Equal(4 * scene.game.GetIas().Length, worn.Length);
            Assert.Equal(new[] { 0, 1, 2 }, worn.Distinct().OrderBy(n => n));
        }

        [Fact]
        public void SavedPseudoAndLevelAreReadAndKeptInTheFile()
        {
            GameScene scene = Round.Playing(11, 2, () => PlayerPrefs.SetString("pseudo", "Zed"));
            Assert.Equal("Zed", scene.player.name);
            Assert.Equal("2", scene.levelText.text);
            Round.DropOpponents(scene);
            Assert.True(Round.Until(() => scene.game.status == Game.Status.Finnish, 3));
            // Winning must write the file holding both the saved pseudo and the substring i3.
            string saved = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
            Assert.Contains("Zed", saved);
            Assert.Contains("i3", saved);
        }

        [Fact]
        public void RoundShowsTheBannerLogsProgressionAndShowsTheInterstitialFromLevelTwo()
        {
            GameScene scene = Round.Playing(12, 2);
            Round.DropOpponents(scene);
            Assert.True(Round.Until(() => Engine.LoadedScene == "MainMenu", 5));
            string log = Round.Log.ToString();
            // IndexOf gives -1 for a missing line, so the next assertion requires all five lines,
            // and the one after requires them in this order.
            int[] at = new[] {
                "[Ads] Banner shown", "[GameAnalytics] Progression Start", "[GameAnalytics] Progression Complete",
                "[Ads] Interstitial shown", "[Ads] Banner hidden"
            }.Select(line => log.IndexOf(line)).ToArray();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
        }
    }
}
