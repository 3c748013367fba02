// Part of the game's server stand-in (stubs/GameServer): the console entry, `dotnet run --project stubs/GameServer -- --port N [--data DIR]`.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 7777;
            string dataFolder = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--data")
                {
                    dataFolder = args[i + 1];
                }
            }

            var server = new StandInServer(dataFolder);
            server.Start(port);
            Console.WriteLine("Game server stand-in listening on 127.0.0.1:{0} (routing host and game protocol). Ctrl+C stops it.", server.Port);

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
