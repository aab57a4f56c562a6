// Stand-in for the Unity engine: Application, Debug, Screen, Input/Touch, Camera, 2D (Sprite, SpriteRenderer,
// Collider2D), textures and other blank assets, Animator (records its calls), Canvas pieces and text generation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        internal static bool quitRequested;
        internal static void Reset() { quitRequested = false; logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; }
        internal static void RaiseLog(string msg, string stack, LogType type)
        {
            logMessageReceived?.Invoke(msg, stack, type);
            logMessageReceivedThreaded?.Invoke(msg, stack, type);
        }

        public static RuntimePlatform platform => StandIn.Host.Platform ?? (OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer);
        // The folder named by the environment variable LOM_DATA_PATH (read on each access), else lom-data in the temp folder.
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("LOM_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "lom-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath().TrimEnd('/', '\\');
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";
        public static string unityVersion => "2018.4.0f1";
        public static SystemLanguage systemLanguage => SystemLanguage.ChineseSimplified;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (var c in Engine.components.ToArray()) if (!c.destroyed && c.awoken) Engine.Send(c, "OnApplicationQuit");
            quitting?.Invoke();
        }
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Debug
    {
        internal static List<string> errors = new List<string>();
        [ThreadStatic] static bool inLog;
        public static bool isDebugBuild => true;
        static void Write(LogType type, string msg, string stack)
        {
            Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + msg);
            if (type == LogType.Exception || type == LogType.Error) lock (errors) errors.Add(type + ": " + msg);
            if (inLog) return;
            inLog = true;
            try { Application.RaiseLog(msg, stack, type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
            finally { inLog = false; }
        }
        static string Str(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Write(LogType.Log, Str(message), "");
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Str(message), Environment.StackTrace);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, Str(message), "");
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", Environment.StackTrace); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), Environment.StackTrace); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void Break() { }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public struct Resolution { public int width, height, refreshRate; }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public static class Screen
    {
        public static int width => 1136;
        public static int height => 640;
        public static float dpi => 160;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    // Input from the host: the mouse is pressed at a point during one frame and released on the next; there are no touches.
    public static class Input
    {
        internal static Vector3 mousePos;
        internal static int downFrame = -1, upFrame = -1;
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static int keysFrame = -1;
        internal static void Reset() { mousePos = Vector3.zero; downFrame = upFrame = keysFrame = -1; keysDown.Clear(); }
        // Presses the mouse at p on the next frame and releases it on the one after.
        internal static void Press(Vector2 p) { mousePos = p; downFrame = Time.frameCount + 1; upFrame = Time.frameCount + 2; }
        internal static void PressKey(KeyCode k) { if (keysFrame != Time.frameCount + 1) keysDown.Clear(); keysFrame = Time.frameCount + 1; keysDown.Add(k); }

        public static Vector3 mousePosition => mousePos;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => true;
        public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == downFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && Time.frameCount == upFrame;
        public static bool GetMouseButton(int button) => button == 0 && Time.frameCount >= downFrame && Time.frameCount < upFrame;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool anyKey => GetMouseButton(0) || keysFrame == Time.frameCount && keysDown.Count > 0;
        public static bool anyKeyDown => GetMouseButtonDown(0) || keysFrame == Time.frameCount && keysDown.Count > 0;
        public static string inputString => "";
        public static Vector3 acceleration => Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => keysFrame == Time.frameCount && keysDown.Contains(key);
        public static bool GetKey(KeyCode key) => GetKeyDown(key);
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static float GetAxis(string axisName) => 0;
        public static float GetAxisRaw(string axisName) => 0;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    // Orthographic camera whose screen points equal world points.
    public class Camera : Behaviour
    {
        internal static Camera mainCam;
        public static Camera main
        {
            get
            {
                if (mainCam && mainCam.isActiveAndEnabled) return mainCam;
                mainCam = Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera"));
                if (mainCam == null)
                {
                    var g = new GameObject("Main Camera") { tag = "MainCamera" };
                    mainCam = g.AddComponent<Camera>();
                }
                return mainCam;
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => Engine.components.OfType<Camera>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToArray();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 320;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float aspect { get; set; } = Screen.width / (float)Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Rect pixelRect { get; set; } = new Rect(0, 0, Screen.width, Screen.height);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p) => ViewportToScreenPoint(p);
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(p);
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Material material { get; set; }
        public Material sharedMaterial { get => material; set => material = value; }
        public bool isVisible => isActiveAndEnabled;
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(BoundsSize, transform.lossyScale));
        internal virtual Vector3 BoundsSize => new Vector3(100, 100, 0);
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = new Vector2(100, 100);
        internal override Vector3 BoundsSize => sprite != null ? (Vector3)sprite.rect.size : (Vector3)size;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        internal virtual Vector2? ColliderSize => null;
        // Hit when p is within the object's world position plus or minus half its size: the collider size where one was set,
        // else the RectTransform's rect, else 100x100, times the lossy scale.
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            var t = transform; var s = t.lossyScale;
            Vector2 size = ColliderSize ?? (t is RectTransform rt ? rt.rect.size : new Vector2(100, 100));
            Vector2 c = (Vector2)t.position + Vector2.Scale(offset, s);
            if (ColliderSize == null && t is RectTransform r) c += Vector2.Scale(Vector2.Scale(new Vector2(0.5f, 0.5f) - r.pivot, size), s);
            size = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y));
            return Math.Abs(point.x - c.x) <= size.x / 2 && Math.Abs(point.y - c.y) <= size.y / 2;
        }
        public Bounds bounds => new Bounds(transform.position, ColliderSize ?? new Vector2(100, 100));
    }
    public class BoxCollider2D : Collider2D
    {
        Vector2? sizeSet;
        public Vector2 size { get => sizeSet ?? new Vector2(100, 100); set => sizeSet = value; }
        internal override Vector2? ColliderSize => sizeSet;
    }
    public class CircleCollider2D : Collider2D
    {
        float? r;
        public float radius { get => r ?? 50; set => r = value; }
        internal override Vector2? ColliderSize => r == null ? (Vector2?)null : new Vector2(r.Value * 2, r.Value * 2);
    }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) { w = width; h = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
        Color[] Px => pixels != null && pixels.Length == w * h ? pixels : pixels = new Color[w * h];
        public Color[] GetPixels() => (Color[])Px.Clone();
        public Color32[] GetPixels32() => Px.Select(c => (Color32)c).ToArray();
        public void SetPixels(Color[] colors) => Array.Copy(colors, Px, Math.Min(colors.Length, w * h));
        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
        public Color GetPixel(int x, int y) => Px[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) Px[y * w + x] = c; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { w = width; h = height; pixels = null; return true; }
        // Reads the size from a PNG or JPEG header; the pixels stay blank.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                pixels = null; return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8];
                        pixels = null; return true;
                    }
                    if (m == 0xD8 || m == 0x01 || m >= 0xD0 && m <= 0xD7) { i += 2; continue; }
                    i += 2 + (data[i + 2] << 8 | data[i + 3]);
                }
            }
            return false;
        }
        public byte[] EncodeToPNG() => new byte[0];
    }
    public class RenderTexture : Texture { public RenderTexture() { } public RenderTexture(int width, int height, int depth) { w = width; h = height; } }

    public enum SpriteMeshType { FullRect, Tight }
    public class Sprite : Object
    {
        public Sprite() { rect = new Rect(0, 0, 100, 100); pivot = new Vector2(50, 50); }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) { var s = Create(texture, rect, pivot, pixelsPerUnit); s.border = border; return s; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; } = 14;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
    }
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) ? (float)v : 0;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) ? (Color)v : default;
        public void SetInt(string name, int value) => props[name] = value;
        public int GetInt(string name) => props.TryGetValue(name, out var v) ? (int)v : 0;
    }
    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { public float length { get; set; } }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) => stateName == name || stateName != null && stateName.EndsWith("." + name);
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed => 1;
        public bool loop => false;
        public int fullPathHash => Animator.StringToHash(stateName ?? "");
        public int shortNameHash => fullPathHash;
        public bool IsTag(string tag) => false;
    }
    // Plays nothing: records each call ("SetTrigger attack", "Play idle", ...) in calls, for tests to read.
    public class Animator : Behaviour
    {
        public readonly List<string> calls = new List<string>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;
        float stateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;
        public bool applyRootMotion { get; set; }
        public static int StringToHash(string name) { unchecked { int h = 0; foreach (var ch in name) h = h * 31 + ch; return h; } }
        void Rec(string what) => calls.Add(what);
        public void SetTrigger(string name) { Rec("SetTrigger " + name); parameters[name] = true; }
        public void SetTrigger(int id) => SetTrigger(id.ToString());
        public void ResetTrigger(string name) { Rec("ResetTrigger " + name); parameters.Remove(name ?? ""); }
        public void ResetTrigger(int id) => ResetTrigger(id.ToString());
        public void SetBool(string name, bool value) { Rec("SetBool " + name + " " + value); parameters[name] = value; }
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) { Rec("SetInteger " + name + " " + value); parameters[name] = value; }
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) { Rec("SetFloat " + name + " " + value); parameters[name] = value; }
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void Play(string stateName) => Play(stateName, -1, 0);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0);
        public void Play(string stateName, int layer, float normalizedTime) { Rec("Play " + stateName); state = stateName; stateStart = Time.time; }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Rec("CrossFade " + stateName); state = stateName; stateStart = Time.time; }
        public void Rebind() => Rec("Rebind");
        public void Update(float deltaTime) { }
        // A played state counts as one second long.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state, normalizedTime = Time.time - stateStart, length = 1 };
    }

    public static class TouchScreenKeyboard
    {
        public static Rect area => Rect.zero;
        public static bool visible => false;
        public static bool isSupported => false;
        public static bool hideInput { get; set; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public struct TextGenerationSettings
    {
        public Font font; public Color color; public int fontSize; public float lineSpacing; public bool richText; public float scaleFactor;
        public FontStyle fontStyle; public TextAnchor textAnchor; public bool alignByGeometry, resizeTextForBestFit; public int resizeTextMinSize, resizeTextMaxSize;
        public bool updateBounds; public VerticalWrapMode verticalOverflow; public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents, pivot; public bool generateOutOfBounds;
    }
    // Lays text out with a plain measure: a character below U+2E80 is half the font size wide, others the full size; lines are fontSize × lineSpacing high.
    public class TextGenerator
    {
        public int characterCount { get; private set; }
        public int characterCountVisible => characterCount;
        public int lineCount { get; private set; }
        internal static float CharWidth(char c, int size) => c < 0x2E80 ? size * 0.5f : size;
        public bool Populate(string str, TextGenerationSettings s)
        {
            str = str ?? "";
            float maxW = s.horizontalOverflow == HorizontalWrapMode.Wrap ? s.generationExtents.x : float.MaxValue;
            float maxH = s.verticalOverflow == VerticalWrapMode.Truncate ? s.generationExtents.y : float.MaxValue;
            float lineH = s.fontSize * (s.lineSpacing == 0 ? 1 : s.lineSpacing);
            int lines = 1, count = 0; float x = 0;
            if (lineH <= maxH)
                foreach (var ch in str)
                {
                    float w = ch == '\n' ? 0 : CharWidth(ch, s.fontSize);
                    if (ch == '\n' || x + w > maxW && x > 0) { if ((lines + 1) * lineH > maxH) break; lines++; x = 0; }
                    x += w; count++;
                }
            characterCount = count; lineCount = lines;
            return true;
        }
        public float GetPreferredWidth(string str, TextGenerationSettings s) => (str ?? "").Split('\n').Max(l => l.Sum(c => CharWidth(c, s.fontSize)));
        public float GetPreferredHeight(string str, TextGenerationSettings s) { var copy = s; copy.verticalOverflow = VerticalWrapMode.Overflow; Populate(str, copy); return lineCount * s.fontSize * (s.lineSpacing == 0 ? 1 : s.lineSpacing); }
        public void Invalidate() { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public float planeDistance { get; set; } = 100;
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1;
        public float referencePixelsPerUnit { get; set; } = 100;
        public bool isRootCanvas => transform.parentT == null || transform.parentT.go.GetComponentInParent(typeof(Canvas)) == null;
        public Canvas rootCanvas { get { Canvas r = this; for (var t = transform.parentT; t != null; t = t.parentT) { var c = t.go.comps.OfType<Canvas>().FirstOrDefault(); if (c != null) r = c; } return r; } }
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public class CanvasRenderer : Component
    {
        float alpha = 1; Color color = Color.white;
        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public void SetAlpha(float a) => alpha = a;
        public float GetAlpha() => alpha;
        public void SetColor(Color c) => color = c;
        public Color GetColor() => color;
        public void Clear() { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => RectangleContainsScreenPoint(rect, screenPoint);
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
    }
}
