// Stand-in for the Unity engine: the frame loop, messages, invokes, coroutines and the host-side calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Inv { public MonoBehaviour b; public string m; public double due; public float rate; }
        internal class Routine { public MonoBehaviour b; public IEnumerator e; public double wake; public int frame; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(Object o, double due)> doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double now;
        internal static float dt;
        internal static int frame;

        internal static event Action<float> BeforeUpdate;
        internal static event Action<float> AfterUpdate;
        internal static event Action Resetting;

        /// <summary>The last name given to SceneManager.LoadScene; null after Reset.</summary>
        public static string LoadedScene { get; internal set; }

        /// <summary>Advances the world by one frame of dt seconds.</summary>
        public static void Step(float dt) {
            Engine.dt = dt;
            now += dt;
            frame++;
            // FixedUpdate runs exactly once per Step here, whatever dt is; Unity runs it at a
            // fixed timestep, so it can run zero or several times in one frame.
            Phase("FixedUpdate");
            Physics.Step(dt);
            BeforeUpdate?.Invoke(dt);
            Phase("Update");
            RunInvokes();
            foreach (Routine r in routines.ToArray()) {
                if (r.wake > now || r.frame == frame || !routines.Contains(r)) continue;
                if (r.b.destroyed || !r.b.gameObject.Live || !Resume(r)) routines.Remove(r);
            }
            AfterUpdate?.Invoke(dt);
            Phase("LateUpdate");
            Flush();
        }

        /// <summary>Makes an asset loadable by Resources.Load. A GameObject becomes a prefab:
        /// out of the scene, never awoken, its root active so that its copies are.</summary>
        public static void Register(string path, Object asset) {
            assets[path] = asset;
            GameObject g = asset as GameObject;
            if (g == null) return;
            g.asset = true;
            g.active = true;
            foreach (GameObject k in g.Tree()) objects.Remove(k);
        }

        /// <summary>Clears the world: objects, assets, clock, invokes, coroutines, PlayerPrefs, LoadedScene.</summary>
        public static void Reset() {
            foreach (GameObject g in objects.Concat(assets.Values.OfType<GameObject>().SelectMany(a => a.Tree())).ToArray()) {
                g.destroyed = true;
                foreach (Component c in g.comps) c.destroyed = true;
            }
            foreach (Object o in assets.Values) o.destroyed = true;
            objects.Clear();
            assets.Clear();
            invokes.Clear();
            routines.Clear();
            doomed.Clear();
            Physics.Clear();
            PlayerPrefs.Clear();
            now = dt = frame = 0;
            LoadedScene = null;
            Resetting?.Invoke();
        }

        static List<MonoBehaviour> Behaviours() {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in objects) if (g.Live) foreach (Component c in g.comps) if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        static void Phase(string message) {
            foreach (MonoBehaviour b in Behaviours()) {
                if (!b.started && !b.destroyed && b.gameObject.Live) { b.started = true; Call(b, "Start"); }
            }
            foreach (MonoBehaviour b in Behaviours()) if (b.started && !b.destroyed && b.gameObject.Live) Call(b, message);
        }

        static void RunInvokes() {
            foreach (Inv i in invokes.Where(i => i.due <= now).OrderBy(i => i.due).ToArray()) {
                if (!invokes.Contains(i)) continue;
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                if (i.b.destroyed) invokes.Remove(i); else Call(i.b, i.m);
            }
        }

        internal static bool Resume(Routine r) {
            try {
                if (!r.e.MoveNext()) return false;
            } catch (Exception e) {
                Debug.LogError(e);
                return false;
            }
            r.frame = frame;
            r.wake = r.e.Current is WaitForSeconds w ? now + w.seconds : r.e.Current is WaitForSecondsRealtime rt ? now + rt.seconds : now;
            return true;
        }

        /// <summary>Awakes the behaviours of g and its children once they are active in the scene.</summary>
        internal static void Wake(GameObject g) {
            if (!g.Live) return;
            foreach (Component c in g.comps.ToArray()) {
                if (c is MonoBehaviour b && !b.awoken && !b.destroyed) { b.awoken = true; Call(b, "Awake"); }
            }
            foreach (Transform k in g.transform.kids.ToArray()) Wake(k.gameObject);
        }

        /// <summary>Calls the most derived method of that name on the behaviour, if it has one.</summary>
        internal static void Call(MonoBehaviour b, string name, object arg = null) {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m)) {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == name);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Send(GameObject g, string name, object arg) {
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour b && !b.destroyed && g.Live) Call(b, name, arg);
        }

        internal static void Flush() {
            var gos = new List<GameObject>();
            var comps = new List<Component>();
            foreach (var d in doomed.Where(d => d.due <= now).ToArray()) {
                doomed.Remove(d);
                if (d.o is GameObject g) gos.AddRange(g.Tree().Where(k => !k.destroyed));
                else if (d.o is Component c && !(c is Transform)) comps.Add(c);
            }
            comps.AddRange(gos.SelectMany(g => g.comps));
            foreach (Component c in comps.Distinct()) {
                if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
            }
            foreach (GameObject g in gos) g.destroyed = true;
            foreach (Component c in comps) {
                c.destroyed = true;
                if (!c.gameObject.destroyed) c.gameObject.comps.Remove(c);
            }
            foreach (GameObject g in gos) g.transform.Attach(null);
            objects.RemoveAll(g => g.destroyed);
            invokes.RemoveAll(i => i.b.destroyed);
            routines.RemoveAll(r => r.b.destroyed);
        }
    }
}
