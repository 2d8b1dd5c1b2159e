/*
 * Keeps one scene-wide clock of game time that advances only while a level is active and unpaused,
 * scaled by Game.localTimeScale. Level start, initialization, pause and end arrive as EventManager
 * events, subscribed in OnEnable and removed in OnDisable. Starting or initializing a level zeroes
 * the clock, while ending it freezes the value. Other code reads the total through the static
 * Instance and its time property.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour {
	private static GameTimer m_instance;

	private float m_time;

    private float m_lastUpdate;
    private float m_dt;

	private bool m_levelActive;
	private bool m_paused;

    #region Monobehaviours
	private void Awake () {
		if (!m_instance)
		{
			m_instance = this;
			m_time = 0;
            m_lastUpdate = 0;

            m_levelActive = false;
            m_paused = false;
		}
		else
			DestroyImmediate(this);
	}

	private void OnEnable()
	{
		EventManager.OnLevelStarted += OnLevelStarted;
        EventManager.OnLevelInitialized += OnLevelInitialized;
        EventManager.OnGamePaused += OnGamePaused;
        EventManager.OnLevelEnded += OnLevelEnded;
	}
	
	private void OnDisable()
	{
		EventManager.OnLevelStarted -= OnLevelStarted;
        EventManager.OnLevelInitialized -= OnLevelInitialized;
        EventManager.OnGamePaused -= OnGamePaused;
        EventManager.OnLevelEnded -= OnLevelEnded;
	}
	
	private void Update ()
	{
        if (m_levelActive && !m_paused) {
            m_time += Time.deltaTime * Game.localTimeScale;
        }
	}
    #endregion

    #region Event Responses
    private void OnLevelEnded(Level level) {
        m_levelActive = false;
    }

	private void OnGamePaused(bool pause) {
        // Pause events that arrive while no level is active leave m_paused untouched.
        if (!pause && m_levelActive) {
            m_lastUpdate = Time.realtimeSinceStartup;
            m_paused = false;
        } else if (pause && m_levelActive) {
            m_paused = true;
        }
	}

	private void OnLevelStarted (Level level) {
        m_levelActive = true;
        m_paused = false;
        m_lastUpdate = Time.realtimeSinceStartup;

        m_time = 0;
	}

    /// <summary>
    /// Zeroes the clock without activating it, so time stays zero until OnLevelStarted.
    /// </summary>
    private void OnLevelInitialized(Level level) {
        m_lastUpdate = Time.realtimeSinceStartup;

        m_time = 0;
    }
    #endregion

    #region Public API
    public static GameTimer Instance {
        get { return m_instance; }
    }

    public float time {
        get { return m_time; }
    }
    #endregion
}
