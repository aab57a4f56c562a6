// Stand-in for the game's server: `GameServer <port> [data folder]` serves until Enter or Ctrl-C.
using System;
using System.Threading;

namespace LomGameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            GameServer server = args.Length > 1 ? new GameServer(args[1]) : new GameServer();
            server.Start(port);
            Console.WriteLine("Stand-in game server on http://127.0.0.1:{0} (chat ws://127.0.0.1:{0}{1}), data {2}", port, GameServer.CHAT_PATH, server.dataDir);
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { if (Console.ReadLine() != null) done.Set(); }) { IsBackground = true }.Start();
            done.WaitOne();
            server.Stop();
        }
    }
}
