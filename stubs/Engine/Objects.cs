// Stand-in for the Unity engine (UnityEngine): objects, components, the transform hierarchy and
// Instantiate/Destroy, written from what src/ calls. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null, null);
        /// <summary>
        /// worldPositionStays is ignored: the clone always keeps its local position, rotation and
        /// scale under the new parent, which Unity does only when the argument is false.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, position, rotation);

        static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serialized.CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Serialized.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            foreach (var pair in map) Serialized.CopyFields(pair.Key, pair.Value, map);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Host.Wake(clone);
            return (T)map[original];
        }

        /// <summary>Takes effect at the end of the frame; null is ignored.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Host.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            // Marks the root of any object's hierarchy, so a call on a child keeps its whole tree
            // alive across loads; Unity expects root objects or components on them and warns about
            // the rest.
            if (go) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.live.ToList())
                if (go.activeInHierarchy)
                {
                    if (go is T t) return t;
                    foreach (Component comp in go.components) if (comp is T ct) return ct;
                }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started, enabledCalled;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal void SetEnabledQuietly(bool value) => isEnabled = value;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (owner.activeInHierarchy && awoken)
                {
                    if (value) Host.Enable(this); else Host.Disable(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Host.Method(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.Where(c => c.methodName == methodName).ToList()) co.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList()) co.Stop();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object; Unity's CreateInstance also runs its Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, keptOnLoad, isAsset;
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isAsset = Host.assetDepth > 0;
            transform = new Transform();
            Attach(transform);
            if (!isAsset) Host.live.Add(this);
        }

        void Attach(Component c)
        {
            c.owner = this;
            // The name is copied once, so renaming the GameObject later leaves its components'
            // names stale (Transform reads through instead); in Unity a component's name is always
            // its GameObject's.
            c.name = name;
            components.Add(c);
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool before = activeInHierarchy;
            activeSelfValue = value;
            if (isAsset || Host.loading) return;
            if (!before && activeInHierarchy) Host.Wake(this);
            else if (before && !activeInHierarchy) Host.Sleep(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Serialized.FillLists(c);
            Attach(c);
            if (!isAsset && !Host.loading && activeInHierarchy) Host.WakeOne(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }

        /// <summary>Searches this object and its active children, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Finds an active object by name or by a "A/B/C" path of names.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in Host.live)
            {
                if (go.destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!path.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localEulerAngles => localRotation.eulerAngles;
        public Vector3 localScale = Vector3.one;

        public new string name { get => owner.name; set => owner.name = value; }

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value, true);
        }
        public Transform root => parentValue == null ? this : parentValue.root;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = owner.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parentValue == null ? Vector3.one : parentValue.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (owner.isAsset || Host.loading) return;
            if (!wasActive && owner.activeInHierarchy) Host.Wake(owner);
            else if (wasActive && !owner.activeInHierarchy) Host.Sleep(owner);
        }

        /// <summary>A path of child names below this transform; inactive children count too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
    }

    /// <summary>Marks a private field that is serialized: set in the scene and copied by Instantiate.</summary>
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

    /// <summary>What Unity serializes: public and [SerializeField] fields; Instantiate copies them.</summary>
    static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Copyable(f.FieldType))
                        list.Add(f);
            return cache[type] = list.ToArray();
        }

        static bool Copyable(Type t)
        {
            if (t.IsArray) return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            // Any struct, and arrays or lists nested inside arrays or lists, count as copyable
            // here, while Unity serializes only structs marked [Serializable] or its own value
            // types, and no array or list of arrays or lists.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute));
        }

        /// <summary>Unity's serializer never leaves a serialized list or array null.</summary>
        internal static void FillLists(Object obj)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (f.GetValue(obj) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(obj, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, activeSelfValue = source.activeSelfValue };
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                copy.name = go.name;
                go.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledQuietly(b.enabled);
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                if (child.destroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is GameObject) return;
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
            FillLists(to);
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(arr.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(Copy(item, map));
                    return list;
                // Other values, including instances of [Serializable] classes, come back as the
                // same reference, so a clone shares them with its source; Unity's Instantiate
                // gives the clone its own copies of such instances.
                default: return value;
            }
        }
    }

    internal static class TreeSearch
    {
        /// <summary>The components of a type on an object and everything below it.</summary>
        internal static List<T> GetComponentsInTree<T>(this GameObject go)
        {
            var list = go.components.OfType<T>().ToList();
            foreach (Transform child in go.transform) list.AddRange(child.gameObject.GetComponentsInTree<T>());
            return list;
        }
    }
}
