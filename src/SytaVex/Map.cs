/*
 * Builds the playing field for the current level and fills it with the human player and computer
 * opponents. Reset clears the previous round, then LoadLevel reads the level's JSON grid and
 * places a floor chunk for each f or F cell, plus a wall on each F cell, then lays ambient effect
 * tiles around the grid. Reset then places every participant on a free chunk: opponents before the
 * player's random slot spawn at once and those after it spawn after random delays.
 * InitPlayerPosition counts each placement, and UpdatePlaying moves the game from Waiting to
 * Playing once that count equals nbPlayers. The map width and height in world units come from the
 * loaded level.
 */
using System;
using UnityEngine;
using static SytaVex.DataManager;

namespace SytaVex
{
    public class Map : MonoBehaviour
    {
        /// <summary>
        /// AddIA draws an opponent's display name from this list. Each draw is independent, so two
        /// opponents can get the same name.
        /// </summary>
        public static string[] PSEUDOS = {
            "Loka",
            "Adrien",
            "RoRo95",
            "Julien",
            "Raph",
            "Martin",
            "Thomas",
            "Djengo",
            "NINJA",
            "Savage",
            "Panda",
            "Kill",
            "Mystic",
            "Dark",
            "L3gend",
            "Queen",
            "idk",
            "God",
            "MYTH",
            "GOAT",
            "Ghost",
            "Crazy",
            "SkirtZ",
            "Lmao",
            "Maddie",
            "bob",
            "SKRT",
            "Kys",
            "CryzZ",
            "Ruzzix",
            "Turtle",
            "SNIPER",
            "Ice",
            "monkey",
            "badboy",
            "Yaboi",
            "DrLuto",
            "Itz",
            "angel",
            "Junior",
            "Bent",
            "YTB",
            "Crowe",
            "Shadow",
            "Frosty",
            "XNXX",
            "kut",
            "Blind",
            "B3AST",
            "Roblox",
            "Toxic",
            "Voltz",
            "Senpai",
            "David",
            "Faze",
            "tfue",
            "Ceeday",
            "venom",
            "Espen",
            "Skull",
            "lost",
            "R3S7",
            "Elite",
            "Bruh",
            "Llama",
            "Cool",
            "Ventz",
            "Razor",
            "Faiz",
            "Turk",
            "S4V4G3",
            "Pro",
            "Black",
            "RyZe",
            "potato",
            "Ex0tic",
            "akira",
            "Dezux",
            "slay",
            "Onyx",
            "pito",
            "Mike",
            "mythic",
            "Sky",
            "nick",
            "moth",
            "Lefty",
            "Tim",
            "Edu512",
            "raiso",
            "Ace",
            "Dalil",
            "SyrzZ",
            "kira",
            "SMOKE",
            "Geekto",
            "Wavyy",
            "Gary",
            "Goku",
            "Creepy",
            "TSM",
            "reeses",
            "alex",
            "The",
            "pxsci",
            "Wolf",
            "Ghoulz",
            "Zroll",
            "Valen",
            "Tomato",
            "Miggz",
            "Scythe",
            "Faized",
            "Suga",
            "YXNGOD",
            "HYDRA",
            "Enigma",
            "kenkei",
            "oskar",
            "SERGIO",
            "kills",
            "DeWilX",
            "Shado",
            "BoSs14",
            "fito22",
            "Vxqian",
            "Skizzy",
            "SiZzy",
            "beppe",
            "yolio",
            "Baebae",
            "Hyper",
            "Hacker",
            "Dart",
            "KING",
            "Tincho",
            "Gabs",
            "Dawg",
            "Yezy",
            "Sporty",
            "Oscar",
            "Jeff",
            "Flash",
            "lucas",
            "popo",
            "Boii",
            "THEBAP",
            "Godza",
            "Curse",
            "Zeke",
            "dgjrjh",
            "lau",
            "cosy",
            "Redhox",
            "kCin",
            "Leart",
            "YoBro",
            "Golden",
            "Edak",
            "Swipyz",
            "SnAkE",
            "Yato",
            "easy",
            "Soul",
            "Kazz",
            "KryT",
            "Blacko",
            "idek",
            "Voax",
            "Fresh",
            "Bboo",
            "Gotyoy",
            "Oof",
            "Devyno",
            "Ajju",
            "N0P3",
            "aia345",
            "Arya",
            "PIKI22",
            "eric",
            "Spec",
            "ZEUS",
            "Mafiuz",
            "shot",
            "Sumo",
            "kuk",
            "Twins",
            "ZULU",
            "Forks",
            "Narcos",
            "Porky",
            "Joler",
            "Lori",
            "dux",
            "KNTop",
            "New",
            "Axon",
            "Spiky",
            "tbhidk",
            "Agent",
            "Amin",
            "Pranky",
            "love",
            "Juli",
            "Marina",
            "deiack",
            "ImGood",
            "ZoRaK",
            "skyval",
            "1Tz",
            "GoDz",
            "Pump",
            "Mochi",
            "Tecnkl",
            "TTV",
            "Havoc",
            "Style",
            "Funny",
            "Faz",
            "Klutzy",
            "Nacho",
            "Splitz",
            "Tac",
            "aFk",
            "Alpha",
            "Kubson",
            "sda",
            "Misty",
            "Xcore",
            "Hola",
            "Kecin",
            "Zebi",
            "boto",
            "mptz",
            "valve",
            "LockeR",
            "Iffy",
            "lewis",
            "Hazard",
            "Linus",
            "Leoxy",
            "Gsjj",
            "Zenixs",
            "Tizon",
            "HIT",
            "Santy",
            "KaneKi",
            "Lan",
            "1XICK",
            "Mexify",
            "25p",
            "LANGGA",
            "Sav",
            "joe",
            "Nosde",
            "Pink",
            "bognus",
            "PEndas",
            "LelzXP",
            "Kigzy",
            "Remano",
            "Geeraf",
            "PoPse",
            "doodle",
            "Blush",
            "Matrix",
            "mortem",
            "Snipez",
            "Jack",
            "smash",
            "danny",
            "Mellow",
            "Lemon",
            "olol",
            "DooDoo",
            "ViTALY",
            "TR4SH",
            "FaK3eR",
            "khkl",
            "Genau",
            "Ash",
            "ninine",
            "Bartu",
            "byYash",
            "santi",
            "Sorry",
            "Kai",
            "Rubic",
            "daquan",
            "GhosTz",
            "prince",
            "Night",
            "Jeb",
            "chef",
            "Appel",
            "MAD",
            "Lioly",
            "ravage",
            "Shade",
            "naasyk",
            "Ztrx",
            "Jayo",
            "10K",
            "FR13ND",
            "zandre",
            "M3MES",
            "akshit",
            "ghosty",
            "Daddy",
            "boyce",
            "banks",
            "sad",
            "Pop",
            "McGod",
            "skyy",
            "Tru",
            "losten",
            "Harry",
            "DrBlue",
            "KitKat",
            "Butter",
            "Marcus",
            "Donuts",
            "Sunog",
            "Satan",
            "Chirii",
            "Pelly",
            "YoMama",
            "Pelusa",
            "Joke",
            "berry",
            "Mmg",
            "MrLion",
            "demon",
            "DiveN",
            "Queef",
            "yukewo",
            "Saro",
            "Light",
            "KARMA",
            "Byrony",
            "CoVaZ",
            "NBK",
            "hamza",
            "bld",
            "Void",
            "salami",
            "dad",
            "clodde",
            "Dino",
            "nik",
            "Tuz",
            "BigOt",
            "Skill",
            "sacred",
            "Kari",
            "Chexxx",
            "Patan",
            "Doktor",
            "Vebj0",
            "sdw",
            "Luck",
            "Wow",
            "Bigboi",
            "broken",
            "YEDAI",
            "WILLZ",
            "LORD",
            "Vandaz",
            "Skins",
            "Luydex",
            "VLad",
            "xFatix",
            "yanni",
            "soxxiz",
            "Tenpoh",
            "Flappy",
            "Kinh",
            "fox",
            "Madara",
            "felipe",
            "Gunna",
            "xNed",
            "Czchkh",
            "FinraX",
            "sskk12",
            "Umii",
            "JuJbsb",
            "Brunh",
            "yeet",
            "Tai",
            "Alabaz",
            "uwe",
            "R3scue",
            "6upply",
            "K3SZU",
            "whitey",
            "horus",
            "Poney",
            "Lyte",
            "Blonco",
            "james",
            "ExotiX",
            "xojaq",
            "Tobago",
            "sASAD",
            "Nalu",
            "Sebba",
            "LigitL",
            "DIE",
            "Ekow",
            "lit",
            "los",
            "MPOW",
            "holo",
            "Nifty",
            "Playz",
            "Plays",
            "Woolf",
            "Hound",
            "Banta",
            "imran",
            "SlyrX",
            "Lux",
            "cvs",
            "poliku",
            "Greeny",
            "trixxa",
            "Storm",
            "Kev",
            "Ben",
            "AJE",
            "Ronin",
            "Boyy",
            "Luurex",
            "Adam",
            "alpaca",
            "pekpek",
            "Fra",
            "Thanos",
            "Jagoda",
            "Maxo",
            "YBN",
            "Wrath",
            "Opium",
            "CUZAO",
            "IAMJAX",
            "Martin",
            "Hunter",
            "Pingu",
            "katako",
            "Tezeop",
            "Goon",
            "lonyx",
            "lel",
            "blade",
            "shard",
            "ortiz",
            "TOREX",
            "Raven",
            "WuKong",
            "RtK",
            "Megyei",
            "Sjsj",
            "Howdy",
            "MaDBrO",
            "Kid",
            "close",
            "legend",
            "BEAST",
            "Haxz",
            "wine",
            "Zach",
            "4tnite",
            "roki",
            "Pizza",
            "Duffel",
            "NHK",
            "NKK",
            "boi",
            "Rustz",
            "pika",
            "KorzeN",
            "Spark",
            "sket",
            "viol",
            "coronz",
            "stragz",
            "Cyber",
            "ebby",
            "Nigel",
            "Lxasyc",
            "Bujee",
            "METEOR",
            "NikeJo",
            "Chaser",
            "nkls",
            "Meowhh",
            "Petkys",
            "Boxsn",
            "UHMLOL",
            "uhmnub",
            "Blo",
            "Sho",
            "Kidd1",
            "noodle",
            "Jahss",
            "PBJ",
            "Ferni",
            "SLAYER",
            "Fan",
            "Bombel",
            "Chrono",
            "Virus",
            "bmyers",
            "Khizar",
            "Spray",
            "Valde",
            "urmom",
            "Kituco",
            "kar",
            "Adelxx",
            "GRIM",
            "Baller",
            "smile",
            "Bac",
            "smily",
            "BeMe",
            "Xhenos",
            "zAndy",
            "CcbN",
            "Girls",
            "Cool68",
            "Bcghjk",
            "Mouheb",
            "Raj",
            "MAFIA",
            "sparkz",
            "ToFy1",
            "Mudda",
            "Teqzl",
            "King12",
            "Niko",
            "LibyRO",
            "jay",
            "Fatal",
            "Luuxy",
            "Ian",
            "giey",
            "Heart",
            "Chaos",
            "Joseph",
            "REKt",
            "dge",
            "grant",
            "Lady",
            "Exe",
            "Maffio",
            "Thmss",
            "Nova",
            "Boom",
            "Ashir",
            "N50xov",
            "DRs",
            "alki",
            "nana15",
            "Emily",
            "Dkill",
            "DW420",
            "Fanct",
            "sikiki",
            "pedro",
            "daaq",
            "pro111",
            "hehez",
            "DuyLe",
            "buho",
            "Arthas",
            "znat51",
            "7ssk7",
            "BEBE",
            "Nighty",
            "iTemxx",
            "nig",
            "Aka",
            "Knight",
            "Jordan",
            "leopro",
            "Rob",
            "yung",
            "bambi",
            "LyRRa",
            "lol978",
            "Xuno",
            "Z3R09",
            "Saxon",
            "Happy",
            "SkareN",
            "Dead",
            "Dalba",
            "REMI",
            "TaMere",
            "HayHay",
            "NATAN",
            "Illan",
            "Vaxin",
            "Zig",
            "Marico",
            "Hexer",
            "Laasti",
            "chav",
            "Kitten",
            "kalele",
            "KaRLN",
            "Lazlum",
            "ImMyh",
            "Teddy",
            "iReds",
            "Chris",
            "Isaiah",
            "Bruuzy",
            "Pratik",
            "Sup",
            "Afedia",
            "nuogat",
            "YTV",
            "pigzma",
            "Bashar",
            "Teddd",
            "dico",
            "Jxukbb",
            "death",
            "Xela",
            "lpm",
            "LxH",
            "Edanur",
            "isa11",
            "Moha",
            "Solooq",
            "Trrup",
            "Rand",
            "wave",
            "badpik",
            "bilmer",
            "Safe",
            "ADD",
            "CCR",
            "Lucie",
            "andyC",
            "Danie",
            "Jkndx",
            "Victor",
            "Yayois",
            "nox",
            "Zuko",
            "Hus",
            "Papich",
            "djenna",
            "HvzDev",
            "JoaoMC",
            "sebas",
            "alexis",
            "Ola",
            "eli",
            "furios",
            "seven",
            "grenn",
            "hoi",
            "boo",
            "galaxy",
            "Fun",
            "Diego",
            "Joel",
            "Harun",
            "yacoub",
            "Leo",
            "Koi",
            "LIL",
            "kenqn",
            "Hensil",
            "hammoc",
            "Hyber",
            "anubis",
            "appolo",
            "vansh",
            "Iker",
            "Gigi",
            "Steo",
            "Ewrron",
            "Ewwron",
            "RULE",
            "tauren",
            "MIKRO",
            "Come",
            "Royale",
            "Caa",
            "Jonas",
            "Rafita",
            "huy",
            "Hahah",
            "Jewels",
            "Dalice",
            "taran",
            "Dxnny"
        };

