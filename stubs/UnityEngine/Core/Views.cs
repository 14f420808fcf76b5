// The Unity stand-in's scene and prefab builder (own code): reads views/<Name>.txt and fills serialized references.
//
// views/ format: one plain text file per scene (views/<Scene>.txt) or prefab (views/<Resources path>.txt,
// e.g. views/Popup/PopupQuestInfo.txt). Blank lines and lines starting with # are ignored.
// PATH is an object path below the root, parts joined by "/"; "." is the root itself; in a scene, "/Name/..." is
// another root object of the scene, beside the main one.
//   root: ClassA ClassB            component classes of the root (default: the class named like the scene/prefab)
//   object PATH: ClassA ClassB     a child object at PATH (missing parents are made), holding these classes (maybe none)
//   active PATH: false             the object's active state (true/false)
//   tag PATH: UICamera             the object's tag;   layer PATH: 5   its layer
//   set PATH:Class.member = VALUE  a field or property value: string (rest of line), number, bool, enum name,
//                                  or "x, y, z" for a vector/colour
//   ref PATH:Class.member = TARGET a reference ("none": left empty, no placeholder): TARGET is PATH (its GameObject), PATH:Class (a component on it,
//                                  Transform included) or @Resources/Path (a prefab loaded by Resources.Load)
//   size PATH:Class.member = N     an array/List of N placeholders (children named member0..memberN-1)
//   list PATH:Class.member = T1, T2, ...   an array/List whose elements are TARGETs as above (or plain values;
//                                  for EventDelegate lists such as a UIButton's onClick, PATH:Class.Method)
//   set/ref/list PATH:Class.member[i].field = ...  a field of element i of an array/List of a [Serializable] class/struct
//   set/ref PATH:Class.member.field = ...     a field of a [Serializable] class/struct field
//                                  (size makes such elements; each element's null references get placeholders under "<member><i>")
// Anything the file does not say: each null serialized field (public or [SerializeField]) of a UnityEngine.Object type
// gets a placeholder child named after the field, holding the declared component (recursively, to a depth limit);
// arrays/Lists not given stay empty; textures, materials, clips, fonts get blank assets (a TARGET of such a type is a
// blank asset of that name; a clip "name@0.3:Function@..." has events at those times); a null serialized field of a [Serializable] class of the game's gets an instance, as Unity makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Views
    {
        const int MaxDepth = 3;

        internal static string ViewsDir { get { return Paths.RepoDir("views"); } }

        internal static string[] ReadView(string path)
        {
            var dir = ViewsDir;
            if (dir == null) return null;
            var f = Path.Combine(dir, path.Replace('\\', '/') + ".txt");
            return File.Exists(f) ? File.ReadAllLines(f) : null;
        }

        // Builds the object of a scene (template=false: live, activated) or a prefab (template=true: kept as template).
        internal static GameObject Build(string path, bool template)
        {
            string name = path.Contains("/") ? path.Substring(path.LastIndexOf('/') + 1) : path;
            var lines = ReadView(path) ?? new string[0];
            var root = new GameObject(name, template);
            root._activeSelf = template;   // a template root is active-as-template; a scene root activates at the end
            var rootClasses = new List<string> { name };
            var later = new List<string[]>();
            var outerRoots = sOtherRoots;
            var otherRoots = sOtherRoots = template ? null : new List<GameObject>();
            var actives = new List<KeyValuePair<GameObject, bool>>();
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                try
                {
                    if (line.StartsWith("root:")) { rootClasses = Words(line.Substring(5)); continue; }
                    int sp = line.IndexOf(' ');
                    if (sp < 0) { Warn(path, line); continue; }
                    string kw = line.Substring(0, sp), rest = line.Substring(sp + 1).Trim();
                    switch (kw)
                    {
                        case "object":
                        {
                            int c = rest.LastIndexOf(':');
                            var g = MakePath(root, c < 0 ? rest : rest.Substring(0, c).Trim());
                            if (c >= 0) foreach (var cls in Words(rest.Substring(c + 1))) AddByName(g, cls, path);
                            break;
                        }
                        case "active":
                        {
                            int c = rest.LastIndexOf(':');
                            actives.Add(new KeyValuePair<GameObject, bool>(MakePath(root, rest.Substring(0, c).Trim()), rest.Substring(c + 1).Trim().ToLowerInvariant() == "true"));
                            break;
                        }
                        case "tag": case "layer":
                        {
                            int c = rest.LastIndexOf(':');
                            var g = MakePath(root, rest.Substring(0, c).Trim());
                            var v = rest.Substring(c + 1).Trim();
                            if (kw == "tag") g.tag = v; else g.layer = int.Parse(v);
                            break;
                        }
                        case "set": case "ref": case "size": case "list":
                            later.Add(new[] { kw, rest });
                            break;
                        default: Warn(path, line); break;
                    }
                }
                catch (Exception ex) { Warn(path, line + " (" + ex.Message + ")"); }
            }
            foreach (var cls in rootClasses)
            {
                if (AddByName(root, cls, null) == null && !template) Debug.LogWarning("scene " + path + ": no component class " + cls);
            }
            foreach (var item in later)
            {
                try { Apply(root, item[0], item[1]); }
                catch (Exception ex) { Warn(path, item[0] + " " + item[1] + " (" + ex.Message + ")"); }
            }
            FillTree(root, 0);
            sOtherRoots = outerRoots;
            if (otherRoots != null) foreach (var other in otherRoots) { FillTree(other, 0); Engine.SetActive(other, true); }
            bool rootActive = true;
            foreach (var a in actives) { if (a.Key == root) rootActive = a.Value; else a.Key._activeSelf = a.Value; }
            if (template) root._activeSelf = rootActive;
            else if (rootActive) Engine.SetActive(root, true);
            return root;
        }

        static void Warn(string path, string line) { Debug.LogWarning("views/" + path + ".txt: cannot use line: " + line); }
        static List<string> Words(string s) { return s.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }

        static Component AddByName(GameObject g, string cls, string viewPath)
        {
            var t = Engine.FindType(cls);
            if (t == null || !typeof(Component).IsAssignableFrom(t))
            {
                if (viewPath != null) Warn(viewPath, "no component class " + cls);
                return null;
            }
            return g.GetComponent(t) ?? Engine.AddComponent(g, t, false);
        }

        // The references that views/ leaves empty ("= none"): component hash and member.
        static readonly HashSet<string> sNone = new HashSet<string>();

        // Root objects of the scene beside its main root ("/Name" paths), while a scene is built.
        static List<GameObject> sOtherRoots;

        static GameObject MakePath(GameObject root, string path)
        {
            if (path == "." || path == "") return root;
            var t = root.tr;
            if (path.StartsWith("/") && sOtherRoots != null)
            {
                var first = path.Substring(1).Split('/')[0];
                var other = sOtherRoots.FirstOrDefault(o => o.name == first);
                if (other == null) { other = new GameObject(first, false); other._activeSelf = false; sOtherRoots.Add(other); }
                path = path.Substring(1 + first.Length).TrimStart('/');
                if (path == "") return other;
                t = other.tr;
            }
            foreach (var part in path.Split('/'))
            {
                var ch = t.Find(part);
                if (ch == null)
                {
                    var g = new GameObject(part);
                    g.tr.parentT = t; t.children.Add(g.tr);
                    ch = g.tr;
                }
                t = ch;
            }
            return t.go;
        }

        // "PATH:Class.member" -> component and member
        static void Apply(GameObject root, string kw, string rest)
        {
            int eq = rest.IndexOf('=');
            string lhs = rest.Substring(0, eq).Trim(), rhs = rest.Substring(eq + 1).Trim();
            if (lhs.Contains("[") || lhs.Substring(lhs.LastIndexOf(':') + 1).Split('.').Length == 3) { ApplyElement(root, kw, lhs, rhs); return; }
            int dot = lhs.LastIndexOf('.');
            string member = lhs.Substring(dot + 1), pc = lhs.Substring(0, dot);
            int colon = pc.LastIndexOf(':');
            var g = MakePath(root, pc.Substring(0, colon).Trim());
            string cls = pc.Substring(colon + 1).Trim();
            var comp = (object)g.GetComponent(cls) ?? AddByName(g, cls, null);
            if (comp == null) throw new Exception("no component " + cls);
            var t = comp.GetType();
            var f = FindField(t, member);
            var p = f == null ? FindProp(t, member) : null;
            if (f == null && p == null) throw new Exception("no member " + member);
            Type mt = f != null ? f.FieldType : p.PropertyType;
            object value;
            switch (kw)
            {
                case "set": value = ParseValue(rhs, mt); break;
                case "ref":
                    // "none": a reference the scene leaves empty (None in the inspector), so no placeholder fills it
                    if (rhs == "none") { value = null; sNone.Add(comp.GetHashCode() + ":" + member); }
                    else value = Target(root, rhs, mt);
                    break;
                case "size":
                {
                    int n = int.Parse(rhs);
                    var et = ElemType(mt);
                    var items = new List<object>();
                    for (int i = 0; i < n; i++) items.Add(IsPlainSerializable(et) ? Activator.CreateInstance(et, true) : Placeholder(g, member + i, et, 1));
                    value = MakeList(mt, items);
                    break;
                }
                default:
                {
                    var et = ElemType(mt);
                    bool refs = typeof(Object).IsAssignableFrom(et);
                    value = MakeList(mt, rhs.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => et == typeof(EventDelegate) ? Handler(root, s) : refs ? Target(root, s, et) : ParseValue(s, et)).ToList());
                    break;
                }
            }
            if (f != null) f.SetValue(comp, value); else p.SetValue(comp, value);
        }

        // "PATH:Class.member[i].field = VALUE" / "PATH:Class.member.field = VALUE": a field of element i of an array/List
        // of a [Serializable] class or struct, or of such a class/struct field.
        static void ApplyElement(GameObject root, string kw, string lhs, string rhs)
        {
            int colon = lhs.LastIndexOf(':');
            var g = MakePath(root, lhs.Substring(0, colon).Trim());
            string[] parts = lhs.Substring(colon + 1).Trim().Split('.');
            var comp = (object)g.GetComponent(parts[0]) ?? AddByName(g, parts[0], null);
            if (comp == null || parts.Length != 3) throw new Exception("no component " + parts[0]);
            string member = parts[1];
            int index = -1;
            if (member.Contains("["))
            {
                index = int.Parse(member.Substring(member.IndexOf('[') + 1).TrimEnd(']'));
                member = member.Substring(0, member.IndexOf('['));
            }
            var f = FindField(comp.GetType(), member) ?? throw new Exception("no member " + member);
            var list = index >= 0 ? f.GetValue(comp) as IList : null;
            if (index >= 0 && (list == null || index >= list.Count)) throw new Exception("no element " + index);
            var et = index >= 0 ? ElemType(f.FieldType) : f.FieldType;
            object e = (index >= 0 ? list[index] : f.GetValue(comp)) ?? Activator.CreateInstance(et, true);
            var ef = FindField(et, parts[2]) ?? throw new Exception("no member " + parts[2]);
            object ev;
            if (kw == "list")
            {
                var eet = ElemType(ef.FieldType);
                bool refs = typeof(Object).IsAssignableFrom(eet);
                ev = MakeList(ef.FieldType, rhs.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => refs ? Target(root, s, eet) : ParseValue(s, eet)).ToList());
            }
            else ev = kw == "ref" ? Target(root, rhs, ef.FieldType) : ParseValue(rhs, ef.FieldType);
            ef.SetValue(e, ev);
            if (index >= 0) list[index] = e; else f.SetValue(comp, e);
        }

        // A [Serializable] plain class or struct holding references (Unity serializes its elements in an array/List).
        static bool IsPlainSerializable(Type t, bool withReferences = false)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsAbstract || !t.IsSerializable) return false;
            return !withReferences || t.GetFields(Inst).Any(x => !x.IsStatic && typeof(Object).IsAssignableFrom(x.FieldType));
        }

        // Each element of such an array/List gets a placeholder object "<member><i>" holding placeholders for its null references.
        static void FillElements(GameObject owner, string member, IList list, Type et, int depth)
        {
            for (int i = 0; i < list.Count; i++)
            {
                object e = list[i] ?? Activator.CreateInstance(et, true);
                GameObject holder = null;
                foreach (var ef in et.GetFields(Inst))
                {
                    if (ef.IsStatic || ef.IsNotSerialized || !typeof(Object).IsAssignableFrom(ef.FieldType)) continue;
                    if (ef.GetValue(e) is Object o && !o.destroyed) continue;
                    if (holder == null) holder = MakePath(owner, member + i);
                    var v = Placeholder(holder, ef.Name, ef.FieldType, depth + 1);
                    if (v != null) ef.SetValue(e, v);
                }
                list[i] = e;
            }
        }

        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static FieldInfo FindField(Type t, string n)
        {
            for (var bt = t; bt != null; bt = bt.BaseType) { var f = bt.GetField(n, Inst | BindingFlags.DeclaredOnly); if (f != null) return f; }
            return null;
        }
        static PropertyInfo FindProp(Type t, string n)
        {
            for (var bt = t; bt != null; bt = bt.BaseType) { var p = bt.GetProperty(n, Inst | BindingFlags.DeclaredOnly); if (p != null && p.CanWrite) return p; }
            return null;
        }

        internal static object ParseValue(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool)) return s.Trim().ToLowerInvariant() == "true" || s.Trim() == "1";
            var nt = Nullable.GetUnderlyingType(t);
            if (nt != null) return ParseValue(s, nt);
            if (t.IsValueType && !t.IsPrimitive && t != typeof(decimal))
            {
                // vectors and colours: "1, 2, 3" fills the float fields in declaration order
                object v = Activator.CreateInstance(t);
                var nums = s.Trim('(', ')', ' ').Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.FieldType == typeof(float)).ToArray();
                for (int i = 0; i < nums.Length && i < fs.Length; i++) fs[i].SetValue(v, float.Parse(nums[i], System.Globalization.CultureInfo.InvariantCulture));
                return v;
            }
            return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        static Type ElemType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType) return t.GetGenericArguments()[0];
            return typeof(Object);
        }
        static object MakeList(Type t, List<object> items)
        {
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var l = (IList)Activator.CreateInstance(t);
            foreach (var i in items) l.Add(i);
            return l;
        }

        // "PATH:Class.Method": a handler wired in the scene (an NGUI EventDelegate, e.g. a button's onClick)
        static object Handler(GameObject root, string s)
        {
            int dot = s.LastIndexOf('.');
            return new EventDelegate((MonoBehaviour)Target(root, s.Substring(0, dot), typeof(MonoBehaviour)), s.Substring(dot + 1));
        }

        static object Target(GameObject root, string s, Type want)
        {
            if (s.StartsWith("@"))
            {
                var prefab = Resources.LoadPrefab(s.Substring(1));
                return want == typeof(GameObject) || want.IsAssignableFrom(typeof(GameObject)) ? prefab : (object)prefab.GetComponent(want);
            }
            // an asset (clip, texture, material ...): a blank one of that name (the art is missing)
            if (want != typeof(Object) && want != typeof(GameObject) && typeof(Object).IsAssignableFrom(want) && !typeof(Component).IsAssignableFrom(want))
            {
                var a = Resources.BlankAsset(want);
                if (a is AnimationClip clip && s.Contains("@"))
                {
                    // "name@0.3:Function@...": a clip with events (the function is sent to the animated object at that time)
                    var parts = s.Split('@');
                    s = parts[0];
                    foreach (var ev in parts.Skip(1))
                    {
                        int c = ev.IndexOf(':');
                        clip.AddEvent(new AnimationEvent { time = float.Parse(ev.Substring(0, c), System.Globalization.CultureInfo.InvariantCulture), functionName = ev.Substring(c + 1) });
                    }
                }
                if (a != null) { a.name = s; return a; }
            }
            int colon = s.LastIndexOf(':');
            var g = MakePath(root, colon < 0 ? s : s.Substring(0, colon).Trim());
            if (colon >= 0)
            {
                var cls = s.Substring(colon + 1).Trim();
                return cls == "Transform" ? g.tr : (g.GetComponent(cls) ?? AddByName(g, cls, null));
            }
            if (want == typeof(Transform)) return g.tr;
            if (typeof(Component).IsAssignableFrom(want)) return g.GetComponent(want) ?? (want.IsAbstract ? null : Engine.AddComponent(g, want, false));
            return g;
        }

        // ---- placeholders for serialized references ----
        // Fills the components of the objects the view declared (placeholders made on the way are filled by Placeholder).
        static void FillTree(GameObject root, int depth)
        {
            var declared = new List<Component>();
            Collect(root, declared);
            foreach (var c in declared) Fill(c, depth);
        }
        static void Collect(GameObject g, List<Component> l)
        {
            foreach (var c in g.components) if (!(c is Transform)) l.Add(c);
            foreach (var ch in g.tr.children) Collect(ch.go, l);
        }

        internal static void Fill(Component c, int depth)
        {
            foreach (var f in Cloner.Fields(c.GetType()))
            {
                if (f.Name.EndsWith("k__BackingField") && !Cloner.IsSerialized(f)) continue;
                var ft = f.FieldType;
                object cur;
                try { cur = f.GetValue(c); } catch { continue; }
                if (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (cur == null && (typeof(Object).IsAssignableFrom(ElemType(ft)) || Cloner.IsSerialized(f) && IsMadeClass(ElemType(ft)))) f.SetValue(c, MakeList(ft, new List<object>()));
                    else if (cur is IList el && IsPlainSerializable(ElemType(ft), true)) FillElements(c.go, f.Name, el, ElemType(ft), depth);
                    continue;
                }
                // Unity serializes an event field as an empty event, never null.
                if (cur == null && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract && Cloner.IsSerialized(f)) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                // So is an AnimationCurve field: an empty curve.
                if (cur == null && ft == typeof(AnimationCurve) && Cloner.IsSerialized(f)) { f.SetValue(c, new AnimationCurve()); continue; }
                // Unity never leaves a serialized field of a [Serializable] plain class null either: it makes one.
                if (cur == null && Cloner.IsSerialized(f) && IsMadeClass(ft))
                {
                    object inst = Activator.CreateInstance(ft, true);
                    FillPlain(inst, 1);
                    f.SetValue(c, inst);
                    continue;
                }
                if (!typeof(Object).IsAssignableFrom(ft)) continue;
                if (cur is Object o && !o.destroyed) continue;
                if (cur == null && sNone.Contains(c.GetHashCode() + ":" + f.Name)) continue;
                if (depth >= MaxDepth && typeof(Component).IsAssignableFrom(ft)) continue;
                var v = Placeholder(c.go, f.Name, ft, depth + 1);
                if (v != null) f.SetValue(c, v);
            }
        }

        // A [Serializable] plain class of the game's own (not a struct, not a .NET collection) that Unity's serializer makes.
        static bool IsMadeClass(Type t)
        {
            return !t.IsValueType && t.Assembly == typeof(Views).Assembly && IsPlainSerializable(t) && !typeof(Delegate).IsAssignableFrom(t)
                && !t.IsGenericType && t.GetConstructor(Inst, null, Type.EmptyTypes, null) != null;
        }

        // The nested [Serializable] plain classes of one that Fill made, and their arrays/Lists (empty), to a depth limit.
        static void FillPlain(object inst, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (var f in inst.GetType().GetFields(Inst))
            {
                if (!Cloner.IsSerialized(f) || f.GetValue(inst) != null) continue;
                var ft = f.FieldType;
                if (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    var et = ElemType(ft);
                    if (typeof(Object).IsAssignableFrom(et) || IsMadeClass(et) || et.IsPrimitive || et == typeof(string)) f.SetValue(inst, MakeList(ft, new List<object>()));
                }
                else if (IsMadeClass(ft))
                {
                    object n = Activator.CreateInstance(ft, true);
                    FillPlain(n, depth + 1);
                    f.SetValue(inst, n);
                }
            }
        }

        static object Placeholder(GameObject parent, string name, Type t, int depth)
        {
            if (t == typeof(GameObject) || t == typeof(Transform) || typeof(Component).IsAssignableFrom(t))
            {
                if (t != typeof(GameObject) && t != typeof(Transform) && t.IsAbstract) return null;
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                // A child that views/ already made under this name is the referenced object.
                var made = parent.tr.children.FirstOrDefault(ch => ch.go.name == name);
                if (made != null && t != typeof(GameObject) && t != typeof(Transform) && made.go.GetComponent(t) != null) return made.go.GetComponent(t);
                var g = made != null ? made.go : new GameObject(name);
                if (made == null) { g.tr.parentT = parent.tr; parent.tr.children.Add(g.tr); }
                if (t == typeof(GameObject)) return g;
                if (t == typeof(Transform)) return g.tr;
                var comp = Engine.AddComponent(g, t, false);
                if (comp != null && depth < MaxDepth) foreach (var x in g.components.ToArray()) if (!(x is Transform)) Fill(x, depth);
                return comp;
            }
            if (t == typeof(Object)) return null;
            var a = Resources.BlankAsset(t);
            if (a != null) a.name = name;
            return a;
        }
    }
}
