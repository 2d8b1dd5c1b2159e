// Stand-in for the more-games service (PlayHaven): shows a content placement, here recorded in Shown
// and printed.
using System.Collections.Generic;
using UnityEngine;

public static class MoreGames
{
    /// <summary>Placements shown, in order.</summary>
    public static List<string> Shown { get { return s_shown ?? (s_shown = new List<string>()); } }
    private static List<string> s_shown;

    public static void ShowPlacement(string placement)
    {
        Shown.Add(placement);
        Debug.Log("[MOREGAMES] Show placement " + placement);
    }
}
