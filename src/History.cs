/*
 * A fixed-size ring buffer of timestamped Vector3 samples. AddElement writes at m_index and
 * advances it, overwriting the oldest slot. The Get methods walk backward from the newest sample
 * over those no older than the given period.
 */
using UnityEngine;

public class History {
    private int m_size;

    private Element[] m_elements;
    private int m_index;

    public History(int size = 128) {
        m_size = size;

        m_elements = new Element[size];
        for (int i = 0; i < size; i++) {
            m_elements[i] = new Element();
        }

        Reset();
    }

    public void Reset() {
        for (int i = 0; i < m_size; i++) {
            m_elements[i].data = Vector3.zero;
            // An infinite timestamp marks a slot as empty and ends the backward walks.
            m_elements[i].timestamp = float.PositiveInfinity;
        }

        m_index = 0;
    }

    /// <summary>
    /// Timestamps must use the realtimeSinceStartup clock, since the period cutoff is measured
    /// against it.
    /// </summary>
    public void AddElement(Vector3 data, float timestamp) {
        m_elements[m_index].data = data;
        m_elements[m_index].timestamp = timestamp;

        m_index = (m_index + 1) % m_size;
    }

    public void AddElement(Vector3 data) {
        AddElement(data, Time.realtimeSinceStartup);
    }

    public Vector3 GetSum(float period) {
        if (period <= 0) return Vector3.zero;

        float timestamp = Time.realtimeSinceStartup - period;
        Vector3 sum = Vector3.zero;

        Vector3 deltaP = Vector3.zero;
        Vector3 pos = Vector3.zero;
        bool isFirstSample = true;

        int i = (m_index + m_size - 1) % m_size;
        // Stops at an empty slot, at a sample older than the cutoff, or on returning to m_index,
        // so at most m_size - 1 samples count.
        while (m_elements[i].timestamp < float.PositiveInfinity && i != m_index && m_elements[i].timestamp >= timestamp) {
            if (isFirstSample) {
                deltaP = Vector3.zero;
                isFirstSample = false;
            } else {
                // Each step adds the older sample minus the newer one, so the sum telescopes:
                // adding (0,0,0) then (3,0,0) gives (-3,0,0).
                deltaP = m_elements[i].data - pos;
            }

            pos = m_elements[i].data;
            sum += deltaP;

            i = (i + m_size - 1) % m_size;
        }

        return sum;
    }

    public float GetMagnitudeSum(float period) {
        if (period <= 0) return 0f;

        float timestamp = Time.realtimeSinceStartup - period;
        float sum = 0f;

        Vector3 deltaP = Vector3.zero;
        Vector3 pos = Vector3.zero;
        bool isFirstSample = true;

        int i = (m_index + m_size - 1) % m_size;
        while (m_elements[i].timestamp < float.PositiveInfinity && i != m_index && m_elements[i].timestamp >= timestamp) {
            if (isFirstSample) {
                deltaP = Vector3.zero;
                isFirstSample = false;
            } else {
                deltaP = m_elements[i].data - pos;
            }

            pos = m_elements[i].data;
            // Adding lengths keeps back-and-forth motion from cancelling: samples (0,0,0),
            // (3,0,0), (0,0,0) give 6.
            sum += deltaP.magnitude;

            i = (i + m_size - 1) % m_size;
        }

        return sum;
    }

    public Vector3 GetAverage(float period) {
        if (period <= 0) return Vector3.zero;

        // Divides by the full period even when the samples span less of it.
        return GetSum(period) / period;
    }

    private struct Element {
        public float timestamp;
        public Vector3 data;
    }
}