        /// <summary>
        /// Resource paths are formed by appending the level's component number. For example,
        /// mapComponent 3 loads Prefabs/Maps/Map3 and Prefabs/Maps/EnvFX3.
        /// </summary>
        public static string MAP_COMPONENT_FOLDER = "Prefabs/Maps/";
        public static string MAP_COMPONENT = "Map";
        public static string WALL_COMPONENT = "Wall";

        public static string ENVIRONMENTAL_FX = "EnvFX";

        public Game game;

        /// <summary>
        /// The opponent prefab, loaded once by Init and then shared by all Map instances through
        /// this static field.
        /// </summary>
        public static GameObject IA = null;

        /// <summary>
        /// Each grid cell becomes a square of this many world units.
        /// </summary>
        public static float CHUNK_SIZE = 5;
        public static float CHUNK_Y_POSITION = 0.0f;

        public static float FX_BY_CHUNK = 2f;
        /// <summary>
        /// One effect tile spans FX_BY_CHUNK chunks per side, which gives 10 units with the current
        /// values.
        /// </summary>
        public static float FX_SIZE = CHUNK_SIZE * FX_BY_CHUNK;
        public static float FX_Y_POSITION = 10f;

        /// <summary>
        /// GetLevel overwrites this value from the level JSON, and LoadLevel then caps it at the
        /// number of floor chunks.
        /// </summary>
        public int nbPlayers = 10;
        /// <summary>
        /// Counts participants placed by InitPlayerPosition. UpdatePlaying compares it against
        /// nbPlayers.
        /// </summary>
        public int _nbPlayerInTheGame = 0;

