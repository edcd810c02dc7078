/*
 * Follows the local player at a fixed offset. Start records the camera's initial position as that
 * offset. Each LateUpdate moves toward the player's position plus the offset at twice the player
 * speed, 6 units per second.
 */
using DG.Tweening;
using UnityEngine;

namespace SytaVex {
    public class CameraScript : MonoBehaviour {
        public Game game;
        public Camera cam;
        private Vector3 _position;
        private float orgOrthographicSize;

        void Start() {
            _position = transform.position;
            orgOrthographicSize = cam.orthographicSize;
        }

        public void SetStartPosition(Vector3 position) {
            transform.position = position + _position;
        }

        
        void LateUpdate() {
            Vector3 target = game.player.transform.position + _position;

            transform.position = Vector3.MoveTowards(transform.position, target,
                APlayer.SPEED_PLAYER * Time.deltaTime * 2f);

        }
        
    }
}
