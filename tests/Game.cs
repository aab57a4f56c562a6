// Test support: the game started as play/ starts it, against its own stand-in server in-process on
// a free loopback port and a copy of the data, driven through the stand-in engine's commands.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine.StandIn;
using Xunit;

// The engine and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static string dir;
    static StringWriter log;
    static LomGameServer.GameServer server;

    public static int Port { get; private set; }

    /// <summary>What the server of the last start received (it logs a request once it has answered it).</summary>
    public static string Requests => log.ToString();

    /// <summary>
    /// Starts the game at its first scene, with a fresh data folder, against a new stand-in server on
    /// a copy of the data with some files replaced (path under data/, JSON, ...).
    /// </summary>
    public static string Start(params string[] fileAndJson)
    {
        string src = Path.Combine(AppContext.BaseDirectory, "data");
        dir = Path.Combine(Path.GetTempPath(), "lom-server-" + Guid.NewGuid().ToString("N"));
        foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(src, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        Answer(fileAndJson);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        log = new StringWriter();
        // a new start is a new run of the game: what the last run kept in statics goes with it
        // before its server stops (its chat connection and lines, the image downloads it left unfinished)
        FieldInfo ws = typeof(ChatRoomEngine).GetField("ws", BindingFlags.NonPublic | BindingFlags.Static);
        WebSocketSharp.WebSocket last = (WebSocketSharp.WebSocket)ws.GetValue(null);
        ws.SetValue(null, null);
        last?.Close();
        ChatRoomEngine.CHAT_MESSAGES.Clear();
        ((System.Collections.IDictionary)typeof(LomWebHandler).GetField("DOWNLOAD_LISTENERS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        server?.Stop();
        server = new LomGameServer.GameServer(dir) { log = TextWriter.Synchronized(log) };
        server.Start(Port);
        Environment.SetEnvironmentVariable("LOM_DATA_PATH", Path.Combine(Path.GetTempPath(), "lom-test-" + Guid.NewGuid().ToString("N")));
        Host.Speed = 4;
        Play.Start("127.0.0.1:" + Port);
        return Host.Screen();
    }

    /// <summary>Changes the server's answers from now on (path under data/, JSON, ...).</summary>
    public static void Answer(params string[] fileAndJson)
    {
        for (int i = 0; i < fileAndJson.Length; i += 2)
        {
            File.WriteAllText(Path.Combine(dir, fileAndJson[i]), fileAndJson[i + 1]);
        }
    }

    /// <summary>A default data file with values replaced (from, to, ...).</summary>
    public static string Data(string file, params string[] fromTo)
    {
        string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file));
        for (int i = 0; i < fromTo.Length; i += 2)
        {
            text = text.Replace(fromTo[i], fromTo[i + 1]);
        }
        return text;
    }

    /// <summary>
    /// From the splash of a started game: the fixed server-list url can't be reached, so the game
    /// alerts and falls back to the cached list; Enter logs in.
    /// </summary>
    public static void Enter()
    {
        WaitFor("网络错误!");
        Run("click confirmButton");
        WaitFor("options: stand-in");
        Run("click enterButton");
    }

    /// <summary>From the start (some data files replaced) to the first screen after login.</summary>
    public static string Login(params string[] fileAndJson)
    {
        Start(fileAndJson);
        Enter();
        WaitFor("== MainSceneController");
        // the main screen's Start has run once its stamina bar shows
        return WaitFor("CommonStick(Clone)/valueText");
    }

    /// <summary>Closes the unread notice that opens over the main screen; returns the screen then.</summary>
    public static string CloseNotice()
    {
        WaitFor("冬季版本更新公告");
        WaitFor("\"1/3\"");
        Do("click NoticeSceneController/canvas/BaseDialogFrame/closeButton");
        return WaitUntilGone("NoticeSceneController");
    }

    public static string Run(string command)
    {
        return Host.Execute(command);
    }

    /// <summary>
    /// Runs a command that must find its target and act on it; a button not there yet, not yet
    /// hooked up or paused by a request is tried again for a few seconds.
    /// </summary>
    public static string Do(string command)
    {
        string done = Run(command);
        for (int i = 0; i < 40 && !Acted(done); i++)
        {
            Host.Wait(0.25f);
            done = Run(command);
        }
        Assert.True(Acted(done), command + ": " + done);
        return done;
    }

    static bool Acted(string done) => !done.StartsWith("no ") && !done.StartsWith("only ") && !done.Contains("not interactable") && !done.StartsWith("pressed");

    /// <summary>
    /// Runs frames until the screen shows the text, and returns the screen; fails after the timeout.
    /// </summary>
    public static string WaitFor(string text, float gameSeconds = 30)
    {
        string screen = Host.Screen();
        for (float waited = 0; !screen.Contains(text); waited += 0.25f)
        {
            Assert.True(waited < gameSeconds, "the screen never showed \"" + text + "\":\n" + screen);
            Host.Wait(0.25f);
            screen = Host.Screen();
        }
        return screen;
    }

    /// <summary>Runs frames until the screen no longer shows the text, and returns the screen.</summary>
    public static string WaitUntilGone(string text)
    {
        for (int i = 0; i < 40 && Host.Screen().Contains(text); i++)
        {
            Host.Wait(0.25f);
        }
        string screen = Host.Screen();
        Assert.DoesNotContain(text, screen);
        return screen;
    }

    /// <summary>
    /// Runs frames until the server has received the request, or exactly that many times if given,
    /// and then a few more, in which the game takes the answer.
    /// </summary>
    public static void Received(string request, int times = 0)
    {
        for (int i = 0; i < 100 && Count(Requests, request) < Math.Max(times, 1); i++)
        {
            Host.Wait(0.1f);
        }
        Host.Wait(0.2f);
        if (times == 0)
        {
            Assert.Contains(request, Requests);
        }
        else
        {
            Assert.Equal(times, Count(Requests, request));
        }
    }

    /// <summary>The game's crash log: the errors and exceptions logged since the start, until it sends them.</summary>
    public static string CrashLogFile => Path.Combine(UnityEngine.Application.persistentDataPath, "crashLog.txt");

    public static string CrashLog() => File.Exists(CrashLogFile) ? File.ReadAllText(CrashLogFile) : "";

    public static int Count(string text, string part) => text.Split(part).Length - 1;
}
