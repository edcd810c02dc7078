/*
 * Checks game rules by starting a round through Round, driving it with simulated finger input and
 * elapsed time, and asserting on the scene that results. Scene cases call Round.Start or
 * Round.Playing with their own integer, while the angle, colour and item checks call Utils and
 * CustomPlayer directly. Round.Until polls a condition for up to the given seconds, and Round.Run
 * advances time.
 */
using System.Linq;
using DigitalRubyShared;
using SytaVexHost;
using UnityEngine;
using Xunit;

namespace SytaVex.Tests
{
    /// <summary>The rules that the jobs rest on, through the same scene.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Any number ending in 1, 2 or 3 takes st, nd or rd, except exactly 11, 12 and 13, which
        /// take th. So 111 is expected as 111st.
        /// </summary>
        [Theory]
        [InlineData(1, "1st")]
        [InlineData(2, "2nd")]
        [InlineData(3, "3rd")]
        [InlineData(4, "4th")]
        [InlineData(11, "11th")]
        [InlineData(12, "12th")]
        [InlineData(13, "13th")]
        [InlineData(22, "22nd")]
        [InlineData(111, "111st")]
        public void DisplayRankingWritesTheOrdinal(int rank, string text)
        {
            GameScene scene = Round.Start(1);
            scene.game.DisplayRanking(rank);
            Assert.Equal(text, scene.endText.text);
        }

        /// <summary>
        /// Red rises from 0 to 1 over the upper half of health and green falls over the lower half.
        /// For example, 750 gives (0.5, 1, 0) and 250 gives (1, 0.5, 0).
        /// </summary>
        [Theory]
        [InlineData(1000, 0, 1)]
        [InlineData(750, 0.5f, 1)]
        [InlineData(500, 1, 1)]
        [InlineData(250, 1, 0.5f)]
        [InlineData(0, 1, 0)]
        public void HealthBarGoesFromGreenToYellowToRed(float hp, float red, float green)
        {
            GameScene scene = Round.Playing(2);
            scene.player.hp = hp;
            PlayerInformation plate = scene.player.GetComponentInChildren<PlayerInformation>();
            Assert.Equal(new Color(red, green, 0), plate.image.color);
            // The slider holds the raw health fraction.
            Assert.Equal(hp / APlayer.MAX_HP, plate.healthFill.value);
        }

        /// <summary>
        /// The expected facing is opposite the drag. A drag of (1, 1) points to 45 degrees, so the
        /// player faces 225.
        /// </summary>
        [Theory]
        [InlineData(1, 1, 225)]
        [InlineData(1, -1, 315)]
        [InlineData(-1, -1, 45)]
        [InlineData(-1, 1, 135)]
        [InlineData(1, 0, 270)]
        public void PannedFacesAwayFromTheDragInEachQuadrant(float dx, float dy, float facing)
        {
            GameScene scene = Round.Playing(3);
            FingersScript.Instance.FingerDown(0, 0);
            FingersScript.Instance.FingerMove(dx, dy);
            Round.Run(Program.FRAME);
            // The angle is folded into 0 to 360 before comparing, so -135 reads as 225. Precision
            // is three decimals.
            Assert.Equal(facing, (scene.player.angle % 360 + 360) % 360, 3);
            Assert.Equal(APlayer.EStatus.Move, scene.player.Status);
        }

        /// <summary>
        /// A finger held without moving should neither move the player nor spend ammo.
        /// </summary>
        [Fact]
        public void ZeroDragIsIgnored()
        {
            GameScene scene = Round.Playing(3);
            Vector3 start = scene.player.transform.position;
            FingersScript.Instance.FingerDown(0, 0);
            Round.Run(0.5f);
            Assert.Equal(start, scene.player.transform.position);
            Assert.Equal(APlayer.MAX_NB_AMMO, scene.player.nbAmmo);
        }

        [Fact]
        public void LoadLevelLeavesHolesAndPutsWallsOnTheirChunks()
        {
            GameScene scene = Round.Playing(4, 2);
            LevelJson level = Utils.GetMaps()[1];
            MapChunk[] chunks = scene.game.GetMapChunk();
            Assert.Equal(level.grid.Sum(row => row.Count(c => c == 'f' || c == 'F')), chunks.Length);
            foreach (MapChunk chunk in chunks)
            {
                Vector3 p = chunk.transform.position;
                // Chunks are 5 units square, and grid rows run top-first, so the z cell is
                // flipped. For example, z = 0 reads the last row.
                Assert.Contains(level.grid[level.height - 1 - (int)(p.z / 5)][(int)(p.x / 5)], "fF");
            }
            // Wall positions sit offset from their chunk by (2.5, 0, -2.5), which is removed
            // before mapping them back to grid cells.
            Vector3[] walls = scene.game.GetWalls().Select(w => w.transform.position - new Vector3(2.5f, 0, -2.5f)).ToArray();
            Assert.Equal(level.grid.Sum(row => row.Count(c => c == 'F')), walls.Length);
            Assert.All(walls, p => Assert.Equal('F', level.grid[level.height - 1 - (int)(p.z / 5)][(int)(p.x / 5)]));
        }

