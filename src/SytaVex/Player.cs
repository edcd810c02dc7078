/*
 * Controls the human player: pan gestures set its heading, an arrow points at the closest opponent
 * and fades with distance, its parts come from saved customisation, and collisions trigger haptic
 * feedback. It fires at SHOT_AMMO_INTERVAL until a loss cancels the firing.
 */
using DigitalRubyShared;
using MoreMountains.NiceVibrations;
using UnityEngine;

namespace SytaVex
{
    public class Player : APlayer
    {
        private SpriteRenderer targetArrow;

        private PanGestureRecognizer panGesture;


        private Vector3 _posTargetArrow; 
        /// <summary>
        /// The arrow and the gesture are created here in Awake, before Start runs. The arrow's
        /// target position is refreshed every 0.2 seconds, while Update turns the arrow every
        /// frame.
        /// </summary>
        public void Awake()
        {
            targetArrow = Instantiate(Resources.Load<GameObject>("Prefabs/TargetArrow"), transform).GetComponent<SpriteRenderer>();

            // Prepare Pan
            panGesture = new PanGestureRecognizer();
            panGesture.StateUpdated += Panned;
            FingersScript.Instance.AddGesture(panGesture);

            InvokeRepeating("UpdateArrow", 0f, 0.2f);
        }

        protected override void Start()
        {
            base.Start();

            InvokeRepeating("ShotAmmo", 0f, SHOT_AMMO_INTERVAL);
        }

        public void Panned(GestureRecognizer p)
        {
            if (game.status == Game.Status.Playing)
            {
                // Atan(dx/dy) gives the angle from the vertical axis, and a negative dy adds 180.
                // Example: dx=1, dy=−1 gives −45+180 = 135, and dx=−1, dy=1 gives −45, wrapped to
                // 315. With dx=dy=0 the division gives NaN, and no move is made.
                float angleRadian = Mathf.Atan(p.DistanceX / p.DistanceY);
                float angle = angleRadian * Mathf.Rad2Deg;

                if (!float.IsNaN(angle))
                {
                    if (p.DistanceY < 0)
                    {
                        angle += 180;
                    }
                    angle = (angle + 360) % 360;

                    Move(angle);

                }
            }
        }
        protected override void Update()
        {
            base.Update();

            if (game.status == Game.Status.Playing)
            {
                targetArrow.transform.rotation = Quaternion.Euler(-90, Utils.GetLocalAngleBetween(transform.position, _posTargetArrow), 0);
            }
        }
        protected override void Loss()
        {
            base.Loss();
            // Stops the repeating shots that Start scheduled.
            CancelInvoke("ShotAmmo");
        }


        /// <summary>
        /// Sets the arrow alpha to one minus distance over 30, floored at 0.2. A distance of 6
        /// gives 0.8, and any distance from 24 onward gives 0.2.
        /// </summary>
        void UpdateArrow()
        {
            if (game.status == Game.Status.Playing)
            {
                APlayer closestTarget = game.GetClosestPlayer(transform.position);
                if (closestTarget)
                {
                    _posTargetArrow = closestTarget.transform.position;

                    // whitout sqr is too long ;)
                    float ratio = 1 - Vector3.Distance(transform.position, _posTargetArrow) / 30f;
                    if (ratio < 0.2f)
                    {
                        ratio = 0.2f;
                    }

                    Color color = new Color(1f, 1f, 1f, ratio);

                    targetArrow.color = color;
                }
            }
        }

        public override void KillSomeone()
        {
            base.KillSomeone();
        }

        protected override void UpdateSkin()
        {
            base.UpdateSkin();

            ChangeGun(DataManager.GetCustomPlayerItem(DataManager.CustomItem.Gun));
            ChangeWing(DataManager.GetCustomPlayerItem(DataManager.CustomItem.Wing));
            ChangeSpoiler(DataManager.GetCustomPlayerItem(DataManager.CustomItem.Spoiler));
            ChangeAccessory(DataManager.GetCustomPlayerItem(DataManager.CustomItem.Accessory));
        }

        /// <summary>
        /// A hit on another player gives a Warning vibration, and a hit on a ball gives a lighter
        /// Selection vibration.
        /// </summary>
        protected override void OnCollisionEnter(Collision collision)
        {
            base.OnCollisionEnter(collision);

            if (collision.gameObject.tag == "Player")
            {
                Utils.VibrationTrigger(HapticTypes.Warning);
            }
            else if (collision.gameObject.tag == "Ball")
            {
                Utils.VibrationTrigger(HapticTypes.Selection);
            }
        }
    }
}
