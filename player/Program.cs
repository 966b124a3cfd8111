// The start of the game here. On a phone the Unity engine loads scene "main" and runs the scripts;
// no engine runs here, so this console program does that part and no more: it starts the engine
// stand-in (runtime-initialize methods, then scene "main"), holds the two scenes (Scenes.cs), and
// passes a person's input, one command a line on stdin, stepping the game at 60 frames a second.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Printed once at start and again after an unknown command; each entry is a first word that
    /// Execute switches on.
    /// </summary>
    public const string Help = "commands: call <Component>.<Method> [arg] | press x y | move x y | release | drag x1 y1 x2 y2 | tap | key escape | background | type <InputField> <text> | wait <seconds> | offline | online | seed <n> | add <Component> | show | quit";

    public static int Main(string[] args)
    {
        // The bound i + 1 < args.Length makes sure a value follows --data, and with several the
        // last one wins. It is set before Boot so that ClientCrypto's files, which are kept under
        // persistentDataPath, use the chosen folder from the start.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") Application.persistentDataPath = args[i + 1];
        }
        // Invariant culture is set for this thread and as the default for threads started later,
        // so numbers parse and print with a dot, e.g. 1.5, on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Boot();
        Console.Out.WriteLine(Help);
        string line;
        // The quit flag is checked before reading, so a quit raised during a frame ends the loop
        // without waiting for another line. A null from ReadLine means stdin has closed.
        while (!Engine.quitRequested && (line = Console.In.ReadLine()) != null)
        {
            if (!Execute(line)) break;
        }
        return 0;
    }

    /// <summary>Starts the engine stand-in and the game from scene "main", then runs its first frame.</summary>
    public static void Boot()
    {
        // Reset clears the previous run, so Boot can be called again. The scenes must be
        // registered before Start can load "main" by name.
        Engine.Reset();
        Scenes.Register();
        Engine.Start("main");
        Engine.Step();
    }

    /// <summary>Runs one command; false when the program should end.</summary>
    public static bool Execute(string line)
    {
        // A null separator splits on any whitespace and empty entries are dropped, so "press  1
        // 2" gives press, 1, 2.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped without stepping a frame.
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        try
        {
            // Cases that return skip the frame step below. Cases that break reach Engine.Step
            // once, so the input takes effect on exactly one frame.
            switch (words[0])
            {
                case "quit": return false;
                case "show": Console.Out.Write(Show()); return true;
                // Runs the engine for the given seconds rather than a single step.
                case "wait": Engine.Run(Number(words[1])); return true;
                case "seed": UnityEngine.Random.InitState(int.Parse(words[1])); return true;
                case "offline": Application.internetReachability = NetworkReachability.NotReachable; return true;
                case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; return true;
                // Coordinates are in world units and are turned into screen points by Screen
                // before they reach Input.
                case "press": Input.Press(Screen(words[1], words[2])); break;
                case "move": Input.mousePosition = Screen(words[1], words[2]); break;
                case "release": Input.Release(); break;
                case "drag":
                    // Each inner Execute steps its own frame, so a drag takes three frames: press,
                    // move, release. Returning here avoids a fourth.
                    Execute("press " + words[1] + " " + words[2]);
                    Execute("move " + words[3] + " " + words[4]);
                    Execute("release");
                    return true;
                case "tap":
                    // Presses at screen point zero, steps one frame while held, then releases and
                    // steps again at the end, two frames in all.
                    Input.Press(Vector3.zero);
                    Engine.Step();
                    Input.Release();
                    break;
                case "key":
                    if (words[1].ToLowerInvariant() != "escape") throw new ArgumentException("only the escape key is known");
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "background":
                    // ToList takes a copy, so handlers that add or remove objects do not change
                    // the sequence being walked.
                    foreach (GameObject go in Engine.AllObjects().ToList()) Engine.SendMessage(go, "OnApplicationPause", true);
                    break;
                // The line is split again into at most three parts so the text keeps its inner
                // spaces: "type InputField_balls 10 20" sets "10 20". With no text the field is
                // set to empty.
                case "type": Type(words[1], line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? string.Empty); break;
                case "add":
                    new GameObject(words[1]).AddComponent(Component(words[1]));
                    break;
                case "call": Call(words[1], words.Length > 2 ? words[2] : null); break;
                default: Console.Out.WriteLine("unknown command: " + words[0] + "\n" + Help); return true;
            }
            Engine.Step();
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.Out.WriteLine("bad command '" + line + "': " + e.Message);
        }
        return !Engine.quitRequested;
    }

    private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// A world point at x, y on the z = 0 plane, converted through the camera tagged MainCamera,
    /// which both scenes create.
    /// </summary>
    private static Vector3 Screen(string x, string y)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(Number(x), Number(y), 0));
    }

    /// <summary>
    /// The game's assembly is searched by full name first; failing that, Engine's assembly is
    /// searched by short name, and the first match wins. Anything not derived from Component is
    /// rejected.
    /// </summary>
    private static Type Component(string name)
    {
        Type type = typeof(GameStage).Assembly.GetType(name) ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
        if (type == null || !typeof(UnityEngine.Component).IsAssignableFrom(type)) throw new ArgumentException("no component " + name);
        return type;
    }

    /// <summary>
    /// Sets the text, then raises onEndEdit as if the person had finished typing, so listeners see
    /// the value at once.
    /// </summary>
    private static void Type(string field, string text)
    {
        GameObject go = GameObject.Find(field);
        if (go == null || go.GetComponent<InputField>() == null) throw new ArgumentException("no input field " + field);
        InputField input = go.GetComponent<InputField>();
        input.text = text;
        input.onEndEdit.Invoke(text);
    }

    /// <summary>The sorting order of the canvas an object sits in: dialogs stack by it.</summary>
    private static int Order(UnityEngine.Component c)
    {
        // Objects whose root has no Canvas rank at -1, below every canvas of order 0 or more.
        Canvas canvas = c.transform.root.GetComponent<Canvas>();
        return canvas != null ? canvas.sortingOrder : -1;
    }

    /// <summary>A button press: the public method on the active component of that type, the top dialog's first.</summary>
    private static void Call(string target, string arg)
    {
        int dot = target.LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("call takes <Component>.<Method>");
        Type type = Component(target.Substring(0, dot));
        // Candidates are active objects holding the component, and the highest root canvas order
        // wins. Since OrderByDescending is stable, ties keep AllObjects' order.
        UnityEngine.Component c = Engine.AllObjects().Where(g => g.activeInHierarchy)
            .Select(g => g.GetComponent(type)).Where(x => x != null).OrderByDescending(Order).FirstOrDefault();
        if (c == null) throw new ArgumentException("no active " + type.Name);
        // Matched by name and by parameter count: none without an argument, one with it. Among
        // overloads the first found is used.
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Length == (arg == null ? 0 : 1));
        if (m == null) throw new ArgumentException("no public method " + target);
        // The argument text is converted to the parameter's type, e.g. "3" to int 3 for an int
        // parameter.
        object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        m.Invoke(c, args);
    }

    private static string State(Button b) { return b.interactable ? "on" : "off"; }

    /// <summary>What a person sees: scene, dialogs (top first), stage, balls, coins, texts, buttons and the grid.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        GameDirector director = GameDirector.Instance;
        UserAssets asset = director.asset;
        List<GameObject> live = Engine.AllObjects().Where(g => g.activeInHierarchy).ToList();
        sb.AppendLine("scene: " + Engine.currentScene);
        // Dialogs are root copies, named with a (Clone) suffix, that carry a Canvas. They are
        // listed highest sorting order first.
        var dialogs = live.Where(g => g.transform.parent == null && g.name.EndsWith("(Clone)") && g.GetComponent<Canvas>() != null)
            .OrderByDescending(g => g.GetComponent<Canvas>().sortingOrder).Select(g => g.name.Replace("(Clone)", ""));
        sb.AppendLine("dialogs: " + string.Join(", ", dialogs.DefaultIfEmpty("none")));
        sb.AppendLine(string.Format("coins: {0}  best stage: {1}  signed in: {2}", asset.CoinRemained, asset.MaxStage, NativePlugins.Instance.IsAuthenticated() ? "yes" : "no"));
        if (director.stage != null)
        {
            GameStage stage = director.stage;
            sb.AppendLine(string.Format("stage: {0}  balls: {1}{2}  flying: {3}  speed: {4}  paused: {5}", stage._stage, stage.countOfBalls,
                stage.isBallDouble ? " (doubled)" : "", live.Count(g => g.GetComponent<BallMovement>() != null) - 1,
                stage.bVelocityMin ? "slow" : "fast", stage.IsPaused ? "yes" : "no"));
        }
        List<string> texts = new List<string>(), buttons = new List<string>();
        foreach (GameObject g in live)
        {
            // Notation texts belong to grid pieces and are printed with the grid below.
            if (g.name.StartsWith("Notation")) continue;
            Text text = g.GetComponent<Text>();
            if (text != null && text.text.Length > 0) texts.Add(g.name + "=\"" + text.text + "\"");
            Button button = g.GetComponent<Button>();
            if (button != null) buttons.Add(g.name + ":" + State(button));
        }
        sb.AppendLine("texts: " + string.Join(" ", texts));
        sb.AppendLine("buttons: " + string.Join(" ", buttons));
        if (director.stage != null)
        {
            sb.AppendLine("bricks (row,column: hits left or item):");
            // Pieces are ordered by row x, then column y, and each row is printed on one line.
            var pieces = director.stage.GetBrickState().Values.Select(o => o.GetComponent<GeneralBrick>()).OrderBy(b => b.x).ThenBy(b => b.y);
            foreach (var row in pieces.GroupBy(b => b.x))
            {
                sb.Append("  row " + row.Key + ":");
                foreach (GeneralBrick b in row)
                {
                    string notation = b.TextNotation != null ? b.TextNotation.GetComponent<Text>().text : "";
                    // A brick shows the hits it has left, plus ? when its notation reads ?, e.g.
                    // [3: 5]. Any other piece shows its tag without it_ and its notation.
                    sb.Append(" [" + b.y + ": " + (b.tag == "brick" ? b.duration + (notation == "?" ? "?" : "") : b.tag.Replace("it_", "") + " " + notation) + "]");
                }
                sb.AppendLine();
            }
            // GuideLine hides its dots by deactivating them, so only the dots currently shown are
            // counted.
            int dots = live.Count(g => g.name == "GuideDot");
            if (dots > 0) sb.AppendLine("guide: " + dots + " dots, " + string.Join(" ", live.Where(g => g.name == "GuideDot").Select(g => ((Vector2)g.transform.position).ToString())));
        }
        return sb.ToString();
    }
}