        private LevelJson[] _levels;
        private LevelJson _level;
        private GameObject mapComponent;
        private GameObject wallComponent;

        /// <summary>
        /// Example: a level 8 cells wide gives 40 units. Before any level has been loaded, the
        /// getter logs a message and returns 0.
        /// </summary>
        public float mapWidth
        {
            get
            {
                if (_level != null)
                {
                    return _level.width * CHUNK_SIZE;
                }
                Debug.Log("Acess Map size with out a map being set !");
                return 0;
            }
            private set
            {

            }
        }
        public float mapHeight
        {
            get
            {
                if (_level != null)
                {
                    return _level.height * CHUNK_SIZE;
                }
                Debug.Log("Acess Map size with out a map being set !");
                return 0;
            }
            private set
            {

            }
        }


        // Start is called before the first frame update
        void Start()
        {
            Init();

            // The first check runs after 2 seconds and then repeats every 2 seconds, so the game
            // can stay in Waiting up to 2 seconds after the last spawn.
            InvokeRepeating("UpdatePlaying", 2, 2);
        }

        // Init the static variable at the first launch time
        void Init()
        {
            // LoadLevel also calls this method, so the prefab is available even when Reset runs
            // before Start.
            if (IA == null)
            {
                IA = Resources.Load<GameObject>("Prefabs/IA");
            }           
        }

