using UnityEngine;
using System.Collections.Generic; // for dictionary

/// <summary>
/// Unity Ads providers is an implementation of the <see cref="BaseAdProvider"/> inteface.
/// This class provides a mediator layer between the <see cref="AdMediator"/> and Ad Providers directly.
/// </summary>
public class UnityAdsHandler : BaseAdProvider
{
    private const bool TEST_MODE = false;

    private bool m_hasCampaigns = false;

    void Awake()
    {
        // FromJSON adds to these tables, so it must run after Awake.
        m_screenShowTags = new Dictionary<string, string>();
        m_screenHideTags = new Dictionary<string, string>();
        UnityAds.FetchCampaigns(gameObject);
    }

    /// <summary>
    /// Tell the ad provider to show an ad based on an event the game just recoginized.
    /// </summary>
    public override void ShowAd(string name)
    {
        string tag = TagFor(name);
        if (m_hasCampaigns && tag != null) UnityAds.ShowZone(tag);
    }

    /// <summary>
    /// Used for Applifier Impact Mobile when campaigns are available
    /// </summary>
    public void ApplifierImpactCampaignsAvailable()
    {
        Debug.Log("Applifier has campaigns callback true");
        m_hasCampaigns = true;
    }

    /// <summary>
    /// Used for Applifier Impact Mobile when no campaigns are available
    /// </summary>
    public void ApplifierImpactCampaignsFetchFailed()
    {
        Debug.Log("Applifier has campaigns callback false");
        m_hasCampaigns = false;
    }

    public void FromJSON( Boomlagoon.JSON.JSONObject json)
    {
        m_enabled = json.GetBoolean( "enabled" );
        // Fractional weights are truncated toward zero.
        m_probability = (int)json.GetNumber( "probability" );
        Boomlagoon.JSON.JSONObject screens = json.GetObject( "screens" );
        foreach( KeyValuePair<string, Boomlagoon.JSON.JSONValue> screen in screens )
        {
            string screenName = screen.Key;
            
            Boomlagoon.JSON.JSONArray triggers = screen.Value.Array;
            foreach( Boomlagoon.JSON.JSONValue trigger in triggers)
            {
                Boomlagoon.JSON.JSONObject triggerJSON = trigger.Obj;
                string ev = triggerJSON.GetString("event");
                string tag = triggerJSON.GetString("tag");
                // Events other than show or hide are ignored.
                switch( ev)
                {
                case "show":
                    // Add throws on a repeated key, so each screen may list at most one show
                    // trigger and one hide trigger.
                    m_screenShowTags.Add( screenName, tag);
                    break;
                case "hide":
                    m_screenHideTags.Add( screenName, tag);
                    break;
                }
            }
        }
    }
}
