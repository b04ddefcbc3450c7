// The start: does the host's part (Unity's scene loading, the phone's touches and camera) and reads
// commands, one a line, running a frame after each.
using System;
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Drives the engine from console commands: Start builds the world once, and Command maps each line
/// to a scene load, a UI action or host input, then advances one frame so the change takes effect.
/// </summary>
public static class Host
{
    /// <summary>
    /// Address that StandIns.Servers.Start gives; it is null until the first Start, so it also
    /// marks whether setup has run, and every rewritten Baidu URL and scene URL is built on it.
    /// </summary>
    public static string Server;

    // Starts the stand-in server, points Baidu's cloud host at it, registers the scenes and loads logo场景.
    public static void Start()
    {
        // The server, the WebRequest prefix and the scene builders are set up on the first call
        // only; a later call just reloads logo场景.
        if (Server == null)
        {
            Server = StandIns.Servers.Start();
            WebRequest.RegisterPrefix("https://aip.baidubce.com/", new ToServer());
            Scenes.Register();
        }
        SceneManager.LoadScene("logo场景");
        // LoadScene only records the name, so this frame is what builds logo场景 and runs its
        // scripts' Start and Update.
        Engine.Frame();
    }

    class ToServer : IWebRequestCreate
    {
        public WebRequest Create(Uri uri) => WebRequest.Create(Server + uri.PathAndQuery);
    }

    // Runs one command and a frame after it; false on quit.
    public static bool Command(string line)
    {
        // At most three parts, so free text keeps its spaces: "type a/b hello world" gives type,
        // a/b and "hello world".
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        var arg = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words[0])
            {
                // Returns before the frame at the end, so quitting runs no further frame.
                case "quit": return false;
                case "scene": SceneManager.LoadScene(arg); break;
                case "click": Click(arg); break;
                // A missing object or InputField throws and is logged below; with no text given,
                // the field is emptied.
                case "type": Engine.Find(arg).GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; break;
                case "call":
                    // The third word is Component.Method: the component is matched by its type's
                    // short name, and its public method is invoked with no arguments; a missing
                    // third word throws and is logged.
                    var parts = words[2].Split('.');
                    var component = Engine.Find(arg).GetComponent(parts[0]);
                    component.GetType().GetMethod(parts[1]).Invoke(component, null);
                    break;
                case "camera": Engine.CameraPicture(arg); break;
                case "tap": Engine.Tap(int.Parse(arg)); break;
                case "wait": Engine.Wait(float.Parse(arg)); break;
                case "show": Show(arg); break;
                default: Console.WriteLine("commands: scene NAME, click PATH, type PATH TEXT, call PATH Component.Method, camera [FILE], tap N, wait SECONDS, show [PATH], quit"); break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps a called method's exception in an outer one, so the inner exception
            // is logged when there is one.
            Debug.LogError(e.InnerException ?? e);
        }
        // The frame runs even after a failed command.
        Engine.Frame();
        return true;
    }

    static void Click(string path)
    {
        var target = Engine.Find(path);
        // A path is resolved from its root, so hidden objects are found but refused here; a Toggle
        // is checked before a Button, and a Button that is not interactable is reported, not
        // invoked.
        if (target == null || !target.activeInHierarchy) Console.WriteLine("not shown: " + path);
        else if (target.GetComponent<Toggle>() is { } toggle) toggle.isOn = !toggle.isOn;
        else if (target.GetComponent<Button>() is { interactable: true } button) button.onClick.Invoke();
        else Console.WriteLine("no button to click: " + path);
    }

    // Each shown object's path, with what it shows.
    static void Show(string path)
    {
        // Matching is by prefix: show with no path lists every shown object, and 主页 also matches
        // any other root whose name begins with 主页.
        foreach (var g in Engine.All().Where(g => g.activeInHierarchy))
        {
            var at = Path(g);
            if (!at.StartsWith(path)) continue;
            var line = at;
            if (g.GetComponent<Text>() is { } text) line += "  \"" + text.text.Replace("\n", " / ") + "\"";
            if (g.GetComponent<Toggle>() is { } toggle) line += toggle.isOn ? "  [x]" : "  [ ]";
            if (g.GetComponent<InputField>() is { } input) line += "  [" + input.text + "]";
            if (g.GetComponent<Button>() is { interactable: false }) line += "  (disabled)";
            if (g.GetComponent<AudioSource>() is { } audio) line += "  audio: " + (audio.clip?.name ?? "none") + (audio.isPlaying ? ", playing" : "");
            if (g.GetComponent<VideoPlayer>() is { } video) line += "  video: " + video.url;
            if (g.GetComponent<VTextInterface>() is { } vtext) line += "  3-D text: " + vtext.RenderText;
            Console.WriteLine(line);
        }
    }

    /// <summary>
    /// Builds root/child/… in the same form that Engine.Find and the other commands take.
    /// </summary>
    static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;
}

public static class Program
{
    public static void Main()
    {
        Host.Start();
        Console.WriteLine("ready: type commands (help lists them)");
        // Ends at end of input, when ReadLine gives null, or when Command returns false for quit.
        for (string line; (line = Console.ReadLine()) != null && Host.Command(line);) { }
    }
}
