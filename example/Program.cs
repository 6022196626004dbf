// The start: plays the Unity player — builds the game's scenes, loads scene 0, steps frames of 1/30 s and runs the commands read from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        // Without --prefs, the prefs file is prefs.json in a TuoLuo folder under the user's local
        // application data folder.
        string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TuoLuo", "prefs.json");
        string updateUrl = null;
        // Arguments are read as flag and value pairs, and a last flag with no value is ignored. An
        // unknown flag is skipped together with the word after it, so [--prefs, a.json, --x] sets
        // prefs to a.json and never reads --x.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--prefs")
            {
                prefs = args[i + 1];
            }
            else if (args[i] == "--update-url")
            {
                updateUrl = args[i + 1];
            }
        }
        // The constructor already loads scene 0 and steps one frame before the first command is
        // read.
        var player = new UnityPlayer(prefs, updateUrl);
        string line;
        // The loop stops at end of input or when Command returns false; all the work happens
        // inside Command, so the body is empty.
        while ((line = Console.ReadLine()) != null && player.Command(line))
        {
        }
        // Reached on both exits, after end of input as well as after quit.
        Engine.Shutdown();
    }
}

/// <summary>The host: the scenes the Unity editor would have held, the frame loop, and the commands.</summary>
public class UnityPlayer
{
    /// <summary>
    /// Kept so the prefs command can print the file.
    /// </summary>
    readonly string prefsFile;
    /// <summary>
    /// Null unless --update-url was given; Launch then leaves CheckUpdataApp's own url as it is.
    /// </summary>
    readonly string updateUrl;
    /// <summary>
    /// The object the current touch began on. Move and release are sent to it, and release clears
    /// it.
    /// </summary>
    GObject touched;
    /// <summary>
    /// Point of the latest touch, move or release; release sends it again as its own point.
    /// </summary>
    InputEvent lastTouch;

