/*
 * Drives one combatant in the arena: movement and facing, ammo, shooting, damage, collisions with
 * other players, and elimination. Start loads the shared prefabs once into static fields, spawns
 * the visual model under skin, and schedules ReloadAmmo at a fixed rate. Subclasses can override
 * the virtual Start, Update, LateUpdate, ShotAmmo, UpdateSkin, InitTrail, OnCollisionEnter,
 * InitKill, KillSomeone and Loss. Move sets a moving flag, FixedUpdate clears it, and LateUpdate
 * switches an idle, unstunned player to Reload, so ammo refills only while the player stands
 * still. Ball hits lower hp and grow the shooter's projectiles, and hp at zero or a fall below the
 * arena leads to Loss.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace SytaVex {
    public class APlayer : MonoBehaviour {
        /// <summary>
        /// Reload shows the reload aura and lets ReloadAmmo add rounds. ShotAmmo requires Move.
        /// Stun blocks Move and is left only when the knock-back tween completes.
        /// </summary>
        public enum EStatus {
            Reload,
            Move,
            Stun
        }

        /// <summary>
        /// At one round per RELOAD_AMMO_INTERVAL, an empty magazine of 30 refills in 3 s of
        /// standing still.
        /// </summary>
        public static int MAX_NB_AMMO = 30;
        public static float SHOT_AMMO_INTERVAL = .3f;
        public static float RELOAD_AMMO_INTERVAL = .1f;
        public static float ROTATION_SPEED = 2000f;

        public static float SPEED_PLAYER = 3f;
        public static float STUN_KNOCK_BACK = 1.5f;
        public static float STUN_TIME = .5f;
        public static float DEFAULT_PROJECTIL_SIZE = 0.2f;

        /// <summary>
        /// Added to the shooter's projectilSize and scaled by damageScale. Starting from 0.2 with a
        /// scale of 1, one kill gives 0.26 and one hit gives 0.22.
        /// </summary>
        public static float POWER_OVERWHELMING_KILL = 0.06f;
        public static float POWER_OVERWHELMING_HIT = 0.02f;

        /// <summary>
        /// Multiplies move speed when nbAmmo is 0: 1.5 × 3 gives 4.5 units per second instead of 3.
        /// </summary>
        public static float NO_AMMO_SPEED = 1.5f;
        public Vector3 CENTER_MAP = new Vector3(0, 0, 0);

        public static float HIT_SWAP_COLOR_FREQUENCE = 0.1f;
        public static int HIT_SWAP_NB_COLOR = 2;

        /// <summary>
        /// Shared by all instances and filled by the first InitPrefabs call; later calls see PLAYER
        /// set and skip loading.
        /// </summary>
        protected static GameObject PLAYER;
        protected static GameObject BALL;
        protected static GameObject DEATHPARTICLE;

        protected static GameObject COLLITION_PARTICAL;
        protected static GameObject RELOAD_AURA;

        protected static GameObject HIT_PARTICAL;
        protected static GameObject SHOOT_FIRE;

        public static float MAX_HP = 1000f;
        public static float PROJECTILE_DAMAGE = 50f;

        /// <summary>
        /// Scales both the damage this player's balls deal to a victim and the projectile growth it
        /// earns.
        /// </summary>
        public float damageScale = 1f;

        protected GameObject _gun;
        protected GameObject _spoiler;
        protected GameObject _wing;
        protected GameObject _accessory;
        
        protected static Gradient gradient;

        public Game game;
        public GameObject skin;

        private Vector3 _lastPos;
        private bool _isMoving;
        
        private GameObject reloadAura;

        private EStatus _status {get;set;}
        /// <summary>
        /// The backing value starts as Reload, the enum's zero value, so the assignment in Start
        /// changes nothing and leaves reloadAura untouched before UpdateSkin creates it. Later
        /// changes toggle the aura, which then must exist.
        /// </summary>
        public EStatus Status { 
            get{return _status;} 
            private set{
                if(_status!=value){
                    if(value == EStatus.Reload){
                        reloadAura.SetActive(true);
                    }else{
                        reloadAura.SetActive(false);
                    }
                    
                    _status=value;
                }
            }
        }
        
        /// <summary>
        /// Target facing in degrees. UpdateRotation turns the transform toward it, and Ball reads
        /// it to aim.
        /// </summary>
        public float angle { get; set; }

        private string _name;
        public string name {
            get { return _name; }
            set {
                _name = value;
                InitPlayerInformation();
            }
        }

        private Sprite _flag;
        public Sprite flag {
            get { return _flag; }
            set {
                _flag = value;
                InitPlayerInformation();
            }
        }

        /// <summary>
        /// Starts as fully transparent black until assigned; each assignment reapplies the skin.
        /// </summary>
        private Color _color = new Color(0f, 0f, 0f, 0f);

        public Color color {
            get { return _color; }
            set {
                _color = value;
                UpdateSkin();
            }
        }

        private float _hp;

        /// <summary>
        /// Clamped to 0 through MAX_HP, so 30 minus 50 stores 0. The label receives hp as a
        /// fraction, for example 500 / 1000 = 0.5.
        /// </summary>
        public float hp {
            get { return _hp; }
            set {
                _hp = Mathf.Clamp(value, 0, MAX_HP);
                InitPlayerInformation();
            }
        }

        public float projectilSize {
            get;
            set;
        }

        public int nbAmmo = MAX_NB_AMMO;

        public int ID {
            get;
            set;
        }

        public int NbKill {
            get;
            set;
        }

        private PlayerInformation _playerInformation;

        /// <summary>
        /// Number of Map triggers currently overlapped, raised and lowered by the trigger callbacks
        /// below.
        /// </summary>
        protected int _onMaps;

        public Rigidbody rb;
        public Collider col;
        public TrailRenderer trailRend;
        private GameObject _player;

        /// <summary>
        /// Last shooter whose ball hit without killing. Loss credits this shooter with a kill if
        /// the player falls off.
        /// </summary>
        private APlayer _lastplayerToItUs;

        /// <summary>
        /// Remaining steps of the hit flash, counted down by HitColorSwap.
        /// </summary>
        private int nbColorSwap = 0;
        

        private void InitPrefabs() {
            if ( PLAYER == null ) {
                PLAYER = Resources.Load<GameObject>("Prefabs/Player");
                BALL = Resources.Load<GameObject>("Prefabs/Ball");
                DEATHPARTICLE = Resources.Load<GameObject>("Prefabs/DeathParticle");
                COLLITION_PARTICAL = Resources.Load<GameObject>("Prefabs/ShFX_Hit 12");
                RELOAD_AURA =Resources.Load<GameObject>("Prefabs/AuraReload");
                
                HIT_PARTICAL = Resources.Load<GameObject>("Prefabs/HitPartical");
                SHOOT_FIRE = Resources.Load<GameObject>("Prefabs/ShootFire");
            }
        }

        /// <summary>
        /// _player must exist before InitTrail and UpdateSkin, which read it, and UpdateSkin
        /// creates reloadAura. ReloadAmmo starts at once and repeats every 0.1 s.
        /// </summary>
        protected virtual void Start() {
            Status = EStatus.Reload;
            InitPrefabs();
            InitPlayerInformation();
            
            _player = Instantiate(PLAYER, skin.transform);
            
            InitTrail();

            hp = MAX_HP;
            projectilSize = DEFAULT_PROJECTIL_SIZE;

            UpdateSkin();

            InitKill();
            InvokeRepeating("ReloadAmmo", 0, RELOAD_AMMO_INTERVAL);
        }

        /// <summary>
        /// Replaces any previous gun with the prefab chosen by number; for example, 2 loads
        /// ItemPlayerCustom/Guns/GunA2. The three methods below follow the same pattern.
        /// </summary>
        protected void ChangeGun(int num){
            if(_gun!=null){
                Destroy(_gun);
            }

            
            _gun = Instantiate(Resources.Load<GameObject>("ItemPlayerCustom/Guns/GunA"+num),skin.transform);
            
        }

        protected void ChangeSpoiler(int num){
            if(_spoiler!=null){
                Destroy(_spoiler);
            }
            _spoiler = Instantiate(Resources.Load<GameObject>("ItemPlayerCustom/Spoilers/SpoilerA"+num),skin.transform);
        }


        protected void ChangeWing(int num){
            if(_wing!=null){
                Destroy(_wing);
            }
            _wing = Instantiate(Resources.Load<GameObject>("ItemPlayerCustom/Wings/WingA"+num),skin.transform);
        }

        protected void ChangeAccessory(int num){
            if(_accessory!=null){
                Destroy(_accessory);
            }
            _accessory = Instantiate(Resources.Load<GameObject>("ItemPlayerCustom/Accessories/AccessoryA"+num),skin.transform);
        }

        /// <summary>
        /// Cached by UpdateSkin; HitColorSwap recolours through it, so UpdateSkin must have run
        /// with a model first.
        /// </summary>
        MeshRenderer mesh;

        /// <summary>
        /// Does nothing until Start has spawned the model, so a color set earlier is applied when
        /// Start calls this. The second material slot carries the player color.
        /// </summary>
        protected virtual void UpdateSkin() {
            if ( _player ) {
                if (reloadAura == null){
                    reloadAura = Instantiate(RELOAD_AURA,transform);

                }
                
                reloadAura.SetActive(Status == EStatus.Reload);
                mesh = _player.transform.Find("Group 1").GetComponent<MeshRenderer>();
                mesh.materials[1].color = _color;
                mesh.materials[1].DisableKeyword("_SPECULARHIGHLIGHTS_OFF");
                mesh.materials[1].SetFloat("_SpecularHighlights", 0);
            }
        }

        protected virtual void InitTrail(){
            trailRend = _player.GetComponentInChildren<TrailRenderer>();
            trailRend.enabled = true;
        }

        /// <summary>
        /// When any coordinate is NaN, restores the last position seen; otherwise records the
        /// current position as the new fallback.
        /// </summary>
        private void ContournBug() {
            Vector3 pos = transform.position;
            if ( float.IsNaN(pos.x) || float.IsNaN(pos.y) || float.IsNaN(pos.z) ) {
                transform.position = _lastPos;
            }

            _lastPos = transform.position;
        }

        private void FixedUpdate() {
            // Cleared every physics step, and Move sets it again. If the flag is still false in
            // LateUpdate, the player had no input and switches to reloading, unless a knock-back
            // stun is still running.
            _isMoving = false;
        }

        protected virtual void Update() {
            if ( game.status == Game.Status.Playing ) {
                ContournBug();
                UpdateRotation();

                // Only height above 0.1 is corrected, so sinking below the floor still reaches the
                // loss check underneath.
                if ( transform.position.y > .1f ) {
                    Vector3 finalPos = transform.position;
                    finalPos.y = .1f;
                    transform.position = finalPos;
                }

                if ( transform.position.y < -2f || hp <= 0f ) {
                    Loss();
                }
            }
        }

        protected virtual void LateUpdate() {
            if ( !_isMoving && Status != EStatus.Stun ) {
                Status = EStatus.Reload;
            }
        }

        /// <summary>
        /// Creates the label lazily, because the name, flag and hp setters can call this before
        /// Start. The local player's own label hides its flag.
        /// </summary>
        public void InitPlayerInformation() {
            if ( _playerInformation == null ) {
                _playerInformation =
                    Instantiate(Resources.Load<GameObject>("Prefabs/PlayerInformation"), transform)
                        .GetComponent<PlayerInformation>();
                _playerInformation.game = game;
            }

            _playerInformation.SetName(name);
            _playerInformation.hp = hp / MAX_HP;
            if ( this == game.player ) {
                _playerInformation.HideFlag();
            }
            else {
                _playerInformation.SetFlag(flag);
            }
        }

        public PlayerElimination.EleminationInformation GetEliminationInformation() {
            return _eliminationData;
        }

        public float GetPv() {
            return hp;
        }

        /// <summary>
        /// Also stops any physics motion, and resets the eliminator to a placeholder.
        /// </summary>
        public void ResetHP() {
            _eliminationData.playerHowEliminateHim = "?????";
            hp = MAX_HP;
            projectilSize = DEFAULT_PROJECTIL_SIZE;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Stores the facing as input + 180 mod 360, so an input of 90 gives 270. Moving toward
        /// position minus the input direction is moving along that facing: an input of 90 targets
        /// one unit along -x. Each call covers 3 × deltaTime units, or 4.5 × deltaTime when empty.
        /// </summary>
        public void Move(float angle) {
            if ( Status != EStatus.Stun ) {
                _isMoving = true;
                Status = EStatus.Move;
                this.angle = (angle + 180) % 360;

                float ammoMalus = 1;

                if ( nbAmmo == 0 ) {
                    ammoMalus = NO_AMMO_SPEED;
                }

                Vector3 target = transform.position -
                                 new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0, Mathf.Cos(Mathf.Deg2Rad * angle));

                transform.position = Vector3.MoveTowards(transform.position, target,
                    ammoMalus * SPEED_PLAYER * Time.deltaTime);

               
            }
        }

        /// <summary>
        /// Fires only while moving and loaded. Ball's Start reads the assigned game and player to
        /// place and aim itself. The skin then shifts 0.05 along local z for 0.05 s and returns in
        /// 0.1 s.
        /// </summary>
        protected virtual void ShotAmmo() {
            if ( Status == EStatus.Move && nbAmmo > 0) {
                GameObject go = Instantiate(BALL, game.transform);
                Ball ball = go.GetComponent<Ball>();
                ball.game = game;
                ball.player = this;
                nbAmmo--;
                
                Instantiate(SHOOT_FIRE,transform);
                
                
                skin.transform.DOLocalMove(new Vector3(0f, 0, .05f), .05f).OnComplete(() => {
                    skin.transform.DOLocalMove(new Vector3(0f, 0, 0), .1f);
                });
            }
        }

        /// <summary>
        /// With nbColorSwap at 2, the first call drops it to 1, which is odd, so the model turns
        /// white. 0.1 s later it drops to 0, which is even, so the color is restored and the chain
        /// stops.
        /// </summary>
        private void HitColorSwap() {
            nbColorSwap--;
            if(nbColorSwap % 2 == 0) {
                mesh.materials[1].color = _color;
            }else{
                mesh.materials[1].color = Color.white;
            }

            if(nbColorSwap > 0){
                Invoke("HitColorSwap", HIT_SWAP_COLOR_FREQUENCE);
            }
        }
 
        /// <summary>
        /// Adds one round per call while reloading, up to MAX_NB_AMMO.
        /// </summary>
        private void ReloadAmmo() {
            if(Status == EStatus.Reload && nbAmmo < MAX_NB_AMMO ) {
                nbAmmo++;
            }
        }

        public virtual void InitKill() {
            NbKill = 0;
        }

        public virtual void KillSomeone() {
            projectilSize += POWER_OVERWHELMING_KILL * damageScale;
            NbKill++;
        }

        public void HitSomeone() {
            projectilSize += POWER_OVERWHELMING_HIT * damageScale;
        }

        /// <summary>
        /// The hp &gt;= 1 guard makes an already beaten player ignore further balls. Each hit
        /// removes 50 × the shooter's damageScale, so 20 hits at scale 1 empty 1000 hp. A killing
        /// hit records the elimination and credits the shooter. Any other hit restarts the flash,
        /// credits a hit and remembers the shooter.
        /// </summary>
        protected virtual void OnCollisionEnter(Collision collision) {
            if ( collision.gameObject.tag == "Ball" && hp >= 1 ) {
                var hit = Instantiate(HIT_PARTICAL, game.transform);
                hit.transform.position = collision.contacts[0].point;
                
                
                Ball ball = collision.gameObject.GetComponent<Ball>();
                hp -= PROJECTILE_DAMAGE * ball.player.damageScale;

                if ( hp < 1 ) {
                    _eliminationData.playerHowEliminateHim = ball.player.name;
                    _eliminationData.how = PlayerElimination.EleminationType.Bullets;
                    _eliminationData.playerHowEliminateHimColor = ball.player.color;
                    ball.player.KillSomeone();
                }else{
                    CancelInvoke("HitColorSwap");
                    nbColorSwap = HIT_SWAP_NB_COLOR;
                    HitColorSwap();
                    ball.player.HitSomeone();
                    _lastplayerToItUs = ball.player;
                }                
            }

            if ( collision.gameObject.tag == "Player" ) {
                // The knock-back is 1.5 times the offset to the contact point, applied away from
                // it. A contact 0.5 ahead on x sends the player 0.75 back on x at its current
                // height.
                Vector3 knockBack = (collision.contacts[0].point - transform.position) * STUN_KNOCK_BACK;

                // Both players receive this callback, so the name comparison lets only one of them
                // spawn the spark when the names differ.
                if(name.CompareTo(collision.gameObject.GetComponent<APlayer>().name) > 0){
                    var spark = Instantiate(COLLITION_PARTICAL, transform);
                    Vector3 sparkPosition = (collision.transform.position + transform.position) / 2;
                    sparkPosition.y = collision.contacts[0].point.y;
                    spark.transform.position = sparkPosition;
                }

                knockBack = transform.position - knockBack;
                knockBack.y = transform.position.y;

                // Killing running tweens lets a new knock-back replace an old one. The stun lasts
                // exactly as long as the tween, which restores Reload on completion.
                transform.DOKill();
                Status = EStatus.Stun;
                transform.DOMove(knockBack, STUN_TIME).OnComplete(() => { Status = EStatus.Reload; });

                Vector3 a = Vector3.up * 360;
                a *= UnityEngine.Random.Range(0,1);

               transform.DORotate(new Vector3(0, transform.localRotation.eulerAngles.y + UnityEngine.Random.Range(135f, 225f) + a.y, 0), STUN_TIME, RotateMode.FastBeyond360);
            }
        }

        /// <summary>
        /// Filled by OnCollisionEnter and Loss, and returned by GetEliminationInformation.
        /// </summary>
        private PlayerElimination.EleminationInformation _eliminationData;

        private void OnTriggerEnter(Collider other) {
            if ( other.tag == "Map" ) {
                _onMaps++;
            }
        }

        private void OnTriggerExit(Collider other) {
            if ( other.tag == "Map" ) {
                _onMaps--;
            }
        }

        /// <summary>
        /// A fall below -1 is recorded as Fall, with this player named as its own eliminator and
        /// the last hitter credited if still in the game. A player without an IA component is
        /// deactivated and ends the match. Since GetPlayers skips inactive objects, its rank is the
        /// number of remaining players + 1, so 3 left gives 4th. IA players are destroyed instead.
        /// Balls this player owns are removed in either case.
        /// </summary>
        protected virtual void Loss() {
            transform.DOKill();

            _eliminationData.playerEliminate = name;
            _eliminationData.playerEliminateColor = color;

            if ( transform.position.y < -1 ) {
                _eliminationData.playerEliminate = String.Empty;
                _eliminationData.playerHowEliminateHim = name;
                _eliminationData.how = PlayerElimination.EleminationType.Fall;
                _eliminationData.playerHowEliminateHimColor = color;
                if(_lastplayerToItUs!=null && game.PlayerExist(_lastplayerToItUs)){
                    _lastplayerToItUs.KillSomeone();
                }
            }
            
            IA ia = GetComponent<IA>();
            EliminationAnimation(DEATHPARTICLE);
            if ( ia == null ) {
                gameObject.SetActive(false);
                if ( game.player == this ) {
                    game.DisplayRanking(game.GetPlayers().Length + 1);
                }

                game.status = Game.Status.Finnish;
            } else {
                Destroy(gameObject);
            }

            Ball[] balls = game.GetBalls();

            foreach ( Ball ball in balls ) {
                if ( ball.player == this ) {
                    ball.Die();
                }
            }
        }

        /// <summary>
        /// Unwraps angle to within 180 of the current yaw, then steps toward it by 2000 × deltaTime
        /// without overshooting. For example, a yaw of 10 and an angle of 350 give an angle of -10.
        /// A step of 32 would pass it, so the yaw is set to -10, which Unity stores as 350.
        /// </summary>
        private void UpdateRotation() {
            Vector3 targetRotation = transform.eulerAngles;

            if ( targetRotation.y - angle > 180f ) {
                angle += 360;
            }

            if ( targetRotation.y - angle < -180f ) {
                angle -= 360;
            }

            if ( targetRotation.y < angle ) {
                targetRotation.y += ROTATION_SPEED * Time.deltaTime;
                if ( targetRotation.y > angle ) {
                    targetRotation.y = angle;
                    angle = targetRotation.y;
                }
            }

            if ( targetRotation.y > angle ) {
                targetRotation.y -= ROTATION_SPEED * Time.deltaTime;
                if ( targetRotation.y < angle ) {
                    targetRotation.y = angle;
                    angle = targetRotation.y;
                }
            }

            transform.eulerAngles = targetRotation;
        }

        /// <summary>
        /// Setting both the rotation and angle keeps UpdateRotation from turning at spawn.
        /// </summary>
        public void SetStartAngle(float startAngle) {
            transform.rotation = Quaternion.Euler(0f, startAngle, 0f);
            angle = startAngle;
        }

        /// <summary>
        /// Spawns the effect half a unit below the player and destroys it after 5 s.
        /// </summary>
        public void EliminationAnimation(GameObject particle) {
            GameObject destructedParticle = Instantiate(particle);
            destructedParticle.SetActive(true);
            destructedParticle.GetComponent<Transform>().position =
                transform.position + new Vector3(0f, -.5f, 0f);
            destructedParticle.GetComponent<ParticleSystem>().Play();
            Destroy(destructedParticle, 5f);
        }
    }
}
