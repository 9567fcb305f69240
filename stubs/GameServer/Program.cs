// Stand-in for the game server's entry point: `--port N` (0, the default, takes any free port) and
// `--version V`; prints the listening line and runs until Ctrl+C or SIGTERM.
using System;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server();
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--version") server.Version = args[i + 1];
            }

            port = server.Start(port);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port);
            Console.Out.Flush();
            server.WaitForShutdown();
        }
    }
}
