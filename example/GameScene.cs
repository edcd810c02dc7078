// The host's part of the engine: the prefabs that src/ loads from Resources and the Game scene,
// built the way the editor would have saved them. Effects, items and flags are blank placeholders.
using System.Collections.Generic;
using LPWAsset;
using SytaVex;
using UnityEngine;
using UnityEngine.UI;

namespace SytaVexHost
{
    /// <summary>
    /// Holds the objects of the built scene that the host reads later. Build fills each field, and
    /// Program reads game, player, endText and scoreRows after or during the round.
    /// </summary>
    public class GameScene
    {
        public Game game;
        public Player player;
        public CameraScript cam;
        public ScorePanel scorePanel;
        public Text[] scoreRows;
        public GameObject endScreen;
        public Text endText;
        public Text levelText;
        public Text fpsText;
        public Touch8 touch8;
        public Water water;
        public LowPolyWaterScript lowPolyWater;

        /// <summary>
        /// With a parent, the object joins that parent's hierarchy and keeps its local position
        /// (worldPositionStays false). Without one it starts inactive, so its components do not
        /// wake until it is activated. Build relies on this to wire every reference first, and a
        /// registered prefab stays an inactive template. A child stays active itself but takes its
        /// root's state.
        /// </summary>
        static GameObject Make(string name, Transform parent = null, string tag = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            else
            {
                go.SetActive(false);
            }
            if (tag != null)
            {
                go.tag = tag;
            }
            return go;
        }

        /// <summary>
        /// Makes a named child of go and adds one T to it, so each part sits on its own child, like
        /// the Fill, Health, Flag and Name children of the PlayerInformation plate.
        /// </summary>
        static T Add<T>(GameObject go, string name, string tag = null) where T : Component
        {
            return Make(name, go.transform, tag).AddComponent<T>();
        }

        /// <summary>
        /// A trigger box only reports overlaps; a box with trigger false blocks other colliders.
        /// </summary>
        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        static SphereCollider Sphere(GameObject go, float radius)
        {
            SphereCollider sphere = go.AddComponent<SphereCollider>();
            sphere.radius = radius;
            return sphere;
        }

        /// <summary>
        /// Gives a vehicle the parts the local Player and the IA prefab share: a Rigidbody, a
        /// sphere collider of radius 0.5 and an empty "skin" child. Build calls it for the scene's
        /// Player, and RegisterPrefabs calls it for the IA prefab.
        /// </summary>
        static void Vehicle(APlayer player)
        {
            player.rb = player.gameObject.AddComponent<Rigidbody>();
            player.col = Sphere(player.gameObject, 0.5f);
            player.skin = Make("skin", player.transform);
        }

