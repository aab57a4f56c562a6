// Stand-in for the Unity engine: scenes by name (a scene N is one root object carrying the MonoBehaviour named
// N or N + "Controller"), Resources (placeholder prefabs and blank assets; TextAssets read from real files),
// and the blank placeholders that stand for missing assets and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public string name; public int handle, buildIndex; public bool loaded;
        public List<GameObject> roots = new List<GameObject>();
        public Component controller;
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData d;
        internal Scene(SceneData d) { this.d = d; }
        public int handle => d?.handle ?? 0;
        public bool isLoaded => d != null && d.loaded;
        public GameObject[] GetRootGameObjects() => d == null ? new GameObject[0] : d.roots.ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public bool Equals(Scene other) => d == other.d;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
    }

    public static class SceneManager
    {
        public static Scene GetSceneByName(string name) => new Scene(Engine.scenes.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(Engine.scenes.FirstOrDefault(s => s.buildIndex == buildIndex));

        // Loads happen at the end of the current frame, as in Unity.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.sceneOps.Add(new Engine.SceneOp { name = sceneName, mode = mode });
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            Engine.sceneOps.Add(new Engine.SceneOp { unload = scene.d, op = op });
            return op;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// Unity's Resources.Load gives null when no asset is at the path. Here only a TextAsset
        /// load with no matching file under Resources gives null. A GameObject or untyped load with
        /// no file builds a placeholder prefab instead, and a component load takes the component
        /// from one. Any other type with a public parameterless constructor comes back as a blank
        /// new instance.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
            string n = path.Substring(path.LastIndexOf('/') + 1);
            Object result;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = FindFile(path);
                if (file != null) result = new TextAsset(File.ReadAllBytes(file)) { name = n };
                else result = type == typeof(TextAsset) ? null : Placeholders.BuildPrefab(path, true);
            }
            else if (type == typeof(GameObject)) result = Placeholders.BuildPrefab(path, true);
            else if (typeof(Component).IsAssignableFrom(type)) result = ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) { result = (Object)Activator.CreateInstance(type); result.name = n; }
            else result = null;
            if (result != null) cache[(path, type)] = result;
            return result;
        }
        static string FindFile(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            if (File.Exists(full)) return full;
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
        }
    }

    // Builds the blank objects that stand for missing assets (see DESIGN.md).
    internal static class Placeholders
    {
        const int MaxDepth = 3;
        internal static bool IsGame(Type t) => !(t.Namespace ?? "").StartsWith("UnityEngine");

        // Placeholder objects are laid out on a grid 200 units apart, so that a touch on one hits only that one.
        static Vector3 NextSpot() { int k = Engine.spots++; return new Vector3(100 + 200 * (k % 6), 100 + 200 * (k / 6), 0); }

        internal static GameObject NewObject(string name, Transform parent)
        {
            var g = new GameObject(name, Engine.ActiveScene()) { isPlaceholder = true };
            Engine.ReplaceTransform(g);
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.position = NextSpot();
            return g;
        }

        internal static GameObject BuildPrefab(string path, bool asset)
        {
            string n = path.Substring(path.LastIndexOf('/') + 1);
            Engine.building++;
            try
            {
                var g = new GameObject(asset ? n : n + "(Clone)", asset ? null : Engine.ActiveScene()) { isPlaceholder = true, prefabPath = path };
                Engine.ReplaceTransform(g);
                g.transform.position = NextSpot();
                var t = Engine.FindType(n, typeof(MonoBehaviour));
                if (t != null) AddFilled(g, t, 0);
                var carried = MissingAssets.Carried(path);
                if (carried != null) AddFilled(g, Engine.FindType(carried, typeof(Component)), 0);
                return g;
            }
            finally { Engine.building--; }
        }

        internal static Component AddFilled(GameObject go, Type t, int depth)
        {
            var c = Engine.AddComponent(go, t, false);
            if (c == null) return null;
            c.OnPlaceholder();
            MissingAssets.Children(c, depth);
            Fill(c, depth);
            return c;
        }

        static Type Concrete(Type type)
        {
            if (type == typeof(Collider2D)) return typeof(BoxCollider2D);
            if (type == typeof(Renderer)) return typeof(SpriteRenderer);
            if (type == typeof(UI.Graphic) || type == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (type.IsInterface || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            return type;
        }

        // GetComponent on a placeholder object adds a missing engine part blank (the image, text, collider or canvas that
        // the asset's object carries); what acts (the game's components, buttons, toggles, input fields, scroll views,
        // animators) comes only from MissingAssets, and otherwise is not there.
        internal static Component AutoAdd(GameObject go, Type type)
        {
            var t = Concrete(type);
            if (t == null || IsGame(t) || typeof(UI.Selectable).IsAssignableFrom(t) || t == typeof(UI.ScrollRect) || t == typeof(Animator)) return null;
            if (t == typeof(RectTransform)) return Engine.ReplaceTransform(go);
            if (typeof(Transform).IsAssignableFrom(t)) return null;
            Component added;
            Engine.building++;
            try { added = AddFilled(go, t, 1); }
            finally { Engine.building--; }
            if (go.activeInHierarchy) Engine.Activate(go);
            return added;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && IsGame(t); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        // Fills the serialized fields of an engine-made component with placeholders for the missing asset's contents.
        static void Fill(Component c, int depth)
        {
            var laidOut = new List<FieldInfo>();
            foreach (var f in SerializedFields(c.GetType()))
            {
                var ft = f.FieldType;
                var cur = f.GetValue(c);
                if (cur != null && !(cur is Object o && !o)) continue;
                if (MissingAssets.Has(c, f)) { laidOut.Add(f); continue; }
                object v = null;
                if (ft == typeof(GameObject)) v = NewObject(f.Name, c.transform);
                else if (typeof(Transform).IsAssignableFrom(ft)) v = NewObject(f.Name, c.transform).transform;
                else if (typeof(Component).IsAssignableFrom(ft)) v = Part(c, f.Name, ft, depth);
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (!ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null) { var a = (Object)Activator.CreateInstance(ft); a.name = f.Name; v = a; }
                }
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (ft == typeof(string)) v = "";
                if (v != null) f.SetValue(c, v);
            }
            // After the other fields, so that what these bring can refer to them.
            foreach (var f in laidOut) f.SetValue(c, MissingAssets.Field(c, f, depth));
        }

        // A component field refers to one on the object or an ancestor, or to what a component on the root holds in a field
        // of the same name (as a scene wires one object to several), or to a loaded scene's controller, where one fits;
        // otherwise it gets a child named after the field that carries it.
        static Component Part(Component owner, string name, Type ft, int depth)
        {
            for (var t = owner.transform; t != null; t = t.parentT)
                foreach (var x in t.go.comps) if (ft.IsInstanceOfType(x)) return x;
            var root = owner.transform;
            while (root.parentT != null) root = root.parentT;
            foreach (var x in root.go.comps)
                if (x != owner && x.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(x) is Component rc && rc && ft.IsInstanceOfType(rc)) return rc;
            foreach (var s in Enumerable.Reverse(Engine.scenes))
                if (ft.IsInstanceOfType(s.controller) && s.controller) return s.controller;
            var ct = Concrete(ft);
            if (ct == null || IsGame(ct) && depth >= MaxDepth) return null;
            return AddFilled(NewObject(name, owner.transform), ct, depth + 1);
        }
    }
}
