/*
 * Helpers that drive the Game scene for the job tests. Start resets the engine, seeds Random,
 * writes the saved level and any extra saved data, sends Console output to Log, registers the
 * prefabs and builds the scene. Playing then waits for play to begin. Run and Until step the
 * engine one Program.FRAME at a time. The other helpers steer through the FingersScript instance
 * or move vehicles directly. The assembly attribute turns off parallel test runs, because the
 * engine, the saved preferences, Console and the fingers instance are shared.
 */
using System;
using System.IO;
using System.Linq;
using DigitalRubyShared;
using SytaVexHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SytaVex.Tests
{
    /// <summary>Plays the Game scene that example/ builds, a frame of 1/60 s at a time.</summary>
    public static class Round
    {
        /// <summary>
        /// Holds everything written to Console since the last Start; the tests search it for
        /// haptic, ad and analytics lines.
        /// </summary>
        public static StringWriter Log;

        /// <summary>The middle of level 1's floor.</summary>
        public static readonly Vector3 Center = new Vector3(15, 0.1f, 15);

        public static GameScene Start(int seed, int level = 1, Action saved = null)
        {
            Engine.Reset();
            UnityEngine.Random.InitState(seed);
            // Level 1 writes no key, so the scene reads whatever Engine.Reset leaves for "level".
            if (level > 1)
            {
                PlayerPrefs.SetInt("level", level);
            }
            // Runs after the reset and the level write, so its values win, and before Build, which
            // reads them.
            saved?.Invoke();
            Log = new StringWriter();
            Console.SetOut(Log);
            GameScene.RegisterPrefabs();
            return GameScene.Build();
        }

        public static GameScene Playing(int seed, int level = 1, Action saved = null)
        {
            GameScene scene = Start(seed, level, saved);
            Assert.True(Until(() => scene.game.status == Game.Status.Playing, 5));
            return scene;
        }

        public static void Run(float seconds)
        {
            Until(() => false, seconds);
        }

        public static bool Until(Func<bool> done, float seconds)
        {
            // The frame count is rounded: 0.5 s at 1/60 s gives 30 frames. done is checked before
            // every frame and once more at the end, so the result reflects the last frame.
            for (int i = 0; i < Mathf.RoundToInt(seconds / Program.FRAME) && !done(); i++)
            {
                Engine.Step(Program.FRAME);
            }
            return done();
        }

        /// <summary>Holds a finger dragged so that the player drives toward the point.</summary>
        public static void DriveToward(GameScene scene, Vector3 point)
        {
            Vector3 from = scene.player.transform.position;
            FingersScript.Instance.FingerDown(0, 0);
            // The steering test shows that a drag along +z drives toward -z, so dragging by
            // (player - point) drives toward the point.
            FingersScript.Instance.FingerMove(from.x - point.x, from.z - point.z);
        }

        /// <summary>Drives the player and keeps the target 3 units ahead of it until a ball hits it.</summary>
        public static bool HitWithBall(GameScene scene, APlayer target)
        {
            float hp = target.hp;
            DriveToward(scene, Center);
            bool hit = Until(() => {
                float angle = scene.player.angle * Mathf.Deg2Rad;
                // Every frame the target is put 3 units ahead along the player's heading (sin and
                // cos of its angle about y), so a ball fired forward meets it. The loop ends when
                // its hp drops, or after 2 s.
                target.transform.position = scene.player.transform.position + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 3;
                return target.hp < hp;
            }, 2);
            FingersScript.Instance.FingerUp();
            return hit;
        }

        /// <summary>Puts a vehicle beside the floor, where it falls.</summary>
        public static void Drop(APlayer player)
        {
            Vector3 at = player.transform.position;
            // Mirrors x beyond -20: a vehicle at x = 15 goes to x = -35, far from the floor centre
            // at x = 15.
            player.transform.position = new Vector3(-20 - at.x, 0.1f, at.z);
        }

        public static void DropOpponents(GameScene scene, int keep = 0)
        {
            // Skip leaves the first keep opponents, in GetIas order, on the floor.
            foreach (IA ia in scene.game.GetIas().Skip(keep))
            {
                Drop(ia);
            }
        }

        public static Material Body(APlayer player)
        {
            // The body colour lives in the second material of the renderer named "Group 1".
            return player.skin.GetComponentsInChildren<MeshRenderer>().First(r => r.name == "Group 1").materials[1];
        }
    }
}
