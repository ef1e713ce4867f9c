// Stand-in for the phone: its answers to the app's native calls, set by the host.
using System.Collections.Generic;
using UnityEngine;

public static class Device
{
    /// <summary>Highest video resolution the phone can play.</summary>
    public static int HighestResolution = 2160;
    /// <summary>The phone's default video resolution.</summary>
    public static int DefaultResolution = 1080;
    /// <summary>URL schemas of the apps installed on the phone.</summary>
    public static readonly HashSet<string> InstalledSchemas = new HashSet<string>();
    /// <summary>Schemas of the apps opened, in order.</summary>
    public static readonly List<string> OpenedApps = new List<string>();

    public static void OpenApp(string schema)
    {
        OpenedApps.Add(schema);
        Debug.Log("OpenApp " + schema);
    }

    /// <summary>Back to the defaults (for tests).</summary>
    public static void Reset()
    {
        HighestResolution = 2160;
        DefaultResolution = 1080;
        InstalledSchemas.Clear();
        OpenedApps.Clear();
    }
}
