// Stand-in for the Unity engine: plain physics (bodies, gravity, sphere and box colliders, contacts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true;
        public float mass = 1f;

        /// <summary>A force over one 0.02 s physics step.</summary>
        public void AddForce(Vector3 force) { velocity = velocity + force / mass * 0.02f; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        internal Vector3 c, half;
        internal float r;

        internal Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
                return null;
            }
        }

        internal virtual void Prepare() { }

        /// <summary>The point of the collider (world space) closest to p.</summary>
        internal Vector3 Closest(Vector3 p) {
            if (this is SphereCollider) {
                Vector3 d = p - c;
                float m = d.magnitude;
                return m <= r ? p : c + d / m * r;
            }
            return new Vector3(Math.Clamp(p.x, c.x - half.x, c.x + half.x), Math.Clamp(p.y, c.y - half.y, c.y + half.y), Math.Clamp(p.z, c.z - half.z, c.z + half.z));
        }

        internal bool Touches(Collider o) {
            if (this is SphereCollider) return Vector3.Distance(o.Closest(c), c) <= r;
            if (o is SphereCollider) return o.Touches(this);
            return Math.Abs(c.x - o.c.x) <= half.x + o.half.x && Math.Abs(c.y - o.c.y) <= half.y + o.half.y && Math.Abs(c.z - o.c.z) <= half.z + o.half.z;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void Prepare() {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(center);
            r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    /// <summary>An axis-aligned box: the transform's rotation is ignored.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override void Prepare() {
            Vector3 s = transform.lossyScale;
            c = transform.position + Vector3.Scale(center, s);
            half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform;
        public Collider collider;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2) {
            ignored.Add((collider1, collider2));
            ignored.Add((collider2, collider1));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) {
            var found = new List<Collider>();
            foreach (Collider col in Colliders()) if (Vector3.Distance(col.Closest(position), position) <= radius) found.Add(col);
            return found.ToArray();
        }

        static List<Collider> Colliders() {
            var list = new List<Collider>();
            foreach (GameObject g in Engine.objects) {
                if (!g.Live) continue;
                foreach (Component k in g.comps) if (k is Collider col && col.enabled) { col.Prepare(); list.Add(col); }
            }
            return list;
        }

        internal static void Clear() {
            ignored.Clear();
            touching.Clear();
        }

        internal static void Step(float dt) {
            List<Collider> cols = Colliders();
            Rigidbody[] rbs = cols.ConvertAll(col => col.attachedRigidbody).ToArray();
            foreach (GameObject g in Engine.objects.ToArray()) {
                Rigidbody body = g.Live ? g.GetComponent<Rigidbody>() : null;
                if (body == null) continue;
                bool held = false;
                for (int i = 0; i < cols.Count && !held; i++) {
                    if ((object)rbs[i] != body) continue;
                    for (int j = 0; j < cols.Count && !held; j++) held = (object)rbs[j] == null && !cols[j].isTrigger && cols[i].Touches(cols[j]);
                }
                // Unlike Unity, which resolves contacts and pushes bodies out of what they hit,
                // this stub moves each body by its velocity alone; touching a solid collider
                // without a rigidbody only stops gravity from being added, and the velocity is
                // kept.
                if (body.useGravity && !held) body.velocity = body.velocity + new Vector3(0, -9.81f * dt, 0);
                g.transform.position = g.transform.position + body.velocity * dt;
            }
            foreach (Collider col in cols) col.Prepare();
            var now = new HashSet<(Collider, Collider)>();
            var begun = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++) {
                for (int j = i + 1; j < cols.Count; j++) {
                    if ((object)rbs[i] == rbs[j] || !cols[i].Touches(cols[j])) continue;
                    (Collider, Collider) pair = cols[i].id < cols[j].id ? (cols[i], cols[j]) : (cols[j], cols[i]);
                    if (ignored.Contains(pair)) continue;
                    now.Add(pair);
                    if (!touching.Contains(pair)) begun.Add(pair);
                }
            }
            foreach (var (a, b) in begun) {
                if (a.isTrigger || b.isTrigger) {
                    Engine.Send(a.gameObject, "OnTriggerEnter", b);
                    Engine.Send(b.gameObject, "OnTriggerEnter", a);
                } else {
                    // The single contact point is the midpoint of the two closest points, where
                    // Unity reports points on the actual contact.
                    Vector3 p = (a.Closest(b.c) + b.Closest(a.c)) / 2;
                    Engine.Send(a.gameObject, "OnCollisionEnter", Hit(b, p));
                    Engine.Send(b.gameObject, "OnCollisionEnter", Hit(a, p));
                }
            }
            // Only trigger exits are sent: Unity also sends OnCollisionStay, OnCollisionExit and
            // OnTriggerStay, which this stub never sends.
            foreach (var (a, b) in touching) {
                if (now.Contains((a, b)) || !(a.isTrigger || b.isTrigger) || !a.enabled || !b.enabled || !a.gameObject.Live || !b.gameObject.Live) continue;
                Engine.Send(a.gameObject, "OnTriggerExit", b);
                Engine.Send(b.gameObject, "OnTriggerExit", a);
            }
            touching = now;
        }

        static Collision Hit(Collider other, Vector3 point) {
            return new Collision { gameObject = other.gameObject, transform = other.transform, collider = other, contacts = new[] { new ContactPoint { point = point } } };
        }
    }
}
