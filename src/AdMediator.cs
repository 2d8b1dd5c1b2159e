using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Ad Mediator is a class that determines what provider to use when the appropriate game events
/// occur. The probability that a given provider is used is based on the weight each provider has and the
/// frequency that ads should play.
/// </summary>
public class AdMediator : MonoBehaviour
{
    #region ~ Variables ~
    private BaseAdProvider[] m_adProviders;

    private int m_currentIteration = 0;
    private int m_frequency = 3; // default value

    #endregion /Variables


    #region ~ Lifecycle ~
    public void Awake()
    {
        // Providers are collected once here, so providers created after this Awake are never
        // considered.
        m_adProviders = FindObjectsOfType(typeof(BaseAdProvider)) as BaseAdProvider[];
    }

    public void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a disabled mediator from receiving
        // events and the handlers from being added twice.
        EventManager.OnMenuScreenShown += HandleMenuScreenShown;
        EventManager.OnMenuScreenHidden += HandleMenuScreenHidden;    
    }

    public void OnDisable()
    {
        EventManager.OnMenuScreenShown -= HandleMenuScreenShown;
        EventManager.OnMenuScreenHidden -= HandleMenuScreenHidden;
    }
    #endregion /Lifecycle

    /// <summary>
    /// Send a request to any provider to show an ad when a given menu screen is shown.
    /// A weighting system is used to determine how many requests should be made, and how often.
    /// </summary>
    /// <param name="screen">The MenuScreen that was shown.</param>
    void HandleMenuScreenShown(MenuScreen screen)
    {
        Dictionary<int,BaseAdProvider> providers = new Dictionary<int,BaseAdProvider>();
        if (m_adProviders != null)
        {
            // Keys are running totals of the weights. Weights 2, 3, 5 give keys 2, 5, 10; the
            // first key above the roll picks the provider.
            int sum = 0; // sum of all probabilities
            // get a list of providers that respond the the show tag of the given screen
            foreach (BaseAdProvider provider in m_adProviders)
            {
                // A provider with probability 0 would repeat the previous key, so it is left out.
                if (provider.screenShowTags.ContainsKey(screen.name) && provider.enabled && provider.probability > 0)
                {
                    sum = sum + provider.probability;
                    providers.Add(sum, provider);
                }
            }

            if (providers.Count > 0)
            {
                // determine whether or not an ad should show
                if (m_currentIteration >= m_frequency)
                {
                    // The integer overload excludes the maximum, so rand lies in 0 to sum-1 and
                    // always falls under the last key.
                    int rand = UnityEngine.Random.Range(0,sum);
                    foreach (KeyValuePair<int,BaseAdProvider> provider in providers)
                    {
                        if (rand < provider.Key)
                        {
                            provider.Value.ShowAd(screen.name);
                            m_currentIteration = 0;
                            break;
                        }
                    }
                }
                else
                {
                    m_currentIteration++;
                }
            }
        }
    }

    /// <summary>
    /// Send a request to any provider to show an ad when a given menu
    /// is closed. A weighting system is used to determine which provider, if any, is used and to take into
    /// account show frequency.
    /// </summary>
    /// <param name="screen">The MenuScreen that was closed.</param>
    void HandleMenuScreenHidden(MenuScreen screen)
    {
        Dictionary<int,BaseAdProvider> providers = new Dictionary<int,BaseAdProvider>();
        if (m_adProviders != null)
        {
            int sum = 0; // sum of all probabilities
            // get a list of providers that respond the the hide tag of the given screen
            foreach (BaseAdProvider provider in m_adProviders)
            {
                if (provider.screenHideTags.ContainsKey(screen.name) && provider.enabled && provider.probability > 0)
                {
                    sum = sum + provider.probability;
                    providers.Add(sum, provider);
                }
            }

            if (providers.Count > 0)
            {
                // determine whether or not an ad should show
                if (m_currentIteration > m_frequency)
                {
                    int rand = UnityEngine.Random.Range(0,sum);
                    foreach (KeyValuePair<int,BaseAdProvider> provider in providers)
                    {
                        if (rand < provider.Key)
                        {
                            provider.Value.ShowAd(screen.name);
                            m_currentIteration = 0;
                            break;
                        }
                    }
                }
                else
                {
                m_currentIteration++;
            }
            }
        }
    }

    public void ManualShow(string name)
    {
        Dictionary<int,BaseAdProvider> providers = new Dictionary<int,BaseAdProvider>();
        if (m_adProviders != null)
        {
            int sum = 0; // sum of all probabilities
            // get a list of providers that respond the the show tag of the given screen
            foreach (BaseAdProvider provider in m_adProviders)
            {
                // A name in either tag table qualifies; the threshold matches the show handler.
                if (provider.screenShowTags.ContainsKey(name) || provider.screenHideTags.ContainsKey(name))
                {
                    if (provider.enabled && provider.probability > 0)
                    {
                        sum = sum + provider.probability;
                        providers.Add(sum, provider);
                    }
                }
            }

            if (providers.Count > 0)
            {
                // determine whether or not an ad should show
                if (m_currentIteration >= m_frequency)
                {
                    int rand = UnityEngine.Random.Range(0,sum);
                    foreach (KeyValuePair<int,BaseAdProvider> provider in providers)
                    {
                        if (rand < provider.Key)
                        {
                            provider.Value.ShowAd(name);
                            m_currentIteration = 0;
                            break;
                        }
                    }
                }
                else
                {
                m_currentIteration++;
            }
            }
        }
    }

    /// <summary>
    /// Load an ad configuration from a json structure.
    /// </summary>
    /// <param name="json"> JSON representation of a network's ad settings.</param>
    public void FromJSON(JSONObject json)
    {
        // Fractional values are truncated toward zero.
        m_frequency = (int)json.GetNumber("frequency");
    }
}
