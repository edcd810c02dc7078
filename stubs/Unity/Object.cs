// Stand-in for the Unity engine: objects, the hierarchy, behaviours, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeFieldAttribute : Attribute { }

    public class Object
    {
        static int ids;
        internal readonly int id = ++ids;
        internal bool destroyed;
        string _name;

        public string name {
            get { Component c = this as Component; return c != null ? c.gameObject._name : _name; }
            set { Component c = this as Component; if (c != null) c.gameObject._name = value; else _name = value; }
        }

        public static bool operator ==(Object a, Object b) {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return id; }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            GameObject copy = Copy(src, parent, map, pairs);
            copy._name = src._name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2) {
                for (Type t = pairs[i].GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                            f.SetValue(pairs[i + 1], Remap(f.GetValue(pairs[i]), map));
                    }
                }
            }
            Engine.Wake(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject o, Transform parent, Dictionary<Object, Object> map, List<Component> pairs) {
            var c = new GameObject(o._name) { tag = o.tag, active = o.active };
            map[o] = c;
            map[o.transform] = c.transform;
            c.transform.SetLocal(o.transform.localPosition, o.transform.localRotation, o.transform.localScale);
            c.transform.Attach(parent);
            foreach (Component k in o.comps) {
                if (k is Transform) continue;
                var n = (Component)Activator.CreateInstance(k.GetType(), true);
                n.go = c;
                c.comps.Add(n);
                map[k] = n;
                pairs.Add(k);
                pairs.Add(n);
            }
            foreach (Transform k in o.transform.kids) Copy(k.gameObject, c.transform, map, pairs);
            return c;
        }

        static object Remap(object v, Dictionary<Object, Object> map) {
            Object o = v as Object;
            if ((object)o != null) return map.TryGetValue(o, out Object n) ? n : o;
            Array a = v as Array;
            // A List or other class instance held in a field is shared with the copy here; Unity's
            // Instantiate gives the copy its own serialized copy.
            if (a == null) return v;
            a = (Array)a.Clone();
            if (a is Object[]) for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
            return a;
        }

        public static void Destroy(Object obj, float t = 0f) {
            if (obj != null) Engine.doomed.Add((obj, Engine.now + t));
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.Root.gameObject.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, asset, keep;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "New Game Object") {
            this.name = name;
            transform = new Transform { go = this };
            comps.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        internal bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool Live { get { return !destroyed && activeInHierarchy && !transform.Root.gameObject.asset; } }

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity; activating only runs Awake on
        /// behaviours not yet awoken.
        /// </summary>
        public void SetActive(bool value) {
            active = value;
            if (value) Engine.Wake(this);
        }

        /// <summary>
        /// A tag that is not defined simply gives false here; Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.go = this;
            comps.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && Live) { b.awoken = true; Engine.Call(b, "Awake"); }
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in comps) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>() {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        internal IEnumerable<GameObject> Tree() {
            yield return this;
            foreach (Transform k in transform.kids.ToArray()) foreach (GameObject g in k.go.Tree()) yield return g;
        }

        static void Collect<T>(GameObject g, List<T> list) {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.comps) if (c is T t) list.Add(t);
            foreach (Transform k in g.transform.kids) Collect(k.gameObject, list);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
    }

    public class Transform : Component
    {
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        Transform p;
        internal readonly List<Transform> kids = new List<Transform>();

        internal Transform Root { get { return p == null ? this : p.Root; } }
        internal void SetLocal(Vector3 pos, Quaternion rot, Vector3 scale) { lp = pos; lr = rot; ls = scale; }

        public Transform parent { get { return p; } set { SetParent(value); } }

        internal void Attach(Transform parent) {
            p?.kids.Remove(this);
            p = parent;
            p?.kids.Add(this);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true) {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(parent);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                if (p != null) ls = Vector3.Scale(scale, Inv(p.lossyScale));
            }
            Engine.Wake(go);
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value.Normalized(); } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 lossyScale { get { return p == null ? ls : Vector3.Scale(p.lossyScale, ls); } }

        public Vector3 position {
            get { return p == null ? lp : p.TransformPoint(lp); }
            set { lp = p == null ? value : Vector3.Scale(Inv(p.lossyScale), Quaternion.Inverse(p.rotation) * (value - p.position)); }
        }

        public Quaternion rotation {
            get { return p == null ? lr : p.rotation * lr; }
            set { lr = (p == null ? value : Quaternion.Inverse(p.rotation) * value).Normalized(); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        internal Vector3 TransformPoint(Vector3 v) { return position + rotation * Vector3.Scale(lossyScale, v); }

        static Vector3 Inv(Vector3 s) { return new Vector3(1 / s.x, 1 / s.y, 1 / s.z); }

        /// <summary>
        /// Only direct children are matched, by exact name; Unity's Find also accepts a
        /// slash-separated path such as "Arm/Hand".
        /// </summary>
        public Transform Find(string n) {
            foreach (Transform k in kids) if (k.go.name == n) return k;
            return null;
        }
    }

    /// <summary>
    /// There is no enabled flag here, so each behaviour on a live object gets every message; Unity
    /// skips Update and similar messages on disabled behaviours.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Inv { b = this, m = methodName, due = Engine.now + time }); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            Engine.invokes.Add(new Engine.Inv { b = this, m = methodName, due = Engine.now + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => (object)i.b == this && i.m == methodName); }

        /// <summary>
        /// Returns nothing here, so there is no handle for stopping one coroutine; Unity returns a
        /// Coroutine that StopCoroutine accepts.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) {
            var r = new Engine.Routine { b = this, e = routine };
            if (Engine.Resume(r)) Engine.routines.Add(r);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The frames here have no time scale, so this waits as WaitForSeconds does.</summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }
}
