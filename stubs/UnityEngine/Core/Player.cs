// The player (own code): the stand-in for the Unity player's main loop, driven by input commands on stdin.
//   tap Class.Method [name] [true|false] | tap GUI.Button text | touch | drag name dx dy | key KeyCode (down for one frame) | type Class.field text | wait S | screen | tree (debug: all objects) | quit
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>
        /// Frames are paced to about 60 per second by sleeping out the rest of each frame; Unity
        /// paces frames by vSync or Application.targetFrameRate.
        /// </summary>
        const double FrameSeconds = 1.0 / 60.0;
        static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
        static volatile bool inputClosed;
        internal static volatile bool quitRequested;
        static float waitUntil = -1f;
        // A tap or type whose class has not shown yet is held until it shows (at most HoldSeconds), as a person
        // waits for the screen; a class that has shown and gone is not waited for.
        const float HoldSeconds = 30f;
        static readonly HashSet<string> shownClasses = new HashSet<string>();
        static string held;
        static float heldUntil;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            // With no first argument the level testStartup is loaded; Unity instead starts with
            // the first scene of its build list.
            string first = args.Length > 0 && !string.IsNullOrEmpty(args[0]) ? args[0] : "testStartup";
            var reader = new Thread(ReadInput) { IsBackground = true, Name = "stdin" };
            reader.Start();
            Application.LoadLevel(first);
            Scenes.ProcessPending();
            var clock = Stopwatch.StartNew();
            double last = clock.Elapsed.TotalSeconds;
            while (!quitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                float dt = (float)(now - last);
                last = now;
                Time.Advance(dt);
                if (!RunCommand()) break;
                if (quitRequested) break;
                Frame(dt);
                double spent = clock.Elapsed.TotalSeconds - now;
                if (spent < FrameSeconds) Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds - spent));
            }
            Engine.BroadcastAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
            Console.Out.Flush();
            return 0;
        }

        static void ReadInput()
        {
            try
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
            }
            catch (Exception) { }
            inputClosed = true;
        }

        // One engine frame: starts, updates, coroutines, late updates, GUI, end of frame, destroys, scene loads.
        internal static void Frame(float dt)
        {
            Phase(Input.BeginFrame);
            Phase(Engine.RunStarts);
            Phase(() =>
            {
                fixedAccum += Time.deltaTime;
                // At most five fixed steps run per frame, and any backlog still above one step is
                // then dropped; Unity bounds its catch-up by Time.maximumDeltaTime, not by a count
                // of steps.
                for (int n = 0; fixedAccum >= Time.fixedDeltaTime && n < 5; n++)
                {
                    fixedAccum -= Time.fixedDeltaTime;
                    Engine.RunUpdates(s => s.FixedUpdate);
                }
                if (fixedAccum > Time.fixedDeltaTime) fixedAccum = 0f;
            });
            Phase(() => Engine.RunUpdates(s => s.Update));
            Phase(Invoker.Tick);
            Phase(Coroutines.Tick);
            Phase(() => Anim.Tick(Time.deltaTime));
            Phase(() => Engine.RunUpdates(s => s.LateUpdate));
            // OnGUI gets one pass per frame here, so a tap's GUI.pressed is seen in that pass
            // only; Unity calls OnGUI at least twice each frame, for layout and repaint, and again
            // for input events.
            Phase(() => { Engine.RunUpdates(s => s.OnGUI); GUI.pressed = null; });
            Phase(Coroutines.TickEndOfFrame);
            Phase(Engine.FlushDestroys);
            Phase(Scenes.ProcessPending);
            Phase(Engine.Compact);
        }
        static float fixedAccum;
        static void Phase(Action a)
        {
            try { a(); } catch (Exception ex) { Engine.Report(ex); }
        }

        // Executes at most one command per frame; returns false when the program should end.
        static bool RunCommand()
        {
            if (waitUntil >= 0f)
            {
                if (Time.unscaledTime < waitUntil) return true;
                waitUntil = -1f;
            }
            string line = held;
            if (line == null && !commands.TryTake(out line))
                return !(inputClosed && commands.Count == 0);
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "quit": return false;
                    case "wait":
                        waitUntil = Time.unscaledTime + float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "touch": Input.pressRequested = true; Out.Line("[touch]"); break;
                    case "drag": Drag(rest); break;
                    case "key": Input.keyRequests.Add((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); Out.Line("[key] " + rest); break;
                    case "tap":
                    case "type":
                        string cls = rest.Split(' ')[0];
                        cls = cls.Contains('.') ? cls.Substring(0, cls.LastIndexOf('.')) : cls;
                        if (cls == "GUI" || Active(cls) != null) shownClasses.Add(cls);
                        else if (!shownClasses.Contains(cls))
                        {
                            if (held == null) { held = line; heldUntil = Time.unscaledTime + HoldSeconds; }
                            if (Time.unscaledTime < heldUntil) return true;
                        }
                        held = null;
                        if (cmd == "tap") Tap(rest); else TypeText(rest);
                        break;
                    case "screen": Screen_(); break;
                    case "tree": Tree(); break;
                    default: Out.Line("[error] unknown command: " + line); break;
                }
            }
            catch (Exception ex) { Out.Line("[error] " + cmd + ": " + ex.Message); }
            return true;
        }

        // With a name, the instance on the live object so named (or whose path ends in "/name") is preferred,
        // as a tap on one card of a list reaches that card's own handler.
        static MonoBehaviour Active(string cls, string name = null)
        {
            var t = Engine.FindType(cls);
            if (t == null || !typeof(MonoBehaviour).IsAssignableFrom(t)) return null;
            if (name != null)
            {
                var named = Shown(name)
                    .SelectMany(g => g.components).LastOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
                if (named != null) return (MonoBehaviour)named;
            }
            return Engine.FindObjectOfType(t) as MonoBehaviour;
        }

        // The live, shown objects called name (or whose path ends in "/name").
        static IEnumerable<GameObject> Shown(string name)
        {
            return Engine.objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy && (g.name == name || PathOf(g).EndsWith("/" + name)));
        }

        static void Tap(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string target = parts.Length > 0 ? parts[0] : "", name = parts.Length > 1 ? parts[1].Trim() : null;
            // An immediate-mode button (GUI.Button drawn in OnGUI), pressed by its text.
            if (target == "GUI.Button") { GUI.pressed = name; Out.Line("[tap] GUI.Button " + name); return; }
            int dot = target.LastIndexOf('.');
            if (dot < 0) { Out.Line("[error] tap: expected Class.Method"); return; }
            string cls = target.Substring(0, dot), method = target.Substring(dot + 1);
            var mb = Active(cls, name);
            if (mb == null) { Out.Line("[error] tap: no active " + cls); return; }
            var m = Messages.Find(mb.GetType(), method, name != null ? 1 : 0) ?? Messages.Find(mb.GetType(), method, 0);
            if (m == null) { Out.Line("[error] tap: no method " + cls + "." + method); return; }
            // For a handler of a bool (OnPress), a trailing true/false presses (holds down) or lets go.
            bool? press = null;
            var p0 = m.GetParameters();
            if (name != null && p0.Length > 0 && p0[0].ParameterType == typeof(bool) && (name == "true" || name == "false" || name.EndsWith(" true") || name.EndsWith(" false")))
            {
                press = name.EndsWith("true");
                int sp = name.LastIndexOf(' ');
                name = sp < 0 ? null : name.Substring(0, sp);
                mb = Active(cls, name);
                m = Messages.Find(mb.GetType(), method, 1);
            }
            // A real button called name, in the handler's own object, that the code has hidden (it or a parent inactive) or disabled does not answer a tap.
            var named = name == null ? new GameObject[0] : Engine.objects.ToArray().Where(g => !g.destroyed && (g.name == name || PathOf(g).EndsWith("/" + name))
                    && (PathOf(g) + "/").StartsWith(PathOf(mb.go) + "/")).ToArray();
            if (named.Length > 0 && !named.Any(g => g.activeInHierarchy)) { Out.Line("[tap] " + cls + "." + method + ": " + name + " is hidden"); return; }
            var shown = named.Where(g => g.activeInHierarchy).SelectMany(g => g.components).LastOrDefault(c => !c.destroyed && c.GetType().Name == "UIButton");
            if (shown != null && shown.GetType().GetProperty("isEnabled")?.GetValue(shown) is false) { Out.Line("[tap] " + cls + "." + method + ": " + name + " is disabled"); return; }
            GameObject button = null;
            // NGUI sets UIButton.current to the button that was actually clicked; here it is a
            // UIButton on a new, inactive object that only carries the tapped name, and that
            // object is destroyed once the handler returns.
            if (name != null) button = new GameObject(name);
            var uiButtonType = Engine.FindType("UIButton");
            FieldInfo curF = uiButtonType?.GetField("current", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            PropertyInfo curP = curF == null ? uiButtonType?.GetProperty("current", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) : null;
            object old = curF != null ? curF.GetValue(null) : curP?.GetValue(null);
            object btn = null;
            if (button != null && uiButtonType != null && typeof(Component).IsAssignableFrom(uiButtonType))
            {
                button._activeSelf = false; // a stand-in button: no lifecycle
                btn = Engine.AddComponent(button, uiButtonType, false);
            }
            try
            {
                if (curF != null) curF.SetValue(null, btn); else if (curP != null && curP.CanWrite) curP.SetValue(null, btn);
                Out.Line("[tap] " + cls + "." + method);
                var ps = m.GetParameters();
                object[] a = null;
                if (ps.Length > 0)
                {
                    a = new object[ps.Length];
                    if (ps[0].ParameterType == typeof(bool) && press.HasValue) a[0] = press.Value;
                    else if (ps[0].ParameterType == typeof(GameObject)) a[0] = button;
                    else if (ps[0].ParameterType == typeof(string)) a[0] = name;
                    else if (btn != null && ps[0].ParameterType.IsInstanceOfType(btn)) a[0] = btn;
                    else if (ps[0].ParameterType == typeof(int) && int.TryParse(name, out var n)) a[0] = n;   // an EventDelegate's int argument (PopupAlert.OnClick 1)
                    else if (name != null && typeof(Component).IsAssignableFrom(ps[0].ParameterType))          // an EventDelegate's component argument: that component on the object called name
                        a[0] = Shown(name)
                            .SelectMany(g => g.components).LastOrDefault(c => !c.destroyed && ps[0].ParameterType.IsInstanceOfType(c));
                    for (int i = 0; i < ps.Length; i++) if (a[i] == null && ps[i].ParameterType.IsValueType) a[i] = Activator.CreateInstance(ps[i].ParameterType);
                }
                var r = Engine.Call(mb, m, a);
                if (r is IEnumerator e) Coroutines.Start(mb, e, method);
            }
            finally
            {
                if (curF != null) curF.SetValue(null, old); else if (curP != null && curP.CanWrite) curP.SetValue(null, old);
                if (button != null) Engine.Destroy(button, 0f);
            }
        }

        // A finger's drag on the shown object called name (a list's UIDragScrollView): NGUI's press, drag by (dx, dy)
        // and release, sent to it with UICamera.currentTouch holding the delta.
        static void Drag(string rest)
        {
            var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var g = parts.Length == 3 ? Shown(parts[0]).LastOrDefault() : null;
            var camera = Engine.FindType("UICamera");
            if (g == null || camera == null) { Out.Line("[error] drag: expected a shown object, dx and dy"); return; }
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            var delta = new Vector2(float.Parse(parts[1], inv), float.Parse(parts[2], inv));
            var touch = Activator.CreateInstance(camera.GetNestedType("MouseOrTouch"));
            touch.GetType().GetField("delta").SetValue(touch, delta);
            touch.GetType().GetField("pressed").SetValue(touch, g);
            var current = camera.GetField("currentTouch");
            object old = current.GetValue(null);
            current.SetValue(null, touch);
            Out.Line("[drag] " + parts[0]);
            try
            {
                // Press, drag and release go out in one call with the whole delta at once; a real
                // touch through UICamera spreads OnDrag over the frames in which the finger moves.
                g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                g.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
                g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            }
            finally { current.SetValue(null, old); }
        }

        static void TypeText(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2);
            string target = parts[0], text = parts.Length > 1 ? parts[1] : "";
            int dot = target.LastIndexOf('.');
            if (dot < 0) { Out.Line("[error] type: expected Class.field"); return; }
            string cls = target.Substring(0, dot), field = target.Substring(dot + 1);
            var mb = Active(cls);
            if (mb == null) { Out.Line("[error] type: no active " + cls); return; }
            object input = null;
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = mb.GetType(); t != null && input == null; t = t.BaseType)
            {
                var f = t.GetField(field, all | BindingFlags.DeclaredOnly);
                if (f != null) { input = f.GetValue(mb); break; }
                var p = t.GetProperty(field, all | BindingFlags.DeclaredOnly);
                if (p != null) { input = p.GetValue(mb); break; }
            }
            if (input == null) { Out.Line("[error] type: no field " + cls + "." + field); return; }
            if (input is GameObject g) input = g.components.FirstOrDefault(c => c.GetType().Name == "UIInput") ?? (object)g;
            // The text goes in with one write to value or text; it is not entered key by key as
            // UIInput would take it from a keyboard.
            foreach (var name in new[] { "value", "text" })
            {
                var p = input.GetType().GetProperty(name, all);
                if (p != null && p.CanWrite && p.PropertyType == typeof(string)) { p.SetValue(input, text); Out.Line("[type] " + cls + "." + field); return; }
                var f = input.GetType().GetField(name, all);
                if (f != null && f.FieldType == typeof(string)) { f.SetValue(input, text); Out.Line("[type] " + cls + "." + field); return; }
            }
            // A slider (UISlider beside the field's component) takes a number from 0 to 1, as dragging it would.
            var slider = (input as Component)?.go?.components.FirstOrDefault(c => c.GetType().GetProperty("value", all)?.PropertyType == typeof(float));
            if (slider != null && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var amount))
            {
                slider.GetType().GetProperty("value", all).SetValue(slider, amount);
                Out.Line("[type] " + cls + "." + field);
                return;
            }
            Out.Line("[error] type: " + cls + "." + field + " has no value/text");
        }

        static void Screen_()
        {
            Out.Line("[screen] scenes: " + string.Join(", ", Scenes.loaded));
            var labelType = Engine.FindType("UILabel");
            if (labelType == null) return;
            var textP = labelType.GetProperty("text", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (var g in Engine.objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.components)
                {
                    if (c.destroyed || !labelType.IsInstanceOfType(c) || (c is Behaviour b && !b._enabled)) continue;
                    string text = textP == null ? "" : textP.GetValue(c) as string;
                    Out.Line("[label] " + PathOf(g) + ": " + (text ?? "").Replace("\n", "\\n"));
                }
            }
        }

        // Debug aid: every live object of the scene with its active state and components.
        static void Tree()
        {
            foreach (var g in Engine.objects.ToArray())
            {
                if (g.destroyed || g.tr.root.go.isTemplate) continue;
                Out.Line("[tree] " + PathOf(g) + (g.activeInHierarchy ? "" : " (inactive)") + ": "
                    + string.Join(" ", g.components.Where(c => !(c is Transform) && !c.destroyed).Select(c => c.GetType().Name)));
            }
        }

        internal static string PathOf(GameObject g)
        {
            var parts = new List<string>();
            for (var t = g.tr; t != null; t = t.parentT) parts.Add(t.go.name);
            parts.Reverse();
            return string.Join("/", parts);
        }

        // Public helpers for the other stand-ins.
        // Sends a message by name to every active MonoBehaviour (as Photon's callbacks do); extra args are passed positionally.
        public static void BroadcastAll(string method, params object[] args) { Engine.BroadcastAll(method, args); }
        // Whether the engine is between frames or not does not matter: this just reports the last-activated live instance.
        public static T FindActive<T>() where T : MonoBehaviour { return Engine.FindObjectOfType(typeof(T)) as T; }
    }
}
