// Stand-in for GameOps, the outside remote-config and analytics service. No server is reached: Init
// hands the bundled default config, parsed, to the current onConfigLoad subscribers once, as a device
// would get the fallback when no server answers. The level and other events are recorded in Reported
// and printed, with their arguments.
using System;
using System.Collections.Generic;
using System.Globalization;
using Boomlagoon.JSON;
using UnityEngine;

public static class GameOps
{
    /// <summary>One reported event: its name and arguments as the game passed them.</summary>
    public class Report
    {
        public readonly string Name;
        public readonly object[] Args;

        public Report(string name, object[] args)
        {
            Name = name;
            Args = args ?? new object[0];
        }

        public override string ToString()
        {
            string[] parts = new string[Args.Length];
            for (int i = 0; i < Args.Length; i++) parts[i] = Args[i] == null ? "null" : Convert.ToString(Args[i], CultureInfo.InvariantCulture);
            return Name + "(" + string.Join(", ", parts) + ")";
        }
    }

    public delegate void onConfigLoadEvent(JSONObject config);

    /// <summary>Subscribers get the next config delivered, then are dropped.</summary>
    public static event onConfigLoadEvent onConfigLoad;

    /// <summary>Every event in the order reported. LevelStarted is recorded as "LevelStarted" with
    /// args [levelNumber]; LevelEnded as "LevelEnded" with args [levelNumber, won, extraArgs...].</summary>
    public static List<Report> Reported { get { return s_reported ?? (s_reported = new List<Report>()); } }
    private static List<Report> s_reported;

    /// <summary>Parses the default config and delivers it once to the current subscribers.</summary>
    public static void Init(string domainId, string version, string defaultConfig, string extra)
    {
        Debug.Log("[GAMEOPS] Init " + domainId + " version " + version + ": no server, the default config is delivered");
        JSONObject config = defaultConfig == null ? null : JSONObject.Parse(defaultConfig);
        if (config == null)
        {
            Debug.LogError("[GAMEOPS] The default config is not a JSON object; nothing delivered");
            return;
        }
        onConfigLoadEvent subscribers = onConfigLoad;
        onConfigLoad = null;
        if (subscribers != null) subscribers(config);
    }

    public static void LevelStarted(int levelNumber)
    {
        Record(new Report("LevelStarted", new object[] { levelNumber }));
    }

    public static void LevelEnded(int levelNumber, bool won, object[] extraArgs)
    {
        List<object> args = new List<object> { levelNumber, won };
        if (extraArgs != null) args.AddRange(extraArgs);
        Record(new Report("LevelEnded", args.ToArray()));
    }

    public static void ReportEvent(string name, params object[] args)
    {
        Record(new Report(name, args));
    }

    private static void Record(Report report)
    {
        Reported.Add(report);
        Debug.Log("[GAMEOPS] " + report);
    }
}
