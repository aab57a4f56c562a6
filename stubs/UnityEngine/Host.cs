// Stand-in for the Unity engine: the host's side (what play/ and the tests drive): start a scene, run frames,
// print the screen as text and act on it with typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        static float speed = 1;
        // Game time runs at real time times Speed.
        public static float Speed { get => speed; set { Time.Rebase(speed); speed = value; } }
        public static bool Quitted => Application.quitRequested;
        // Set by a test to run the game as on that device (Application.platform); null is this desktop player.
        public static RuntimePlatform? Platform { get; set; }

        // Resets the whole engine (so tests can start again in one process) and loads the first scene.
        public static void Start(string firstSceneName)
        {
            Engine.Reset();
            Engine.LoadNow(firstSceneName, LoadSceneMode.Single);
        }
        public static void Frame() => Engine.Frame();
        // Presses a key (e.g. the Android back key, Escape) for the next frame.
        public static void PressKey(KeyCode key) { Input.PressKey(key); Settle(); }
        // Tells every behaviour that the application was paused or resumed (OnApplicationPause), as a device does.
        public static void Pause(bool paused)
        {
            foreach (var c in Engine.components.ToArray()) if (!c.destroyed && c.awoken) Engine.Send(c, "OnApplicationPause", paused);
        }
        // Runs frames for that many game seconds, about 60 a game second, sleeping so that game time follows real time × Speed.
        public static void Wait(float seconds)
        {
            Time.SkipIdle();
            double target = Time.unscaledD + seconds;
            while (target - Time.unscaledD > 1e-4 && !Quitted)
            {
                double step = Math.Min(1 / 60.0, target - Time.unscaledD) / speed;
                for (double left; (left = step - Time.SinceLastFrame) > 0;)
                    if (left > 0.002) Thread.Sleep(TimeSpan.FromSeconds(left - 0.001)); else Thread.Yield();
                Engine.Frame();
            }
        }
        static void Settle() => Wait(0.2f);

        // ---------- screen ----------
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var sd in Engine.LoadedScenes())
            {
                var lines = new List<string>();
                var used = new HashSet<Text>();
                foreach (var r in sd.roots.ToArray()) Walk(r, r.name, lines, used);
                if (sd == Engine.ddolScene && lines.Count == 0) continue;
                sb.Append("== ").AppendLine(sd.name);
                foreach (var l in lines) sb.AppendLine(l);
            }
            return sb.ToString();
        }
        static void Walk(GameObject g, string path, List<string> lines, HashSet<Text> used)
        {
            if (!g.activeInHierarchy) return;
            var d = Describe(g, used);
            if (d != null) lines.Add(path + "  " + d);
            foreach (var ch in g.transform.children.ToArray()) Walk(ch.go, path + "/" + ch.go.name, lines, used);
        }
        static bool On(Component c) => !c.destroyed && (!(c is Behaviour b) || b.enabled);
        static Text LabelText(GameObject g) => g.Tree(false).SelectMany(x => x.comps).OfType<Text>().FirstOrDefault(t => On(t) && t.text != "");
        static string Label(GameObject g) => LabelText(g)?.text ?? "";
        static string Q(string s) => "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";
        static string Describe(GameObject g, HashSet<Text> used)
        {
            var parts = new List<string>();
            foreach (var c in g.comps.ToArray())
            {
                if (c.destroyed || !(c is Selectable) && !On(c)) continue;
                string off = c is Selectable sl && !(sl.enabled && sl.IsInteractable()) ? " disabled" : "";
                switch (c)
                {
                    case Button b:
                        { var lt = LabelText(g); if (lt != null) used.Add(lt); }
                        parts.Add("[button " + Q(Label(g)) + off + "]"); break;
                    case Toggle t:
                        { var lt = LabelText(g); if (lt != null) used.Add(lt); }
                        parts.Add("[toggle " + Q(Label(g)) + (t.isOn ? " on" : " off") + off + "]"); break;
                    case Dropdown d:
                        if (d.captionText != null) used.Add(d.captionText);
                        parts.Add("[dropdown " + Q(d.captionText?.text ?? "") + " options: " + string.Join(" | ", d.options.Select(o => o.text)) + off + "]"); break;
                    case InputField f:
                        if (f.textComponent != null) used.Add(f.textComponent);
                        if (f.placeholder is Text ph) used.Add(ph);
                        var hint = f.text == "" && f.placeholder is Text p && p.text != "" ? " placeholder " + Q(p.text) : "";
                        parts.Add("[input " + Q(f.text) + hint + off + "]"); break;
                    case Text t when t.text != "" && !used.Contains(t): parts.Add(Q(t.text)); break;
                    case Image i when i.sprite != null: parts.Add("image:" + i.sprite.name); break;
                    case RawImage ri when ri.texture != null: parts.Add("texture:" + ri.texture.name); break;
                    case SpriteRenderer sr when sr.sprite != null: parts.Add("sprite:" + sr.sprite.name); break;
                }
            }
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }
        static string PathOf(GameObject g) { var s = g.name; for (var t = g.transform.parentT; t != null; t = t.parentT) s = t.go.name + "/" + s; return s; }

        // ---------- commands ----------
        public static string Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            if (line == "") return "";
            int sp = line.IndexOf(' ');
            string verb = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant(), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "screen": return Screen();
                    case "click": return rest == "" ? "usage: click <button text or name>" : Click(Unquote(rest));
                    case "type": { var (a, b) = Split2(rest); return a == "" ? "usage: type <field> <text>" : Type(a, b); }
                    case "choose": { var (a, b) = Split2(rest); return a == "" || b == "" ? "usage: choose <dropdown> <option>" : Choose(a, b); }
                    case "drag": { var (a, b) = Split2(rest); return a == "" || b == "" ? "usage: drag <from> <to>" : Drag(a, b); }
                    case "wait":
                        if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0) return "usage: wait <seconds>";
                        Wait(s); return "waited " + s.ToString(CultureInfo.InvariantCulture) + " s";
                    case "quit": Application.Quit(); return "quit";
                    default: return "unknown command: " + verb + " (commands: screen, click, type, choose, drag, wait, quit)";
                }
            }
            catch (Exception e) { Debug.LogException(e); return "error: " + e.Message; }
        }
        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        static (string, string) Split2(string s)
        {
            if (s.StartsWith("\""))
            {
                int e = s.IndexOf('"', 1);
                if (e > 0) return (s.Substring(1, e - 1), Unquote(s.Substring(e + 1).Trim()));
            }
            int sp = s.IndexOf(' ');
            return sp < 0 ? (s, "") : (s.Substring(0, sp), Unquote(s.Substring(sp + 1).Trim()));
        }

        // Active objects, topmost (last loaded) scene first, each scene in hierarchy order.
        static IEnumerable<GameObject> Candidates() =>
            Enumerable.Reverse(Engine.scenes).Concat(new[] { Engine.ddolScene }).Where(s => s != null)
                .SelectMany(s => s.roots.ToArray()).SelectMany(r => r.Tree(false));

        // Finds by exact label, then exact name (or path), then a substring of either; "name#2" takes the second match.
        static GameObject Find(string query, Func<GameObject, bool> filter, Func<GameObject, IEnumerable<string>> labels, string what, out string error)
        {
            int n = 1;
            var m = Regex.Match(query, @"^(.*)#(\d+)$");
            if (m.Success) { query = m.Groups[1].Value; n = int.Parse(m.Groups[2].Value); }
            var cands = Candidates().Where(filter).ToList();
            bool NameIs(GameObject g) => g.name == query || query.Contains('/') && (PathOf(g) == query || PathOf(g).EndsWith("/" + query));
            bool Has(string s) => s != null && s.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
            var stages = new Func<GameObject, bool>[] { g => labels(g).Any(l => l == query), NameIs, g => labels(g).Any(Has), g => Has(g.name) };
            foreach (var stage in stages)
            {
                var hits = cands.Where(stage).Distinct().ToList();
                if (hits.Count >= n) { error = null; return hits[n - 1]; }
                if (hits.Count > 0) { error = "only " + hits.Count + " " + what + " match '" + query + "'"; return null; }
            }
            error = "no " + what + " matches '" + query + "'";
            return null;
        }
        static IEnumerable<string> ClickLabels(GameObject g)
        {
            if (g.comps.Any(c => (c is Button || c is Toggle) && On(c))) yield return Label(g).Trim();
            foreach (var t in g.comps.OfType<Text>()) if (On(t) && t.text != "") yield return t.text.Trim();
        }
        static GameObject HandlerOf<T>(GameObject g) where T : IEventSystemHandler
        {
            for (var t = g.transform; t != null; t = t.parentT)
                if (t.go.comps.Any(c => c is T && On(c))) return t.go;
            return null;
        }
        static PointerEventData Pointer(GameObject at, Vector2 pos) => new PointerEventData(EventSystem.currentSystem)
        {
            position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left, clickCount = 1, eligibleForClick = true,
            pointerEnter = at, pointerCurrentRaycast = new RaycastResult { gameObject = at, screenPosition = pos }, pointerPressRaycast = new RaycastResult { gameObject = at, screenPosition = pos }
        };

        static string Click(string target)
        {
            var g = Find(target, x => true, ClickLabels, "object", out var err);
            if (g == null) return err;
            var path = PathOf(g);
            var clickObj = HandlerOf<IPointerClickHandler>(g);
            var downObj = HandlerOf<IPointerDownHandler>(g);
            var upObj = HandlerOf<IPointerUpHandler>(g);
            if (clickObj == null && downObj == null && upObj == null)
            {
                var p = g.transform.position;
                Input.Hold(p);
                Frame();
                Input.Release();
                Settle();
                return "pressed the mouse at (" + p.x.ToString("0.#", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.#", CultureInfo.InvariantCulture) + ") on " + path;
            }
            if (clickObj != null)
            {
                var sel = clickObj.comps.OfType<Selectable>().FirstOrDefault(s => (s is Button || s is Toggle) && !s.destroyed);
                // A real click on a non-interactable button or toggle still sends the pointer
                // events, and Button or Toggle then ignores them; here the command stops and no
                // down, up or click handler runs at all.
                if (sel != null && (!sel.isActiveAndEnabled || !sel.IsInteractable())) return (sel is Button ? "button " : "toggle ") + PathOf(clickObj) + " is not interactable";
            }
            var ped = Pointer(g, g.transform.position);
            ped.pointerPress = clickObj ?? downObj;
            var tg = clickObj?.comps.OfType<Toggle>().FirstOrDefault(t => !t.destroyed);
            var done = (tg != null ? "toggled " : "clicked ") + PathOf(clickObj ?? downObj ?? upObj);
            // a finger's tap: Input sees the touch begin in the frame of the pointer down and end in the frame of the
            // release and click (the event system's handlers run first); it lasts a few frames where there is a down handler
            Input.Hold(ped.position);
            if (downObj != null) ExecuteEvents.Execute<IPointerDownHandler>(downObj, ped, (h, d) => h.OnPointerDown((PointerEventData)d));
            Frame();
            if (downObj != null) Wait(0.1f);
            if (upObj != null) ExecuteEvents.Execute<IPointerUpHandler>(upObj, ped, (h, d) => h.OnPointerUp((PointerEventData)d));
            // Unity's input module sends the click only when the release lands on the object that
            // took the press and the data is still eligible for click; here it is sent whenever a
            // click handler was found.
            if (clickObj != null) ExecuteEvents.Execute<IPointerClickHandler>(clickObj, ped, (h, d) => h.OnPointerClick((PointerEventData)d));
            Input.Release();
            if (tg != null) done += tg.isOn ? " on" : " off";
            Settle();
            return done;
        }

        static string Type(string field, string text)
        {
            var g = Find(field, x => x.comps.Any(c => c is InputField && !c.destroyed), x => x.comps.OfType<InputField>().Select(f => (f.placeholder as Text)?.text), "input field", out var err);
            if (g == null) return err;
            var f = g.comps.OfType<InputField>().First(c => !c.destroyed);
            if (!f.enabled || !f.IsInteractable() || f.readOnly) return "input field " + PathOf(g) + " is not interactable";
            f.ActivateInputField();
            try { f.text = text; f.onEndEdit.Invoke(f.text); }
            catch (Exception e) { Debug.LogException(e); }
            f.DeactivateInputField();
            var done = "typed into " + PathOf(g) + ": " + Q(f.text);
            Settle();
            return done;
        }

        static string Choose(string dropdown, string option)
        {
            var g = Find(dropdown, x => x.comps.Any(c => c is Dropdown && !c.destroyed), x => x.comps.OfType<Dropdown>().Select(d => d.captionText?.text), "dropdown", out var err);
            if (g == null) return err;
            var d = g.comps.OfType<Dropdown>().First(c => !c.destroyed);
            if (!d.enabled || !d.IsInteractable()) return "dropdown " + PathOf(g) + " is not interactable";
            int i = d.options.FindIndex(o => o.text == option);
            if (i < 0) i = d.options.FindIndex(o => o.text != null && o.text.IndexOf(option, StringComparison.OrdinalIgnoreCase) >= 0);
            if (i < 0) return "dropdown " + PathOf(g) + " has no option '" + option + "' (options: " + string.Join(" | ", d.options.Select(o => o.text)) + ")";
            var done = "chose " + Q(d.options[i].text) + " in " + PathOf(g);
            try { d.value = i; } catch (Exception e) { Debug.LogException(e); }
            Settle();
            return done;
        }

        // Unity's order: begin drag (once the pointer has moved a little), drag, drop on the target, end drag.
        static string Drag(string from, string to)
        {
            var a = Find(from, x => true, ClickLabels, "object", out var err);
            if (a == null) return err;
            var b = Find(to, x => true, ClickLabels, "object", out err);
            if (b == null) return err;
            // Unlike Unity's input module, no pointer down or pointer up is sent around this drag,
            // so handlers that expect a press before begin drag, or a pointer up and click before
            // the drop, never get them.
            var beginObj = HandlerOf<IBeginDragHandler>(a);
            var dragObj = HandlerOf<IDragHandler>(a);
            var endObj = HandlerOf<IEndDragHandler>(a);
            if (beginObj == null && dragObj == null && endObj == null) return "nothing can be dragged at " + PathOf(a);
            Vector2 p0 = a.transform.position, p1 = b.transform.position;
            string pa = PathOf(a), pb = PathOf(b);
            var dir = (p1 - p0).normalized;
            var ped = Pointer(a, p0);
            ped.pointerDrag = a;
            ped.dragging = true;
            void Move(Vector2 p) { ped.delta = p - ped.position; ped.position = p; }
            // The 10-unit move before begin drag matches Unity's default drag threshold of 10
            // pixels; when the target is nearer, the pointer moves only to the target.
            Move(p0 + dir * Math.Min(10f, (p1 - p0).magnitude));
            if (beginObj != null) ExecuteEvents.Execute<IBeginDragHandler>(beginObj, ped, (h, d) => h.OnBeginDrag((PointerEventData)d));
            Frame();
            foreach (var p in new[] { Vector2.Lerp(p0, p1, 0.5f), p1 })
            {
                Move(p);
                if (dragObj != null) ExecuteEvents.Execute<IDragHandler>(dragObj, ped, (h, d) => h.OnDrag((PointerEventData)d));
                Frame();
            }
            ped.pointerEnter = b;
            ped.pointerCurrentRaycast = new RaycastResult { gameObject = b, screenPosition = p1 };
            var dropObj = HandlerOf<IDropHandler>(b);
            var done = "dragged " + pa + " to " + pb + (dropObj != null ? " (dropped on " + PathOf(dropObj) + ")" : " (no drop target)");
            if (dropObj != null) ExecuteEvents.Execute<IDropHandler>(dropObj, ped, (h, d) => h.OnDrop((PointerEventData)d));
            ped.dragging = false;
            if (endObj != null) ExecuteEvents.Execute<IEndDragHandler>(endObj, ped, (h, d) => h.OnEndDrag((PointerEventData)d));
            Settle();
            return done;
        }
    }
}