        /// <summary>Registers every prefab under the Resources path that src/ loads it from.</summary>
        public static void RegisterPrefabs()
        {
            // Prefabs/Player is only a model: a root holding a "Group 1" child with a two-material
            // MeshRenderer, and under that a "Trail" child. No Player component is added here; the
            // playable Player is built in Build.
            GameObject model = Make("Player");
            MeshRenderer body = Add<MeshRenderer>(model, "Group 1");
            body.materials = new Material[] { new Material(), new Material() };
            Add<TrailRenderer>(body.gameObject, "Trail");
            Engine.Register("Prefabs/Player", model);

            // The IA prefab gets the same "Player" tag that Build gives the local Player.
            GameObject ia = Make("IA", null, "Player");
            Vehicle(ia.AddComponent<IA>());
            Engine.Register("Prefabs/IA", ia);

            GameObject ballObject = Make("Ball", null, "Ball");
            Ball ball = ballObject.AddComponent<Ball>();
            ball.col = Sphere(ballObject, 0.5f);
            ball.render = ballObject.AddComponent<MeshRenderer>();
            ball.rb = ballObject.AddComponent<Rigidbody>();
            // Only the ball turns gravity off; the other Rigidbodies here keep Unity's default of
            // gravity on.
            ball.rb.useGravity = false;
            Engine.Register("Prefabs/Ball", ballObject);

            GameObject explosionObject = Make("BallExplosion");
            BallExplosion explosion = explosionObject.AddComponent<BallExplosion>();
            explosion.render = explosionObject.AddComponent<MeshRenderer>();
            explosion.rb = explosionObject.AddComponent<Rigidbody>();
            Engine.Register("Prefabs/BallExplosion", explosionObject);

            GameObject death = Make("DeathParticle");
            death.AddComponent<ParticleSystem>();
            Engine.Register("Prefabs/DeathParticle", death);

            GameObject plate = Make("PlayerInformation");
            PlayerInformation information = plate.AddComponent<PlayerInformation>();
            information.image = Add<Image>(plate, "Fill");
            information.healthFill = Add<Slider>(plate, "Health");
            information.flagSpriteRend = Add<SpriteRenderer>(plate, "Flag");
            information.textName = Add<Text>(plate, "Name");
            Engine.Register("Prefabs/PlayerInformation", plate);

            GameObject arrow = Make("TargetArrow");
            arrow.AddComponent<SpriteRenderer>();
            Engine.Register("Prefabs/TargetArrow", arrow);

            // Each effect prefab is an empty object, registered only so that its path resolves.
            foreach (string effect in new[] { "ShFX_Hit 12", "AuraReload", "HitPartical", "ShootFire" })
            {
                Engine.Register("Prefabs/" + effect, Make(effect));
            }

            // The sets gather each map and wall number that any level in the Maps resource uses.
            // Each prefab is then registered once, even when levels share a number. For example,
            // levels with mapComponent 2, 2 and 3 give only Map2 and Map3.
            HashSet<int> maps = new HashSet<int>();
            HashSet<int> walls = new HashSet<int>();
            foreach (LevelJson level in SytaVex.Utils.GetMaps())
            {
                maps.Add(level.mapComponent);
                walls.Add(level.wallComponent);
            }
            foreach (int n in maps)
            {
                GameObject chunk = Make("Map" + n, null, "Map");
                chunk.AddComponent<MapChunk>();
                // The solid slab spans y from -1 to 0, so its top is the floor at y 0. The trigger
                // slab of the same CHUNK_SIZE square spans y from 0 to 1, just above it.
                Box(chunk, new Vector3(0, -0.5f, 0), new Vector3(Map.CHUNK_SIZE, 1, Map.CHUNK_SIZE), false);
                Box(chunk, new Vector3(0, 0.5f, 0), new Vector3(Map.CHUNK_SIZE, 1, Map.CHUNK_SIZE), true);
                // The path is Map's folder constant, then its map prefix, then the number; walls
                // below use the wall prefix instead.
                Engine.Register(Map.MAP_COMPONENT_FOLDER + Map.MAP_COMPONENT + n, chunk);
            }
            foreach (int n in walls)
            {
                GameObject wall = Make("Wall" + n, null, "Wall");
                wall.AddComponent<Wall>();
                // A solid block one unit square and two high, standing on y 0 (it spans y from 0
                // to 2).
                Box(wall, new Vector3(0, 1, 0), new Vector3(1, 2, 1), false);
                Add<ParticleSystem>(wall, "Hazard");
                Add<ParticleSystem>(wall, "Sparks");
                Engine.Register(Map.MAP_COMPONENT_FOLDER + Map.WALL_COMPONENT + n, wall);
            }

            // Each kind gets items numbered 0 to its count minus one. CustomPlayer draws an index
            // with Random.Range(0, unlocked), where unlocked is at most that count, so every index
            // it can return has a prefab.
            RegisterItems("Guns/GunA", CustomPlayer.NB_GUNS);
            RegisterItems("Wings/WingA", CustomPlayer.NB_WINGS);
            RegisterItems("Spoilers/SpoilerA", CustomPlayer.NB_SPOILERS);
            RegisterItems("Accessories/AccessoryA", CustomPlayer.NB_ACCESSORIES);

            // Flags 1 to 111 each get a blank sprite; since n starts at 1, there is no Flags/0.
            for (int n = 1; n < 112; n++)
            {
                Engine.Register("Flags/" + n, new Sprite());
            }
        }

        /// <summary>
        /// For example, "Guns/GunA" with count 5 registers ItemPlayerCustom/Guns/GunA0 to GunA4,
        /// each named after the text following the first slash (GunA0 ...). A path with no slash
        /// keeps its whole text as the name, because IndexOf returns -1 and Substring(0) is the
        /// full string.
        /// </summary>
        static void RegisterItems(string path, int count)
        {
            for (int n = 0; n < count; n++)
            {
                Engine.Register("ItemPlayerCustom/" + path + n, Make(path.Substring(path.IndexOf('/') + 1) + n));
            }
        }

