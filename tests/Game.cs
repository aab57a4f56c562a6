// Test support: the stand-in server in-process on a free loopback port, and the game started as
// play/ starts it, driven through the stand-in engine's commands.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine.StandIn;
using Xunit;

// The engine and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static LomGameServer.GameServer server;

    public static int Port { get; private set; }

    /// <summary>
    /// Starts the game at its first scene, with a fresh data folder, against the stand-in server.
    /// </summary>
    public static string Start()
    {
        if (server == null)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new LomGameServer.GameServer(Path.Combine(AppContext.BaseDirectory, "data"));
            server.log = TextWriter.Null;
            server.Start(Port);
        }
        Environment.SetEnvironmentVariable("LOM_DATA_PATH", Path.Combine(Path.GetTempPath(), "lom-test-" + Guid.NewGuid().ToString("N")));
        Host.Speed = 4;
        Play.Start("127.0.0.1:" + Port);
        return Host.Screen();
    }

    /// <summary>
    /// From the start to the first screen after login: the fixed server-list url can't be reached,
    /// so the game alerts and falls back to the cached list; Enter logs in.
    /// </summary>
    public static string Login()
    {
        Start();
        WaitFor("网络错误!");
        Run("click confirmButton");
        WaitFor("options: stand-in");
        Run("click enterButton");
        WaitFor("== MainSceneController");
        // the main screen's Start has run once its stamina bar shows
        return WaitFor("CommonStick(Clone)/valueText");
    }

    public static string Run(string command)
    {
        return Host.Execute(command);
    }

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
}
