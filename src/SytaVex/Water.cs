/*
 * Tints the water material with a colour chosen by the current level's map component number.
 */
using LPWAsset;
using UnityEngine;

namespace SytaVex
{
    public class Water : MonoBehaviour
    {
        public Game game;

        public LowPolyWaterScript lowPolyWater;

        // Start is called before the first frame update
        void Start()
        {
            string[] pallet = new string[11] { "#2EB0B2", "#00A881", "#009BEE", "#0D4D52", "#FF8F00", "#D599FF", "#009EB3", "#894FFF", "#20001D", "#00312A", "#B7B7B7" };
            LevelJson level = game.map.GetLevelJson();

            // The component number wraps around the 11 entries. For example, 13 picks index 2, the
            // third colour.
            lowPolyWater.material.color = Utils.StringToColor(pallet[level.mapComponent % pallet.Length]);
        }
    }
}