        /// <summary>Builds the Game scene with every field wired, then activates it.</summary>
        public static GameScene Build()
        {
            GameScene scene = new GameScene();
            // roots lists the top-level objects that are activated at the end. endScreen is made
            // without a parent and never added here, so it is still inactive when Build returns.
            List<GameObject> roots = new List<GameObject>();

            GameObject camObject = Make("Main Camera");
            camObject.transform.position = new Vector3(0, 20, 12);
            // The camera pitches 60° down while facing -z. From height 20 its centre ray meets y 0
            // about 20 / tan 60° ≈ 11.5 units ahead, near z 0.5, close to the origin.
            camObject.transform.rotation = Quaternion.Euler(60, 180, 0);
            Camera camera = camObject.AddComponent<Camera>();
            camera.orthographicSize = 12;
            scene.cam = camObject.AddComponent<CameraScript>();
            scene.cam.cam = camera;
            roots.Add(camObject);

            // Game, its Map child and its Player child share one root, so activating that root
            // wakes all three together.
            GameObject gameObject = Make("Game");
            scene.game = gameObject.AddComponent<Game>();
            roots.Add(gameObject);
            Map map = Add<Map>(gameObject, "Map");
            map.game = scene.game;
            scene.player = Add<Player>(gameObject, "Player", "Player");
            Vehicle(scene.player);
            scene.player.game = scene.game;
            scene.cam.game = scene.game;

            // Only the object is made here; the AdsManager component is added later, while the
            // object is still inactive, so its Awake, which creates and loads the banner, waits
            // for the activation loop.
            GameObject ads = Make("AdsManager");
            roots.Add(ads);
            scene.endScreen = Make("EndGame");
            scene.endText = Add<Text>(scene.endScreen, "Rank");
            GameObject touch = Make("Touch8");
            roots.Add(touch);
            scene.touch8 = touch.AddComponent<Touch8>();

            GameObject panel = Make("ScorePanel");
            roots.Add(panel);
            scene.scorePanel = panel.AddComponent<ScorePanel>();
            // Five rows, so with more players only the top five are shown; ScorePanel blanks any
            // row beyond the player count.
            scene.scoreRows = new Text[5];
            for (int i = 0; i < scene.scoreRows.Length; i++)
            {
                scene.scoreRows[i] = Add<Text>(panel, "Row" + i);
            }
            scene.scorePanel.texts = scene.scoreRows;

            GameObject counter = Make("LevelCounter");
            roots.Add(counter);
            LevelCounter levelCounter = counter.AddComponent<LevelCounter>();
            levelCounter.game = scene.game;
            // The chained assignment stores the same Text both in the counter and in the scene.
            scene.levelText = levelCounter.textLevel = Add<Text>(counter, "Level");

            GameObject fps = Make("FPSCounter");
            roots.Add(fps);
            scene.fpsText = fps.AddComponent<FPSCounter>().text = Add<Text>(fps, "Fps");

            GameObject waterObject = Make("Water");
            roots.Add(waterObject);
            scene.water = waterObject.AddComponent<Water>();
            scene.water.game = scene.game;
            scene.lowPolyWater = scene.water.lowPolyWater = waterObject.AddComponent<LowPolyWaterScript>();
            scene.lowPolyWater.material = new Material();

            GameObject staticData = Make("StaticData");
            roots.Add(staticData);
            staticData.AddComponent<StaticData>();

            // All of Game's references are set while every root is still inactive, so they are in
            // place before any component wakes.
            scene.game.adsManager = ads.AddComponent<AdsManager>();
            scene.game.endGameDisplay = scene.endScreen;
            scene.game.endGameText = scene.endText;
            scene.game.map = map;
            scene.game.cam = scene.cam;
            scene.game.player = scene.player;
            scene.game.touch8 = scene.touch8;
            scene.game._scorePanel = scene.scorePanel;

            // Roots wake in the order they were added: camera, Game, AdsManager, Touch8,
            // ScorePanel, LevelCounter, FPSCounter, Water, StaticData.
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
            return scene;
        }
    }
}
