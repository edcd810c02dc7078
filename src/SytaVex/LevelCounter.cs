/*
 * Shows the saved level number as text, and in video mode moves the counter down by the video
 * margin at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SytaVex
{
    public class LevelCounter : MonoBehaviour
    {
        public Game game;

        public Text textLevel;

        void Awake()
        {
            textLevel.text = DataManager.GetLevel().ToString();
        }

        void Start()
        {
            if (Utils.VIDEO_MODE)
            {
                // A duration of 0 makes the offset apply at once and not as an animation.
                transform.DOBlendableLocalMoveBy(Vector3.up * - Utils.VIDEO_MARGE,0);
            }
        }
    }
}
