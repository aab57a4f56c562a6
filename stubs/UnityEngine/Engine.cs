// Stand-in for the Unity engine: the single-threaded frame loop (messages found by reflection, coroutines,
// Invoke, deferred Destroy, scene loading), Time, the yield instructions and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        static List<Object> toDestroy = new List<Object>();
        static List<(Object obj, float due)> timedDestroys = new List<(Object, float)>();
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static SceneData ddolScene, active;
        internal static List<SceneOp> sceneOps = new List<SceneOp>();
        internal static HashSet<UI.Graphic> dirtyGraphics = new HashSet<UI.Graphic>();
        internal static int building, spots, handles;
        static bool inEndOfFrame;
        static Dictionary<string, int> buildIndexes = new Dictionary<string, int>();

        internal class SceneOp { public string name; public LoadSceneMode mode; public SceneData unload; public AsyncOperation op; }

        internal static void Reset()
        {
            foreach (var c in components) { c.destroyed = true; if ((object)c.go != null) c.go.destroyed = true; }
            components.Clear(); routines.Clear(); toDestroy.Clear(); timedDestroys.Clear();
            scenes.Clear(); sceneOps.Clear(); dirtyGraphics.Clear(); buildIndexes.Clear();
            ddolScene = new SceneData { name = "DontDestroyOnLoad", handle = -1, loaded = true };
            active = null; building = 0; spots = 0;
            Time.Reset(); Input.Reset(); Resources.cache.Clear(); Application.Reset();
            Camera.mainCam = null; EventSystems.EventSystem.currentSystem = null;
        }

        internal static SceneData ActiveScene()
        {
            if (active == null) { active = new SceneData { name = "Untitled", handle = ++handles, loaded = true }; scenes.Add(active); }
            return active;
        }
        internal static IEnumerable<SceneData> LoadedScenes() => ddolScene == null ? scenes : new[] { ddolScene }.Concat(scenes);
        internal static IEnumerable<GameObject> AllObjects() => LoadedScenes().SelectMany(s => s.roots.ToArray()).SelectMany(r => r.Tree(true));

        // ---------- messages ----------
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            if (methods.TryGetValue((t, name, argc), out var m)) return m;
            for (var x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(mi => mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == argc);
            return methods[(t, name, argc)] = m;
        }
        internal static void Send(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            var m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message whose method returns an IEnumerator is run as a coroutine here,
                // Awake and OnEnable included, whereas Unity runs only some messages, such as
                // Start, that way and ignores the result of Awake or OnEnable.
                if (r is IEnumerator e && !c.destroyed) StartCoroutine((MonoBehaviour)c, e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------- lifecycle ----------
        internal static Component AddComponent(GameObject go, Type type, bool wake)
        {
            if (Object.Dead(go)) return null;
            if (typeof(Transform).IsAssignableFrom(type))
                // A placeholder stands for an asset that may hold a plain Transform: adding a RectTransform gives its own.
                return type == typeof(RectTransform) && (!(go.transform is RectTransform) || go.isPlaceholder) ? ReplaceTransform(go) : null;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: cannot add " + type.Name); return null; }
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas)) ReplaceTransform(go);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.comps.Add(c);
            components.Add(c);
            if (wake && go.activeInHierarchy) Wake(c);
            return c;
        }
        // Adding a RectTransform replaces the object's Transform, as in Unity.
        internal static RectTransform ReplaceTransform(GameObject go)
        {
            var old = go.transform;
            if (old is RectTransform r) return r;
            var rt = new RectTransform { go = go, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl, parentT = old.parentT, children = old.children };
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (var ch in rt.children) ch.parentT = rt;
            go.comps[0] = rt;
            old.destroyed = true;
            components.Add(rt);
            return rt;
        }
        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !c.destroyed && !c.enabledState && c.go.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            b.enabledState = true;
            if (b is UI.Graphic g) dirtyGraphics.Add(g);
            Send(b, "OnEnable");
        }
        internal static void Disable(Behaviour b)
        {
            if (!b.enabledState) return;
            b.enabledState = false;
            Send(b, "OnDisable");
        }
        // Called for an object that just became active in the hierarchy (or was built while activation was held back).
        internal static void Activate(GameObject go)
        {
            if (building > 0) return;
            foreach (var c in go.comps.ToArray()) { if (!go.activeInHierarchy) return; if (!c.destroyed) Wake(c); }
            foreach (var ch in go.transform.children.ToArray()) if (ch.go.activeField) Activate(ch.go);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour) foreach (var co in routines) if (co.owner == (object)c) co.done = true;
            }
            foreach (var ch in go.transform.children.ToArray()) if (ch.go.activeField) Deactivate(ch.go);
        }
        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target is Component c ? c.go : target as GameObject;
            if (Object.Dead(g)) return;
            g = g.transform.root.go;
            if (g.sceneData == null || g.sceneData == ddolScene) return;
            g.sceneData.roots.Remove(g);
            g.sceneData = ddolScene;
            ddolScene.roots.Add(g);
        }

        internal static void Destroy(Object o, float t)
        {
            if (Object.Dead(o)) return;
            if (t > 0) timedDestroys.Add((o, Time.time + t));
            else if (!toDestroy.Contains(o)) toDestroy.Add(o);
        }
        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject g) DestroyObject(g);
            else if (o is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            else if (o is Component c) { DestroyComponent(c); c.go.comps.Remove(c); }
            else o.destroyed = true;
        }
        static void DestroyObject(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var ch in g.transform.children.ToArray()) DestroyObject(ch.go);
            foreach (var c in g.comps.ToArray()) DestroyComponent(c);
            var t = g.transform;
            if (t.parentT != null) t.parentT.children.Remove(t); else g.sceneData?.roots.Remove(g);
            g.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b) Disable(b);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            foreach (var co in routines) if (co.owner == (object)c) co.done = true;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!mb.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!"); return null; }
            var co = new Coroutine { owner = mb, root = routine, method = routine.GetType().Name };
            co.stack.Push(routine);
            routines.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            // Stepping gives up after 100000 MoveNext calls in one go, a limit Unity lacks: there
            // a coroutine that never waits freezes the player.
            for (int guard = 0; guard < 100000; guard++)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { co.done = true; Debug.LogException(e); return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); if (co.stack.Count == 0) { co.done = true; return; } continue; }
                var y = top.Current;
                co.endOfFrame = false; co.ready = null; co.readyFrame = Time.frameCount + 1;
                switch (y)
                {
                    case WaitForSeconds w: { float until = Time.time + w.seconds; co.ready = () => Time.time >= until; return; }
                    case WaitForEndOfFrame _: co.endOfFrame = true; co.readyFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; return;
                    case Coroutine c: if (c.done) continue; co.ready = () => c.done; co.readyFrame = Time.frameCount; return;
                    case AsyncOperation a: if (a.isDone) continue; co.ready = () => a.isDone; co.readyFrame = Time.frameCount; return;
                    case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; co.ready = () => !cy.keepWaiting; co.readyFrame = Time.frameCount; return;
                    case IEnumerator ie: co.stack.Push(ie); continue;
                    default: return;
                }
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (Object.Dead(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.endOfFrame != endOfFrame || Time.frameCount < co.readyFrame) continue;
                bool go;
                try { go = co.ready == null || co.ready(); }
                catch (Exception e) { co.done = true; Debug.LogException(e); continue; }
                if (go) Step(co);
            }
            inEndOfFrame = false;
        }

        // ---------- the frame ----------
        static void ForEachBehaviour(Component[] snap, string msg, Func<Component, bool> when)
        {
            foreach (var c in snap)
                if (c is MonoBehaviour b && b.isActiveAndEnabled && when(c)) Send(c, msg);
        }
        internal static void Frame()
        {
            Time.Advance();
            var snap = components.ToArray();
            foreach (var c in snap)
                if (c is MonoBehaviour b && !c.started && c.awoken && b.isActiveAndEnabled) { c.started = true; Send(c, "Start"); }
            for (int i = 0; i < Time.fixedSteps; i++) ForEachBehaviour(snap, "FixedUpdate", c => c.started);
            ForEachBehaviour(snap, "Update", c => c.started);
            RunCoroutines(false);
            ForEachBehaviour(snap, "LateUpdate", c => c.started);
            foreach (var g in dirtyGraphics.ToArray())
            {
                if (g.destroyed) dirtyGraphics.Remove(g);
                if (g.destroyed || !g.isActiveAndEnabled) continue;
                dirtyGraphics.Remove(g);
                try { g.RebuildMesh(); } catch (Exception e) { Debug.LogException(e); }
            }
            RunCoroutines(true);
            // Pending destroys are carried out at the very end of the frame here, after the
            // end-of-frame coroutines; Unity destroys such objects after the Update loop and
            // before rendering, so end-of-frame coroutines there no longer see them.
            foreach (var td in timedDestroys.Where(d => d.due <= Time.time).ToList()) { timedDestroys.Remove(td); Destroy(td.obj, 0); }
            while (toDestroy.Count > 0) { var o = toDestroy[0]; toDestroy.RemoveAt(0); DestroyNow(o); }
            RunSceneOps();
            components.RemoveAll(c => c.destroyed);
            routines.RemoveAll(c => c.done);
        }

        // ---------- scenes ----------
        static void RunSceneOps()
        {
            foreach (var op in sceneOps.ToArray())
            {
                if (op.op != null && !op.op.allowSceneActivation) { op.op.progress = 0.9f; continue; }
                sceneOps.Remove(op);
                if (op.unload != null) UnloadNow(op.unload); else LoadNow(op.name, op.mode);
                op.op?.Complete();
            }
        }
        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (var s in scenes.ToArray()) UnloadNow(s);
            // Build indexes are handed out in the order scenes are first loaded here, so the first
            // scene name ever loaded gets 0 and the next new one 1; in Unity they come from the
            // scene list in the Build Settings.
            if (!buildIndexes.TryGetValue(name, out int bi)) buildIndexes[name] = bi = buildIndexes.Count;
            var sd = new SceneData { name = name, handle = ++handles, buildIndex = bi, loaded = true };
            scenes.Add(sd);
            if (mode == LoadSceneMode.Single || active == null) active = sd;
            GameObject root;
            building++;
            try
            {
                // Nothing is read from a scene asset here: the scene gets one placeholder root
                // holding the MonoBehaviour named after the scene, or after the scene name plus
                // Controller, where Unity would load the objects saved in the scene.
                root = new GameObject(name, sd) { isPlaceholder = true };
                var t = FindType(name, typeof(MonoBehaviour)) ?? FindType(name + "Controller", typeof(MonoBehaviour));
                if (t != null) sd.controller = Placeholders.AddFilled(root, t, 0);
                else Debug.LogWarning("No MonoBehaviour named " + name + " or " + name + "Controller for the scene");
            }
            finally { building--; }
            Activate(root);
        }
        internal static void UnloadNow(SceneData sd)
        {
            if (!scenes.Contains(sd)) return;
            foreach (var r in sd.roots.ToArray()) DestroyObject(r);
            sd.loaded = false;
            scenes.Remove(sd);
            if (active == sd) active = scenes.LastOrDefault();
        }

        // ---------- types by name ----------
        static Dictionary<(string, Type), Type> typeCache = new Dictionary<(string, Type), Type>();
        internal static Type FindType(string name, Type baseType)
        {
            if (typeCache.TryGetValue((name, baseType), out var found)) return found;
            found = Search(name, baseType);
            if (found == null)
            {
                // Not loaded yet: load the assemblies beside the program.
                var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToHashSet();
                foreach (var f in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    if (!loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(f)))
                        try { Assembly.LoadFrom(f); } catch { }
                found = Search(name, baseType);
            }
            return typeCache[(name, baseType)] = found;
        }
        static Type Search(string name, Type baseType)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.Name == name && !x.IsAbstract && baseType.IsAssignableFrom(x));
                if (t != null) return t;
            }
            return null;
        }
    }

    internal static class Cloner
    {
        internal static Object Place(Object o, Vector3 position, Quaternion rotation)
        {
            var t = o is GameObject g ? g.transform : (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        internal static Object Instantiate(Object original, Transform parent, bool worldStays)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var g = original as GameObject ?? (original as Component)?.go;
            if (g == null)
            {
                // Assets that are neither GameObjects nor components get a shallow memberwise copy
                // here, so reference-type fields stay shared with the original; Unity builds the
                // copy from the original's serialized data.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            Engine.building++;
            try
            {
                if (g.isAsset && g.prefabPath != null)
                {
                    // A prefab asset is rebuilt from its path rather than copied, so changes made
                    // to the asset object while running do not reach the clone; Unity copies the
                    // object as it stands at the time of the call.
                    clone = Placeholders.BuildPrefab(g.prefabPath, false);
                    foreach (var c in g.comps) map[c] = clone.comps.FirstOrDefault(x => x.GetType() == c.GetType());
                }
                else
                {
                    clone = Copy(g, map);
                    foreach (var kv in map.ToArray()) if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
                    if (parent == null) clone.transform.position = g.transform.position;
                    clone.name = g.name + "(Clone)";
                }
                if (parent != null) clone.transform.SetParent(parent, worldStays);
            }
            finally { Engine.building--; }
            if (clone.activeInHierarchy) Engine.Activate(clone);
            return original is Component oc ? (map.TryGetValue(oc, out var m) ? m : null) : clone;
        }
        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name, Engine.ActiveScene()) { activeField = g.activeField, tag = g.tag, layer = g.layer, isPlaceholder = g.isPlaceholder };
            if (g.transform is RectTransform) Engine.ReplaceTransform(c);
            map[g] = c;
            map[g.transform] = c.transform;
            foreach (var comp in g.comps.Skip(1))
            {
                if (comp.destroyed) continue;
                var nc = Engine.AddComponent(c, comp.GetType(), false);
                map[comp] = nc;
            }
            foreach (var ch in g.transform.children.ToArray()) Copy(ch.go, map).transform.SetParent(c.transform, false);
            return c;
        }
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                bool engine = (t.Namespace ?? "").StartsWith("UnityEngine");
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                // UnityEvent fields become new empty events in the clone here, so listeners set up
                // on the original are lost; Unity copies persistent listeners to the clone.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(Remap(x, map));
                    return nl;
                // Other values, instances of plain serializable classes among them, end up shared
                // by the original and the clone here, whereas Unity gives the clone its own copies
                // of serialized data.
                default: return v;
            }
        }
    }

    public static class Time
    {
        static Stopwatch clock = Stopwatch.StartNew();
        static double lastReal, realBase, realBaseAt, fixedAcc;
        internal static int fixedSteps;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        internal static double timeD, unscaledD;
        public static float time => (float)timeD;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3;
        // Real time since start, sped up by Host.Speed like the game time.
        public static float realtimeSinceStartup => (float)(realBase + (clock.Elapsed.TotalSeconds - realBaseAt) * StandIn.Host.Speed);

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = 0; timeD = unscaledD = 0; frameCount = 0; timeScale = 1; fixedAcc = 0;
            realBase = 0; realBaseAt = lastReal = clock.Elapsed.TotalSeconds;
        }
        internal static void Rebase(float oldSpeed)
        {
            double now = clock.Elapsed.TotalSeconds;
            realBase += (now - realBaseAt) * oldSpeed; realBaseAt = now;
        }
        internal static double SinceLastFrame => clock.Elapsed.TotalSeconds - lastReal;
        internal static void SkipIdle() => lastReal = clock.Elapsed.TotalSeconds;
        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            // Real elapsed time is multiplied by Host.Speed before the maximumDeltaTime cap, so at
            // speed 2 a 10 ms frame gives a deltaTime of 0.02; Unity uses the real interval
            // unchanged.
            double dt = Math.Min((now - lastReal) * StandIn.Host.Speed, maximumDeltaTime);
            lastReal = now;
            unscaledDeltaTime = (float)dt; deltaTime = (float)(dt * timeScale);
            timeD += dt * timeScale; unscaledD += dt; frameCount++;
            fixedAcc += deltaTime; fixedSteps = 0;
            while (fixedAcc >= fixedDeltaTime && fixedSteps < 10) { fixedAcc -= fixedDeltaTime; fixedSteps++; }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator root; internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame; internal int readyFrame; internal Func<bool> ready;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1; return false;
            }
        }
    }
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onDone;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onDone += value; }
            remove { onDone -= value; }
        }
        internal void Complete()
        {
            isDone = true; progress = 1;
            var h = onDone; onDone = null;
            h?.Invoke(this);
        }
    }
}
