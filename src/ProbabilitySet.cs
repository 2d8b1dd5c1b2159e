using System.Collections.Generic;

using UnityEngine;
/**
 * A probability set holds names with associated weights and picks one at random by weight
 **/
public class ProbabilitySet
{
    // Constructor
    public ProbabilitySet()
    {
        m_nameWeightPair = new Dictionary<string, float>();
        m_totalWeight = 0.0f;
    }

    public void AddItem(string name, float weight)
    {
        // Only the first weight added for a name is kept. Later duplicates are ignored, even when
        // their weight differs.
        if (!m_nameWeightPair.ContainsKey(name))
        {
            m_nameWeightPair.Add(name, weight);
            m_totalWeight += weight;
        }
    }

    // Pick a random item from the probability set
    public string GetRandom()
    {
        // Weighted pick. With weights A = 1 and B = 3 and a random value of 2.5, A fails (2.5 ≥
        // 1), leaving 1.5, which is below 3, so B is returned.
        float random = Random.Range(0.0f, m_totalWeight);
        // Loop through each keypair
        foreach (string name in m_nameWeightPair.Keys)
        {
            // return the first one that falls under the weight value
            if (random < m_nameWeightPair[name])
            {
                return name;
            }
            
            // otherwise, subtract the weight from the random value
            random -= m_nameWeightPair[name];
        }
        // This is reached when the set is empty. It can also be reached if the random value lands
        // exactly on the total weight.
        return string.Empty;
    }
    
    /////////////////////////////////////////////////////////////////////////////////
    // Member Variables
    /////////////////////////////////////////////////////////////////////////////////
    
    private Dictionary<string, float> m_nameWeightPair;   // stores chunk names and associated chance
    private float         m_totalWeight;          // sum of the weights
}