    public UnityPlayer(string prefsFile, string updateUrl)
    {
        this.prefsFile = prefsFile;
        this.updateUrl = updateUrl;
        // Prefs are opened before scene 0 is loaded, so its components can already read saved
        // values.
        PlayerPrefs.Open(prefsFile);
        Application.identifier = "com.example.tuoluo";
        Application.version = "1.0.0";
        // Scenes are registered by id and name, and load accepts either of them.
        Engine.RegisterScene(0, "Launch", Launch);
        for (int i = 1; i <= 4; i++)
        {
            // The lambda passes shop = false, so ids 1 to 4 build the same layout under the names
            // Scene1 to Scene4.
            Engine.RegisterScene(i, "Scene" + i, () => Arena(false));
        }
        Engine.RegisterScene(5, "xuantuoluo", () => Arena(true));
        Engine.RegisterScene(6, "prototype", Prototype);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    void Launch()
    {
        // One GameObject carries all four launch components, so they share its lifetime.
        var go = new GameObject("AdsManager");
        go.AddComponent<AdsManager>();
        CheckUpdataApp check = go.AddComponent<CheckUpdataApp>();
        check.url = updateUrl ?? check.url;
        go.AddComponent<MessengerHelper>();
        go.AddComponent<ExitGame>();
    }

    /// <summary>An arena (ids 1-4) or, without the battle camera and StartGame, the shop.</summary>
    static void Arena(bool shop)
    {
        // The MainCamera tag is what lets a lookup of the main camera find this one.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 3, -5);
        cam.transform.localEulerAngles = new Vector3(30, 0, 0);
        Camera camera1 = cam.AddComponent<Camera>();
        // Only arenas get CameraMove: Camera1 is this camera, and Camera2 is a second camera at
        // (0, 2, -3.5), pitched 35 degrees.
        if (!shop)
        {
            var pose = new GameObject("Battle Camera");
            pose.transform.position = new Vector3(0, 2, -3.5f);
            pose.transform.localEulerAngles = new Vector3(35, 0, 0);
            CameraMove move = cam.AddComponent<CameraMove>();
            move.Camera1 = camera1;
            move.Camera2 = pose.AddComponent<Camera>();
        }
        var scenes = new GameObject("Scenes");
        // ToArray runs the Select at once, so Arena0 to Arena4 exist under Scenes before StartGame
        // is added.
        scenes.AddComponent<SceneArry>().sceneArrys = Enumerable.Range(0, 5).Select(i =>
        {
            var arena = new GameObject("Arena" + i);
            arena.transform.SetParent(scenes.transform);
            return arena;
        }).ToArray();
        if (!shop)
        {
            scenes.AddComponent<StartGame>();
        }
    }

    /// <summary>The scripts that no code creates, along x = 3.</summary>
    static void Prototype()
    {
        var player = new GameObject("player");
        player.transform.position = new Vector3(3, 0, 6);
        player.AddComponent<SphereCollider>();
        var wall = new GameObject("wall");
        wall.transform.position = new Vector3(3, 0, 3);
        wall.AddComponent<SphereCollider>();
        var enemy = new GameObject("enemy");
        enemy.transform.position = new Vector3(3, 0, 0);
        enemy.AddComponent<Rigidbody>();
        enemy.AddComponent<SphereCollider>();
        enemy.AddComponent<EnemyAI>().act_speed = 6;
        enemy.AddComponent<PlayerCollision>();
        var spinner = new GameObject("spinner");
        spinner.transform.position = new Vector3(6, 0, 0);
        spinner.AddComponent<Animator>();
        spinner.AddComponent<RotateSelf>();
        spinner.AddComponent<AnimatorTime>();
        var device = new GameObject("DeviceId");
        GetAndroidDeviceId id = device.AddComponent<GetAndroidDeviceId>();
        // The Button and Text sit on the same GameObject as the script that receives them.
        id.btn = device.AddComponent<UnityEngine.UI.Button>();
        id.tt = device.AddComponent<UnityEngine.UI.Text>();
    }

    public void Frames(int count)
    {
        // Stops early once the game requests quit, so a long wait ends on that frame.
        for (int i = 0; i < count && !Engine.quitRequested; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>Runs one command; false once the game should stop.</summary>
    public bool Command(string line)
    {
        Console.WriteLine("> " + line);
        // Empty entries are dropped, so a blank line gives an empty array; FirstOrDefault turns
        // that into null, and the null case does nothing.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // Seconds are rounded to whole frames. With a step of 1/30 s, wait 1 runs 30
                // frames and wait 0.01 runs none.
                Frames((int)Math.Round(float.Parse(a[1], CultureInfo.InvariantCulture) / Engine.step));
                break;
            case "click":
                // Without a row the value is -1, which Click treats as the named object itself.
                Click(a[1], a.Length > 2 ? int.Parse(a[2]) : -1);
                break;
            case "tap":
                Engine.PressMouse();
                Frames(1);
                break;
            case "key":
                // The key name is matched to KeyCode without regard to case.
                Engine.PressKey(Enum.Parse<KeyCode>(a[1], true));
                Frames(1);
                break;
            case "touch":
                touched = Find(a[1]);
                // If the object is missing, hidden, covered or disabled, no begin is sent, but the
                // point is still recorded and a frame runs. An object that was found but is
                // unreachable stays in touched, so later moves still reach it.
                Touch(touched != null && Reachable(touched) ? touched.onTouchBegin : null, a[2], a[3]);
                break;
            case "move":
                Touch(touched?.onTouchMove, a[1], a[2]);
                break;
            case "release":
                // Release sends the last touch or move point, so onTouchEnd sees where the finger
                // was.
                Touch(touched?.onTouchEnd, lastTouch?.x.ToString(CultureInfo.InvariantCulture), lastTouch?.y.ToString(CultureInfo.InvariantCulture));
                // Cleared after the end is sent, so further moves go nowhere until the next touch.
                touched = null;
                break;
            case "ui":
                for (int i = 0; i < GRoot.inst.numChildren; i++)
                {
                    PrintUI(GRoot.inst.GetChildAt(i), 0);
                }
                break;
            case "objects":
                // Only active root objects with no hide flags are listed, which leaves out hidden
                // helpers such as the [DOTween] runner.
                foreach (GameObject go in Engine.roots.Where(o => o.activeSelf && o.hideFlags == HideFlags.None))
                {
                    PrintObject(go);
                }
                break;
            case "prefs":
                // Prints the file as it is on disk, or {} when there is no file.
                Console.WriteLine(File.Exists(prefsFile) ? File.ReadAllText(prefsFile) : "{}");
                break;
            case "load":
                // A number loads by index and anything else by name, so load 5 and load xuantuoluo
                // both open the shop.
                if (int.TryParse(a[1], out int index))
                {
                    SceneManager.LoadScene(index);
                }
                else
                {
                    SceneManager.LoadScene(a[1]);
                }
                Frames(1);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("Unknown command. Commands: wait S, click NAME [ROW], tap, key K, touch NAME X Y, move X Y, release, ui, objects, prefs, load SCENE, quit");
                break;
        }
        // Any command ends the loop if the frames it ran made the game request quit.
        return !Engine.quitRequested;
    }

    /// <summary>A tap on the topmost shown UI object of that name (or a list's row), else on a scene Button.</summary>
    void Click(string name, int row)
    {
        // The FairyGUI tree is searched first. A scene GameObject's Button is tried only when no
        // shown UI object has the name.
        GObject target = Find(name);
        if (target == null)
        {
            UnityEngine.UI.Button button = GameObject.Find(name)?.GetComponent<UnityEngine.UI.Button>();
            if (button == null)
            {
                Console.WriteLine("Nothing shown is named " + name);
            }
            button?.onClick.Invoke();
        }
        else
        {
            if (row >= 0)
            {
                // ROW picks that row's child by index, so the named object must be a GList.
                target = target.asList.GetChildAt(row);
            }
            if (Reachable(target))
            {
                if (target is GButton b)
                {
                    // A GButton goes through FireClick, which toggles a check button before
                    // onClick. Any other object only gets onClick.
                    b.FireClick(true, true);
                }
                else
                {
                    target.onClick.Call();
                }
            }
        }
        // Every click also presses the mouse and steps one frame, whether or not anything was hit.
        Engine.PressMouse();
        Frames(1);
    }

    void Touch(EventListener listener, string x, string y)
    {
        // The invariant culture makes 1.5 parse as one and a half on any machine.
        lastTouch = new InputEvent { x = float.Parse(x, CultureInfo.InvariantCulture), y = float.Parse(y, CultureInfo.InvariantCulture) };
        listener?.Call(lastTouch);
        Frames(1);
    }

    /// <summary>
    /// LastOrDefault takes the last match of the depth-first walk, which is the one drawn on top
    /// because later children lie above earlier ones.
    /// </summary>
    public static GObject Find(string name) => Shown(GRoot.inst).LastOrDefault(o => o.name == name);

    static System.Collections.Generic.IEnumerable<GObject> Shown(GObject o)
    {
        // A hidden object hides its whole subtree, even children whose own visible flag is true.
        if (!o.visible)
        {
            yield break;
        }
        yield return o;
        if (o is GComponent c)
        {
            for (int i = 0; i < c.numChildren; i++)
            {
                foreach (GObject d in Shown(c.GetChildAt(i)))
                {
                    yield return d;
                }
            }
        }
    }

    /// <summary>Not under an opaque mask or guide drawn above it, and enabled.</summary>
    static bool Reachable(GObject target)
    {
        GObject root = target;
        bool enabled = true;
        // Climbs to the ancestor that is a direct child of GRoot, so target must be on stage.
        // Enabled flags are collected only below that ancestor, so the ancestor's own flag is not
        // checked.
        for (; root.parent != GRoot.inst; root = root.parent)
        {
            enabled &= root.enabled;
        }
        // from is the index just above that ancestor among GRoot's children.
        int from = Enumerable.Range(0, GRoot.inst.numChildren).First(i => GRoot.inst.GetChildAt(i) == root) + 1;
        // Only opaque, visible components count as cover, and the lowest one is reported. For
        // example, an ancestor at index 2 of 5 children checks indices 3 and 4.
        GObject cover = Enumerable.Range(from, GRoot.inst.numChildren - from).Select(GRoot.inst.GetChildAt).FirstOrDefault(o => o is GComponent c && c.opaque && c.visible);
        if (cover != null)
        {
            Console.WriteLine(target.name + " is covered by " + cover.name);
        }
        else if (!enabled)
        {
            Console.WriteLine(target.name + " is disabled");
        }
        // When an object is both covered and disabled, only the cover is printed.
        return cover == null && enabled;
    }

    static void PrintUI(GObject o, int depth)
    {
        if (!o.visible)
        {
            return;
        }
        string s = new string(' ', depth * 2) + o.name;
        if (o is GButton b)
        {
            // A check button always shows selected or unselected, while other buttons show only
            // selected. An empty title and a null icon are left out.
            s += (b.title != "" ? " title=\"" + b.title + "\"" : "") + (b.mode == ButtonMode.Check || b.selected ? (b.selected ? " selected" : " unselected") : "") + (b.icon != null ? " icon=" + b.icon : "");
        }
        else if (o is GTextField t)
        {
            // Newlines are written as \n, so each object stays on one line.
            s += " text=\"" + t.text.Replace("\n", "\\n") + "\"";
        }
        else if (o is GLoader l && l.url != null)
        {
            s += " url=" + l.url;
        }
        else if (o is GImage img && (img.fillAmount < 1 || !img.color.Equals(Color.white)))
        {
            // An image prints only when it is partly filled or not white; a fill of 0.333 prints
            // as fill=0.33.
            s += $" fill={img.fillAmount:0.##} color={img.color}";
        }
        // This is checked apart from the chain above, so a progress bar's value is appended; 42.34
        // prints as value=42.3.
        if (o is GProgressBar p)
        {
            s += $" value={p.value:0.#}";
        }
        // Only the object's own flag is marked, so children of a disabled object print without it.
        Console.WriteLine(s + (o.enabled ? "" : " disabled"));
        if (o is GComponent c)
        {
            for (int i = 0; i < c.numChildren; i++)
            {
                PrintUI(c.GetChildAt(i), depth + 1);
            }
        }
    }

    static void PrintObject(GameObject go)
    {
        // yaw is the y Euler angle rounded to whole degrees.
        string s = $"{go.name} position={go.transform.position} yaw={go.transform.eulerAngles.y:0}";
        TuoLuoItem top = go.GetComponent<TuoLuoItem>();
        TuoLuoBossItem boss = go.GetComponent<TuoLuoBossItem>();
        BaoXiangItem chest = go.GetComponent<BaoXiangItem>();
        // Unity's bool conversion is false both when there is no component and when it was
        // destroyed; an object with several of these components prints each one's stats.
        if (top)
        {
            s += $" blood={top.blood} attack={top.attack}";
        }
        if (boss)
        {
            s += $" blood={boss.blood} attack={boss.attack}";
        }
        if (chest)
        {
            s += $" blood={chest.blood}";
        }
        Console.WriteLine(s);
    }
}
