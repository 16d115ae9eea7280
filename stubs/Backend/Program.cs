// Stand-in for the game's web back end: starts the server. Usage: Backend [PORT [DATADIR]].
using System;
using System.IO;

namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "fitness-race-backend");
            using (Server server = Server.Start(port, dataDir))
            {
                Console.WriteLine("Backend listening on http://127.0.0.1:" + server.Port + "/, data in " + server.DataDir + " (Ctrl+C to stop)");
                server.WaitForShutdown();
            }
        }
    }
}
