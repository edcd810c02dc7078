/*
 * Shows a participant's name, flag and health bar, and keeps this panel turned to the camera's
 * pitch whatever the parent's rotation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaVex
{
    public class PlayerInformation : MonoBehaviour
    {
        public Image image;
        public Game game;
        public Slider healthFill;

        public SpriteRenderer flagSpriteRend;
        public Text textName;

        private float _hp;

        private Quaternion _rotation = new Quaternion(0, 180, 0, 1);

        public float hp
        {
            get
            {
                return _hp;
            }
            // Expects values from 0 to 1, because the same value drives the slider. The colour
            // goes from green at 1 to yellow at 0.5 and to red at 0. Example: 0.75 gives (0.5, 1,
            // 0), and 0.25 gives (1, 0.5, 0).
            set
            {

                if (value > 1f / 2)
                {
                    image.color = new Color(1 - 2 * (value - 0.5f), 1f, 0);
                }
                else
                {
                    image.color = new Color(1f, 2 * value, 0);
                }

                _hp = value;
                healthFill.value = _hp;
            }
        }

        public void SetFlag(Sprite flag)
        {
            flagSpriteRend.sprite = flag;
        }
        public void SetName(string name)
        {
            textName.text = name;
        }
        /// <summary>
        /// With the flag hidden, the name shifts to x −0.1 and takes the flag's place.
        /// </summary>
        public void HideFlag()
        {
            flagSpriteRend.gameObject.SetActive(false);
            Vector3 vec = textName.gameObject.transform.localPosition;
            vec.x = -0.1f;
            textName.gameObject.transform.localPosition = vec;
        }

        /// <summary>
        /// This runs after the Update calls, so it overrides any rotation inherited from the moving
        /// parent in that frame.
        /// </summary>
        void LateUpdate()
        {
            transform.rotation = _rotation;

            Vector3 plateformAngle = transform.eulerAngles;
            // Copies the camera's X tilt so the panel faces the camera's angle.
            plateformAngle.x = game.cam.transform.eulerAngles.x;
            transform.eulerAngles = plateformAngle;
        }


    }
}