        [Fact]
        public void PlayerCountIsCappedAtTheChunks()
        {
            GameScene scene = Round.Playing(5, 3);
            // Both the map's player count and the spawned players must stop at 8.
            Assert.Equal(8, scene.game.map.nbPlayers);
            Assert.Equal(8, scene.game.GetPlayers().Length);
        }

        [Fact]
        public void CheckWinOnlyForTheHumanLeftAlone()
        {
            GameScene scene = Round.Playing(6);
            Round.DropOpponents(scene, 1);
            // The round must go on while an opponent remains besides the human.
            Assert.True(Round.Until(() => scene.game.GetPlayers().Length == 2, 3));
            Round.Run(1);
            Assert.Equal(Game.Status.Playing, scene.game.status);

            Round.Drop(scene.player);
            // When the human falls with one opponent left, the round ends with the human ranked
            // 2nd, and the stored level stays 1.
            Assert.True(Round.Until(() => scene.game.status == Game.Status.Finnish, 2));
            Round.Run(1);
            Assert.Equal("2nd", scene.endText.text);
            Assert.Equal(1, DataManager.GetLevel());
        }

        [Fact]
        public void KillingBallCreditsTheShooter()
        {
            GameScene scene = Round.Playing(7);
            IA target = scene.game.GetIas()[0];
            target.hp = 40;
            Assert.True(Round.HitWithBall(scene, target));
            // Unity's overloaded == reports a destroyed object as null, yet the reference can
            // still be read afterwards.
            Assert.True(Round.Until(() => target == null, 0.5f));
            PlayerElimination.EleminationInformation info = target.GetEliminationInformation();
            Assert.Equal(PlayerElimination.EleminationType.Bullets, info.how);
            Assert.Equal(target.name, info.playerEliminate);
            Assert.Equal(scene.player.name, info.playerHowEliminateHim);
            Assert.Equal(1, scene.player.NbKill);
        }

        [Fact]
        public void FallCreditsTheLastAttacker()
        {
            GameScene scene = Round.Playing(8);
            IA target = scene.game.GetIas()[0];
            Assert.True(Round.HitWithBall(scene, target));
            Assert.Equal(0, scene.player.NbKill);
            Round.Drop(target);
            Assert.True(Round.Until(() => target == null, 2));
            Assert.Equal(1, scene.player.NbKill);
            // A fall after a hit still credits the last shooter, but it leaves the eliminated
            // player's name empty.
            Assert.Equal("", target.GetEliminationInformation().playerEliminate);
        }

        [Theory]
        [InlineData(1, 1, 45)]
        [InlineData(1, -1, 135)]
        [InlineData(-1, -1, -135)]
        [InlineData(-1, 1, -45)]
        public void LocalAngleIsTheYawTowardThePoint(float x, float z, float yaw)
        {
            // The height difference (5) is ignored. The yaw is measured from +z toward +x, so (1,
            // -1) gives 135 and (-1, -1) gives -135.
            Assert.Equal(yaw, Utils.GetLocalAngleBetween(new Vector3(2, 0, 3), new Vector3(2 + x, 5, 3 + z)), 3);
        }

        [Fact]
        public void StringToColorReadsHex()
        {
            // Each hex pair is divided by 255: FF gives 1, 80 gives 128/255 and 00 gives 0.
            Assert.Equal(new Color(1, 128 / 255f, 0), Utils.StringToColor("#FF8000"));
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(3, 3)]
        [InlineData(9, CustomPlayer.NB_GUNS)]
        public void RandomItemsStayAmongTheUnlocked(int level, int unlocked)
        {
            // The engine is reset before the level preference is written, so that the item unlock
            // reads only this level.
            Engine.Reset();
            PlayerPrefs.SetInt("level", level);
            CustomPlayer.InitItemAtCurrentLevel();
            // Over 200 draws, the distinct guns must be exactly 0 to unlocked minus 1. No locked
            // gun may appear, and every unlocked gun must show up.
            int[] guns = Enumerable.Range(0, 200).Select(i => CustomPlayer.GetRandomGun()).Distinct().OrderBy(n => n).ToArray();
            Assert.Equal(Enumerable.Range(0, unlocked), guns);
            Assert.All(Enumerable.Range(0, 50), i => Assert.InRange(CustomPlayer.GetRandomAccessory(), 0, unlocked - 1));
        }
    }
}