        void UpdatePlaying()
        {
            if (game.status == Game.Status.Waiting)
            {
                // The match starts only when the count equals nbPlayers exactly.
                if (_nbPlayerInTheGame == nbPlayers)
                {
                    game.status = Game.Status.Playing;
                }
            }
        }

        /// <summary>
        /// Removes every opponent, every wall and every floor chunk of the previous round. The
        /// player object stays and is placed again by Reset.
        /// </summary>
        void Clean()
        {
            // Destroy takes effect at the end of the frame, so old objects can still show up in
            // game queries during the rest of this frame. Chunks are deactivated at once, so the
            // spawn that follows picks only new ones.
            IA[] allIas = game.GetIas();
            foreach (IA ia in allIas)
            {
                Destroy(ia.gameObject);
            }

            Wall[] allwall = game.GetWalls();
            foreach (Wall wall in allwall)
            {
                Destroy(wall.gameObject);
            }
            
            MapChunk[] allmapChunk = game.GetMapChunk();
            foreach (MapChunk mapChunk in allmapChunk)
            {
                mapChunk.gameObject.SetActive(false);
                Destroy(mapChunk.gameObject);
            }
        }

        public void Reset()
        {
            _nbPlayerInTheGame = 0;
            // Opponents still due from an earlier Reset would push the count past nbPlayers.
            CancelInvoke("AddIA");

            // Clean the old game
            Clean();

            // This must run before the spawn loop, because it sets nbPlayers for the new level.
            LoadLevel();




            CustomPlayer.InitItemAtCurrentLevel();


            // The integer Range excludes its upper bound, so the player's slot lies between 1 and
            // nbPlayers. With 10 participants and slot 4, three opponents spawn now, the player
            // takes slot 4, and six more spawn later.
            int playerPlaceIndex = UnityEngine.Random.Range(1, nbPlayers + 1);

            for (int i = 1; i <= nbPlayers; i++)
            {
                if (i < playerPlaceIndex)
                {
                    AddIA();
                }
                else if (i == playerPlaceIndex)
                {
                    InitPlayerPosition(game.player);
                }
                else
                {
                    // The delayed opponents keep the count below nbPlayers until the last one
                    // arrives, which holds the game in Waiting.
                    Invoke("AddIA", UnityEngine.Random.Range(0f, Game.MAXIMUM_WAITING_PLAYER_TIME));
                }
            }
        }


