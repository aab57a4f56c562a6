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
        public static void Quit() => Quit(0);
        /// <summary>
        /// Only flags the quit and notifies listeners once; the exit code is ignored and the
        /// process keeps running, whereas Unity ends the player.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (var c in Engine.components.ToArray()) if (!c.destroyed && c.awoken) Engine.Send(c, "OnApplicationQuit");
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        [ThreadStatic] static bool inLog;
        static void Write(LogType type, string msg, string stack)
        {
            Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + msg);
            if (inLog) return;
            inLog = true;
            try { Application.RaiseLog(msg, stack, type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
            finally { inLog = false; }
        }
        static string Str(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Write(LogType.Log, Str(message), "");
        /// <summary>
        /// The context object is ignored in these overloads, whereas in Unity it links the message
        /// to that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, Str(message), Environment.StackTrace);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed in this stub, whereas Unity reports the real screen or window size in
        /// pixels.
        /// </summary>
        public static int width => 1136;
        public static int height => 640;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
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
        // A finger held down at p from the next frame, and lifted on the frame after Release.
        internal static void Hold(Vector2 p) { mousePos = p; downFrame = Time.frameCount + 1; upFrame = int.MaxValue; }
        internal static void Release() { upFrame = Time.frameCount + 1; }
        internal static void PressKey(KeyCode k) { if (keysFrame != Time.frameCount + 1) keysDown.Clear(); keysFrame = Time.frameCount + 1; keysDown.Add(k); }

        public static Vector3 mousePosition => mousePos;
        /// <summary>
        /// Only button 0 ever reports as pressed here, whereas Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == downFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && Time.frameCount == upFrame;
        public static bool GetMouseButton(int button) => button == 0 && Time.frameCount >= downFrame && Time.frameCount < upFrame;
        /// <summary>
        /// Always empty in this stub, unlike Unity on a touch device.
        /// </summary>
        public static Touch[] touches => new Touch[0];
        public static bool GetKeyDown(KeyCode key) => keysFrame == Time.frameCount && keysDown.Contains(key);
        /// <summary>
        /// Takes KeyCode names, ignoring case, and gives false for an unknown name, whereas Unity
        /// takes its own input names such as "space" or "left shift" and throws ArgumentException
        /// for an unknown one.
        /// </summary>
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
    }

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
                // Unity returns null when no enabled camera is tagged MainCamera; this stub
                // creates one instead.
                if (mainCam == null)
                {
                    var g = new GameObject("Main Camera") { tag = "MainCamera" };
                    mainCam = g.AddComponent<Camera>();
                }
                return mainCam;
            }
        }
        /// <summary>
        /// Unity's default orthographic size is 5.
        /// </summary>
        public float orthographicSize { get; set; } = 320;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder { get; set; }
        internal virtual Vector3 BoundsSize => new Vector3(100, 100, 0);
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Vector2 size { get; set; } = new Vector2(100, 100);
        internal override Vector3 BoundsSize => sprite != null ? (Vector3)sprite.rect.size : (Vector3)size;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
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
    }
    public class BoxCollider2D : Collider2D
    {
        Vector2? sizeSet;
        public Vector2 size { get => sizeSet ?? new Vector2(100, 100); set => sizeSet = value; }
        internal override Vector2? ColliderSize => sizeSet;
    }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) { w = width; h = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        Color[] Px => pixels != null && pixels.Length == w * h ? pixels : pixels = new Color[w * h];
        public Color[] GetPixels() => (Color[])Px.Clone();
        /// <summary>
        /// Copies as many colours as fit and leaves any remaining pixels unchanged, whereas Unity
        /// throws when the array holds fewer than width × height colours.
        /// </summary>
        public void SetPixels(Color[] colors) => Array.Copy(colors, Px, Math.Min(colors.Length, w * h));
        /// <summary>
        /// These do nothing here, whereas in Unity Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        // Reads the size from a PNG or JPEG header; the pixels stay blank.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored here, whereas in Unity true drops the readable copy of the
        /// pixels after loading.
        /// </summary>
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
    }
    public class RenderTexture : Texture { public RenderTexture() { } public RenderTexture(int width, int height, int depth) { w = width; h = height; } }

    public enum SpriteMeshType { FullRect, Tight }
    public class Sprite : Object
    {
        public Sprite() { rect = new Rect(0, 0, 100, 100); pivot = new Vector2(50, 50); }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Vector4 border { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        /// <summary>
        /// extrude and meshType are ignored here, whereas Unity uses them to build the sprite's
        /// mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) { var s = Create(texture, rect, pivot, pixelsPerUnit); s.border = border; return s; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
    /// <summary>
    /// Always gives a new shader with that name, whereas Unity returns null for a shader it can't
    /// find.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    // Plays nothing: records each call ("SetTrigger attack", "Play idle", ...) in calls, for tests to read.
    public class Animator : Behaviour
    {
        public readonly List<string> calls = new List<string>();
        void Rec(string what) => calls.Add(what);
        public void SetTrigger(string name) => Rec("SetTrigger " + name);
        public void SetTrigger(int id) => SetTrigger(id.ToString());
        public void ResetTrigger(string name) => Rec("ResetTrigger " + name);
        public void ResetTrigger(int id) => ResetTrigger(id.ToString());
    }

    public static class TouchScreenKeyboard
    {
        public static Rect area => Rect.zero;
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
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }
    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
