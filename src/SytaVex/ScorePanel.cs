using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SytaVex {
    /// <summary>
    /// Live ranking: one Text row per player, highest value first, the local player's row in its
    /// own colour. Players beyond the last row are not shown.
    /// </summary>
    public class ScorePanel : MonoBehaviour {
        public Text[] texts;
        public Color playerColor = new Color(1f, 0.8f, 0f, 1f);
        public Color otherColor = new Color(1f, 1f, 1f, 1f);

        private string _playerName;

        public void Clean() {
            foreach ( Text text in texts ) {
                text.text = "";
            }
        }

        public void SetPlayerName(string playerName) {
            _playerName = playerName;
        }

        public void UpdateRanking(Dictionary<APlayer, float> values) {
            APlayer[] ranking = values.OrderByDescending(v => v.Value).Select(v => v.Key).ToArray();

            for ( int i = 0; i < texts.Length; i++ ) {
                if ( i < ranking.Length ) {
                    texts[i].text = (i + 1) + ". " + ranking[i].name;
                    texts[i].color = ranking[i].name == _playerName ? playerColor : otherColor;
                } else {
                    texts[i].text = "";
                }
            }
        }
    }
}
