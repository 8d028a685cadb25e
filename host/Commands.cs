// The typed commands: what a tap, the engine, the network or the OS would do. A command that acts
// ends its frame, as a tap does in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Run sends each line to a handler chosen by its first word. Handlers report bad input by
    /// throwing CommandError, which Run catches and prints; other exceptions are not caught here.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Used by Access and Send, so private and static fields, properties and RPC methods are
        /// found as well as public ones; FlattenHierarchy adds static members that base types
        /// declare.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// Run catches only this exception type, and its message becomes the command's whole
        /// output.
        /// </summary>
        class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }

        /// <summary>Runs one command and returns what it prints.</summary>
        public static string Run(string line)
        {
            // An empty or all-whitespace line gives no words, so it prints nothing and runs no
            // frame.
            List<string> words = Split(line);
            if (words.Count == 0)
                return string.Empty;
            List<string> args = words.Skip(1).ToList();
            try
            {
                // Commands wrapped in Act also run a frame. get, wait, open, offline, ping,
                // speedhack, list and quit return without one, so a get can read a value without
                // advancing the game.
                switch (words[0])
                {
                    case "call":
                        return Act(Call(args));
                    case "get":
                        return Show(Access(args, false));
                    case "set":
                        // Show runs before Act, so the printed value is the member as read back
                        // right after the assignment, before the frame's scripts can change it.
                        return Act(Show(Access(args, true)));
                    case "wait":
                        Engine.Run(Number(args));
                        return string.Empty;
                    case "hit":
                        return Act(Hit(args));
                    case "join":
                        // When nobody joins, the reason is picked from the room's state in this
                        // order: no room, then a closed room, and otherwise the room is reported
                        // full.
                        PhotonPlayer p = PhotonCloud.PlayerJoins();
                        Room joined = PhotonNetwork.room;
                        return Act(p != null ? "player " + p.ID + " joins" : "nobody joins: " + (joined == null ? "not in a room" : !joined.open ? "the room is closed" : "the room is full"));
                    case "open":
                        // Number parses only the first word of the list it gets, so Skip(1) and
                        // Skip(2) pick out MAX and C0. For example, "open lobby 4 0 duel" opens
                        // lobby "lobby" with 4 and 0, then renames the room "duel".
                        if (args.Count < 3)
                            throw new CommandError("open LOBBY MAX C0 [NAME]");
                        Room room = PhotonCloud.OpenRoom(args[0], (int)Number(args.Skip(1).ToList()), (int)Number(args.Skip(2).ToList()));
                        // Only the fourth word names the room; a name with spaces must be quoted
                        // so Split keeps it as one word.
                        room.name = args.Count > 3 ? args[3] : room.name;
                        return "a player elsewhere waits in room " + room.name;
                    case "leave":
                        // Number throws when there are no arguments, so args[0] always exists by
                        // the time the message is built.
                        return Act(PhotonCloud.PlayerLeaves((int)Number(args)) ? "player " + args[0] + " leaves" : "no player " + args[0] + " elsewhere in the room");
                    case "drop":
                        PhotonCloud.Drop();
                        return Act("the connection drops");
                    case "offline":
                        PhotonCloud.Unreachable = true;
                        return "the Photon server can't be reached";
                    case "ping":
                        // The parsed float is truncated, so "ping 80.7" sets 80.
                        PhotonCloud.Ping = (int)Number(args);
                        return string.Empty;
                    case "send":
                        return Act(Send(args));
                    case "remote":
                        return Act(Remote(args));
                    case "speedhack":
                        Engine.SpeedHack = Number(args);
                        // The message repeats the word as typed, not the parsed value, so "2.50"
                        // prints as "2.50".
                        return "the game clock runs " + args[0] + " times as fast as the device clock";
                    case "pause":
                        Engine.Pause();
                        return Act("the app went to the background");
                    case "list":
                        StringBuilder list = new StringBuilder();
                        // Only root objects start a listing; List walks each one's children
                        // itself, so starting from a child would print it twice.
                        foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null))
                            List(go, 0, list);
                        // TrimEnd drops the newline that the last AppendLine leaves.
                        return list.ToString().TrimEnd();
                    case "quit":
                        // The flag is only read by Main's loop before it reads the next line, so
                        // quit takes effect after this line's output.
                        Engine.QuitRequested = true;
                        return string.Empty;
                    default:
                        return "unknown command: " + words[0];
                }
            }
            catch (CommandError e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// The output is computed by the caller before the frame runs, so it describes the state
        /// just before that frame.
        /// </summary>
        static string Act(string output)
        {
            Engine.Frame();
            return output;
        }

        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            // The extra space makes the last word end like any other, so it is added without a
            // check after the loop.
            foreach (char c in line.Trim() + " ")
            {
                // A quote only toggles quoting and is never kept. Text such as a"b c"d becomes the
                // single word ab cd.
                if (c == '"')
                {
                    quoted = !quoted;
                    // A word is started even when nothing follows the quote, so "" gives an empty
                    // word instead of nothing.
                    word = word ?? new StringBuilder();
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (word != null)
                        words.Add(word.ToString());
                    word = null;
                }
                else
                    (word = word ?? new StringBuilder()).Append(c);
            }
            return words;
        }

        static float Number(List<string> args)
        {
            float value;
            // Invariant culture means "1.5" parses on any locale, while "1,5" fails because the
            // style does not allow thousands separators.
            if (args.Count == 0 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new CommandError("a number is needed");
            return value;
        }

        static string PathOf(GameObject go)
        {
            // Names are joined from the root down with slashes, e.g.
            // Canvas/friends_menu/friends_key.
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        /// <summary>An object by name or by the end of its path, active or not; NAME#N is the Nth of that name.</summary>
        public static GameObject Find(string spec)
        {
            // TryParse sets nth to 0 when it fails, so the else branch restores 1. A spec such as
            // "star_1#x" is then matched whole, as a name containing '#'.
            int nth = 1;
            int hash = spec.LastIndexOf('#');
            // hash > 0 keeps a spec that starts with '#' as a plain name. For example,
            // "text_ping#2" looks for the second object named or ending in text_ping.
            if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out nth))
                spec = spec.Substring(0, hash);
            else
                nth = 1;
            // A match is an exact name, a full path, or a path ending after a slash, taken in
            // Engine.Objects order. For #0 the skip count is -1, so nothing is skipped and the
            // first match is returned.
            return Engine.Objects.Where(go => go.name == spec || PathOf(go) == spec || PathOf(go).EndsWith("/" + spec)).Skip(nth - 1).FirstOrDefault();
        }

        /// <summary>OBJECT COMPONENT.MEMBER: the object's name may hold spaces.</summary>
        static object Target(List<string> args, out string member, out int next)
        {
            // Split points are tried from the shortest object name up. For "Main Camera
            // SmoothCameraScript.enabled", i=1 is skipped because "Camera" has no dot; at i=2
            // Find("Main Camera") succeeds, giving type SmoothCameraScript and member enabled.
            for (int i = 1; i < args.Count; i++)
            {
                // LastIndexOf lets the type part hold dots:
                // "Prime31.StoreKitEventListener.enabled" splits into a full type name and member
                // enabled. A dot at index 0 is not a type prefix.
                int dot = args[i].LastIndexOf('.');
                if (dot <= 0)
                    continue;
                GameObject go = Find(string.Join(" ", args.Take(i)));
                if (go == null)
                    continue;
                string type = args[i].Substring(0, dot);
                member = args[i].Substring(dot + 1);
                next = i + 1;
                // "GameObject" as the type targets the object itself, so its own members such as
                // name can be read.
                if (type == "GameObject")
                    return go;
                // If an object has several components of that type, the first returned by
                // GetComponents is used.
                Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == type || x.GetType().FullName == type);
                if (c == null)
                    throw new CommandError(PathOf(go) + " has no component " + type);
                return c;
            }
            // Reached when no word after the first both has a type prefix and follows a name Find
            // resolves.
            throw new CommandError("no object found: " + string.Join(" ", args));
        }

        static string Call(List<string> args)
        {
            string name;
            int next;
            object target = Target(args, out name, out next);
            string[] values = args.Skip(next).ToArray();
            // Only public instance methods are considered, matched by name and argument count.
            // Among overloads with the same count, the first one GetMethods returns wins.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == values.Length);
            if (method == null)
                throw new CommandError(target.GetType().Name + " has no public method " + name + " taking " + values.Length + " arguments");
            // Each remaining word is converted to its parameter's type, so a failed conversion is
            // reported before anything is invoked.
            object[] parameters = method.GetParameters().Select((p, i) => Convert(values[i], p.ParameterType)).ToArray();
            object result = null;
            try { result = method.Invoke(target, parameters); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace); }
            return method.ReturnType == typeof(void) ? string.Empty : Show(result);
        }

        /// <summary>Reads a field or property, or sets it to the value that follows, as the inspector would.</summary>
        static object Access(List<string> args, bool write)
        {
            string name;
            int next;
            object target = Target(args, out name, out next);
            // A field is looked up first; a property with the same name is only tried when no
            // field is found.
            FieldInfo field = target.GetType().GetField(name, Members);
            PropertyInfo property = field == null ? target.GetType().GetProperty(name, Members) : null;
            if (field == null && property == null)
                throw new CommandError(target.GetType().Name + " has no member " + name);
            Type type = field != null ? field.FieldType : property.PropertyType;
            if (write)
            {
                if (next >= args.Count)
                    throw new CommandError("a value is needed");
                // The value is every remaining word joined by single spaces, so "set X Text.text
                // hello world" sets "hello world".
                object value = Convert(string.Join(" ", args.Skip(next)), type);
                if (field != null)
                    field.SetValue(target, value);
                else
                    property.SetValue(target, value);
            }
            // After a write, the value is read back, so the caller sees what the field or property
            // holds afterwards.
            return field != null ? field.GetValue(target) : property.GetValue(target);
        }

        static object Convert(string text, Type type)
        {
            try
            {
                // The checks run in order: string, enum, vector, Unity object, then anything
                // ChangeType handles, such as int, float or bool.
                if (type == typeof(string))
                    return text;
                if (type.IsEnum)
                    return Enum.Parse(type, text);
                if (type == typeof(Vector2) || type == typeof(Vector3))
                {
                    // "1,2" gives a Vector3 of (1,2,0), since z defaults to 0. A Vector2 needs at
                    // least two numbers.
                    float[] f = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    return type == typeof(Vector2) ? (object)new Vector2(f[0], f[1]) : new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                }
                if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    GameObject go = Find(text);
                    if (go == null)
                        throw new CommandError("no object found: " + text);
                    // For a component type, the component is taken from the found object; the
                    // result is whatever GetComponent returns when the object lacks one.
                    return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
                }
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (!(e is CommandError))
            {
                throw new CommandError("'" + text + "' is not a " + type.Name);
            }
        }

        public static string Show(object value)
        {
            // Unity's bool conversion makes a destroyed object print "null" even though the
            // reference is not null.
            if (value is UnityEngine.Object)
                return (UnityEngine.Object)value ? ((UnityEngine.Object)value).name : "null";
            // Strings are excluded because they are enumerable characters. Other collections print
            // recursively, e.g. an array of two objects as [a, b].
            if (value is IEnumerable && !(value is string))
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Show)) + "]";
            if (value is float)
                return ((float)value).ToString(CultureInfo.InvariantCulture);
            return value == null ? "null" : value.ToString();
        }

        static string Hit(List<string> args)
        {
            for (int i = 1; i < args.Count; i++)
            {
                // The words are cut at every point into two names, and the first cut where both
                // sides are found is used. For "hit PlayerArrow ground", that is i=1.
                GameObject a = Find(string.Join(" ", args.Take(i))), b = Find(string.Join(" ", args.Skip(i)));
                if (a != null && b != null)
                    return Engine.Contact(a, b) ? string.Empty : "no contact: an object is inactive or its collider is off";
            }
            throw new CommandError("two objects are needed: " + string.Join(" ", args));
        }

        /// <summary>send ID OBJECT METHOD [ARGS]: the client of player ID elsewhere sends that RPC to the object's PhotonView.</summary>
        static string Send(List<string> args)
        {
            // The ID is args[0]. Unlike Target, the object is the single word args[1], so a name
            // with spaces must be quoted.
            int id = (int)Number(args);
            GameObject go = args.Count < 3 ? null : Find(args[1]);
            if (go == null || go.GetComponent<PhotonView>() == null)
                throw new CommandError("send ID OBJECT METHOD [ARGS]: an object with a PhotonView is needed");
            string[] values = args.Skip(3).ToArray();
            // Only methods marked PunRPC whose parameter count matches the given values are
            // candidates, searched on every MonoBehaviour of the object.
            MethodInfo method = go.GetComponents<MonoBehaviour>().SelectMany(m => m.GetType().GetMethods(Members))
                .FirstOrDefault(m => m.Name == args[2] && m.IsDefined(typeof(PunRPC), true) && m.GetParameters().Length == values.Length);
            // Without a matching method, the raw strings are passed as the RPC's parameters
            // unconverted.
            object[] parameters = method == null ? values : method.GetParameters().Select((p, i) => Convert(values[i], p.ParameterType)).ToArray();
            if (!PhotonCloud.ReceiveRPC(id, go.GetComponent<PhotonView>(), args[2], parameters))
                throw new CommandError("no player " + id + " elsewhere in the room");
            return string.Empty;
        }

        /// <summary>remote ID X,Y[,Z]: the cube of player ID elsewhere appears there, or, once it is here, its owner sends that position as its ExtraLerp writes it.</summary>
        static string Remote(List<string> args)
        {
            int id = (int)Number(args);
            // The player's own ID is rejected, because this command acts only for a player
            // elsewhere.
            if (args.Count < 2 || PhotonNetwork.room == null || id == PhotonNetwork.player.ID)
                throw new CommandError("in a room, the ID of a player elsewhere and a position are needed");
            Vector3 position = (Vector3)Convert(args[1], typeof(Vector3));
            // Component.tag is the object's tag, so this looks for the cube tagged "Player" that
            // player ID owns.
            PhotonView view = Engine.Objects.Select(go => go.GetComponent<PhotonView>()).FirstOrDefault(v => v != null && v.ownerId == id && v.tag == "Player");
            if (view == null)
                return PhotonCloud.Instantiate(id, "PlayerArrow", position, Quaternion.identity).name + " of player " + id + " appears";
            // The view's current rotation is sent back unchanged, so only the position changes.
            // Both go into a writing stream, position first.
            Quaternion rotation = view.transform.rotation;
            PhotonStream stream = new PhotonStream(true, null);
            stream.Serialize(ref position);
            stream.Serialize(ref rotation);
            PhotonCloud.Receive(view, stream.ToArray());
            return string.Empty;
        }

        static void List(GameObject go, int depth, StringBuilder list)
        {
            // Transform is left out because every object has one. A disabled Behaviour gets "
            // (disabled)".
            string components = string.Join(", ", go.GetComponents<Component>().Where(c => !(c is Transform))
                .Select(c => c.GetType().Name + (c is Behaviour && !((Behaviour)c).enabled ? " (disabled)" : string.Empty)));
            // activeSelf is the object's own flag, so a child of an inactive parent is not marked
            // inactive. Each level indents by two spaces, e.g. "  shield (inactive)".
            list.AppendLine(new string(' ', depth * 2) + go.name + (go.activeSelf ? string.Empty : " (inactive)") + (components.Length > 0 ? "  [" + components + "]" : string.Empty));
            foreach (Transform child in go.transform)
                List(child.gameObject, depth + 1, list);
        }
    }
}
