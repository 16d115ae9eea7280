// The host's commands, one a line: what a player does with the buttons, fields, keys and sensors.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using ANT_Managed_Library;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each command goes through Split, then Do, which picks a handler by the first word. The handlers
/// reach the game by reflection or through the simulations' static state, and Run turns any thrown
/// exception into a line that starts with "! ".
/// </summary>
public static class Commands
{
    /// <summary>
    /// The help command prints this text as it stands, so it must be kept in step with the cases of
    /// Do, Ant, Ble and PhotonCommand, whose error lines send the reader back to help.
    /// </summary>
    public const string Help = @"call OBJECT COMPONENT METHOD [ARGS]   what a button or UI event does
get OBJECT COMPONENT FIELD   a field or property of a component (COMPONENT may be GameObject)
new NAME [PARENT] | add OBJECT COMPONENT | set OBJECT COMPONENT FIELD VALUE   (VALUE: a number, x,y,z, an object's name)
type OBJECT TEXT | toggle OBJECT on|off | choose OBJECT INDEX | slide OBJECT VALUE
key NAME (return, escape, up, down, i, Cancel, xButton, ...) | axis NAME VALUE
wait SECONDS | show [OBJECT]
ant stick on|off | ant footpod M/S [SPM] | ant hr BPM | ant power W [RPM] | ant fec M/S W [RPM] | ant off TYPE | ant resistance
ble dongle on|off | ble device on|off | ble speed M/S | ble hr BPM | ble cadence RPM | ble type N | ble resistance
ble moonrun JUMPS SQUATS RIGHT-TURNS LEFT-TURNS | ble moonrun off | ble direction N
photon room NAME MAX [PLAYER...] | photon player ROOM NAME [CHARACTER [FITLEV]] | photon server on|off
photon spawn NAME (their avatar) | photon state VIEW X,Y,Z SENSDIRECT WAYPOINT TI SPEED JUMP DIST TIME PERCENT
photon rpc VIEW METHOD [ARGS] (VIEW: an ID or an object, e.g. PUNManager) | photon sent (what went to the others)
quit";

    /// <summary>Runs one command line and one frame after it; returns what it has to say.</summary>
    public static string Run(string line)
    {
        // Quoted stretches stay one word, so a text with spaces can be given as a single argument.
        var words = Split(line);
        // An empty line, or one whose first word starts with #, is a comment: it returns null and
        // runs no frame.
        if (words.Length == 0 || words[0].StartsWith("#")) return null;
        try
        {
            string answer = Do(words);
            // wait runs its own frames, and show and help only read, so only the other commands
            // advance the engine by one frame after their effect; that frame lets the game react
            // before the next line.
            if (words[0] != "wait" && words[0] != "show" && words[0] != "help") Engine.Step();
            return answer;
        }
        catch (Exception ex) when (!(ex is OutOfMemoryException))
        {
            // Reflection wraps an invoked method's exception in TargetInvocationException, so the
            // inner message is reported. Too few words, as in "call Interface MenuControl", end
            // here as an index-out-of-range message.
            return "! " + (ex is TargetInvocationException t ? t.InnerException : ex).Message;
        }
    }

    static string Do(string[] w)
    {
        // Words beyond those a command reads are ignored, except that set, type and key join all
        // their remaining words back with single spaces.
        switch (w[0])
        {
            case "help": return Help;
            case "call": return Call(Find(w[1]), w[2], w[3], w.Skip(4).ToArray());
            case "get": return Get(Find(w[1]), w[2], w[3]);
            // With no parent named, the object stays at the scene's root; SetParent with false
            // keeps its local position values as they are.
            case "new": new GameObject(w[1]).transform.SetParent(w.Length > 2 ? Find(w[2]).transform : null, false); return null;
            case "add": Find(w[1]).AddComponent(ComponentType(w[2])); return null;
            case "set": return Set(Find(w[1]), w[2], w[3], string.Join(" ", w.Skip(4)));
            case "type": Find(w[1]).GetComponent<InputField>().text = string.Join(" ", w.Skip(2)); return null;
            case "toggle": Find(w[1]).GetComponent<Toggle>().isOn = w[2] == "on"; return null;
            // The number is the zero-based index of the option in the dropdown's list.
            case "choose": Find(w[1]).GetComponent<Dropdown>().value = int.Parse(w[2]); return null;
            case "slide": Find(w[1]).GetComponent<Slider>().value = F(w[2]); return null;
            // The rest of the line is joined, so a key name with spaces is passed as one name.
            case "key": Input.Press(string.Join(" ", w.Skip(1))); return null;
            case "axis": Input.SetAxis(w[1], F(w[2])); return null;
            case "wait": Wait(F(w[1])); return null;
            case "show": return Show(w.Length > 1 ? Find(w[1]) : null);
            case "ant": return Ant(w);
            case "ble": return Ble(w);
            case "photon": return PhotonCommand(w);
            default: return "! unknown command '" + w[0] + "' (help lists them)";
        }
    }

    /// <summary>
    /// A double quote flips quoting and is dropped itself. A space outside quotes ends a word, and
    /// a run of spaces makes no empty words. Example: type box "a  b" gives type, box and "a  b",
    /// while x"y z" gives the single word "xy z". An empty pair "" yields no word at all.
    /// </summary>
    static string[] Split(string line)
    {
        var parts = new System.Collections.Generic.List<string>();
        var sb = new StringBuilder();
        bool quoted = false;
        foreach (char c in line.Trim())
        {
            if (c == '"') { quoted = !quoted; continue; }
            if (c == ' ' && !quoted) { if (sb.Length > 0) { parts.Add(sb.ToString()); sb.Clear(); } continue; }
            sb.Append(c);
        }
        if (sb.Length > 0) parts.Add(sb.ToString());
        return parts.ToArray();
    }

    /// <summary>
    /// Parses with the invariant culture, so "2.5" reads as two and a half whatever the machine's
    /// locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>When set (the host program), `wait` runs the loop at the wall clock's pace, as the engine does;
    /// tests leave it off and run the simulated clock as fast as it goes.</summary>
    public static bool Paced;

    static void Wait(float seconds)
    {
        // Unpaced, the whole span goes to Engine.Run in one call.
        if (!Paced) { Engine.Run(seconds); return; }
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Frames are the span divided by the frame step, rounded, with at least one. With a step
        // of 0.02 s, wait 1 makes 50 frames and wait 0.001 makes 1.
        int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
        for (int i = 1; i <= frames; i++)
        {
            Engine.Step();
            // The target for frame i is i times the frame step, counted from the start. A slow
            // frame therefore makes later sleeps shorter instead of pushing every later frame
            // back, and the loop keeps to the wall clock overall.
            int ahead = (int)(i * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    /// <summary>An object of the scene by name or path, active or not.</summary>
    public static GameObject Find(string name)
    {
        // The lookup has three stages: an active object with the exact name, then any object with
        // that name, then one whose path ends in "/name", so "settingsPanel/sensorTab" picks the
        // tab under that panel. Within each stage the first match in Engine.Scene's order wins,
        // which is how duplicate names are resolved.
        var go = Engine.Scene().FirstOrDefault(g => g.name == name && g.activeInHierarchy)
              ?? Engine.Scene().FirstOrDefault(g => g.name == name)
              ?? Engine.Scene().FirstOrDefault(g => Path(g.transform).EndsWith("/" + name));
        return go ?? throw new ArgumentException("no object '" + name + "'");
    }

    /// <summary>
    /// Builds a slash-led path from the root down, for example /Interface/settingsPanel/sensorTab.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? "/" + t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;

    /// <summary>A component of the object by type name, or the object itself for "GameObject".</summary>
    static object Part(GameObject go, string component) =>
        component == "GameObject" ? go : (object)(go.GetComponents<Component>().FirstOrDefault(k => k.GetType().Name == component)
        ?? throw new ArgumentException("no component " + component + " on " + go.name));

    /// <summary>A component type of the game's or of what it uses (UnityEngine, Dreamteck.Splines, ...) by name.</summary>
    static Type ComponentType(string name) =>
        new[] { typeof(Niveau).Assembly }.Concat(typeof(Niveau).Assembly.GetReferencedAssemblies().Select(Assembly.Load))
            .SelectMany(a => a.GetExportedTypes()).FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
        ?? throw new ArgumentException("no component type " + name);

    /// <summary>What the store calls once a payment went through; no button calls them.</summary>
    static readonly string[] StoreCallbacks = { "addBombPack", "addPieces", "addPROPass", "addDaysMultiPass", "add1YearMultiPass", "add6MonthsMultiPass" };

    static string Call(GameObject go, string component, string method, string[] args)
    {
        var c = Part(go, component);
        // NiveauGoogle's store callbacks are refused by name before any lookup, so a call command
        // cannot run them.
        if (c is NiveauGoogle && StoreCallbacks.Contains(method))
            throw new ArgumentException("NiveauGoogle." + method + " is called by the store after a payment, not by a button");
        // Overloads are told apart only by their argument count; among same-named methods with the
        // same count, the first that reflection lists is taken. Public static methods qualify too,
        // and for them Invoke ignores the component it is given.
        var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                 .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
                ?? throw new ArgumentException("no public method " + component + "." + method + " with " + args.Length + " arguments");
        var ps = m.GetParameters();
        // Each word is converted to its parameter's type, so a Vector3 parameter takes x,y,z and a
        // GameObject parameter takes an object's name.
        var values = ps.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        object r = m.Invoke(c, values);
        // A method that returns IEnumerator only builds the iterator when invoked, so it is
        // started as a coroutine on its component, and the iterator is not printed.
        if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
        // A void method gives null from Invoke, so nothing is printed.
        return r == null || r is IEnumerator ? null : "= " + Format(r);
    }

    /// <summary>A field or property of a component, as the inspector shows it.</summary>
    static string Get(GameObject go, string component, string member)
    {
        var c = Part(go, component);
        // Member also finds private and inherited fields, so get reads fields that set refuses.
        var m = Member(c, member) ?? throw new ArgumentException("no field " + component + "." + member);
        return "= " + Format(m is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)m).GetValue(c));
    }

    /// <summary>Sets what the inspector shows: a public or [SerializeField] field of a component, or a public property
    /// of the engine's own (Transform.position, BoxCollider.size, GameObject.tag, ...).</summary>
    static string Set(GameObject go, string component, string member, string value)
    {
        var c = Part(go, component);
        var m = Member(c, member);
        // The member counts as shown when it is a public or [SerializeField] field of any class,
        // or a property with a public setter declared outside the game's assembly (an engine type
        // such as Transform). A game script's properties are refused, and a name that finds
        // nothing fails both patterns and is refused too.
        bool shown = m is FieldInfo fi ? fi.IsPublic || fi.IsDefined(typeof(SerializeField))
                   : m is PropertyInfo pi && pi.SetMethod?.IsPublic == true && pi.DeclaringType.Assembly != typeof(Niveau).Assembly;
        if (!shown) throw new ArgumentException("no field " + component + "." + member + " in the inspector");
        if (m is FieldInfo f) f.SetValue(c, Convert(value, f.FieldType));
        else ((PropertyInfo)m).SetValue(c, Convert(value, ((PropertyInfo)m).PropertyType));
        return null;
    }

    static MemberInfo Member(object c, string member)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // The walk goes from the runtime type up through its base classes with DeclaredOnly, so a
        // private field declared on a base class is found as well. At each level a field is tried
        // before a property, and the nearest declaring class wins.
        for (Type t = c.GetType(); t != null; t = t.BaseType)
            if (((MemberInfo)t.GetField(member, all) ?? t.GetProperty(member, all)) is MemberInfo m) return m;
        return null;
    }

    /// <summary>A value as it reads: an object with its place, a list item by item, a plain struct by its fields.</summary>
    static string Format(object v) => v switch
    {
        null => "null",
        string s => s,
        Component k => k.name + " at " + k.transform.position,
        GameObject g => g.name + " at " + g.transform.position,
        IEnumerable e => "[" + string.Join("; ", e.Cast<object>().Select(Format)) + "]",
        _ when v.ToString() == v.GetType().ToString() => string.Join(", ", v.GetType().GetFields().Select(f => Format(f.GetValue(v)))),
        _ => v.ToString()
    };

    static object Convert(string s, Type t)
    {
        // The rules run in order: string, array, Vector3 or Quaternion, a struct with a
        // one-argument constructor, bool, enum, scene object, and finally ChangeType for
        // everything else.
        if (t == typeof(string)) return s;
        // Parts are split on ';' and each is converted to the element type, so "1;2;3" for an
        // int[] gives three elements.
        if (t.IsArray) { var parts = s.Split(';'); var a = Array.CreateInstance(t.GetElementType(), parts.Length); for (int i = 0; i < parts.Length; i++) a.SetValue(Convert(parts[i], t.GetElementType()), i); return a; }
        if (t == typeof(Vector3) || t == typeof(Quaternion))
        {
            // Quaternion takes x,y,z,w. Too few numbers throw an index error, and extra numbers
            // are ignored.
            var x = s.Split(',').Select(F).ToArray();
            return t == typeof(Vector3) ? new Vector3(x[0], x[1], x[2]) : (object)new Quaternion(x[0], x[1], x[2], x[3]);
        }
        // The first one-argument constructor found is used, and the whole text is converted to its
        // parameter's type by these same rules.
        if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.GetConstructors().FirstOrDefault(k => k.GetParameters().Length == 1) is ConstructorInfo ctor)
            return ctor.Invoke(new[] { Convert(s, ctor.GetParameters()[0].ParameterType) }); // e.g. a SplinePoint from x,y,z
        // Any other word, "false" and "True" included, gives false, because the comparison is
        // case-sensitive.
        if (t == typeof(bool)) return s == "true" || s == "on" || s == "1";
        // Enum names are case-sensitive, and a number is read as the enum's underlying value.
        if (t.IsEnum) return Enum.Parse(t, s);
        // For a component type, the component of that type on the named object is given, which is
        // null when the object has none.
        if (typeof(UnityEngine.Object).IsAssignableFrom(t)) { var go = Find(s); return t == typeof(GameObject) ? go : (object)go.GetComponent(t); }
        // Numbers are parsed with the invariant culture, so decimals take a point.
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The hash of the Animator bool that Describe reads to tell a shown panel from a hidden one.
    /// </summary>
    static readonly int visible = Animator.StringToHash("Visible");

    /// <summary>The panels on show and the texts under them: what is on screen.</summary>
    public static string Show(GameObject root)
    {
        var sb = new StringBuilder();
        // With no root, every top-level object is walked. Lines are indented two spaces for each
        // level below the root where the walk began.
        var roots = root != null ? new[] { root } : Engine.Scene().Where(g => g.transform.parent == null).ToArray();
        foreach (var r in roots) Describe(r.transform, sb, 0);
        // TrimEnd drops the final line break; a screen with nothing shown gives an empty string.
        return sb.ToString().TrimEnd();
    }

    static void Describe(Transform t, StringBuilder sb, int depth)
    {
        var go = t.gameObject;
        // An inactive object ends the walk for its whole subtree.
        if (!go.activeInHierarchy) return;
        var anim = go.GetComponent<Animator>();
        // The return comes before the walk into the children, so everything under a hidden panel
        // is skipped, even active objects.
        if (anim != null && !anim.GetBool(visible)) return; // a panel that is hidden
        if (anim != null) sb.AppendLine(new string(' ', depth * 2) + "[" + go.name + "]"); // a panel on show
        // The first text source found wins, in this order: InputField, Text, TMP_Text, DotMatrix.
        string text = go.GetComponent<InputField>()?.text ?? go.GetComponent<Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text
                      ?? go.GetComponent<Leguar.DotMatrix.DotMatrix>()?.GetController().Text;
        // A toggle's text is prefixed with [x] or [ ], so a toggle with no text still prints a
        // line.
        if (go.GetComponent<Toggle>() is Toggle tg) text = (tg.isOn ? "[x] " : "[ ] ") + text;
        // Line breaks become " / " so that each object stays on one line.
        if (!string.IsNullOrEmpty(text)) sb.AppendLine(new string(' ', depth * 2) + go.name + ": " + text.Replace("\n", " / "));
        foreach (Transform c in t) Describe(c, sb, depth + 1);
    }

    static string Ant(string[] w)
    {
        // Unknown sensor names map to 0, which the check below rejects. stick, resistance and off
        // are handled before that check.
        byte type = w[1] switch { "footpod" => AntSimulation.FootpodType, "hr" => AntSimulation.HeartRateType, "power" => AntSimulation.PowerType, "fec" => AntSimulation.FitnessEquipmentType, _ => (byte)0 };
        if (w[1] == "stick") { AntSimulation.UsbStickPresent = w[2] == "on"; return null; }
        // Prints "none" when there is no FE-C sensor or when its resistance has no value.
        if (w[1] == "resistance") return "FE-C trainer resistance: " + (AntSimulation.FindSensor(AntSimulation.FitnessEquipmentType)?.ResistancePercent?.ToString(CultureInfo.InvariantCulture) ?? "none") + " %";
        if (w[1] == "off")
        {
            // Any name other than footpod, hr or power removes the FE-C sensor, and removing an
            // absent sensor does nothing.
            type = w[2] switch { "footpod" => AntSimulation.FootpodType, "hr" => AntSimulation.HeartRateType, "power" => AntSimulation.PowerType, _ => AntSimulation.FitnessEquipmentType };
            var gone = AntSimulation.FindSensor(type);
            if (gone != null) AntSimulation.RemoveSensor(gone);
            return null;
        }
        if (type == 0) return "! ant stick|footpod|hr|power|fec|off|resistance";
        // The first command for a type adds its sensor, with device number 1000 plus the type
        // number. Later commands for that type change the same sensor's values.
        var s = AntSimulation.FindSensor(type) ?? AntSimulation.AddSensor(type, (ushort)(1000 + type));
        switch (w[1])
        {
            // Cadence keeps its previous value when the optional word is left out.
            case "footpod": s.Speed = F(w[2]); if (w.Length > 3) s.Cadence = F(w[3]); break;
            case "hr": s.HeartRate = F(w[2]); break;
            case "power": s.Power = F(w[2]); if (w.Length > 3) s.Cadence = F(w[3]); break;
            case "fec": s.Speed = F(w[2]); s.Power = F(w[3]); if (w.Length > 4) s.Cadence = F(w[4]); break;
        }
        return "sensor " + s.DeviceType + " #" + s.DeviceNumber + " in range";
    }

    /// <summary>
    /// Entry points of the native BLE simulation; each on/off flag is passed as 1 or 0.
    /// </summary>
    [DllImport("VisualBGLibExe")] static extern void sim_setDonglePresent(int present);
    [DllImport("VisualBGLibExe")] static extern void sim_setDeviceInRange(int inRange);
    [DllImport("VisualBGLibExe")] static extern void sim_setDetectedType(int type);
    [DllImport("VisualBGLibExe")] static extern void sim_setSpeed(float speed);
    [DllImport("VisualBGLibExe")] static extern void sim_setCadence(int cadence);
    [DllImport("VisualBGLibExe")] static extern void sim_setHR(int hr);
    [DllImport("VisualBGLibExe")] static extern int sim_getResistanceTrainer();
    [DllImport("VisualBGLibExe")] static extern void sim_setMoonRun(int found, int jumps, int squats, int rightTurns, int leftTurns);
    [DllImport("VisualBGLibExe")] static extern void sim_setDirection(int direction);

    static string Ble(string[] w)
    {
        switch (w[1])
        {
            case "dongle": sim_setDonglePresent(w[2] == "on" ? 1 : 0); break;
            case "device": sim_setDeviceInRange(w[2] == "on" ? 1 : 0); break;
            case "speed": sim_setSpeed(F(w[2])); break;
            case "hr": sim_setHR(int.Parse(w[2])); break;
            case "resistance": return "FTMS trainer resistance: " + sim_getResistanceTrainer();
            case "cadence": sim_setCadence(int.Parse(w[2])); break;
            case "type": sim_setDetectedType(int.Parse(w[2])); break;
            case "moonrun": // the motion sensor's counts of jumps, squats and turns since it was found
                // off clears the found flag and all four counts. Otherwise found is set to 1, and
                // the four words follow in the order jumps, squats, right turns, left turns.
                if (w[2] == "off") sim_setMoonRun(0, 0, 0, 0, 0);
                else sim_setMoonRun(1, int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]), int.Parse(w[5]));
                break;
            case "direction": sim_setDirection(int.Parse(w[2])); break;
            default: return "! ble dongle|device|speed|hr|cadence|type|resistance|moonrun|direction";
        }
        return null;
    }

    /// <summary>The values that NetworkPlayer.OnPhotonSerializeView writes, in that order.</summary>
    static readonly Type[] AvatarState = { typeof(Vector3), typeof(bool), typeof(int), typeof(float), typeof(float), typeof(bool), typeof(float), typeof(float), typeof(double) };

    /// <summary>The other people online: their rooms, and what their own clients do as PUNMenu and
    /// PUNMultiplayerManager would (properties on joining, the avatar, its state, RPCs); what the local client sent.</summary>
    static string PhotonCommand(string[] w)
    {
        switch (w[1])
        {
            // Every player listed with the room joins with character 0 and fitness level 3,
            // through Joined.
            case "room": PhotonSimulation.AddRoom(w[2], byte.Parse(w[3]), Joined(0, 3), w.Skip(4).ToArray()); return null;
            // Character and fitness level default to 0 and 3 when left out.
            case "player": PhotonSimulation.AddPlayer(w[2], w[3], Joined(w.Length > 4 ? int.Parse(w[4]) : 0, w.Length > 5 ? int.Parse(w[5]) : 3)); return null;
            case "server": PhotonSimulation.ServerReachable = w[2] == "on"; return null;
            // The search covers only the other players in the local client's current room, by
            // nickname.
            case "spawn": return Spawn(PhotonNetwork.otherPlayers.FirstOrDefault(p => p.NickName == w[2]) ?? throw new ArgumentException("no other player '" + w[2] + "' in the room"));
            // The nine words after the view are converted one by one to AvatarState's types:
            // position x,y,z, sensor flag, waypoint, two floats, jump flag, two floats and a
            // double. Fewer words throw an index error.
            case "state": PhotonSimulation.SendState(ViewID(w[2]), AvatarState.Select((t, i) => Convert(w[3 + i], t)).ToArray()); return null;
            case "rpc": return Rpc(ViewID(w[2]), w[3], w.Skip(4).ToArray());
            case "sent":
                // RPCs are listed first, then each view's states, one line apiece.
                return string.Join("\n", PhotonSimulation.SentRpcs.Select(r => "RPC " + r.method + "(" + string.Join(", ", r.args.Select(Format)) + ") to " + r.target + " on view " + r.view)
                    .Concat(PhotonSimulation.SentStates.Select(v => "view " + v.Key + " state: " + string.Join(", ", v.Value.Select(Format)))));
            default: return "! photon room|player|server|spawn|state|rpc|sent";
        }
    }

    /// <summary>What a player's PUNMenu sets on joining a room: the start slot of the newest player, character, fitness level.</summary>
    static Func<int, ExitGames.Client.Photon.Hashtable> Joined(int character, int fitlev) => count =>
        new ExitGames.Client.Photon.Hashtable { { "spawn", Preferences.num2MultiplayerPosition(count - 1) }, { "character", character }, { "fitlev", fitlev } };

    /// <summary>What another player's PUNMultiplayerManager does at the race's start: its character's prefab of the level
    /// (named as Niveau's), on the first waypoint of its slot's lane.</summary>
    static string Spawn(PhotonPlayer p)
    {
        // The level's data comes from the Niveau component on the object named Parametres.
        Niveau niv = Find("Parametres").GetComponent<Niveau>();
        // The slot is the "spawn" property set through Joined when the player joined.
        int slot = (int)p.CustomProperties["spawn"];
        // The avatar takes the position and rotation of the first target on its slot's waypoint
        // lane.
        Transform at = niv.waypoints[slot].targets[0];
        // The character property indexes the level's prefab array, and the prefab's name is what
        // gets instantiated.
        string prefab = niv.playerPrefabs[(int)p.CustomProperties["character"]].name;
        int[] views = PhotonSimulation.Instantiate(p, prefab, at.position, at.rotation);
        return p.NickName + ": " + prefab + " in slot " + slot + " at " + at.position + ", view " + string.Join(", ", views);
    }

    /// <summary>Another client calls the [PunRPC] method of the view's object, with the arguments typed for its parameters.</summary>
    static string Rpc(int viewID, string method, string[] args)
    {
        // The object is the first in scene order with any PhotonView of this ID; every view on an
        // object is checked.
        GameObject go = Engine.Scene().FirstOrDefault(g => g.GetComponents<PhotonView>().Any(v => v.viewID == viewID)) ?? throw new ArgumentException("no view " + viewID);
        // Every script on that object is searched, private methods included. A method matches only
        // if it has the name, carries [PunRPC] (inherited attributes count) and takes as many
        // parameters as there are words.
        MethodInfo m = go.GetComponents<MonoBehaviour>().SelectMany(mb => mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .FirstOrDefault(x => x.Name == method && x.IsDefined(typeof(PunRPC), true) && x.GetParameters().Length == args.Length)
            ?? throw new ArgumentException("no [PunRPC] " + method + " with " + args.Length + " arguments on view " + viewID);
        // The words are converted to the method's parameter types before they go to the simulated
        // network.
        PhotonSimulation.RPC(viewID, method, m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
        return null;
    }

    /// <summary>A view's ID as typed, or the view of the named object.</summary>
    static int ViewID(string s) => int.TryParse(s, out int id) ? id : Find(s).GetComponent<PhotonView>().viewID;
}