        /// <summary>
        /// Loads the level for the saved level number and builds its chunks, walls and effects
        /// under this transform.
        /// </summary>
        public void LoadLevel()
        {
            int nbChunk = 0;

            Init();
            _level = GetLevel();

            GameObject chunkComponent = mapComponent;

            // Grid rows are flipped on Z, so row 0 lies at the highest Z. With a height of 4, cell
            // (row 0, column 2) sits at (10, 0, 15).
            for (int i = 0; i < _level.height; i++)
            {
                for (int j = 0; j < _level.width; j++)
                {
                    // Any other character leaves the cell empty, with no chunk under it.
                    if (_level.grid[i][j] == 'f' || _level.grid[i][j] == 'F')
                    {
                        GameObject chunk = Instantiate(chunkComponent, transform);
                        chunk.transform.position = new Vector3(j * CHUNK_SIZE, CHUNK_Y_POSITION, (_level.height - 1 - i) * CHUNK_SIZE);
                        nbChunk++;

                        if (_level.grid[i][j] == 'F')
                        {
                            GameObject wall = Instantiate(wallComponent, transform);
                            // The wall goes at the centre offset of the chunk, half a chunk along
                            // +X and −X… along +X and −Z, at height 0.
                            wall.transform.position = chunk.transform.position + new Vector3(CHUNK_SIZE / 2, -CHUNK_Y_POSITION, -CHUNK_SIZE / 2);
                            // Each wall gets a random rotation around the vertical axis.
                            wall.transform.eulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 360), 0);
                        }
                    }


                }
            }

            // Capping by chunk count lets each participant get a chunk of its own from
            // GetUnusedChunck.
            if (nbPlayers > nbChunk)
            {
                nbPlayers = nbChunk;
            }


