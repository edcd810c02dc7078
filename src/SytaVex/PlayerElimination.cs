using UnityEngine;

namespace SytaVex {
    public class PlayerElimination {
        public enum EleminationType {
            Bullets,
            Fall
        }

        /// <summary>
        /// Who was eliminated, by whom and how. A struct, so APlayer can fill it in place.
        /// </summary>
        public struct EleminationInformation {
            public string playerEliminate;
            public Color playerEliminateColor;
            public string playerHowEliminateHim;
            public Color playerHowEliminateHimColor;
            public EleminationType how;
        }
    }
}
