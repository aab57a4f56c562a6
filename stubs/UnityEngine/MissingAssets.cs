// Stand-in for the Unity engine: what the game's missing scene and prefab files hold that the code relies
// on without making it itself (objects that carry drag and drop handlers, slot arrays, where they sit, the
// components that prefabs carry).
// The engine applies it while it builds placeholders (Placeholders.AddFilled).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class MissingAssets
    {
        // "Type.field": the path from the component's object to the field's object, each part "name" or
        // "name:Component,Component" (added to that object); a last part "name*N" makes a list or array
        // of N objects name1..nameN, and settings may follow the path (see Set); an empty path takes the
        // component from the object or an ancestor, or leaves the field empty; "name@x,y" sits at that
        // local position (other objects made here at their parent's origin); "name@screen" is an area
        // that covers the whole screen (a collider that every point hits, as the map scenes' touch
        // area); a part "." is the object itself. "Type": children of the object carrying that component (or the
        // object itself, "."), ';' between them (settings: "click=M", "hold=M", see Children).
        static readonly Dictionary<string, string> layout = new Dictionary<string, string>
        {
            ["PartySceneController.partyFrameGrid1"] = "canvas:PartyFrameChangeHandler/partyFrameSlot1:PartyFrameSlot/partyFrameGrid1:PartyFrameDragHandler,CanvasGroup",
            ["PartySceneController.partyFrameGrid2"] = "canvas/partyFrameSlot2:PartyFrameSlot/partyFrameGrid2:PartyFrameDragHandler,CanvasGroup",
            ["PartySceneController.partyFrameGrid3"] = "canvas/partyFrameSlot3:PartyFrameSlot/partyFrameGrid3:PartyFrameDragHandler,CanvasGroup",
            ["PartyEditSceneController.frame1"] = "canvas@0,0:PartyCardChangeHandler/frame1",
            ["PartyEditSceneController.frame2"] = "canvas/frame2",
            ["PartyEditSceneController.frame3"] = "canvas/frame3",
            ["PartyEditSceneController.scrollZone"] = "canvas/scrollZone@850,320",
            ["PartyEditSceneController.partyCardSlots1"] = "canvas/frame1/partyCardSlot*4",
            ["PartyEditSceneController.partyCardSlots2"] = "canvas/frame2/partyCardSlot*4",
            ["PartyEditSceneController.partyCardSlots3"] = "canvas/frame3/partyCardSlot*4",
            ["PartyEditSceneController.partyHpTexts"] = "canvas/partyHpText*3",
            ["PartyEditSceneController.partyAtkTexts"] = "canvas/partyAtkText*3",
            ["CardEvolutionSceneController.frame"] = "canvas@0,0/frame",
            ["CardEvolutionSceneController.scrollZone"] = "canvas/scrollZone@850,320",
            ["CardEvolutionSceneController.mainCardSlots"] = "canvas:EvoCardChangeHandler/frame/mainCardSlot*2 tag=Player slotNum=1",
            ["CardUpgradeSceneController.frame"] = "canvas@0,0/frame",
            ["CardUpgradeSceneController.scrollZone"] = "canvas/scrollZone@850,320",
            ["CardUpgradeSceneController.slotPanel"] = "canvas/slotPanel",
            ["CardUpgradeSceneController.mainCardSlot"] = "canvas:UpgradeCardChangeHandler/frame/mainCardSlot@250,320 tag=Player slotNum=1",
            ["CardUpgradeSceneController.supportCardSlots"] = "canvas/slotPanel/supportCardSlot*6 tag=Player slotNum=2",
            ["ArenaSceneController.battleFrames"] = "battleFrame*3",
            ["ArenaSceneController.nameTexts"] = "nameText*3",
            ["ArenaSceneController.fightButtons"] = "fightButton*3",
            ["PlayerInfoSceneController.musicToggleOpen"] = "musicToggleOpen isOn=true group=musicToggles",
            ["PlayerInfoSceneController.musicToggleClose"] = "musicToggleClose group=musicToggles",
            ["PlayerInfoSceneController.soundToggleOpen"] = "soundToggleOpen isOn=true group=soundToggles",
            ["PlayerInfoSceneController.soundToggleClose"] = "soundToggleClose group=soundToggles",
            ["CardInfoSceneController.lockButton"] = "lockButton interactable=false",
            ["CardInfoSceneController.unlockButton"] = "unlockButton interactable=false",
            ["CardInfoSceneController.depositButton"] = "depositButton interactable=false",
            ["QuestSceneController.screenArea"] = "screenArea@screen",
            ["DungeonSceneController.screenArea"] = "screenArea@screen",
            ["ScrollZone.scrollPanel"] = "scrollPanel",
            ["ScrollZone.scrollbar"] = ".",
            ["QuestSceneController.scrollPanel"] = "scrollPanel:ModifyableBehaviou",
            ["StoreroomSceneController.scrollZoneObject"] = "scrollZoneObject:ScrollZone",
            ["PrefaceSceneController.text1"] = "text1:ModifyableBehaviou",
            ["PrefaceSceneController.text2"] = "text2:ModifyableBehaviou",
            ["PrefaceSceneController.text3"] = "text3:ModifyableBehaviou",
            ["PrefaceSceneController.text4"] = "text4:ModifyableBehaviou",
            ["BattlePartyFrame.cardContainer"] = "cardContainer:ModifyableBehaviou",
            ["BattleSceneController.hitRedEffect"] = "hitRedEffect:ModifyableBehaviou",
            ["BattleSceneController.attackEffect"] = "attackEffect:Animator",
            ["ScrollZone"] = ".:ScrollRect",
            ["CommonFrameTab"] = ".:Toggle",
            ["Player"] = ".:Animator",
            ["PartyCardSlot.scrollRect"] = "",
            ["GearSlot.scrollRect"] = "",
            ["GearSlot.controller"] = "",
            ["PartyCardSlot.gridCover"] = "",
            ["PartyCardSlot.partyCardChangeHandler"] = "",
            ["EvoCardSlot.scrollRect"] = "",
            ["EvoCardSlot.cardChangeHandler"] = "",
            ["UpgradeCardSlot.scrollRect"] = "",
            ["UpgradeCardSlot.cardChangeHandler"] = "",
            ["PartyCardSlot"] = "grid:PartyCardDragHandler,CanvasGroup",
            ["GearMakeListSceneController.gridButtons"] = "gridButton*9",
            ["GearSlot"] = "grid:GearDragHandler,CanvasGroup",
            ["GearMakeListSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["ArenaListSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["ArenaSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["ArenaRewardSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["ArenaRankingSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["ArenaRankingGuildDetailsSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["BagSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["HotelSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["MercenaryCampSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["MailSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["GuildSceneController"] = "backButton:Button click=SceneBackButtonClick",
            ["MarketplaceSceneController"] = "decreaseButton:Button hold=decreaseDown;increaseButton:Button hold=increaseDown",
            ["WarInviteAllyGiftSceneController"] = "woodDecreaseButton:Button hold=woodDecreaseDown;woodIncreaseButton:Button hold=woodIncreaseDown;"
                + "mineralDecreaseButton:Button hold=mineralDecreaseDown;mineralIncreaseButton:Button hold=mineralIncreaseDown;"
                + "crystalDecreaseButton:Button hold=crystalDecreaseDown;crystalIncreaseButton:Button hold=crystalIncreaseDown;"
                + "diamondDecreaseButton:Button hold=diamondDecreaseDown;diamondIncreaseButton:Button hold=diamondIncreaseDown",
            ["EvoCardSlot"] = "grid:EvoCardDragHandler,CanvasGroup",
            ["UpgradeCardSlot"] = "grid:UpgradeCardDragHandler,CanvasGroup",
        };

        // What a prefab carries besides a component named like it: by path, or by folder.
        static readonly Dictionary<string, string> prefabs = new Dictionary<string, string>
        {
            ["Prefabs/cardupgrade/CardUpgradeFrameSlot"] = "UpgradeCardSlot",
            ["Prefabs/cardevo/CardEvoFrameSlot"] = "EvoCardSlot",
            ["Prefabs/gear/GearAlbumSlot"] = "GearSlot",
            ["Prefabs/partyedit/PartyCardFrameSlot"] = "PartyCardSlot",
            ["Prefabs/map"] = "TiledMap",
            ["Prefabs/quest/TaskFlag"] = "ModifyableBehaviou",
            ["Prefabs/quest/TownButton"] = "Button",
            ["Prefabs/common/transparentButton"] = "Button",
            ["Prefabs/common/CommonBuyButton"] = "Button",
            ["Prefabs/arena/arenaToggle"] = "Toggle",
            ["Prefabs/mail/MailTick"] = "Toggle",
            ["Prefabs/mail/MailTouchArea"] = "Button",
            ["Prefabs/prebattle/BattleButton"] = "Button",
            ["Prefabs/prebattle/RetreatButton"] = "Button",
            ["Prefabs/prebattle/PartyButton"] = "Button",
            ["Prefabs/battle/CureEffect"] = "Animator",
            ["Prefabs/battle/ConfuseEffect"] = "Animator",
            ["Prefabs/battle/MagicAttackEffect"] = "Animator",
            ["Prefabs/battle/BattleSkillGood"] = "Animator",
        };

        internal static string Carried(string path) =>
            prefabs.TryGetValue(path, out var n) || prefabs.TryGetValue(path.Substring(0, Math.Max(0, path.LastIndexOf('/'))), out n) ? n : null;

        // Makes the children that the asset gives an object carrying c.
        internal static void Children(Component c, int depth)
        {
            if (!layout.TryGetValue(c.GetType().Name, out var paths)) return;
            foreach (var path in paths.Split(';'))
            {
                var settings = path.Split(' ');
                var t = Walk(c.transform, settings[0], depth);
                foreach (var kv in settings.Skip(1).Select(x => x.Split('=')))
                {
                    // Listeners from click and hold settings are added at run time, so
                    // Button.onClick.RemoveAllListeners removes the click ones. In Unity, a
                    // listener saved in a scene file is persistent, and RemoveAllListeners leaves
                    // it in place.
                    var m = c.GetType().GetMethod(kv[1]);
                    // "click=M": the object's Button calls the component's method M, a listener that the scene file sets.
                    if (kv[0] == "click")
                        ((UI.Button)Need(t.go, typeof(UI.Button), depth)).onClick.AddListener(() => m.Invoke(c, null));
                    // "hold=M": the object's EventTrigger calls M(true) when it is pressed and M(false) when released.
                    if (kv[0] == "hold")
                    {
                        var trigger = (EventSystems.EventTrigger)Need(t.go, typeof(EventSystems.EventTrigger), depth);
                        foreach (var down in new[] { true, false })
                        {
                            var entry = new EventSystems.EventTrigger.Entry { eventID = down ? EventSystems.EventTriggerType.PointerDown : EventSystems.EventTriggerType.PointerUp };
                            entry.callback.AddListener(d => m.Invoke(c, new object[] { down }));
                            trigger.triggers.Add(entry);
                        }
                    }
                }
            }
        }

        internal static bool Has(Component c, FieldInfo f) => layout.ContainsKey(c.GetType().Name + "." + f.Name);

        // The field's value as the asset lays it out.
        internal static object Field(Component c, FieldInfo f, int depth)
        {
            var settings = layout[c.GetType().Name + "." + f.Name].Split(' ');
            var path = settings[0];
            if (path == "")
            {
                // An empty path finds the reference by type while the object is built. It takes
                // the first matching component on this object, then on each parent in turn, so
                // with two candidates the nearer one wins and with none the field stays null. A
                // Unity scene file instead names the exact object it refers to.
                for (var t = c.transform; t != null; t = t.parentT)
                    foreach (var x in t.go.comps) if (f.FieldType.IsInstanceOfType(x)) return x;
                return null;
            }
            int star = path.LastIndexOf('*');
            if (star < 0) return Set(Value(Walk(c.transform, path, depth), f.FieldType, depth), settings, 0, depth);
            int slash = path.LastIndexOf('/', star);
            var parent = slash < 0 ? c.transform : Walk(c.transform, path.Substring(0, slash), depth);
            string name = path.Substring(slash + 1, star - slash - 1);
            int n = int.Parse(path.Substring(star + 1));
            var et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
            var items = Enumerable.Range(1, n).Select(i => Set(Value(Walk(parent, name + i, depth), et, depth), settings, i - 1, depth)).ToArray();
            if (f.FieldType.IsArray) { var a = Array.CreateInstance(et, n); Array.Copy(items, a, n); return a; }
            var list = (IList)Activator.CreateInstance(f.FieldType);
            foreach (var x in items) list.Add(x);
            return list;
        }

        // "tag=T" tags the object; "group=G" puts a toggle in the ToggleGroup of its sibling G; "member=false"
        // sets a bool field or property of the component, "member=N" an int one, N, N+1… along a list.
        static object Set(object v, string[] settings, int index, int depth)
        {
            foreach (var kv in settings.Skip(1).Select(x => x.Split('=')))
            {
                if (kv[0] == "tag") { ((Component)v).gameObject.tag = kv[1]; continue; }
                if (kv[0] == "group") { ((UI.Toggle)v).group = (UI.ToggleGroup)Need(Walk(((Component)v).transform.parentT, kv[1], depth).go, typeof(UI.ToggleGroup), depth); continue; }
                object value = bool.TryParse(kv[1], out bool b) ? b : (object)(int.Parse(kv[1]) + index);
                var f = v.GetType().GetField(kv[0]);
                if (f != null) f.SetValue(v, value); else v.GetType().GetProperty(kv[0]).SetValue(v, value);
            }
            return v;
        }

        static object Value(Transform t, Type type, int depth) =>
            type == typeof(GameObject) ? t.go : typeof(Transform).IsAssignableFrom(type) ? (object)t : Need(t.go, type, depth);

        static Component Need(GameObject g, Type type, int depth) =>
            g.comps.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed) ?? Placeholders.AddFilled(g, type, depth + 1);

        static Transform Walk(Transform from, string path, int depth)
        {
            var t = from;
            foreach (var part in path.Split('/'))
            {
                var bits = part.Split(':');
                bool screen = bits[0].EndsWith("@screen");
                if (screen) bits[0] = bits[0].Substring(0, bits[0].Length - "@screen".Length);
                var at = screen ? new[] { bits[0] } : bits[0].Split('@');
                var next = at[0] == "." ? t : t.FindRaw(at[0]);
                if (next == null) { next = Placeholders.NewObject(at[0], t).transform; next.localPosition = Vector3.zero; }
                if (at.Length > 1) { var xy = at[1].Split(','); next.localPosition = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0); }
                t = next;
                if (bits.Length > 1)
                    foreach (var n in bits[1].Split(','))
                        Need(t.go, Engine.FindType(n, typeof(Component)), depth);
                if (screen) ((BoxCollider2D)Need(t.go, typeof(BoxCollider2D), depth)).size = new Vector2(1e9f, 1e9f);
            }
            return t;
        }
    }
}