            // prefab for all map
            PutEnvironmentalFX();
        }
        /// <summary>
        /// If no effect prefab exists for this level's component, no effects are placed.
        /// </summary>
        void PutEnvironmentalFX()
        {
            GameObject environmentalFX = Resources.Load<GameObject>(MAP_COMPONENT_FOLDER + ENVIRONMENTAL_FX + _level.mapComponent);
            if (environmentalFX != null)
            {
                // The loops start at −1 and run past the grid by one tile. Example: a width of 8
                // gives i from −1 to 4, which is six columns from −10 to 40 on X.
                for (float i = -1; i < (_level.width / FX_BY_CHUNK + 1); i++)
                {
                    for (float j = -1 ; j < (_level.height / FX_BY_CHUNK + 1); j++)
                    {
                        GameObject envFX = Instantiate(environmentalFX, transform);
                        // Each tile keeps the height of its prefab and changes only X and Z.
                        envFX.transform.position = new Vector3(i * FX_SIZE, envFX.transform.position.y, j * FX_SIZE);
                    }
                }
            }

            

        }

        /// <summary>
        /// Spawns one opponent under this transform, with a random name and flag, and puts it on a
        /// free chunk. Reset calls this method directly or through a delayed Invoke.
        /// </summary>
        void AddIA()
        {
            GameObject iaObject = Instantiate(IA, transform);

            IA ia = iaObject.GetComponent<IA>();
            ia.game = game;
            ia.name = PSEUDOS[UnityEngine.Random.Range(0, PSEUDOS.Length)];
            // The integer Range excludes 112, so flag sprites 1 to 111 can be chosen.
            ia.flag = Resources.Load<Sprite>("Flags/" + UnityEngine.Random.Range(1, 112));

            // The ID equals the number of players that game.GetPlayers reports at the moment of
            // the call.
            ia.ID = game.GetPlayers().Length;

            InitPlayerPosition(ia);
        }


        /// <summary>
        /// Returns true when any collider tagged Map lies within 0.5 units of pos.
        /// </summary>
        bool IsOnMap(Vector3 pos)
        {

            Collider[] hitColliders = Physics.OverlapSphere(pos, 0.5f);

            foreach (Collider col in hitColliders)
            {
                if (col.tag == "Map")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts at a random chunk and probes forward, wrapping around, until it finds a chunk
        /// that is not in use. Example: with 5 chunks, a start of 3, and chunks 3 and 4 in use,
        /// chunk 0 is chosen. When every chunk is in use, it returns Vector3.zero. It needs at
        /// least one chunk, because it indexes the array before probing.
        /// </summary>
        Vector3 GetUnusedChunck()
        {
            MapChunk[] chunks = game.GetMapChunk();
            int chunkIndex = UnityEngine.Random.Range(0, chunks.Length);

            int nbLoop = 0;
            while (chunks[chunkIndex].IsUsed)
            {
                chunkIndex = (chunkIndex + 1) % chunks.Length;
                nbLoop++;

                if (nbLoop == chunks.Length)
                {
                    return Vector3.zero;
                }
            }
            // Marking the chunk as used stops a later participant from spawning on the same spot.
            chunks[chunkIndex].IsUsed = true;

            Vector3 pos = chunks[chunkIndex].transform.position;
            // The spawn point is lifted slightly above the chunk's position.
            pos.y = 0.1f;
            return pos;
        }

        public void InitPlayerPosition(APlayer player)
        {
            // If every chunk is already in use, the participant is placed at the world origin.
            player.transform.position = GetUnusedChunck();

            player.SetStartAngle(UnityEngine.Random.Range(0f, 360));

            // The human player takes its saved colour and sets the camera's start position.
            // Opponents cycle through Utils.colors by spawn order.
            if (player.GetComponent<Player>() != null)
            {
                player.color = Utils.StringToColor(Utils.colors[DataManager.GetCustomPlayerItem(CustomItem.Color)]);
                game.cam.SetStartPosition(player.transform.position);
            }
            else
            {
                player.color = Utils.StringToColor(Utils.colors[_nbPlayerInTheGame % Utils.colors.Length]);
            }
            // Every placement, human or opponent, counts toward the total that UpdatePlaying waits
            // for.
            _nbPlayerInTheGame++;
            
        }

        public LevelJson GetLevelJson()
        {
            if (_levels == null)
            {
                _levels = Utils.GetMaps();
            }

            // The 1-based level number wraps around the level list. Example: with 3 maps, level 5
            // picks index (5−1)%3 = 1, the second map.
            return _levels[(DataManager.GetLevel() - 1) % _levels.Length];
        }

        /// <summary>
        /// Loads the chunk and wall prefabs for the level and takes its participant count.
        /// LoadLevel may lower that count afterwards.
        /// </summary>
        public LevelJson GetLevel()
        {
            LevelJson levelJson = GetLevelJson();
            mapComponent = Resources.Load<GameObject>(MAP_COMPONENT_FOLDER + MAP_COMPONENT + levelJson.mapComponent);
            wallComponent = Resources.Load<GameObject>(MAP_COMPONENT_FOLDER + WALL_COMPONENT + levelJson.wallComponent);

            nbPlayers = levelJson.nbPlayer;
            return levelJson;
        }
    }

}
