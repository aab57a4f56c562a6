// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour),
// run by the frame loop in Engine.cs. Not a renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// These constructors discard their arguments. Unity's HeaderAttribute, TooltipAttribute and
    /// RangeAttribute keep them in the public fields header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type a, Type b) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    public enum Space { World, Self }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string objName = "";

        public string name
        {
            get { return this is Component c && (object)c.go != null ? c.go.objName : objName; }
            set { if (this is Component c && (object)c.go != null) c.go.objName = value; else objName = value; }
        }

        internal static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = Dead(a), bn = Dead(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Place(Cloner.Instantiate(original, null, false), position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Place(Cloner.Instantiate(original, parent, true), position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Place(Cloner.Instantiate(original, null, false), position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Place(Cloner.Instantiate(original, parent, true), position, rotation);

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject)) return Engine.AllObjects().Where(g => g.activeInHierarchy).ToArray();
            return Engine.components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy && !(c is Behaviour b && !b.enabled)).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> comps = new List<Component>();
        [NonSerialized] internal bool activeField = true;
        [NonSerialized] internal SceneData sceneData;       // set on root objects only
        [NonSerialized] internal bool isPlaceholder;        // made by the engine for a missing asset
        [NonSerialized] internal string prefabPath;         // set on placeholder prefabs from Resources.Load
        [NonSerialized] internal bool isAsset;              // a prefab: in no scene, never active
        [NonSerialized] string tagField = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.ActiveScene()) { }
        public GameObject(string name, params Type[] components) : this(name, Engine.ActiveScene())
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, SceneData scene)
        {
            objName = name;
            var t = new Transform { go = this };
            comps.Add(t);
            Engine.components.Add(t);
            sceneData = scene;
            if (scene != null) scene.roots.Add(this); else isAsset = true;
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws a UnityException when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get => tagField; set => tagField = value; }
        public bool activeInHierarchy => !destroyed && activeField && (transform.parentT == null ? sceneData != null : transform.parentT.go.activeInHierarchy);
        public Scene scene => new Scene(transform.root.go.sceneData);

        public void SetActive(bool value)
        {
            // On a destroyed object this returns without effect, where Unity throws a
            // MissingReferenceException.
            if (activeField == value || destroyed) return;
            bool was = activeInHierarchy;
            activeField = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type, Engine.building == 0);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // On a placeholder object, a missing component is handed to Placeholders.AutoAdd
            // instead of giving null as Unity does.
            return isPlaceholder && !destroyed ? Placeholders.AutoAdd(this, type) : null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in comps) if (!c.destroyed && c.GetType().Name == type) return c;
            var t = Engine.FindType(type, typeof(Component));
            return t != null ? GetComponent(t) : null;
        }

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var ch in transform.children.ToArray())
                foreach (var g in ch.go.Tree(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in Tree(includeInactive || !activeInHierarchy))
                foreach (var c in g.comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // As in GetComponent, a placeholder object with no match in its tree falls through to
            // Placeholders.AutoAdd, where Unity gives null.
            return isPlaceholder && !destroyed ? Placeholders.AutoAdd(this, type) : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Tree(includeInactive || !activeInHierarchy).SelectMany(g => g.comps.Where(c => !c.destroyed).OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parentT)
                foreach (var c in t.go.comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (var sd in Engine.LoadedScenes())
                foreach (var r in sd.roots.ToArray())
                {
                    if (!r.activeInHierarchy) continue;
                    if (!name.Contains('/')) { var g = r.Tree(false).FirstOrDefault(x => x.name == name); if (g != null) return g; }
                    else
                    {
                        var path = name.TrimStart('/'); int i = path.IndexOf('/');
                        if (r.name != path.Substring(0, i)) continue;
                        var t = r.transform.FindRaw(path.Substring(i + 1));
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, started, enabledState;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => go.GetComponentInChildren(t);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public Component GetComponentInParent(Type t) => go.GetComponentInParent(t);
        // Called when the engine adds this component to a placeholder object: engine components make the parts an asset would hold.
        internal virtual void OnPlaceholder() { }
        // A blank child part named n carrying T, on placeholder objects only (else null).
        internal T Part<T>(string n) where T : Component
        {
            if (destroyed || !go.isPlaceholder) return null;
            var g = Placeholders.NewObject(n, transform);
            return typeof(T) == typeof(RectTransform) ? (T)(Component)g.transform : g.AddComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (!destroyed && awoken && go.activeInHierarchy) { if (value) Engine.Enable(this); else Engine.Disable(this); }
            }
        }
        public bool isActiveAndEnabled => enabledField && !destroyed && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            // A name with no matching method gives null with no message here, whereas Unity logs
            // an error that the coroutine could not be started.
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
        }
    }
}
