/*
 * Drives a computer-controlled opponent that picks a new behaviour at random intervals and steers
 * each frame toward a destination, away from the closest player, or at a chosen target. Start
 * schedules three repeating calls: SelectAction changes the current Type, IsInDanger samples the
 * ground ahead and can order a retreat, and ShotAmmo fires. Update then runs the behaviour for the
 * current Type, but only while the game is Playing. _destination and _positionCheckCol are shared
 * by Move, Rush, IsInDanger and ChangeDestination: any code that sets a new destination clears the
 * flag so that CheckDestination probes that spot once for colliders. Headings come from
 * GetAngleToPosition.
 */
using System;
using UnityEngine;

namespace SytaVex
{
    public class IA : APlayer
    {
        /// <summary>
        /// SelectAction casts a random integer into this enum. Reload and None have no case in
        /// Update, so they produce no steering.
        /// </summary>
        public enum Type
        {
            None = -1,
            Move = 0,
            RunAWay = 1,
            Rush = 2,
            Reload = 3
        }

        /**
        * STATIC
        */
        public static float DANGER_CHECK_TIME = 0.1f;
        /// <summary>
        /// Added to a random amount up to ACTION_DURATION_VARIATION to get each opponent's
        /// SelectAction period.
        /// </summary>
        public static float ACTION_DURATION = 0.5f;
        public static float ACTION_DURATION_VARIATION = 2f;
        /// <summary>
        /// CheckDestination treats a destination as reached once the opponent is this close to it.
        /// </summary>
        public static float MOVE_VALIDATION_DISTANCE = 0.5f;
        public static float MOVEFAST_VALIDATION_DISTANCE = 1f;

        public static float ANGLE_PRESITION = 20f;

        /**
         * Attribut
         */
        Vector3 _destination = Vector3.zero;
        /// <summary>
        /// Kept while game.PlayerExist accepts it. Otherwise GetTarget asks ChangeTarget for
        /// another one.
        /// </summary>
        APlayer _target = null;

        /// <summary>
        /// False means CheckDestination has not yet probed the current _destination with an overlap
        /// sphere.
        /// </summary>
        bool _positionCheckCol = false;

        /// <summary>
        /// Set by IsInDanger on its own schedule and cleared by the next Update, which forces the
        /// Move behaviour.
        /// </summary>
        bool _isInDanger = false;

        /**
         * Accesseur
         */
        Type type { get; set; }

        /**
         * Method
         */
        protected override void Start()
        {
            base.Start();

            type = Type.Move;

            // Chosen once per opponent, so the period stays between 0.5 and 2.5 seconds for that
            // opponent's whole life.
            float actionDuration = ACTION_DURATION + UnityEngine.Random.Range(0f, ACTION_DURATION_VARIATION);

            // This opponent fires at 1.2 times the shot interval, which is slower than the
            // Player's rate of exactly SHOT_AMMO_INTERVAL.
            InvokeRepeating("ShotAmmo", 0f, SHOT_AMMO_INTERVAL * 1.2f);
            InvokeRepeating("SelectAction", 0f, actionDuration);
            InvokeRepeating("IsInDanger", 0f, DANGER_CHECK_TIME);
        }

        protected override void Update()
        {
            base.Update();

            // Outside Playing the opponent does nothing here except what base.Update does.
            if (game.status == Game.Status.Playing) {
                // The retreat point was already written to _destination by IsInDanger, so
                // switching to Move makes this frame steer toward it.
                if (_isInDanger) // change action
                {
                    _isInDanger = false;
                    type = Type.Move;
                }

                switch (type)
                {
                    case Type.Move:
                        Move();
                        break;
                    case Type.RunAWay:
                        RunAWay();
                        break;
                    case Type.Rush:
                        Rush();
                        break;
                    default:

                        break;
                }
            }
        }
        /// <summary>
        /// When it hits a wall, a Moving opponent picks a new random destination and a Rushing one
        /// falls back to Move.
        /// </summary>
        protected override void OnCollisionEnter(Collision collision)
        {
            base.OnCollisionEnter(collision);
            if (collision.gameObject.CompareTag("Wall"))
            {
                ChangeDestination();
            }
        }

        /// <summary>
        /// The gun, wings, spoiler and accessory are drawn at random, unlike the Player, which
        /// reads saved choices.
        /// </summary>
        protected override void UpdateSkin()
        {
            base.UpdateSkin();

            ChangeGun(CustomPlayer.GetRandomGun());
            ChangeWing(CustomPlayer.GetRandomWings());
            ChangeSpoiler(CustomPlayer.GetRandomSpoiler());
            ChangeAccessory(CustomPlayer.GetRandomAccessory());
        }
        /// <summary>
        /// Samples a sphere of radius 0.5 centred two units ahead at ground height. Any collider
        /// there counts as safe ground, but only while _onMaps is positive. Otherwise the opponent
        /// is flagged to head two units backward.
        /// </summary>
        void IsInDanger()
        {
            Vector3 futurPos = transform.position + transform.forward * 2;
            futurPos.y = 0;
            Collider[] hitColliders = Physics.OverlapSphere(futurPos, 0.5f);
            if (hitColliders.Length > 0 && _onMaps > 0)
            {
                _isInDanger = false;
            } else {
                _destination = transform.position - transform.forward * 2;
                _isInDanger = true;

                // Clearing the flag makes CheckDestination probe the retreat point for colliders
                // before the opponent moves there.
                _positionCheckCol = false;
            }
        }

