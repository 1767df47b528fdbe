// Stand-in for Unity's GameObject, Component, Transform and RectTransform: the object tree, components
// found by type (interfaces too), activation with Awake/OnEnable/OnDisable, and local/world placement
// computed through the parents (plain translate-rotate-scale math).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject constructing;
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            tr = (Transform)AddComponentRaw(rect ? typeof(RectTransform) : typeof(Transform));
            EngineLoop.objects.Add(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // Stand-in helper: a prefab asset. It and everything under it get no messages (no Awake, Update,
        // ...) and survive scene loads; Instantiate makes live copies. Resources.Register marks a
        // GameObject the same way.
        public static GameObject CreatePrefab(string name)
        {
            EngineLoop.suspend++;
            try { var go = new GameObject(name); go.isAsset = true; return go; }
            finally { EngineLoop.suspend--; }
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

        // Receives messages: active in the hierarchy, alive, not part of a prefab asset.
        internal bool IsLive => !destroyed && activeInHierarchy && !tr.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            RefreshTree();
        }

        // Sends Awake/OnEnable/OnDisable to this object and its children where their state changed.
        internal void RefreshTree()
        {
            if (EngineLoop.suspend > 0) return;
            foreach (var c in components.ToArray()) c.Refresh();
            foreach (var child in tr.children.ToArray()) child.gameObject.RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform();
                return tr;
            }
            // Only m_Type0 of each RequireComponent is added here, while Unity also adds m_Type1
            // and m_Type2. DisallowMultipleComponent is not checked, so a second copy is added
            // where Unity refuses it.
            for (var t = componentType; t != null; t = t.BaseType)
                foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), false))
                    if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = AddComponentRaw(componentType);
            c.Refresh();
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            var prev = constructing;
            constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { constructing = prev; }
            components.Add(c);
            EngineLoop.components.Add(c);
            return c;
        }

        // Adding a RectTransform replaces the Transform (as in Unity), keeping placement and hierarchy.
        void ReplaceTransform()
        {
            var old = tr;
            var prev = constructing;
            constructing = this;
            RectTransform rt;
            try { rt = new RectTransform(); } finally { constructing = prev; }
            rt.CopyLocal(old);
            rt.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var ch in rt.children) ch.parentField = rt;
            components[components.IndexOf(old)] = rt;
            old.destroyed = true;
            tr = rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var ch in go.tr.children) Collect(ch.gameObject, includeInactive, list);
        }
        /// <summary>
        /// No activity check is made: a component on an inactive parent is returned here, unlike
        /// Unity's GetComponentInParent without includeInactive, which finds components only on
        /// active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Calls the named method (private too; no argument or one) on every MonoBehaviour of this object.
        public void SendMessage(string methodName) => SendMessage(methodName, null);
        /// <summary>
        /// When no behaviour has the method, nothing happens here; Unity's default
        /// SendMessageOptions.RequireReceiver logs an error that the message has no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (!IsLive) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.Alive) EngineLoop.Call(mb, methodName, value, true);
        }

    }

    public class Component : Object
    {
        readonly GameObject go;
        protected Component() { go = GameObject.constructing; }

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

        // Messages for non-behaviours: none.
        internal virtual void Refresh() { }
    }

    public class Transform : Component, IEnumerable<Transform>
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lpos, lscale = Vector3.one;
        Quaternion lrot = Quaternion.identity;

        internal Transform() { }

        internal void CopyLocal(Transform s)
        {
            lpos = s.lpos; lrot = s.lrot; lscale = s.lscale;
            if (s is RectTransform sr && this is RectTransform dr) dr.sizeDelta = sr.sizeDelta;
        }

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator<Transform> GetEnumerator() => children.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        // Finds a descendant by a "a/b/c" path of names.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is null || p.destroyed) p = null;
            if (ReferenceEquals(p, parentField)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                var ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            // Only activation messages follow a reparent here; Unity also sends
            // OnTransformParentChanged and OnTransformChildrenChanged, which this stub never
            // sends.
            gameObject.RefreshTree();
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Quaternion localRotation { get => lrot; set => lrot = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        public Vector3 localEulerAngles { get => lrot.eulerAngles; set => lrot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentField == null ? lpos : parentField.TransformPoint(lpos);
            set => lpos = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? lrot : parentField.rotation * lrot;
            set => lrot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales are multiplied axis by axis, with rotation ignored; Unity's lossyScale takes
        /// rotated, non-uniformly scaled parents into account, so the two differ there.
        /// </summary>
        public Vector3 lossyScale => parentField == null ? lscale : Vector3.Scale(parentField.lossyScale, lscale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = lrot * Vector3.Scale(p, lscale) + lpos;
            return parentField == null ? q : parentField.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentField == null ? p : parentField.InverseTransformPoint(p);
            q = Quaternion.Inverse(lrot) * (q - lpos);
            return new Vector3(Div(q.x, lscale.x), Div(q.y, lscale.y), Div(q.z, lscale.z));
        }
    }

    /// <summary>
    /// Only sizeDelta is kept: there are no anchors, pivot, anchoredPosition or rect, and placement
    /// uses the plain Transform math.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}
