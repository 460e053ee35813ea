// The host's stage loader: reads a stage file (see DESIGN.md, "Stage files"), builds the objects as Unity loads
// a scene (fields set before Awake), runs frames and prints the trace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;

/// <summary>
/// Err builds these messages with a "FILE:LINE: " prefix. Load, Get and the "no stage file" check
/// throw them without one. The host catches this type and exits with 1.
/// </summary>
public sealed class StageException : Exception
{
    public StageException(string message) : base(message) { }
}

/// <summary>
/// Holds a loaded stage. It keeps the named objects, the frame-keyed at/call/spawn lines, the key
/// holds and the trace lines that Build fills, and that Step then consumes one frame at a time.
/// </summary>
public sealed class Stage
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// DeclaredOnly limits each lookup to one class. FindMember and FindMethod therefore walk
    /// BaseType themselves, which also reaches private members declared on base classes.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    sealed class Line
    {
        /// <summary>
        /// T holds the line's tokens, with any quotes still in place. No counts raw lines, blank
        /// and comment-only ones included, so error positions match the file.
        /// </summary>
        public string File; public int No; public string[] T;
        public string Where => File + ":" + No;
    }
    /// <summary>
    /// One dot-separated part of a path. For "cells[2][0]", Name is "cells" and Idx is [2, 0],
    /// applied left to right.
    /// </summary>
    sealed class PStep { public string Name; public List<int> Idx = new List<int>(); }
    sealed class Assign { public string Path; public PStep[] Steps; public string Value; }
    /// <summary>
    /// Only some fields are filled, depending on Kind. "at" uses Type and Sets, "call" uses Type,
    /// Method and Args, and "spawn" uses TypeName, X, Y and Sets. Type may stay null for spawn.
    /// </summary>
    sealed class Timed { public Line L; public int Frame; public string Kind; public string Name; public Type Type; public string TypeName; public float X, Y; public List<Assign> Sets; public string Method; public string[] Args; }
    /// <summary>
    /// Both From and To are included, so a hold from 3 to 5 presses the button on frames 3, 4 and
    /// 5.
    /// </summary>
    sealed class Hold { public string Button; public int From, To; }
    sealed class Statics { public Type T; }   // the target of `static TYPE`: that type's static fields
    /// <summary>
    /// A "count" line sets only Counts. A "watch" line sets Name, Type, Paths and PathText, with
    /// PathText[i] as the source text of Paths[i]. WriteTrace tells the two apart by Counts being
    /// null.
    /// </summary>
    sealed class TraceItem { public Line L; public string Name; public Type Type; public string TypeName; public List<PStep[]> Paths; public List<string> PathText; public string[] Counts; }

    /// <summary>
    /// These are the button names a hold line may use. Key maps each one to a key code.
    /// </summary>
    static readonly string[] Buttons = { "left", "right", "up", "down", "jump", "attack", "special", "guard" };

    /// <summary>
    /// This count is used when the host gets no --frames. The default is 60 unless a "frames" line
    /// sets it.
    /// </summary>
    public int Frames { get; private set; } = 60;
    /// <summary>
    /// The trace is written only on frames that divide evenly by this number.
    /// </summary>
    public int Every { get; private set; } = 1;
    /// <summary>The last frame run (0 before the first).</summary>
    public int Frame { get; private set; }

    /// <summary>
    /// This keeps the first object declared under each name, and spawns overwrite it. Later
    /// duplicates still exist in the engine and can still receive +TYPE lines.
    /// </summary>
    readonly Dictionary<string, GameObject> names = new Dictionary<string, GameObject>();
    /// <summary>
    /// These are names that spawn lines will create, so checks at load time accept them before the
    /// objects exist.
    /// </summary>
    readonly HashSet<string> spawnNames = new HashSet<string>();
    /// <summary>
    /// Holds one placeholder asset per type and name, shared by asset lines and by field values.
    /// </summary>
    readonly Dictionary<(Type, string), UnityEngine.Object> assets = new Dictionary<(Type, string), UnityEngine.Object>();
    /// <summary>
    /// Timed lines keyed by frame number, kept in file order within a frame.
    /// </summary>
    readonly Dictionary<int, List<Timed>> timed = new Dictionary<int, List<Timed>>();
    readonly List<Hold> holds = new List<Hold>();
    readonly List<TraceItem> traces = new List<TraceItem>();

    /// <summary>
    /// Instances come only from Parse, which runs Build on the new stage.
    /// </summary>
    Stage() { }

    // ---------------------------------------------------------------- loading

    public static Stage Load(string path)
    {
        // Include lines in the file resolve relative to the stage file's own directory.
        if (!File.Exists(path)) throw new StageException("no stage file '" + path + "'");
        return Parse(File.ReadAllText(path), Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileName(path));
    }

    public static Stage Parse(string text, string baseDir) => Parse(text, baseDir, "stage");

    public static Stage Parse(string text, string baseDir, string fileName)
    {
        var lines = new List<Line>();
        // A null baseDir resolves includes against the current directory.
        ReadLines(text, baseDir ?? ".", fileName, lines, 0);
        var s = new Stage();
        s.Build(lines);
        return s;
    }

    static void ReadLines(string text, string baseDir, string file, List<Line> outLines, int depth)
    {
        // Depth counts nested includes. A file that includes itself fails here instead of
        // recursing without end.
        if (depth > 32) throw new StageException(file + ": includes nested too deep");
        // Only "\r\n" is normalised. A lone trailing '\r' is whitespace to the tokenizer, so it is
        // dropped.
        var raw = text.Replace("\r\n", "\n").Split('\n');
        for (int i = 0; i < raw.Length; i++)
        {
            var l = new Line { File = file, No = i + 1 };
            l.T = Tokenize(raw[i], l);
            if (l.T.Length == 0) continue;
            // The include's lines are spliced in at this point, with their own file name and line
            // numbers for error messages.
            if (l.T[0] == "include")
            {
                if (l.T.Length != 2) throw Err(l, "include needs one file name");
                string p = Path.Combine(baseDir, Unquote(l.T[1]));
                if (!File.Exists(p)) throw Err(l, "no stage file '" + Unquote(l.T[1]) + "'");
                ReadLines(File.ReadAllText(p), Path.GetDirectoryName(Path.GetFullPath(p)), Path.GetFileName(p), outLines, depth + 1);
                continue;
            }
            outLines.Add(l);
        }
    }

    /// <summary>
    /// Splits on whitespace, and a '#' outside quotes ends the line. Quoted text keeps its quotes
    /// and backslashes so Unquote can decide later. A quote may begin inside a token, so tag="a b"
    /// stays one token. Example: object "My Box" 1 2 # c gives [object, "My Box", 1, 2].
    /// </summary>
    static string[] Tokenize(string s, Line l)
    {
        var toks = new List<string>();
        var sb = new StringBuilder();
        bool q = false, any = false;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (q)
            {
                sb.Append(c);
                // A backslash copies the next character too, so \" inside quotes does not close
                // the quote.
                if (c == '\\' && i + 1 < s.Length) { sb.Append(s[++i]); continue; }
                if (c == '"') q = false;
                continue;
            }
            if (c == '#') break;
            if (char.IsWhiteSpace(c))
            {
                if (any) { toks.Add(sb.ToString()); sb.Clear(); any = false; }
                continue;
            }
            if (c == '"') q = true;
            sb.Append(c); any = true;
        }
        if (q) throw Err(l, "unclosed quote");
        if (any) toks.Add(sb.ToString());
        return toks.ToArray();
    }

    static string Unquote(string s)
    {
        // Quotes are stripped only when they are at both ends. Otherwise the token is returned as
        // it stands.
        if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') return s;
        var sb = new StringBuilder();
        for (int i = 1; i < s.Length - 1; i++)
        {
            char c = s[i];
            // The sequence \n becomes a newline, and any other escaped character is kept
            // literally. For example, \" becomes ".
            if (c == '\\' && i + 1 < s.Length - 1) { c = s[++i]; if (c == 'n') c = '\n'; }
            sb.Append(c);
        }
        return sb.ToString();
    }

    static StageException Err(Line l, string msg) => new StageException(l.Where + ": " + msg);

    static int Int(Line l, string s, string what)
    {
        // These use the invariant culture, so "1.5" is read the same everywhere. Int accepts a
        // leading sign, and Float also accepts exponents.
        if (!int.TryParse(s, NumberStyles.Integer, Inv, out int v)) throw Err(l, what + " '" + s + "' is not a whole number");
        return v;
    }

    static float Float(Line l, string s, string what)
    {
        if (!float.TryParse(s, NumberStyles.Float, Inv, out float v)) throw Err(l, what + " '" + s + "' is not a number");
        return v;
    }

    void Build(List<Line> lines)
    {
        // Static fields and the engine are reset first, so each Build starts from the first
        // snapshot rather than from what an earlier stage left behind.
        ResetStatics();
        Engine.Reset();
        Engine.BeginLoad();
        // This is the most recent object line, the one that +TYPE lines attach to.
        GameObject last = null;
        var prefabs = new List<GameObject>();
        // Component field assignments are held here until pass 2, so an @reference can name an
        // object declared further down.
        var pending = new List<(Line, object, List<Assign>)>();
        // pass 1: objects and components
        foreach (var l in lines)
        {
            var t = l.T;
            switch (t[0])
            {
                case "frames":
                    if (t.Length != 2) throw Err(l, "frames needs one number");
                    // If more than one frames line appears, the last one wins.
                    Frames = Int(l, t[1], "frames"); if (Frames < 0) throw Err(l, "frames must not be negative");
                    break;
                case "every":
                    if (t.Length != 2) throw Err(l, "every needs one number");
                    Every = Int(l, t[1], "every"); if (Every < 1) throw Err(l, "every must be at least 1");
                    break;
                case "object":
                {
                    if (t.Length < 2) throw Err(l, "object needs a name");
                    string name = Unquote(t[1]);
                    int k = 2;
                    var go = new GameObject(name);
                    // A position is taken only when at least four tokens are present and the third
                    // parses as a number. "object box 3 4 prefab" is placed at (3, 4, 0), while in
                    // "object box prefab" the third token is an option.
                    if (t.Length >= 4 && float.TryParse(t[2], NumberStyles.Float, Inv, out float x))
                    {
                        go.transform.position = new Vector3(x, Float(l, t[3], "Y"), 0f);
                        k = 4;
                    }
                    for (; k < t.Length; k++)
                    {
                        if (t[k] == "prefab") prefabs.Add(go);
                        else if (t[k].StartsWith("layer=")) go.layer = Int(l, t[k].Substring(6), "layer");
                        else if (t[k].StartsWith("tag=")) go.tag = Unquote(t[k].Substring(4));
                        else throw Err(l, "unknown object option '" + t[k] + "'");
                    }
                    // On a duplicate name, the first object stays the one found by name. This new
                    // one still becomes the target of the following +TYPE lines.
                    if (!names.ContainsKey(name)) names[name] = go;
                    last = go;
                    break;
                }
                case "asset":
                {
                    if (t.Length != 3) throw Err(l, "asset needs NAME TYPE");
                    var at = FindType(t[2]);
                    // An asset type must derive from UnityEngine.Object without being a GameObject
                    // or a component.
                    if (at == null || !typeof(UnityEngine.Object).IsAssignableFrom(at) || at == typeof(GameObject) || typeof(Component).IsAssignableFrom(at))
                        throw Err(l, "'" + t[2] + "' is not an asset type");
                    Engine.AddAsset(Placeholder(l, at, Unquote(t[1])));
                    break;
                }
                case "hold":
                {
                    if (t.Length < 3 || t.Length > 4) throw Err(l, "hold needs BUTTON FROM [TO]");
                    if (Array.IndexOf(Buttons, t[1]) < 0) throw Err(l, "unknown button '" + t[1] + "'");
                    // TO defaults to FROM, so "hold jump 4" presses the button on frame 4 only.
                    int from = Int(l, t[2], "frame"), to = t.Length > 3 ? Int(l, t[3], "frame") : from;
                    holds.Add(new Hold { Button = t[1], From = from, To = to });
                    break;
                }
                case "at":
                case "call":
                case "spawn":
                {
                    // The minimum token counts include the keyword. For example, "at FRAME NAME
                    // TYPE PATH=VALUE" is five tokens, and spawn needs its X and Y as well.
                    int need = t[0] == "at" ? 5 : t[0] == "call" ? 5 : 6;
                    if (t.Length < need)
                        throw Err(l, t[0] == "at" ? "at needs FRAME NAME TYPE PATH=VALUE ..." : t[0] == "call" ? "call needs FRAME NAME TYPE METHOD [ARG ...]" : "spawn needs FRAME NAME TYPE X Y [PATH=VALUE ...]");
                    var tm = new Timed { L = l, Kind = t[0], Frame = Int(l, t[1], "frame"), Name = Unquote(t[2]), TypeName = t[3] };
                    if (tm.Frame < 1) throw Err(l, "frame numbers start at 1");
                    // For "at", the name "static" targets a type's static fields. For "call", the
                    // type must be a component, a GameObject or an interface. A spawn type that is
                    // not found stays null, because Apply creates the spawn from TypeName.
                    if (t[0] == "at") { tm.Type = TargetType(l, tm.Name, t[3]); tm.Sets = Assigns(l, t, 4); }
                    else if (t[0] == "call") { tm.Type = ComponentType(l, t[3]); tm.Method = t[4]; tm.Args = t.Skip(5).ToArray(); }
                    else
                    {
                        tm.Type = FindType(t[3]);
                        tm.X = Float(l, t[4], "X"); tm.Y = Float(l, t[5], "Y");
                        tm.Sets = Assigns(l, t, 6);
                        // The name is recorded now, so later lines may refer to the spawned object
                        // before it exists.
                        spawnNames.Add(tm.Name);
                    }
                    if (!timed.TryGetValue(tm.Frame, out var list)) timed[tm.Frame] = list = new List<Timed>();
                    list.Add(tm);
                    break;
                }
                case "watch":
                {
                    if (t.Length < 4) throw Err(l, "watch needs NAME TYPE PATH ...");
                    // The type resolves here, while the object name is checked only after pass 2,
                    // once every object exists.
                    var ti = new TraceItem { L = l, Name = Unquote(t[1]), TypeName = t[2], Type = TargetType(l, Unquote(t[1]), t[2]), Paths = new List<PStep[]>(), PathText = new List<string>() };
                    for (int k = 3; k < t.Length; k++) { ti.Paths.Add(ParsePath(l, t[k])); ti.PathText.Add(t[k]); }
                    traces.Add(ti);
                    break;
                }
                case "count":
                    if (t.Length < 2) throw Err(l, "count needs TYPE ...");
                    // The type names are not checked. Count gives 0 for a type that is not
                    // registered.
                    traces.Add(new TraceItem { L = l, Counts = t.Skip(1).ToArray() });
                    break;
                default:
                    if (t[0].StartsWith("+") && t[0].Length > 1)
                    {
                        if (last == null) throw Err(l, t[0] + " before any object");
                        string tn = t[0].Substring(1);
                        Type ct = FindType(tn);
                        if (ct == null) throw Err(l, "unknown type '" + tn + "'");
                        object comp;
                        // Transform and GameObject map to what the object already has, so their
                        // lines only set fields.
                        if (ct == typeof(Transform)) comp = last.transform;
                        else if (ct == typeof(GameObject)) comp = last;
                        else if (typeof(Component).IsAssignableFrom(ct) && !ct.IsAbstract)
                        {
                            // GetComponent may return a subclass, so the existing component is
                            // reused only on an exact type match. Two +Foo lines on one object
                            // fill the same Foo, while a subclass component gets a separate Foo
                            // added.
                            Component held = last.GetComponent(ct);   // a second line sets more of its fields
                            comp = held != null && held.GetType() == ct ? held : last.AddComponent(ct);
                        }
                        else throw Err(l, "'" + tn + "' is not a component type");
                        if (comp == null) throw Err(l, "could not add " + tn);
                        // Paths are parsed now, so a syntax error stops the load early. The values
                        // are applied in pass 2.
                        pending.Add((l, comp, Assigns(l, t, 1)));
                        break;
                    }
                    throw Err(l, "unknown instruction '" + t[0] + "'");
            }
        }
        // pass 2: fields (references may name objects declared later)
        foreach (var (l, comp, sets) in pending)
            foreach (var a in sets) SetPath(l, comp, a, false);
        // Prefabs are marked only after their fields are set, and EndLoad follows.
        foreach (var go in prefabs) Engine.MarkPrefab(go);
        Engine.EndLoad();
        // check the timed and traced lines now, so a typo stops the load
        foreach (var list in timed.Values)
            foreach (var tm in list) Check(tm);
        foreach (var ti in traces)
        {
            if (ti.Counts != null) continue;
            // A watch on "static" has no object to look up.
            bool st = ti.Name == "static";
            if (!st) CheckName(ti.L, ti.Name);
            foreach (var p in ti.Paths) StaticType(ti.L, ti.Type, p, st);
        }
    }

    List<Assign> Assigns(Line l, string[] t, int from)
    {
        var r = new List<Assign>();
        for (int k = from; k < t.Length; k++)
        {
            // The split is at the first '=', so a value may itself contain '='. A token that
            // starts with '=' has an empty path and is rejected.
            int e = t[k].IndexOf('=');
            if (e <= 0) throw Err(l, "expected PATH=VALUE, got '" + t[k] + "'");
            string p = t[k].Substring(0, e);
            r.Add(new Assign { Path = p, Steps = ParsePath(l, p), Value = t[k].Substring(e + 1) });
        }
        return r;
    }

    /// <summary>
    /// For example, "stats.cells[2][0]" gives steps [stats] and [cells, 2, 0]. Empty parts such as
    /// "a..b", signed or spaced indices such as "a[-1]", and text after ']' such as "a[1]x" are all
    /// rejected.
    /// </summary>
    static PStep[] ParsePath(Line l, string p)
    {
        var steps = new List<PStep>();
        foreach (var part in p.Split('.'))
        {
            int b = part.IndexOf('[');
            var st = new PStep { Name = b < 0 ? part : part.Substring(0, b) };
            if (st.Name.Length == 0) throw Err(l, "bad path '" + p + "'");
            while (b >= 0)
            {
                int e = part.IndexOf(']', b);
                if (e < 0 || !int.TryParse(part.Substring(b + 1, e - b - 1), NumberStyles.None, Inv, out int i)) throw Err(l, "bad path '" + p + "'");
                st.Idx.Add(i);
                if (e == part.Length - 1) break;
                if (part[e + 1] != '[') throw Err(l, "bad path '" + p + "'");
                b = e + 1;
            }
            steps.Add(st);
        }
        return steps.ToArray();
    }

    void Check(Timed tm)
    {
        var l = tm.L;
        if (tm.Kind == "spawn")
        {
            // An unknown spawn type is accepted when the line has no fields to set, because Apply
            // looks the type up through FPStage at run time.
            if (tm.Type == null)
            {
                if (tm.Sets.Count > 0) throw Err(l, "unknown type '" + tm.TypeName + "'");
                return;
            }
            foreach (var a in tm.Sets) ParseValue(l, a.Value, StaticType(l, tm.Type, a.Steps), true);
            return;
        }
        bool st = tm.Kind == "at" && tm.Name == "static";
        if (!st) CheckName(l, tm.Name);
        if (tm.Kind == "at")
            foreach (var a in tm.Sets)
            {
                // A null type means the path passes through an object- or interface-typed member.
                // Its value can't be checked before running.
                var ft = StaticType(l, tm.Type, a.Steps, st);
                if (ft != null) ParseValue(l, a.Value, ft, true);
            }
        else
        {
            // This looks up the method on the declared type, and Apply looks it up again on the
            // runtime type. The argument count must fit exactly, or with trailing optional
            // parameters.
            var m = FindMethod(l, tm.Type, tm.Method, tm.Args.Length);
            var ps = m.GetParameters();
            for (int i = 0; i < tm.Args.Length; i++) ParseValue(l, tm.Args[i], ps[i].ParameterType, true);
        }
    }

    void CheckName(Line l, string name)
    {
        // Objects the game instantiates later are named by their clone name.
        if (names.ContainsKey(name) || spawnNames.Contains(name) || name.EndsWith("(Clone)")) return;
        // The object cast compares references only, bypassing UnityEngine.Object's == overload.
        foreach (var go in Engine.Objects) if ((object)go != null && go.name == name) return;
        throw Err(l, "no object '" + name + "'");
    }

    // ---------------------------------------------------------------- types and members

    static Dictionary<string, Type> typeMap;

    static Type FindType(string name)
    {
        // The map is built once per process. Game-assembly types are added before engine types,
        // and top-level types before nested ones. The first type to claim a simple name or full
        // name keeps it, so a nested or engine type can't shadow an earlier one of the same name.
        if (typeMap == null)
        {
            var m = new Dictionary<string, Type>();
            void Add(Assembly a)
            {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in ts.OrderBy(x => x.IsNested ? 1 : 0))
                {
                    // Compiler-generated types are skipped, as are names containing '<', so that
                    // generated helpers never claim a name.
                    if (t.IsDefined(typeof(CompilerGeneratedAttribute), false) || t.Name.Contains('<')) continue;
                    if (!m.ContainsKey(t.Name)) m[t.Name] = t;
                    if (t.FullName != null && !m.ContainsKey(t.FullName)) m[t.FullName] = t;
                }
            }
            Add(typeof(Controls).Assembly);
            Add(typeof(GameObject).Assembly);
            typeMap = m;
        }
        return typeMap.TryGetValue(name, out var r) ? r : null;
    }

    static Type ComponentType(Line l, string name)
    {
        var t = FindType(name);
        if (t == null) throw Err(l, "unknown type '" + name + "'");
        // Interfaces are allowed because GetComponent can look a component up by interface.
        if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) && !t.IsInterface) throw Err(l, "'" + name + "' is not a component type");
        return t;
    }

    // `static` in place of an object name: the static fields of any type.
    static Type TargetType(Line l, string name, string type) =>
        name != "static" ? ComponentType(l, type) : FindType(type) ?? throw Err(l, "unknown type '" + type + "'");

    sealed class Member
    {
        public FieldInfo F; public PropertyInfo P;
        /// <summary>
        /// The field is preferred when set. Otherwise this refers to a property without index
        /// parameters.
        /// </summary>
        public Type Type => F != null ? F.FieldType : P.PropertyType;
        public bool CanWrite => F != null || P.SetMethod != null;
        public bool CanRead => F != null || P.GetMethod != null;
        public object Get(object o) => F != null ? F.GetValue(o) : P.GetValue(o);
        public void Set(object o, object v) { if (F != null) F.SetValue(o, v); else P.SetValue(o, v); }
    }

    /// <summary>
    /// Misses are cached too, as null, so a repeated lookup of a missing name is also cheap.
    /// </summary>
    static readonly Dictionary<(Type, string, bool), Member> members = new Dictionary<(Type, string, bool), Member>();

    /// <summary>
    /// Fields are searched along the whole base chain before any property. A base-class field
    /// therefore wins over a derived property of the same name. For a static lookup, the flags swap
    /// Instance for Static.
    /// </summary>
    static Member FindMember(Type t, string name, bool stat)
    {
        if (members.TryGetValue((t, name, stat), out var m)) return m;
        var flags = stat ? All & ~BindingFlags.Instance | BindingFlags.Static : All;
        for (var b = t; b != null && m == null; b = b.BaseType)
        {
            var f = b.GetField(name, flags);
            if (f != null) m = new Member { F = f };
        }
        for (var b = t; b != null && m == null; b = b.BaseType)
        {
            var p = b.GetProperty(name, flags);
            if (p != null && p.GetIndexParameters().Length == 0) m = new Member { P = p };
        }
        members[(t, name, stat)] = m;
        return m;
    }

    static Member NeedMember(Line l, Type t, string name, bool stat)
    {
        var m = FindMember(t, name, stat);
        // The message says "field" for properties as well.
        if (m == null) throw Err(l, t.Name + " has no " + (stat ? "static " : "") + "field '" + name + "'");
        return m;
    }

    // A member of the object, or a static one of the type for a Statics target.
    static Member MemberOf(Line l, object o, string name) => o is Statics s ? NeedMember(l, s.T, name, true) : NeedMember(l, o.GetType(), name, false);

    static Type ElementType(Type t)
    {
        // Only arrays and List<T> count as indexable. Other collections return null.
        if (t.IsArray) return t.GetElementType();
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
        return null;
    }

    // The declared type at the end of a path (null when it can't be known before running).
    static Type StaticType(Line l, Type t, PStep[] steps, bool stat = false)
    {
        // The static flag applies to the first step only, since later steps are instance members
        // of its type. Each index strips one element level, so an int[][] member "grid" with the
        // path grid[1][2] ends at int.
        foreach (var st in steps)
        {
            if (t == null || t == typeof(object) || t.IsInterface) return null;
            t = NeedMember(l, t, st.Name, stat).Type;
            stat = false;
            foreach (var _ in st.Idx)
            {
                var e = ElementType(t);
                if (e == null) throw Err(l, "'" + st.Name + "' is not an array");
                t = e;
            }
        }
        return t;
    }

    static string PathText(PStep[] s, int upTo)
    {
        var sb = new StringBuilder();
        // Rebuilds the path text through step upTo, so that error messages can name the exact
        // prefix that failed.
        for (int k = 0; k <= upTo && k < s.Length; k++)
        {
            if (k > 0) sb.Append('.');
            sb.Append(s[k].Name);
            foreach (var i in s[k].Idx) sb.Append('[').Append(i).Append(']');
        }
        return sb.ToString();
    }

    static object Index(Line l, object container, int i, string what)
    {
        if (container == null) throw Err(l, what + " is null");
        // IList covers both arrays and List<T>.
        if (!(container is IList list)) throw Err(l, what + " is not an array");
        if (i < 0 || i >= list.Count) throw Err(l, what + ": index " + i + " out of range (length " + list.Count + ")");
        return list[i];
    }

    void SetPath(Line l, object target, Assign a, bool check)
    {
        // Reflection failures become StageExceptions that carry the line and path. An exception
        // thrown by a property setter is reported through its inner exception.
        try { SetStep(l, target, a.Steps, 0, a.Value); }
        catch (StageException) { throw; }
        catch (TargetInvocationException e) when (e.InnerException != null) { throw Err(l, "setting " + a.Path + ": " + e.InnerException.Message); }
        catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is NullReferenceException) { throw Err(l, "setting " + a.Path + ": " + e.Message); }
    }

    void SetStep(Line l, object target, PStep[] s, int k, string raw)
    {
        var st = s[k];
        var m = MemberOf(l, target, st.Name);
        // Each call handles step k and recurses on k + 1 until the last step.
        bool lastStep = k == s.Length - 1;
        string here = PathText(s, k);
        if (st.Idx.Count == 0)
        {
            if (lastStep)
            {
                if (!m.CanWrite) throw Err(l, target.GetType().Name + "." + st.Name + " can't be set");
                m.Set(target, ParseValue(l, raw, m.Type, false));
                return;
            }
            if (!m.CanRead) throw Err(l, here + " can't be read");
            var child = m.Get(target);
            // Missing class instances along the path are created with a parameterless constructor,
            // so "a.b=1" works on a null a when its type allows it.
            if (child == null && m.CanWrite && CanCreate(m.Type))
            {
                // as Unity's serializer does: a serializable class field is never null
                child = Activator.CreateInstance(m.Type, true);
                m.Set(target, child);
            }
            if (child == null) throw Err(l, here + " is null");
            SetStep(l, child, s, k + 1, raw);
            // A value-type member returns a boxed copy. The edited copy must be written back, or a
            // change such as setting one field of a struct property would be lost.
            if (m.Type.IsValueType)
            {
                if (!m.CanWrite) throw Err(l, target.GetType().Name + "." + st.Name + " can't be set");
                m.Set(target, child);
            }
            return;
        }
        object container = m.Get(target);
        string what = st.Name;
        // Every index except the last only walks inward. The last index is kept so the element can
        // be replaced in its list.
        for (int j = 0; j < st.Idx.Count - 1; j++) { container = Index(l, container, st.Idx[j], what); what += "[" + st.Idx[j] + "]"; }
        int idx = st.Idx[st.Idx.Count - 1];
        var elem = Index(l, container, idx, what);
        var list = (IList)container;
        if (lastStep)
        {
            // The element type comes from the runtime container, and object is used when it isn't
            // an array or a List<T>.
            var et = ElementType(container.GetType()) ?? typeof(object);
            list[idx] = ParseValue(l, raw, et, false);
            return;
        }
        if (elem == null) throw Err(l, here + " is null");
        SetStep(l, elem, s, k + 1, raw);
        // A struct element was edited as a boxed copy, so it is stored back into the list.
        if (elem.GetType().IsValueType) list[idx] = elem;
    }

    /// <summary>
    /// These are plain classes with a parameterless constructor of any visibility. Strings, arrays,
    /// Unity objects and delegates are excluded.
    /// </summary>
    static bool CanCreate(Type t) =>
        t.IsClass && !t.IsAbstract && t != typeof(string) && !t.IsArray && !typeof(UnityEngine.Object).IsAssignableFrom(t)
        && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

    // Reads a path; null when an object on the way is null.
    static object GetPath(Line l, object target, PStep[] s)
    {
        // A null anywhere along the way gives null instead of an error, so the watch line shows
        // "none".
        object cur = target;
        for (int k = 0; k < s.Length; k++)
        {
            if (cur == null) return null;
            var m = MemberOf(l, cur, s[k].Name);
            if (!m.CanRead) throw Err(l, PathText(s, k) + " can't be read");
            try { cur = m.Get(cur); }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw Err(l, "reading " + PathText(s, k) + ": " + e.InnerException.Message); }
            string what = s[k].Name;
            foreach (var i in s[k].Idx)
            {
                if (cur == null) return null;
                cur = Index(l, cur, i, what);
                what += "[" + i + "]";
            }
        }
        return cur;
    }

    // ---------------------------------------------------------------- values

    static bool IsNumStruct(Type t, out FieldInfo[] fields)
    {
        // Such a struct has at least one public instance field, and all of them are numeric
        // primitives, excluding bool and char. The fields come in declaration order by metadata
        // token, so "1, 2" fills a struct with fields x then y in that order.
        fields = null;
        if (!t.IsValueType || t.IsPrimitive || t.IsEnum) return false;
        var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken).ToArray();
        if (fs.Length == 0 || fs.Any(f => !f.FieldType.IsPrimitive || f.FieldType == typeof(bool) || f.FieldType == typeof(char))) return false;
        fields = fs;
        return true;
    }

    static List<string> SplitList(string s)
    {
        // Splits on commas outside quotes and keeps the quotes, with each piece trimmed. An empty
        // string gives one empty piece, not none.
        var r = new List<string>();
        var sb = new StringBuilder();
        bool q = false;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (q && c == '\\' && i + 1 < s.Length) { sb.Append(c).Append(s[++i]); continue; }
            if (c == '"') q = !q;
            if (c == ',' && !q) { r.Add(sb.ToString().Trim()); sb.Clear(); continue; }
            sb.Append(c);
        }
        r.Add(sb.ToString().Trim());
        return r;
    }

    static object ParseNumber(Line l, string s, Type t)
    {
        bool ok; object v;
        // The parse is chosen by TypeCode, with integer styles for whole types and float styles
        // for real ones. A char must be exactly one character.
        switch (Type.GetTypeCode(t))
        {
            case TypeCode.Single: ok = float.TryParse(s, NumberStyles.Float, Inv, out var f); v = f; break;
            case TypeCode.Double: ok = double.TryParse(s, NumberStyles.Float, Inv, out var d); v = d; break;
            case TypeCode.Decimal: ok = decimal.TryParse(s, NumberStyles.Float, Inv, out var m); v = m; break;
            case TypeCode.Int32: ok = int.TryParse(s, NumberStyles.Integer, Inv, out var i); v = i; break;
            case TypeCode.Int64: ok = long.TryParse(s, NumberStyles.Integer, Inv, out var lg); v = lg; break;
            case TypeCode.Int16: ok = short.TryParse(s, NumberStyles.Integer, Inv, out var sh); v = sh; break;
            case TypeCode.SByte: ok = sbyte.TryParse(s, NumberStyles.Integer, Inv, out var sb); v = sb; break;
            case TypeCode.Byte: ok = byte.TryParse(s, NumberStyles.Integer, Inv, out var by); v = by; break;
            case TypeCode.UInt16: ok = ushort.TryParse(s, NumberStyles.Integer, Inv, out var us); v = us; break;
            case TypeCode.UInt32: ok = uint.TryParse(s, NumberStyles.Integer, Inv, out var ui); v = ui; break;
            case TypeCode.UInt64: ok = ulong.TryParse(s, NumberStyles.Integer, Inv, out var ul); v = ul; break;
            case TypeCode.Char: ok = s.Length == 1; v = ok ? s[0] : '\0'; break;
            default: ok = false; v = null; break;
        }
        // The message reads "an int" for int and "a float" for float. Every other type uses its
        // name.
        if (!ok) throw Err(l, "'" + s + "' is not a" + (t == typeof(int) ? "n int" : t == typeof(float) ? " float" : " " + t.Name));
        return v;
    }

    object ParseValue(Line l, string raw, Type t, bool check)
    {
        if (t == null) return null;
        if (raw == "none")
        {
            // "none" is null for reference types and Nullable<T>. Any other value type rejects it.
            if (t.IsValueType && Nullable.GetUnderlyingType(t) == null) throw Err(l, "none is not a " + t.Name);
            return null;
        }
        t = Nullable.GetUnderlyingType(t) ?? t;
        // For arrays and lists, the @ is left to each item, so "@a,@b" becomes two references.
        if (raw.StartsWith("@") && ElementType(t) == null) return Ref(l, Unquote(raw.Substring(1)), t, check);
        string s = Unquote(raw);
        if (t == typeof(string)) return s;
        if (t == typeof(bool))
        {
            if (s == "true") return true;
            if (s == "false") return false;
            throw Err(l, "'" + s + "' is not true or false");
        }
        if (t.IsEnum)
        {
            string e = s.Replace('|', ',');
            // A '|' separates flags, and matching is case-sensitive. A single name must be a
            // defined member, while a combination or a number is accepted as parsed. "A|B" is
            // parsed as "A,B".
            if (Enum.TryParse(t, e, false, out var ev) && (Enum.IsDefined(t, ev) || e.Contains(',') || char.IsDigit(e[0]) || e[0] == '-')) return ev;
            throw Err(l, t.Name + " has no member '" + s + "'");
        }
        if (t.IsPrimitive || t == typeof(decimal)) return ParseNumber(l, s, t);
        var et = ElementType(t);
        if (et != null)
        {
            IList items;
            // "[n]" builds n default items. Strings become "", creatable classes become new
            // instances, and other reference items stay null.
            if (s.Length > 2 && s[0] == '[' && s[s.Length - 1] == ']' && int.TryParse(s.Substring(1, s.Length - 2), NumberStyles.None, Inv, out int n))
            {
                var arr = Array.CreateInstance(et, n);
                if (!et.IsValueType)
                    for (int i = 0; i < n; i++)
                    {
                        if (et == typeof(string)) arr.SetValue("", i);
                        else if (CanCreate(et))
                            arr.SetValue(Activator.CreateInstance(et, true), i);
                    }
                items = arr;
            }
            else
            {
                var parts = SplitList(raw);
                // Lists of multi-field numeric structs are given flat. With two fields per struct,
                // "1,2,3,4" splits into four pieces, regrouped as "1,2" and "3,4". A count that is
                // not a multiple is rejected.
                if (IsNumStruct(et, out var ef) && ef.Length > 1)
                {
                    if (parts.Count % ef.Length != 0) throw Err(l, "'" + raw + "' is not a list of " + et.Name);
                    var grouped = new List<string>();
                    for (int i = 0; i < parts.Count; i += ef.Length) grouped.Add(string.Join(",", parts.Skip(i).Take(ef.Length)));
                    parts = grouped;
                }
                var arr = Array.CreateInstance(et, parts.Count);
                for (int i = 0; i < parts.Count; i++) arr.SetValue(ParseValue(l, parts[i], et, check), i);
                items = arr;
            }
            if (t.IsArray) return items;
            // A List<T> is filled from the parsed array.
            var lst = (IList)Activator.CreateInstance(t);
            foreach (var x in items) lst.Add(x);
            return lst;
        }
        if (IsNumStruct(t, out var fields))
        {
            var parts = SplitList(s);
            // A single number is allowed only for a one-field struct. More numbers than fields are
            // always rejected.
            if (parts.Count > fields.Length || (parts.Count < 2 && fields.Length > 1)) throw Err(l, "'" + s + "' is not a " + t.Name);
            // a constructor of that many numbers first (Color(r, g, b) makes a = 1), else the fields in order
            foreach (var c in t.GetConstructors())
            {
                var ps = c.GetParameters();
                if (ps.Length != parts.Count || ps.Any(p => !p.ParameterType.IsPrimitive || p.ParameterType == typeof(bool))) continue;
                return c.Invoke(ps.Select((p, i) => ParseNumber(l, parts[i], p.ParameterType)).ToArray());
            }
            object box = Activator.CreateInstance(t);
            // Any fields not given keep their default value, so "1, 2" for a three-field struct
            // leaves the third at zero.
            for (int i = 0; i < parts.Count; i++) fields[i].SetValue(box, ParseNumber(l, parts[i], fields[i].FieldType));
            return box;
        }
        // A plain name, without @, is also taken as a reference for object and component types.
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return Ref(l, s, t, check);
        if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return Placeholder(l, t, s);
        if (t == typeof(object)) return s;
        // As a last resort, an implicit conversion from a string or a number into the type is
        // used.
        foreach (var op in t.GetMethods(BindingFlags.Static | BindingFlags.Public))
        {
            if (op.Name != "op_Implicit" || op.ReturnType != t) continue;
            var pt = op.GetParameters()[0].ParameterType;
            if (pt == typeof(string)) return op.Invoke(null, new object[] { s });
            if (pt.IsPrimitive && pt != typeof(bool)) return op.Invoke(null, new[] { ParseNumber(l, s, pt) });
        }
        throw Err(l, "can't read '" + raw + "' as a " + t.Name);
    }

    // The blank placeholder asset of that type and name (one instance for the stage).
    UnityEngine.Object Placeholder(Line l, Type t, string s)
    {
        // The type must be creatable with Activator, even through a non-public parameterless
        // constructor.
        if (t.IsAbstract || t == typeof(UnityEngine.Object)) throw Err(l, "can't make a placeholder " + t.Name + " '" + s + "'");
        if (!assets.TryGetValue((t, s), out var a))
        {
            a = (UnityEngine.Object)Activator.CreateInstance(t, true);
            a.name = s;
            assets[(t, s)] = a;
        }
        return a;
    }

    object Ref(Line l, string name, Type t, bool check)
    {
        // During load checks the object may not exist yet, so only its name is checked.
        if (check) { CheckName(l, name); return null; }
        var go = Find(name);
        if ((object)go == null) throw Err(l, "no object '" + name + "'");
        // This covers GameObject and any type a GameObject can be assigned to, such as
        // UnityEngine.Object.
        if (t.IsAssignableFrom(typeof(GameObject))) return go;
        if (t == typeof(Transform)) return go.transform;
        if (typeof(Component).IsAssignableFrom(t) || t.IsInterface)
        {
            var c = go.GetComponent(t);
            // Both a plain reference check and Unity's overloaded null check are made.
            if ((object)c == null || c == null) throw Err(l, "'" + name + "' has no " + t.Name);
            return c;
        }
        throw Err(l, "@" + name + " can't go into a " + t.Name);
    }

    static MethodInfo FindMethod(Line l, Type t, string name, int argc)
    {
        // The search goes from the type toward its bases, covering static and instance methods of
        // any visibility. The first name and arity fit in GetMethods order is taken, which is not
        // overload resolution.
        for (var b = t; b != null; b = b.BaseType)
            foreach (var m in b.GetMethods(All | BindingFlags.Static))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                var ps = m.GetParameters();
                if (ps.Length == argc || (argc < ps.Length && ps[argc].HasDefaultValue && ps.Skip(argc).All(p => p.HasDefaultValue))) return m;
            }
        throw Err(l, t.Name + " has no method '" + name + "' taking " + argc + " argument" + (argc == 1 ? "" : "s"));
    }

    // ---------------------------------------------------------------- formatting

    public static string Format(object v) => Format(v, 0);

    static string Format(object v, int depth)
    {
        // A Unity object that compares equal to null prints "none" as well, and any other Unity
        // object prints its name.
        if (v == null) return "none";
        if (v is UnityEngine.Object uo) return uo == null ? "none" : uo.name;
        switch (v)
        {
            case string s: return s;
            case bool b: return b ? "true" : "false";
            case float f: return f.ToString(Inv);
            case double d: return d.ToString(Inv);
            case Enum e: return e.ToString();
            // A delegate prints its method names joined with '+', in call order.
            case Delegate dl: return string.Join("+", dl.GetInvocationList().Select(x => x.Method.Name));
            case IFormattable fo when v.GetType().IsPrimitive || v is decimal: return fo.ToString(null, Inv);
        }
        var t = v.GetType();
        // Dictionaries are excluded from the bracketed list form and fall through to the struct
        // and field formatting below.
        if (v is IEnumerable en && !(v is IDictionary))
        {
            var parts = new List<string>();
            foreach (var x in en) parts.Add(Format(x, depth + 1));
            return "[" + string.Join(", ", parts) + "]";
        }
        if (IsNumStruct(t, out var fs)) return "(" + string.Join(", ", fs.Select(f => Format(f.GetValue(v), depth + 1))) + ")";
        var ts = t.GetMethod("ToString", Type.EmptyTypes);
        // Past a depth of 2, or when the type overrides ToString, ToString is used. The depth
        // limit stops endless nesting through objects that refer back to each other.
        if (depth > 2 || (ts != null && ts.DeclaringType != typeof(object) && ts.DeclaringType != typeof(ValueType))) return v.ToString();
        var pub = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
        // Otherwise the public instance fields are printed, as in "{a=1, b=2}".
        return "{" + string.Join(", ", pub.Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
    }

    // ---------------------------------------------------------------- running

    /// <summary>Runs one frame: its at/call/spawn lines and held keys, then Engine.Step, then its trace lines.</summary>
    public void Step(TextWriter trace = null)
    {
        // The counter is advanced before lookup, so lines for frame 1 run on the first Step. Timed
        // lines run before the keys are set and before the engine steps.
        Frame++;
        if (timed.TryGetValue(Frame, out var list))
            foreach (var tm in list) Apply(tm);
        var keys = new List<KeyCode>();
        // Overlapping holds merge into one set with no duplicate keys. The set is sent every
        // frame, so an empty set releases everything.
        foreach (var h in holds)
            if (h.From <= Frame && Frame <= h.To)
            {
                var k = Key(h.Button);
                if (!keys.Contains(k)) keys.Add(k);
            }
        Engine.HoldKeys(keys);
        Engine.Step();
        // With an Every of 5, trace lines are written on frames 5, 10, 15 and so on.
        if (trace != null && Frame % Every == 0) WriteTrace(trace);
    }

    public void Run(int frames, TextWriter trace)
    {
        // The count is relative to the current frame, unlike RunTo, which stops at an absolute
        // frame number.
        for (int i = 0; i < frames; i++) Step(trace);
    }

    /// <summary>Runs frames until <see cref="Frame"/> reaches frame.</summary>
    public void RunTo(int frame, TextWriter trace = null)
    {
        while (Frame < frame) Step(trace);
    }

    static KeyCode Key(string b)
    {
        switch (b)
        {
            // Bindings are read from Controls at each lookup, so changing them during a run
            // affects later frames.
            case "left": return Controls.buttons.left.key;
            case "right": return Controls.buttons.right.key;
            case "jump": return Controls.buttons.jump.key;
            case "attack": return Controls.buttons.attack.key;
            case "special": return Controls.buttons.special.key;
            case "guard": return Controls.buttons.guard.key;
            case "up": return Controls.axes.vertical.positive;
            // "down" is the default case. Build has already rejected any name not in Buttons.
            default: return Controls.axes.vertical.negative;
        }
    }

    object Target(Line l, string name, Type t, bool required)
    {
        // A static target is a marker, and MemberOf then reads the type's static members.
        if (name == "static") return new Statics { T = t };
        var go = Find(name);
        if ((object)go == null)
        {
            // Watch lines pass required as false, so a missing object or component prints "none"
            // instead of stopping the run.
            if (required) throw Err(l, "no object '" + name + "'");
            return null;
        }
        if (t == typeof(GameObject)) return go;
        if (t == typeof(Transform)) return go.transform;
        var c = go.GetComponent(t);
        if ((object)c == null)
        {
            if (required) throw Err(l, "'" + name + "' has no " + t.Name);
            return null;
        }
        return c;
    }

    void Apply(Timed tm)
    {
        var l = tm.L;
        if (tm.Kind == "spawn")
        {
            // Spawned objects are created through FPStage by the registered type name and placed
            // at X and Y. They are then renamed, and they take over the name in names before their
            // fields are set.
            int id = FPStage.FindObjectType(tm.TypeName);
            if (id < 0) throw Err(l, "type '" + tm.TypeName + "' is not registered");
            var obj = FPStage.CreateStageObject(id, tm.X, tm.Y);
            if ((object)obj == null) throw Err(l, "could not create a " + tm.TypeName);
            obj.gameObject.name = tm.Name;
            names[tm.Name] = obj.gameObject;
            foreach (var a in tm.Sets) SetPath(l, obj, a, false);
            return;
        }
        var target = Target(l, tm.Name, tm.Type, true);
        if (tm.Kind == "at")
        {
            foreach (var a in tm.Sets) SetPath(l, target, a, false);
            return;
        }
        // The method is looked up again on the runtime type, which may be a subclass of the
        // checked type. Missing trailing arguments take their declared defaults.
        var m = FindMethod(l, target.GetType(), tm.Method, tm.Args.Length);
        var ps = m.GetParameters();
        var args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            args[i] = i < tm.Args.Length ? ParseValue(l, tm.Args[i], ps[i].ParameterType, false) : ps[i].DefaultValue;
        try { m.Invoke(m.IsStatic ? null : target, args); }
        catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    void WriteTrace(TextWriter w)
    {
        // Lines look like "12 count T=3", "12 NAME TYPE path=value ..." or "12 NAME TYPE none".
        // They appear in the order of the watch and count lines in the file.
        foreach (var ti in traces)
        {
            var sb = new StringBuilder();
            sb.Append(Frame.ToString(Inv));
            if (ti.Counts != null)
            {
                sb.Append(" count");
                foreach (var c in ti.Counts) sb.Append(' ').Append(c).Append('=').Append(Count(c).ToString(Inv));
            }
            else
            {
                sb.Append(' ').Append(ti.Name).Append(' ').Append(ti.TypeName);
                var target = Target(ti.L, ti.Name, ti.Type, false);
                if (target == null) sb.Append(" none");
                else
                    for (int i = 0; i < ti.Paths.Count; i++)
                        sb.Append(' ').Append(ti.PathText[i]).Append('=').Append(Format(GetPath(ti.L, target, ti.Paths[i])));
            }
            w.WriteLine(sb.ToString());
        }
    }

    // ---------------------------------------------------------------- queries (for tests)

    /// <summary>The object of that name: a loaded or spawned one, else the first live object of that name, active
    /// ones first; null when removed.</summary>
    public GameObject Find(string name)
    {
        // The object registered under the name is kept while it is live. Otherwise the engine's
        // objects are scanned, and an active match is preferred over the first inactive one.
        names.TryGetValue(name, out var known);
        if (!Removed(known)) return known;
        GameObject inactive = null;
        foreach (var go in Engine.Objects)
            if (go.name == name && !Removed(go))
            {
                if (go.activeInHierarchy) return go;
                if ((object)inactive == null) inactive = go;
            }
        return inactive;
    }

    // Destroyed, or a stage object of a registered type that FPStage.ForEach no longer lists as live (such as a
    // pooled copy sent back); an object switched off by activation stays live.
    static bool Removed(GameObject go)
    {
        // For each FPBaseObject on the object whose type is registered, FPStage's live list is
        // walked looking for that very component. Components of unregistered types count as live.
        if (go == null) return true;
        foreach (var c in go.GetComponents<FPBaseObject>())
        {
            int id = FPStage.FindObjectType(c.GetType().Name);
            bool live = id < 0;
            FPBaseObject o = null;
            while (!live && FPStage.ForEach(id, ref o)) live = o == c;
            if (!live) return true;
        }
        return false;
    }

    public T Get<T>(string name) where T : class
    {
        // Unlike Find, this throws when the object or the component is missing.
        var go = Find(name);
        if ((object)go == null) throw new StageException("no object '" + name + "'");
        if (typeof(T) == typeof(GameObject)) return go as T;
        if (typeof(T) == typeof(Transform)) return go.transform as T;
        var c = go.GetComponent(typeof(T));
        if ((object)c == null) throw new StageException("'" + name + "' has no " + typeof(T).Name);
        return c as T;
    }

    public object GetValue(string objectName, string typeName, string path)
    {
        // Errors from queries are labelled "query:0".
        var l = new Line { File = "query", No = 0 };
        var t = TargetType(l, objectName, typeName);
        return GetPath(l, Target(l, objectName, t, true), ParsePath(l, path));
    }

    /// <summary>Live stage objects of a registered type (0 when the type isn't registered).</summary>
    public int Count(string typeName)
    {
        // Walks FPStage's live list for the type and counts its entries.
        int id = FPStage.FindObjectType(typeName);
        if (id < 0) return 0;
        FPBaseObject o = null;
        int n = 0;
        while (FPStage.ForEach(id, ref o)) n++;
        return n;
    }

    // ---------------------------------------------------------------- static reset

    static List<(FieldInfo, object)> snapshot;

    static object Copy(object v)
    {
        // Arrays are cloned shallowly, and the four listed collection types are copied through
        // their copy constructors. Any other reference is returned as it is and stays shared
        // between the snapshot and the game.
        if (v is Array a) return a.Clone();
        if (v == null) return null;
        var t = v.GetType();
        if (t.IsGenericType)
        {
            var g = t.GetGenericTypeDefinition();
            if (g == typeof(List<>) || g == typeof(Dictionary<,>) || g == typeof(HashSet<>) || g == typeof(Queue<>))
                return Activator.CreateInstance(t, v);
        }
        return v;
    }

    /// <summary>Restores every static field of the Game assembly to its first-seen value (the first call takes the snapshot).</summary>
    public static void ResetStatics()
    {
        // The first call only records values. Consts and readonly fields are skipped, as are
        // fields whose read throws, such as those whose type initializer fails.
        if (snapshot == null)
        {
            snapshot = new List<(FieldInfo, object)>();
            Type[] ts;
            var asm = typeof(Controls).Assembly;
            try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
            foreach (var t in ts)
            {
                if (t.ContainsGenericParameters || t.IsDefined(typeof(CompilerGeneratedAttribute), false) || t.Name.Contains('<')) continue;
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    object v;
                    try { v = f.GetValue(null); } catch (Exception) { continue; }
                    snapshot.Add((f, Copy(v)));
                }
            }
            return;
        }
        // A fresh copy is stored on every restore, so the game changing an array or list it gets
        // back leaves the snapshot unchanged.
        foreach (var (f, v) in snapshot) f.SetValue(null, Copy(v));
    }
}
