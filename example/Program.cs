// The console host: options, the frame loop at 30 frames a second, and commands read from stdin.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Host
{
    public static class Program
    {
        const string Usage = "usage: Host [--server URL] [--data-dir DIR]   (commands on stdin: wait S, look [PATH [X Y]], tap, swipe DX, key NAME, head PITCH YAW, show [PATH], quit)";

        public static int Main(string[] args)
        {
            string server = Scenes.DefaultServer, dataDir = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--data-dir" && i + 1 < args.Length) dataDir = args[++i];
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            // Lines are read on their own thread and carried out in order on the frame thread.
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            });
            reader.IsBackground = true;

            HostSession session = new HostSession(server, dataDir);
            reader.Start();
            while (!session.Quitted)
            {
                string line;
                if (lines.TryTake(out line)) Console.Write(session.Run(line));
                else session.Frame();
            }
            return 0;
        }
    }
}