        /// <summary>
        /// Random.Range(0, 6) yields 0 to 5. The value 0 gives Move and 1 gives RunAWay. The value
        /// 3 gives Reload when ammo is below the maximum and Rush otherwise. The values 2, 4 and 5
        /// give Rush, so Rush has 3 or 4 chances in 6.
        /// </summary>
        void SelectAction()
        {
            Type move = (Type)UnityEngine.Random.Range(0, 6);
            if (move == Type.Move)
            {
                type = Type.Move;
            }
            else if (move == Type.RunAWay)
            {
                type = Type.RunAWay;
            }
            else if (move == Type.Reload)
            {
                if(nbAmmo < MAX_NB_AMMO)
                {
                    type = Type.Reload;
                }
                else
                {
                    type = Type.Rush;
                }
            }
            else
            {
                type = Type.Rush;
            }
        }
        /// <summary>
        /// Returns whether the opponent should still travel to _destination. On the first call for
        /// a destination it also requires colliders within 0.5 of that spot; with none, the result
        /// is false and Move picks another point. Vector3.zero counts as no destination.
        /// </summary>
        bool CheckDestination()
        {
            if (!_positionCheckCol)
            {

                _positionCheckCol = true;

                Collider[] hitColliders = Physics.OverlapSphere(_destination, 0.5f);
                if (hitColliders.Length > 0)
                {
                    return _destination != Vector3.zero && Vector3.Distance(transform.position, _destination) > MOVE_VALIDATION_DISTANCE;
                }
                else { 
                    return false;
                }
            }
            else
            {
                return _destination != Vector3.zero && Vector3.Distance(transform.position, _destination) > MOVE_VALIDATION_DISTANCE;
            }
        }

        /// <summary>
        /// Only Move and Rush react. Any other Type leaves the destination untouched.
        /// </summary>
        void ChangeDestination()
        {
            if(type == Type.Move)
            {
                _destination = game.GetRandomPosition(transform.position);
                _positionCheckCol = false;
            }
            else if(type == Type.Rush)
            {
                type = Type.Move;
            }
            
        }
        /// <summary>
        /// Steers toward _destination until it is reached or rejected, then asks ChangeDestination
        /// for a replacement.
        /// </summary>
        void Move()
        {
            if(CheckDestination())
            {
                float moveAngle = GetAngleToPosition(_destination);
                // Adds 180 and wraps: an angle of 270 becomes 90. RunAWay passes its angle without
                // this shift, so the two steer to opposite headings for the same point.
                moveAngle = (moveAngle + 180) % 360;
                Move(moveAngle);
            }
            else
            {
                ChangeDestination();
            }
        }

        /// <summary>
        /// Each call has an even chance of choosing the closest player or a random one, both
        /// measured from this opponent's position.
        /// </summary>
        APlayer ChangeTarget()
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                _target = game.GetClosestPlayer(transform.position);
            }
            else
            {
                _target = game.GetRandomPlayer(transform.position);
            }
            
            return _target;

        }

        APlayer GetTarget()
        {
            if (game.PlayerExist(_target))
            {
                return _target;
            }
            else
            {
                return ChangeTarget();
            }
        }
        /// <summary>
        /// Passes the raw angle toward the closest player, without the 180 shift that Move and Rush
        /// apply.
        /// </summary>
        void RunAWay()
        {
            APlayer closestTarget = game.GetClosestPlayer(transform.position);
            
            Vector3 closestPlayerPos = game.GetPlayerPosition(closestTarget);
            float moveAngle = GetAngleToPosition(closestPlayerPos);

            Move(moveAngle);
        }

        /// <summary>
        /// Nothing happens when no target is available.
        /// </summary>
        void Rush()
        {
            APlayer target = GetTarget();

            if (target != null)
            {
                Vector3 targetPos = target.transform.position;

                _destination = target.transform.position;
                // Because the flag is cleared on every frame of Rush, CheckDestination probes
                // around the target on each call.
                _positionCheckCol = false;

                // A target standing exactly at the world origin is skipped, because the origin
                // also stands for no destination.
                if (CheckDestination() && !targetPos.Equals(Vector3.zero))
                {
                    float moveAngle = GetAngleToPosition(targetPos);

                    Move((moveAngle + 180) % 360);
                }
            }
        }

        /// <summary>
        /// Uses the law of cosines on the triangle formed by this position, a point one unit behind
        /// it, and the target. The result is the angle from +Z to the target in degrees, mirrored
        /// to 360 minus that angle on the non-positive X side. Example from the origin: a target at
        /// (1,0,0) gives b=1 and c=√2, so N=0 and acos gives 90, returned as 90. A target at
        /// (0,0,1) gives N=1 and acos gives 0, returned as 360.
        /// </summary>
        float GetAngleToPosition(Vector3 position)
        {
            Vector3 from = transform.position;

            float a = Vector3.Distance(from, from + Vector3.back);
            float b = Vector3.Distance(from, position);
            float c = Vector3.Distance(from + Vector3.back, position);

            // This is the negated cosine of the angle at this position, so acos(N) measures from
            // the forward side and not from the point behind.
            float N = c * c - (a * a + b * b);
            float D = 2 * a * b;

            // D is zero only when the target coincides with this position. N then becomes 0, which
            // gives 90, mirrored to 270.
            if (D > 0)
                N /= D;
            else
                N = 0;

            // Clamping keeps Acos defined when floating-point rounding pushes the ratio slightly
            // outside [-1, 1].
            if (N < -1)
                N = -1;

            else if (N > 1)
                N = 1;
            N = 180 / (float)Math.PI * (float)Math.Acos(N);

            if (position.x > from.x)
                return N;
            else
                return 360 - N;
        }
    }
}
