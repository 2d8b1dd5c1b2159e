// Stand-in for the Chartboost ad network: shows an interstitial by its tag. Nothing is shown: the tag is
// recorded in Shown and printed, and the caller's shown callback answers with the tag. It answers
// failed instead when there is no tag, or when a test has set NoFill.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ChartboostAds
{
    /// <summary>Tags of the interstitials shown, in order.</summary>
    public static List<string> Shown { get { return s_shown ?? (s_shown = new List<string>()); } }
    private static List<string> s_shown;

    /// <summary>Test-only: true makes every show answer failed.</summary>
    public static bool NoFill;

    public static void ShowInterstitial(string tag, Action<string> onShown, Action<string> onFailed)
    {
        if (string.IsNullOrEmpty(tag) || NoFill)
        {
            Debug.Log("[CHARTBOOST] No interstitial for tag " + tag);
            onFailed(tag);
            return;
        }
        Shown.Add(tag);
        Debug.Log("[CHARTBOOST] Show interstitial " + tag);
        onShown(tag);
    }
}
