// The Unity player's part: builds the scene, runs frames and turns typed commands (one a line on
// standard input) into taps, drags and calls. After each command it prints the top panel, the game
// state and the texts that changed; logs from the game and the stand-ins go to standard error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    // A command the player cannot do now (hidden button, unknown object ...).
    class Refused : Exception { public Refused(string message) : base(message) { } }

    /// <summary>
    /// Length in screen pixels of the drag that Steer holds from the centre. Only the direction of
    /// the typed vector is kept, so `steer 3 4` and `steer 30 40` both end at centre + (0.6, 0.8) ×
    /// 100 = centre + (60, 80).
    /// </summary>
    const float SteerPixels = 100f;
    /// <summary>
    /// Keyed by the text component's instance ID. Print compares each text against it so that only
    /// texts changed since the last Print are written. Entries are never removed.
    /// </summary>
    static readonly Dictionary<int, string> printedTexts = new Dictionary<int, string>();
    /// <summary>
    /// The log hook appends to records, and ShowRecords prints them bit by bit. errors holds
    /// exception messages until the next Print writes them and clears the list.
    /// </summary>
    static readonly List<string> records = new List<string>(), errors = new List<string>();
    /// <summary>
    /// Index into records of the first entry `show` has not printed yet.
    /// </summary>
    static int shownRecords;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // `--seed N` anywhere in the arguments seeds UnityEngine.Random before the scene is built.
        // The bound i + 1 < args.Length ignores a trailing `--seed` with no value, and a
        // non-integer value throws from int.Parse before anything runs.
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--seed")
                UnityEngine.Random.InitState(int.Parse(args[++i], CultureInfo.InvariantCulture));

        // What the stand-ins log ("[GameAnalytics] ...", "[MoPub] ...", platform calls) is kept for `show`.
        string[] standIns = { "[", "Application.", "AndroidJava", "Handheld", "Social" };
        // Hooked before the scene is built, so messages logged while components wake are caught
        // too. Exceptions go to errors for the next status line. Other messages are kept only when
        // they start with one of the standIns prefixes.
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Exception)
                errors.Add(message);
            else if (standIns.Any(message.StartsWith))
                records.Add(message);
        };

        Host.RegisterScene(Scene.Build); // builds the scene now, and again on SceneManager.LoadScene(0)
        // A tenth of a second of frames lets the new scene wake and update before the first status
        // is printed. The same step follows every successful command.
        Host.Run(0.1f);
        Print();

        string line;
        // Reading stops at end of input, so a piped script ends the run at its last line just as
        // `quit` would.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are neither echoed nor given frames.
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try
            {
                // On quit, the loop breaks without running frames or printing, and goes straight
                // to Host.Quit.
                if (Execute(line))
                    break;
                Host.Run(0.1f);
            }
            catch (Exception e)
            {
                // Reflection wraps exceptions thrown inside an invoked method (Call's Invoke) in
                // TargetInvocationException. Unwrapping it prints the game's own message.
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Console.WriteLine("! " + e.Message);
                // Refused is an expected outcome, so only its message is shown. Any other
                // exception also gets its full trace on standard error. In both cases the frames
                // for this command are skipped, but Print still runs.
                if (!(e is Refused))
                    Console.Error.WriteLine(e);
            }
            Print();
        }
        // Reached on `quit` or at end of input. The exit code is 0 either way, even when commands
        // failed.
        Host.Quit();
        return 0;
    }

    // Runs one command (tests may drive the example in-process); true means quit.
    public static bool Execute(string line)
    {
        // The line must hold at least one word, because words[0] is read unconditionally. Main
        // never passes a blank line.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // rest is everything after the first space, with inner spacing kept, so `tap Canvas/Some
        // Panel` keeps its space inside the path.
        string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
        switch (words[0])
        {
            case "tap": Tap(Find(rest)); break;
            // For `type Field  hello  world`, rest is "Field  hello  world". Cutting off words[1]
            // and trimming leaves "hello  world". With no text after the field name, the field is
            // set to "".
            case "type": TypeText(Find(words[1]), words.Length > 2 ? rest.Substring(words[1].Length).Trim() : ""); break;
            // Both numbers are parsed with the invariant culture, so decimals use a dot, as in
            // `steer 0.5 -1`.
            case "steer": Steer(Parse<float>(words[1]), Parse<float>(words[2])); break;
            // Jumps the skins scroll view straight to the given page index rather than simulating
            // a drag.
            case "swipe": UIManager.Instance.skinsPanel.scrollSnap.GoToScreen(Parse<int>(rest)); break;
            // Arguments are single words after the method name, so no argument can contain a
            // space.
            case "call": Call(Find(words[1]), words[2], words.Skip(3).ToArray()); break;
            case "wait": Host.Run(Parse<float>(rest)); break;
            case "choose": FileBrowser.Answer(rest); break;
            case "cancel": FileBrowser.Cancel(); break;
            // Marks Escape as pressed for the input the game reads, as the device back button
            // would.
            case "back": Input.SetKeyDown(KeyCode.Escape); break;
            case "failad": MoPub.FailNextAd = true; break;
            case "show": ShowRecords(); break;
            case "quit": return true;
            // An unknown word prints the command list and returns false, so frames still run
            // afterwards.
            default: Console.WriteLine("? commands: tap type steer swipe call wait choose cancel back failad show quit"); break;
        }
        return false;
    }

    // ---- input ----

    static Vector2 Centre => new Vector2(Screen.width / 2f, Screen.height / 2f);

    // A Button is clicked (only when shown and interactable); other objects get pointer down/click.
    static void Tap(GameObject go)
    {
        // Hidden objects are refused before any other check.
        if (!go.activeInHierarchy)
            throw new Refused(Path(go) + " is not shown");
        Panel popup = TopPopup();
        // Covered means inside the pop-up's parent (the canvas that holds all panels) but outside
        // the pop-up itself. With the rate pop-up on top, a button under MainPanel is refused and
        // one under RatePanel passes. World objects are not under that parent and are never
        // checked.
        if (popup != null && go.transform.IsChildOf(popup.transform.parent) && !go.transform.IsChildOf(popup.transform))
            throw new Refused(Path(go) + " is covered by the " + popup.panelType + " pop-up");
        Selectable selectable = go.GetComponent<Selectable>();
        if (selectable != null && !selectable.IsInteractable())
            throw new Refused(Path(go) + " is not interactable");
        // Both positions are the screen centre, so a handler that reads the pointer sees a press
        // and release in the same spot.
        var data = new PointerEventData { position = Centre, pressPosition = Centre };
        MonoBehaviour[] scripts = go.GetComponents<MonoBehaviour>();
        bool handled = false;
        // Every pointer-down handler runs before any click handler, the same order as a real press
        // and release. An object with only one kind of handler still counts as tapped.
        foreach (MonoBehaviour s in scripts)
            if (s is IPointerDownHandler down) { down.OnPointerDown(data); handled = true; }
        foreach (MonoBehaviour s in scripts)
            if (s is IPointerClickHandler click) { click.OnPointerClick(data); handled = true; }
        // Nothing handled the tap, so the command is refused rather than silently ignored.
        if (!handled)
            throw new Refused(Path(go) + " takes no taps");
    }

    // The pop-up on top of the UI (it takes the taps meant for what lies under it), if any.
    static Panel TopPopup()
    {
        // Reads UIManager's private field by name. If the name stops matching, GetField returns
        // null and this line throws.
        var top = (Panel)typeof(UIManager).GetField("topPanelOrPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIManager.Instance);
        // A full panel on top gives null, so Tap then checks nothing for covering.
        return top != null && top.isCurrentlyPopup && top.gameObject.activeInHierarchy ? top : null;
    }

    static void TypeText(GameObject go, string text)
    {
        if (!go.activeInHierarchy)
            throw new Refused(Path(go) + " is not shown");
        // TextMeshPro fields are tried before legacy ones. After the text is set, onEndEdit is
        // invoked by hand with the same text, so listeners that act when editing ends run once per
        // `type` command.
        if (go.GetComponent<TMP_InputField>() is TMP_InputField tmp)
        {
            tmp.text = text;
            tmp.onEndEdit.Invoke(text);
        }
        else if (go.GetComponent<InputField>() is InputField field)
        {
            field.text = text;
            field.onEndEdit.Invoke(text);
        }
        else
            throw new Refused(Path(go) + " is no input field");
    }

    // Lifts the finger, then (unless 0 0) presses at the screen centre and holds it dragged in
    // that direction; the input stand-in applies one change per frame.
    static void Steer(float x, float y)
    {
        // Lifting first makes each steer a fresh touch: a release, then a press at the centre,
        // then the drag. The input applies these one per frame.
        Input.SetTouch(false, Centre);
        if (x == 0f && y == 0f)
            return;
        Input.SetTouch(true, Centre);
        // `steer 1 0` holds the finger at centre + (100, 0). `steer -2 0` holds it at centre −
        // (100, 0).
        Input.SetTouch(true, Centre + new Vector2(x, y).normalized * SteerPixels);
    }

    // What a scene-wired event or an animation event would call: a method of a component of the object.
    static void Call(GameObject go, string method, string[] args)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            // Non-public methods are searched as well, since event wiring can target them. The
            // first component and method that fit and convert are invoked.
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] ps = m.GetParameters();
                // A method qualifies if the name matches, it has at least as many parameters as
                // there are arguments, and every parameter past the given ones is optional. `call
                // X Foo 3` therefore fits Foo(int a, int b = 2), with b taken from its default.
                if (m.Name != method || args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.IsOptional))
                    continue;
                object[] values;
                // A conversion error does not fail the command. It moves on to the next candidate,
                // so with Foo(int) and Foo(string), the argument `abc` fails the int parse and can
                // still match the string overload.
                try { values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray(); }
                catch (FormatException) { continue; }
                catch (ArgumentException) { continue; }
                catch (InvalidCastException) { continue; }
                object result = m.Invoke(c, values);
                // A method returning IEnumerator is started as a coroutine on its component, the
                // way an event starting a coroutine behaves, instead of being discarded unrun.
                if (result is IEnumerator routine)
                    ((MonoBehaviour)c).StartCoroutine(routine);
                else if (m.ReturnType != typeof(void))
                    Console.WriteLine("= " + result);
                return;
            }
        }
        throw new Refused(Path(go) + " has no method " + method + " taking " + args.Length + " argument(s)");
    }

    static object Convert(string text, System.Type type)
    {
        // Enum names are case-insensitive, so `main` converts to Main. Enum.Parse also accepts a
        // numeric string.
        if (type.IsEnum)
            return Enum.Parse(type, text, true);
        if (type == typeof(string))
            return text;
        // The invariant culture keeps "0.5" a half on any machine. Text that does not fit the type
        // throws, and Call treats that as a non-matching candidate.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static T Parse<T>(string text) => (T)Convert(text, typeof(T));

    // ---- objects by path ----

    static string Path(GameObject go)
    {
        // Prefixes each ancestor's name with "/", giving for example
        // "Canvas/MainPanel/SettingsPopup".
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    // Every object under the scene's roots and under the shown roots the game made, shown or not.
    static IEnumerable<GameObject> AllObjects()
    {
        // The scene's recorded roots come first, and they are listed even when inactive. Destroyed
        // roots compare equal to null and are dropped. Roots of active transforms the game created
        // later, such as pool copies, are appended once each.
        var roots = Scene.Roots.Where(go => go != null).Select(go => go.transform).ToList();
        roots.AddRange(UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct().Except(roots));
        // Roots are pushed reversed and children last-first, so popping walks depth-first in
        // hierarchy order: a root, its first child and that child's subtree, and only then the
        // next sibling.
        var stack = new Stack<Transform>(Enumerable.Reverse(roots));
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--)
                stack.Push(t.GetChild(i));
        }
    }

    // A full path from the root, or a unique trailing part of one (shown objects win a tie).
    public static GameObject Find(string path)
    {
        // Slashes at either end are trimmed, so "/Canvas/MainPanel/" finds the same object as
        // "Canvas/MainPanel".
        path = path.Trim('/');
        // A partial path matches only at a name boundary. "MenuButton" matches
        // ".../MenuButtons/MenuButton" but not ".../XMenuButton", because the "/" must precede it.
        var matches = AllObjects().Where(go => { string p = Path(go); return p == path || p.EndsWith("/" + path); }).ToList();
        if (matches.Count > 1)
        {
            var exact = matches.Where(go => Path(go) == path).ToList();
            var shown = matches.Where(go => go.activeInHierarchy).ToList();
            // An exact full path wins first, then a single shown object. For "Leaderboard", which
            // exists under both GamePanel and TimeOutPanel, the only shown one is chosen.
            // Otherwise all matches remain and are reported.
            matches = exact.Count == 1 ? exact : shown.Count == 1 ? shown : matches;
        }
        if (matches.Count == 0)
            throw new Refused("no object " + path);
        // The message lists at most four of the matching paths.
        if (matches.Count > 1)
            throw new Refused("several objects match " + path + ": " + string.Join(", ", matches.Take(4).Select(Path)));
        return matches[0];
    }

    // ---- output ----

    static void Print()
    {
        GameManager gm = GameManager.Instance;
        UIManager ui = UIManager.Instance;
        // Before the scene is built, or after the managers are gone, only a placeholder line is
        // printed.
        if (gm == null || ui == null)
        {
            Console.WriteLine("[no scene]");
            return;
        }
        // The pop-up type is added only when it differs from the panel, giving for example "[Main
        // + Rate]".
        Panel.Type top = ui.GetTopPanelOrPopupType(), current = ui.GetCurrentPanelType();
        // Camera.main finds the camera tagged MainCamera. Otherwise the intro camera is used if it
        // is shown, and "none" is printed if neither is available.
        Camera camera = Camera.main != null ? Camera.main : gm.firstSceneCamera.gameObject.activeInHierarchy ? gm.firstSceneCamera : null;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0}{1}] state={2} type={3} score={4} timer={5:0.0} camera={6}",
            current, top != current ? " + " + top : "", gm.gameState, gm.gameType, gm.player.score, gm.roundTimer,
            camera != null ? camera.name : "none"));
        foreach (string error in errors)
            Console.WriteLine("  ! " + error);
        // Each error is printed once and then cleared.
        errors.Clear();

        var texts = new List<(string path, string text, int id)>();
        // FindObjectsOfType returns only active objects, so texts on hidden panels are neither
        // listed nor recorded until they are shown.
        foreach (TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            texts.Add((Path(t.gameObject), t.text, t.GetInstanceID()));
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            texts.Add((Path(t.gameObject), t.text, t.GetInstanceID()));
        // Ordinal sorting by path keeps the output order the same from run to run.
        foreach (var t in texts.OrderBy(t => t.path, StringComparer.Ordinal))
        {
            // When TryGetValue fails, old is null, so a text seen for the first time is recorded.
            // It is printed only if it is not empty.
            if (printedTexts.TryGetValue(t.id, out string old) && old == t.text)
                continue;
            printedTexts[t.id] = t.text;
            // A text that was printed before and has now become empty prints as "" because old is
            // not null.
            if (old != null || t.text.Length > 0)
                Console.WriteLine("  " + t.path + " = \"" + t.text.Replace("\n", "\\n") + "\"");
        }
    }

    static void ShowRecords()
    {
        // Prints only the records added since the last `show`.
        for (; shownRecords < records.Count; shownRecords++)
            Console.WriteLine("  " + records[shownRecords]);
    }
}
