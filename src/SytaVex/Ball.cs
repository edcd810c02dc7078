/*
 * Handles projectiles and the short-lived fragments they burst into. A Ball needs game and player
 * assigned right after Instantiate, before its Start runs. Start places the ball one unit ahead of
 * and 0.3 above the shooter, colours it, stops it colliding with the shooter and that shooter's
 * other balls, grows it to projectilSize, and pushes it along the shooter's angle. After
 * LIFE_EXPECTANCY it shrinks away. On any collision it is destroyed and bursts into 3 to 5
 * BallExplosion pieces.
 */
using DG.Tweening;
using UnityEngine;

namespace SytaVex {
    public class Ball : MonoBehaviour {
        public static float SPEED = 400f;
        public const float LIFE_EXPECTANCY = 1.2f;

        public Collider col;
        public Renderer render;
        public Rigidbody rb;

        private static float DIETIME = .2f;
        private static GameObject PARTICLE;

        public Game game { get; set; }
        public APlayer player { get; set; }

        private bool _die;

        private void Start() {
            if ( PARTICLE == null ) {
                PARTICLE = Resources.Load<GameObject>("Prefabs/BallExplosion");
            }

            // Without this, the ball would collide with its shooter as soon as it spawns.
            Physics.IgnoreCollision(col, player.col);
            IgnoreBallBySamePlayerBalls(this);

            transform.position = player.transform.position + player.transform.forward * 1f +
                                 new Vector3(0, 0.3f, 0);

            render.material.color = player.color;
            render.material.SetColor("_MKGlowColor", player.color);
            render.material.SetColor("_MKGlowTexColor", player.color);
            Init(player.projectilSize);

            // After 1.2 s, WillDie shrinks the ball to 2% over 0.2 s and DieLife then destroys it.
            Invoke("WillDie", LIFE_EXPECTANCY);
        }

        private void Update() {
            transform.eulerAngles = transform.eulerAngles + Vector3.up * 10;
        }

        public void Init(float scale) {
            transform.localScale = new Vector3(APlayer.DEFAULT_PROJECTIL_SIZE, APlayer.DEFAULT_PROJECTIL_SIZE,
                APlayer.DEFAULT_PROJECTIL_SIZE);
            transform.DOScale(scale, 0.3f);
            // Uses the same sine and cosine layout as APlayer.Move, so the ball flies the way the
            // player faces. The force is applied once.
            Vector3 dir = new Vector3(Mathf.Sin(Mathf.Deg2Rad * player.angle), 0, Mathf.Cos(Mathf.Deg2Rad * player.angle));
            rb.AddForce(dir * SPEED);
        }

        private void IgnoreBallBySamePlayerBalls(Ball ball) {
            Ball[] balls = game.GetBalls();

            foreach ( Ball otherBall in balls ) {
                if ( otherBall.player == ball.player ) {
                    Physics.IgnoreCollision(otherBall.col, ball.col);
                }
            }
        }

        private void WillDie() {
            transform.DOScale(transform.localScale.x * 0.02f, DIETIME);
            Invoke("DieLife", DIETIME);
        }

        private void DieLife() {
            transform.DOKill();
            Destroy(gameObject);
        }

        private void OnCollisionEnter(Collision other) {
            Die();
        }

        /// <summary>
        /// Destruction takes effect at the end of the frame. The _die flag keeps a second call,
        /// from a collision and from APlayer.Loss, from spawning fragments twice. Random.Range with
        /// ints excludes 6, so 3 to 5 pieces appear.
        /// </summary>
        public void Die() {
            transform.DOKill();
            Destroy(gameObject);

            if ( !_die ) {
                _die = true;
                int r = Random.Range(3, 6);

                for ( int i = 0; i < r; i++ ) {
                    if ( PARTICLE != null ) {
                        BallExplosion ballExplo =
                            Instantiate(PARTICLE, game.transform).GetComponent<BallExplosion>();
                        ballExplo.ball = this;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each fragment starts at 50–70% of the ball's scale and colour, gets a random mostly upward
    /// push, and shrinks to 30% before being destroyed after 0.5 s.
    /// </summary>
    public class BallExplosion : MonoBehaviour {
        private static float DIETIME = .5f;

        public Ball ball { get; set; }

        public Renderer render;
        public Rigidbody rb;

        private void Start() {
            transform.position = ball.transform.position;
            transform.localScale = ball.transform.localScale * Random.Range(0.5f, 0.7f);
            transform.DOScale(transform.localScale.x * 0.3f, DIETIME);
            Invoke("Die", DIETIME);

            Color col = ball.render.material.color;
            render.material.color = col;
            render.material.SetColor("_MKGlowColor", col);
            render.material.SetColor("_MKGlowTexColor", col);

            rb.AddForce(new Vector3(Random.Range(-1f, 1f), Random.Range(1f, 2f), Random.Range(-1f, 1f)) * 50);
        }

        private void Die() {
            transform.DOKill();
            Destroy(gameObject);
        }
    }
}
