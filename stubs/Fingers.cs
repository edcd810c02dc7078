// Stand-in for the Fingers touch library (DigitalRubyShared) over a touchscreen that the host drives.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    public class GestureRecognizer
    {
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;

        public float DistanceX { get; internal set; }
        public float DistanceY { get; internal set; }

        internal void Update(float dx, float dy) {
            DistanceX = dx;
            DistanceY = dy;
            StateUpdated?.Invoke(this);
        }
    }

    public class PanGestureRecognizer : GestureRecognizer { }

    public class FingersScript
    {
        static FingersScript instance;

        static FingersScript() {
            Engine.Resetting += () => {
                if (instance != null) Engine.BeforeUpdate -= instance.OnFrame;
                instance = null;
            };
        }

        public static FingersScript Instance {
            get {
                if (instance == null) {
                    instance = new FingersScript();
                    Engine.BeforeUpdate += instance.OnFrame;
                }
                return instance;
            }
        }

        readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();
        bool down;
        float downX, downY, x, y;

        public void AddGesture(GestureRecognizer gesture) {
            if (!gestures.Contains(gesture)) gestures.Add(gesture);
        }

        // Host side: the screen's one finger.
        public void FingerDown(float x, float y) {
            down = true;
            downX = this.x = x;
            downY = this.y = y;
        }

        public void FingerMove(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public void FingerUp() {
            down = false;
        }

        /// <summary>
        /// Pans are updated every frame while the finger is down and get nothing on release. There
        /// is no gesture state here, unlike Fingers, which reports states such as Began and Ended.
        /// </summary>
        void OnFrame(float dt) {
            if (!down) return;
            foreach (GestureRecognizer g in gestures.ToArray()) {
                if (g is PanGestureRecognizer) g.Update(x - downX, y - downY);
            }
        }
    }
}
