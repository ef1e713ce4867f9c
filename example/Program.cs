// The console host: options, the frame loop at 30 frames a second, and commands read from stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Main parses the options into a server URL, a data directory and a chain of phone setters,
    /// then runs one session until a `quit` command arrives. Commands come from stdin or, once
    /// stdin ends, from the reader thread.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed to stderr, with exit code 2, when an option is unknown, lacks its value, or has
        /// a value that fails that option's check.
        /// </summary>
        const string Usage = "usage: Host [--server URL] [--data-dir DIR] [--language NAME] [--installed SCHEMA]... [--network wifi|mobile|none] [--default-resolution N] [--highest-resolution N]   (commands on stdin: wait S, look [PATH [X Y]], tap, swipe DX, key NAME, head PITCH YAW, show [PATH], quit)";

        /// <summary>
        /// The words accepted by --network. Any other word falls through to the usage message.
        /// </summary>
        static readonly Dictionary<string, NetworkReachability> Networks = new Dictionary<string, NetworkReachability>
        {
            { "wifi", NetworkReachability.ReachableViaLocalAreaNetwork },
            { "mobile", NetworkReachability.ReachableViaCarrierDataNetwork },
            { "none", NetworkReachability.NotReachable },
        };

        public static int Main(string[] args)
        {
            string server = Scenes.DefaultServer, dataDir = null;
            Action phone = null;
            for (int i = 0; i < args.Length; i++)
            {
                // Each option takes the next argument as its value and moves i past it. For
                // example, "--server" given as the last argument gets a null value.
                string option = args[i], value = i + 1 < args.Length ? args[++i] : null;
                // language, resolution and value are declared inside the loop body, so each lambda
                // added to phone captures its own copy. A later option of the same kind therefore
                // does not change an earlier setter.
                SystemLanguage language;
                int resolution;
                if (value == null) option = null;   // an option without its value: the usage
                if (option == "--server") server = value;
                else if (option == "--data-dir") dataDir = value;
                else if (option == "--language" && Enum.IsDefined(typeof(SystemLanguage), value) && Enum.TryParse(value, out language))
                    phone += () => Application.systemLanguage = language;
                else if (option == "--installed") phone += () => Device.InstalledSchemas.Add(value);
                else if (option == "--network" && Networks.ContainsKey(value)) phone += () => Application.internetReachability = Networks[value];
                else if (option == "--default-resolution" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out resolution))
                    phone += () => Device.DefaultResolution = resolution;
                else if (option == "--highest-resolution" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out resolution))
                    phone += () => Device.HighestResolution = resolution;
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            // Lines are read on their own thread and carried out in order on the frame thread.
            BlockingCollection<string> lines = new BlockingCollection<string>();
            // On end of input, ReadLine returns null and the reader queues "quit", so the main
            // loop always ends. As a background thread, it does not keep the process alive after
            // Main returns.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            });
            reader.IsBackground = true;

            HostSession session = new HostSession(server, dataDir, "Splash", phone);
            reader.Start();
            // At most one command runs per turn. A frame is stepped only when no line is waiting,
            // and some commands, such as wait and tap, step frames themselves.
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
