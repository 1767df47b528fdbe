// Stand-in for Unity's Object: names, the "fake null" of destroyed objects, Destroy (deferred to the end
// of the frame, or timed), DontDestroyOnLoad, Instantiate (clones a GameObject tree and remaps the
// references inside it); plus the asset types ScriptableObject, TextAsset, Sprite, Texture(2D),
// Material and AudioClip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        internal bool Alive => !destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = x is null || x.destroyed, yn = y is null || y.destroyed;
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !(exists is null) && !exists.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// The short type name is used, where Unity includes the namespace, as in "Main Camera
        /// (UnityEngine.Camera)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => EngineLoop.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object that has a parent, this marks its root so the whole hierarchy
            // survives. Unity accepts only root objects and warns on others.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components are searched, so asking for GameObject finds nothing here. Unity
            // returns active GameObjects for that type.
            foreach (var go in EngineLoop.objects.ToArray())
                if (go.IsLive)
                    foreach (var c in go.components)
                        if (c is T t && c.Alive) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in EngineLoop.objects.ToArray())
                if (go.IsLive)
                    foreach (var c in go.components)
                        if (c is T t && c.Alive) found.Add(t);
            return found.ToArray();
        }

        // Without a parent the clone keeps the original's world placement; with one, its local values
        // (unless worldPositionStays); with a position and rotation, those (world space).
        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, true, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, false, worldPositionStays, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, false, position, rotation);

        // Cloning. What is copied, and how, follows Unity's serialization loosely:
        // - value types and strings are copied; UnityEngine.Object references pointing inside the cloned
        //   tree go to their clones, others are shared;
        // - arrays and List<T> are new instances with their elements treated the same way;
        // - [Serializable] plain classes are copied member by member (the same rules again);
        // - other reference types (delegates, dictionaries, ...) and [NonSerialized] fields are not copied:
        //   the clone keeps what its own constructor put there.
        static T Clone<T>(T original, Transform parent, bool place, bool keepWorld, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A plain asset (ScriptableObject, ...): a field-by-field copy.
                var assetMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                assetMap[original] = copy;
                CopyFields(original, copy, typeof(Object), assetMap);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            EngineLoop.suspend++;
            GameObject root;
            try
            {
                root = CloneTree(srcGo, map, pairs);
                foreach (var (s, c) in pairs)
                {
                    if (s is Transform st) { ((Transform)c).CopyLocal(st); continue; }
                    CopyFields(s, c, s is MonoBehaviour ? typeof(MonoBehaviour) : s is Behaviour ? typeof(Behaviour) : typeof(Component), map);
                    if (s is Behaviour sb) ((Behaviour)c).enabledField = sb.enabledField;
                }
                root.name = srcGo.name + "(Clone)";
                var srcTransform = srcGo.transform;
                if (keepWorld && srcTransform.parent != null)
                {
                    root.transform.position = srcTransform.position; root.transform.rotation = srcTransform.rotation; root.transform.localScale = srcTransform.lossyScale;
                }
                if (parent != null) root.transform.SetParent(parent, keepWorld);
                if (place) { root.transform.position = position; root.transform.rotation = rotation; }
            }
            finally { EngineLoop.suspend--; }
            root.RefreshTree();
            if (original is GameObject) return (T)(Object)root;
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.activeSelfField = src.activeSelfField;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var cc = go.AddComponentRaw(c.GetType());
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields without SerializeField, readonly fields and auto-property
                    // backing fields are copied too. Unity's cloning keeps only public or
                    // SerializeField fields.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    var v = f.GetValue(src);
                    if (CloneValue(v, map, out var nv)) f.SetValue(dst, nv);
                }
        }

        // False: not copied (a field keeps the clone's own value; an element of a list is shared).
        static bool CloneValue(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return true;
            if (v is Object o) { result = map.TryGetValue(o, out var c) ? c : o; return true; }
            // A plain object reached twice maps to one copy, so shared references and cycles
            // survive. Without SerializeReference, Unity's serialization gives each field its own
            // separate copy.
            if (map.TryGetValue(v, out var done)) { result = done; return true; }
            var type = v.GetType();
            if (v is Array arr)
            {
                var na = (Array)arr.Clone();
                map[v] = na;
                for (int i = 0; i < na.Length; i++)
                    if (CloneValue(arr.GetValue(i), map, out var e)) na.SetValue(e, i); // else: shared
                result = na; return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(type, src.Count);
                map[v] = nl;
                foreach (var e in src) nl.Add(CloneValue(e, map, out var ne) ? ne : e);
                result = nl; return true;
            }
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !(v is IDictionary) && !(v is IEnumerable))
            {
                var copy = memberwise.Invoke(v, null);
                if (!type.IsValueType) map[v] = copy;
                CopyFields(v, copy, typeof(object), map);
                result = copy; return true;
            }
            return false;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped here, whereas Unity's texture keeps them as its width and
        /// height properties.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        // Stand-in helper: a blank placeholder sprite with its own texture.
        public static Sprite Create(string name, int width = 64, int height = 64) =>
            new Sprite { name = name, texture = new Texture2D(width, height) { name = name } };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        // Stand-in helper: a silent clip of the given length in seconds.
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }
}
