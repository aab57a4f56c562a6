// The start: does the host's part and no more. It points the client at the stand-in server by
// writing that server into the server list that the client caches in its config (ServerDao falls
// back to it when the fixed server-list url can't be reached) and its crash-report address, loads the first scene,
// SplashSceneController, in the stand-in engine, and takes typed commands (screen, click, type,
// choose, drag, wait, quit), printing what they show.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.StandIn;

public static class Play
{
    // ServerDao's key for the cached server list.
    public static readonly string SERVER_LIST_CONFIG_KEY = "serverListConfig";

    public static void Main(string[] args)
    {
        string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("LOM_SERVER");
        if (string.IsNullOrEmpty(server))
        {
            Console.Error.WriteLine("usage: Play <host:port of the stand-in server>   (or set LOM_SERVER)");
            Environment.Exit(2);
        }
        Start(server);
        Console.WriteLine(Host.Screen());
        string line;
        while (!Host.Quitted && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Console.WriteLine(Host.Execute(line));
            }
        }
    }

    /// <summary>
    /// Caches a server list holding the stand-in server at host:port, then loads the first scene.
    /// </summary>
    public static void Start(string server)
    {
        LomConfigFactory.Instance.init();
        LomResponse<List<LomServer>> servers = new LomResponse<List<LomServer>>();
        // ServerDao takes status as the list's version: any cache with a status other than 0 is used.
        servers.status = 1;
        servers.data = new List<LomServer> {
            new LomServer { id = 1, name = "stand-in " + server, game = "http://" + server, chat = server + "/chat", context = "" }
        };
        LomConfigFactory.Instance.setValue(SERVER_LIST_CONFIG_KEY, JsonConvert.SerializeObject(servers));
        // Crash reports go to the stand-in server too.
        LomConfigFactory.Instance.setValue(CrashReportHelper.REPORT_URL_KEY, "http://" + server + "/report/crash");
        Host.Start(typeof(SplashSceneController).Name);
    }
}
