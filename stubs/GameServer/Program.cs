// Stand-in for the game's server, as a console program: listens on 127.0.0.1 (port 6666 or the
// first argument) until it is killed or stopped with Ctrl+C. A line "notice TEXT" on its input
// sends TEXT to every player online as a system notice (chat and scrolling).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 6666;
            Server server = new Server { Log = Console.Out };
            server.Start(port);
            Console.WriteLine("game server listening on 127.0.0.1:" + server.Port);
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.StartsWith("notice ")) Chat.Notice(server, line.Substring(7), 2, 1);
                }
            }) { IsBackground = true }.Start();
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
        }
    }
}
