/*
 * Runs one match. It holds the Waiting, Playing and Finnish status, polls for a win, feeds the
 * score panel, and answers queries about the objects under its transform. Each query searches this
 * object's children anew, so only active objects parented here count. Setting Playing hides the
 * touch control after 2 s. Setting Finnish shows the end screen and, 2 s later, UpdateStatus loads
 * the main menu. Both transitions send an analytics progression event.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SytaVex {
    public class Game : MonoBehaviour {
        public enum Status {
            Waiting,
            Playing,
            Finnish
        }

        public const float STATUSDELAT_FINNISH = 2f;
        public const float ALREADY_PRESENT_PLAYER = 0.4f;
        public const float MAXIMUM_WAITING_PLAYER_TIME = 2f;

        private Status _status;

        public AdsManager adsManager;
        
        /// <summary>
        /// The side effects run on every assignment, even of the current value. CheckWin advances
        /// the stored level before setting Finnish, so a win makes it differ from currentLevel and
        /// flags a new item; a loss leaves it equal.
        /// </summary>
        public Status status {
            get { return _status; }
            set {
                if ( value == Status.Playing ) {
                    Invoke("HideTouchEight", 2);
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus .Start, "game");
                } else if ( value == Status.Finnish ) {
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus .Complete, "game");
                    endGameDisplay.SetActive(true);
                    if ( DataManager.GetLevel() != currentLevel ) {
                        StaticData.UnlockNewItem = true;
                    }

                    Invoke("UpdateStatus", STATUSDELAT_FINNISH);
                }

                _status = value;
            }
        }

        public GameObject endGameDisplay;
        public Text endGameText;

        public Map map;
        public CameraScript cam;
        public Player player;
        public Touch8 touch8;
        public ScorePanel _scorePanel;

        private GameObject _ia;

        private int currentLevel;

        /// <summary>
        /// Captures the level at match start for the unlock and ad decisions. Win checks start
        /// after 1 s and repeat every 0.5 s; score updates repeat every 0.2 s.
        /// </summary>
        private void Start() {
            GameAnalyticsSDK.GameAnalytics .Initialize ();
            
            StaticData.UnlockNewItem = false;
            currentLevel = DataManager.GetLevel();
            player.ID = 0;
            InvokeRepeating("CheckWin", 1, .5f);
            InvokeRepeating("UpdateScorePanel", 1f, 0.2f);

            status = Status.Waiting;

            player.name = DataManager.GetPseudo(Map.PSEUDOS[UnityEngine.Random.Range(0, Map.PSEUDOS.Length)]);
            player.ResetHP();

            map.Reset();

            _scorePanel.Clean();
            _scorePanel.SetPlayerName(player.name);
            adsManager.HideBanner(false);

        }

        private void OnDestroy() {
            adsManager.HideBanner(true);
        }

        /// <summary>
        /// Shows an interstitial only when the match began at level 2 or above.
        /// </summary>
        private void UpdateStatus() {
            if ( status == Status.Finnish ) {
                if(currentLevel > 1){
                    adsManager.ShowInterstitial();
                }
                SceneManager.LoadScene("MainMenu");
            }
        }

        /// <summary>
        /// GetPlayers skips inactive objects, so one survivor plus an active local player means the
        /// local player is that survivor.
        /// </summary>
        private void CheckWin() {
            if ( status == Status.Playing && GetPlayers().Length == 1 && player.gameObject.activeSelf ) {
                DisplayRanking(1);
                DataManager.NextLevel();
                status = Status.Finnish;
            }
        }

        public APlayer[] GetPlayers() {
            return transform.GetComponentsInChildren<APlayer>();
        }

        public IA[] GetIas() {
            return transform.GetComponentsInChildren<IA>();
        }

        public Wall[] GetWalls() {
            return transform.GetComponentsInChildren<Wall>();
        }

        public Ball[] GetBalls() {
            return transform.GetComponentsInChildren<Ball>();
        }

        public MapChunk[] GetMapChunk() {
            return transform.GetComponentsInChildren<MapChunk>();
        }

        /// <summary>
        /// Each player component appears once, so Add never meets a duplicate key.
        /// </summary>
        private void UpdateScorePanel() {
            if ( status == Status.Playing ) {
                Dictionary<APlayer, float> dic = new Dictionary<APlayer, float>();
                APlayer[] aPlayers = GetPlayers();

                foreach ( APlayer aPlayer in aPlayers ) {
                    dic.Add(aPlayer, aPlayer.GetPv());
                }

                _scorePanel.UpdateRanking(dic);
            }
        }


        /// <summary>
        /// A distance of exactly zero is skipped, which excludes a caller standing at the given
        /// position. Returns null when no other player is found.
        /// </summary>
        public APlayer GetClosestPlayer(Vector3 position) {
            float minDist = float.MaxValue;
            float dist = 0f;
            APlayer closestPlayer = null;

            APlayer[] players = GetPlayers();
            foreach ( APlayer p in players ) {
                dist = Vector3.Distance(position, p.transform.position);
                if ( dist < minDist && dist != 0f) {
                  
                        minDist = dist;
                        closestPlayer = p;
                    }
            }


            return closestPlayer;
        }

        private void HideTouchEight() {
            touch8.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns null with fewer than two players. Otherwise it redraws until it picks one not at
        /// the given position.
        /// </summary>
        public APlayer GetRandomPlayer(Vector3 position) {
            APlayer randomPlayer = null;

            APlayer[] players = GetPlayers();

            if ( players.Length > 1 ) {
                do {
                    randomPlayer = players[Random.Range(0, players.Length)];
                } while ( randomPlayer.transform.position == position );
            }

            return randomPlayer;
        }

        /// <summary>
        /// Gives the zero vector when p is not among the active players.
        /// </summary>
        public Vector3 GetPlayerPosition(APlayer p) {
            Vector3 playerPos = Vector3.zero;

            APlayer[] players = GetPlayers();

            if ( players.Contains(p) ) {
                playerPos = p.transform.position;
            }

            return playerPos;
        }

        /// <summary>
        /// Picks a uniform point in the map rectangle centred on the origin, keeping the given
        /// height.
        /// </summary>
        public Vector3 GetRandomPosition(Vector3 position) {
            float width = map.mapWidth / 2f;
            float height = map.mapHeight / 2f;
            return new Vector3(Random.Range(-width, width), position.y, Random.Range(-height, height));
        }

        /// <summary>
        /// Examples: 1 gives 1st, 11 gives 11th, 22 gives 22nd and 4 gives 4th.
        /// </summary>
        public void DisplayRanking(int rank) {
            string finalRank = "";

            finalRank += rank;

            if ( rank % 10 == 1 && rank != 11 ) {
                finalRank += "st";
            } else if ( rank % 10 == 2 && rank != 12 ) {
                finalRank += "nd";
            } else if ( rank % 10 == 3 && rank != 13 ) {
                finalRank += "rd";
            } else {
                finalRank += "th";
            }


            endGameText.text = finalRank;
        }

        /// <summary>
        /// Unity's overloaded null check also treats destroyed objects as null; inactive players
        /// are missing from GetPlayers.
        /// </summary>
        public bool PlayerExist(APlayer pl) {
            if ( pl != null ) {
                APlayer[] players = GetPlayers();

                foreach ( APlayer p in players ) {
                    if ( pl == p ) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
