// Stand-in for the Unity Ads (Applifier Impact) video ad network. A campaign fetch answers the way the
// network's native plugin does, with a message to the receiver's object:
// ApplifierImpactCampaignsAvailable, or ApplifierImpactCampaignsFetchFailed when a test has set
// NoFill. Showing a zone records its tag in Shown and prints it.
using System.Collections.Generic;
using UnityEngine;

public static class UnityAds
{
    /// <summary>Tags of the zones shown, in order.</summary>
    public static List<string> Shown { get { return s_shown ?? (s_shown = new List<string>()); } }
    private static List<string> s_shown;

    /// <summary>Test-only: true makes campaign fetches fail.</summary>
    public static bool NoFill;

    public static void FetchCampaigns(GameObject receiver)
    {
        Debug.Log("[UNITYADS] Fetch campaigns for " + receiver.name + (NoFill ? ": none" : ": available"));
        receiver.SendMessage(NoFill ? "ApplifierImpactCampaignsFetchFailed" : "ApplifierImpactCampaignsAvailable");
    }

    public static void ShowZone(string tag)
    {
        Shown.Add(tag);
        Debug.Log("[UNITYADS] Show zone " + tag);
    }
}
