/*
 * Holds one placed segment of terrain, spawns its collideables from ChunkData as the player
 * approaches, and retires itself once the player has moved past. FromData must run before the
 * first Update because it supplies the collideable list and creates the entity list. Update moves
 * from INACTIVE to ACTIVE when the player reaches the chunk's start z, and to EXITED past its far
 * end. It then raises the removal event and deactivates the spawned entities and the chunk itself.
 * Child animations are stopped on Awake and started at staggered random times within the first
 * second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

///
/// Chunk class
/// 
/// Contains one familiar patch of terrain.
/// 
public class Chunk : GameEntity
{
    private enum State
    {
        INACTIVE = 0,
        ACTIVE,
        EXITED,
    }

    // Private

    private const float CHUNK_HEIGHT = 50.0f;
    private const float CHUNK_WIDTH = 10.0f;
    /// <summary>
    /// This is the extra distance, in the same z units as the chunk length, that the player must
    /// travel beyond the far end before the chunk is removed.
    /// </summary>
    private const float RETAIN_DISTANCE = 5;
    /// <summary>
    /// Collideables are spawned once their world z is at most this far ahead of the player.
    /// </summary>
    private const float GENERATE_DISTANCE = 60.0f;
    /// <summary>
    /// This is the upper bound, in seconds, for the random start delay given to each prop
    /// animation.
    /// </summary>
    private const float MAX_PROP_ANIMATION_START = 1.0f; 

    [SerializeField]
    private int m_chunkLength; 

    private string m_chunkId = "UNDEFINED";
    private GameObject m_entityRootNode;
    private List<CollideableBase> m_entities;
    private string m_terrainId;
    private bool m_isTutorialChunk;
    private bool m_tutorialTriggered;
    private float m_tutorialDistance;
    private InputAction m_dismissAction;
    private Player m_player;
    private CollideableData[] m_collideableData;
    private int m_collideableIndex;
    private float m_timer;
    private State m_state;

    private Animation[] m_propsAnimations;
    private float[] m_propsAnimationTimes;
    private float m_animationStartTimer;

    
    ///
    /// Length property
    /// 
    public int Length
    {
        get
        {
            return m_chunkLength;
        }
    }

    ///
    /// ChunkID property
    /// 
    public string ChunkID
    {
        get
        {
            return m_chunkId;
        }
    }

    ///
    /// TerrainID property
    /// 
    public string TerrainID
    {
        get
        {
            return m_terrainId;
        }
    }

    ///
    /// Awake callback
    ///
    private void Awake()
    {
        m_player = Player.m_instance;
        // Spawned collideables are parented under this node, so OnDestroyed can collect them all
        // with a single child search.
        m_entityRootNode = new GameObject("Entities");
        m_entityRootNode.transform.parent = transform;
        m_entityRootNode.transform.localPosition = Vector3.zero;

        // Passing true includes inactive children, and every animation is stopped so that none
        // plays before its random delay has elapsed.
        m_propsAnimations = GetComponentsInChildren<Animation>(true);
        if (m_propsAnimations != null)
        {
            m_propsAnimationTimes = new float[m_propsAnimations.Length];
            for (int i = 0; i < m_propsAnimations.Length; i++)
            {
                m_propsAnimations[i].Stop();
                m_propsAnimationTimes[i] = UnityEngine.Random.Range(0.0f, MAX_PROP_ANIMATION_START);
            }
        }
    }

    ///
    /// OnInstantiated callback override
    /// 
    protected override void OnInstantiated()
    {
        base.OnInstantiated();

        // Each instantiation starts as INACTIVE and waits for the player to reach the chunk.
        SetState(State.INACTIVE);
    }

    protected override void OnDestroyed()
    {
        // Each collideable is detached from the chunk before being deactivated on its own.
        foreach (CollideableBase c in m_entityRootNode.GetComponentsInChildren<CollideableBase>(true))
        {
            c.transform.parent = null;
            c.SetInactive();
        }

        base.OnDestroyed();
    }

    void Update()
    {
        if (!Alive)
            return;

        UpdatePropAnimations();

        m_timer += Time.deltaTime;
        switch (m_state)
        {
            case State.INACTIVE:
                {
                    // Spawning already runs here, because the look-ahead reaches collideables in
                    // chunks the player has not entered yet.
                    GenerateCollideables();

                    // Activate chunk when player reaches it.
                    if (m_player.transform.position.z >= transform.position.z)
                    {
                        SetState(State.ACTIVE);
                    }

                }
                break;

            case State.ACTIVE:
                {
                    GenerateCollideables();

                    //Tutorial triggger checking
                    if (m_isTutorialChunk && !m_tutorialTriggered)
                    {
                        // This is the distance travelled into the chunk along z: with the chunk at
                        // z=200 and the player at z=215 it is 15, which fires the tutorial if
                        // m_tutorialDistance is 15 or less.
                        float currentDistance = m_player.transform.position.z - transform.position.z;
                        if (currentDistance >= m_tutorialDistance)
                        {
                            EventManager.RaiseTutorialTriggered (m_dismissAction);
                            // The flag is latched, so the tutorial event fires only once per
                            // FromData.
                            m_tutorialTriggered = true;
                        }
                    }

                    // Exit removes chunk from scene after a short distance.
                    if (m_player.transform.position.z >= transform.position.z + m_chunkLength)
                    {
                        SetState(State.EXITED);
                    }
                }
                break;

            case State.EXITED:
                {
                    float currentDistance = m_player.transform.position.z - transform.position.z;
                    // For example, with a length of 20 and the chunk at z=100, it exits when the
                    // player reaches z=120 and is removed once the player passes z=125.
                    if (currentDistance > m_chunkLength + RETAIN_DISTANCE)
                    {
                        // Listeners are notified before the entities and the chunk itself are
                        // deactivated.
                        EventManager.RaiseChunkRemoved(this);
                        RemoveAllEntities();
                        SetInactive();
                    }
                }
                break;
        }
    }

    public void RemoveAllEntities()
    {
        // The list holds only entities spawned by GenerateCollideables, and it is emptied
        // afterwards, so a second call does nothing.
        foreach (CollideableBase c in m_entities)
        {
            c.transform.parent = null;
            c.SetInactive();
        }
        m_entities.Clear();
    }

    public void FromData(ChunkData data)
    {
        // Resets all per-placement state, including the spawn cursor and the tutorial latch, so
        // the chunk can be filled again from new data.
        m_chunkId = data.ID;
        m_terrainId = data.TerrainID;
        m_isTutorialChunk = data.m_isTutorialChunk;
        m_tutorialDistance = data.m_tutorialDistance;
        m_dismissAction = data.m_dismissAction;
        m_tutorialTriggered = false;
        m_entities = new List<CollideableBase>();
        m_collideableIndex = 0;
        m_collideableData = data.Entities;
    }

    private void GenerateCollideables()
    {
        // Nothing is left to spawn once the cursor reaches the end of the list.
        if (m_collideableIndex >= m_collideableData.Length)
            return;

        // This is how far ahead of the player the chunk's start lies; it turns negative once the
        // player is inside the chunk.
        float relativePosition = transform.position.z - m_player.transform.position.z;

        while (m_collideableIndex < m_collideableData.Length)
        {
            CollideableData data = m_collideableData[m_collideableIndex];

            // ChunkData sorts entries by Position.y, so the first entry out of range ends the
            // scan. With the chunk 50 ahead, an entry at y=8 gives 58 and spawns, while one at
            // y=12 gives 62 and waits for a later frame.
            if (relativePosition + data.Position.y > GENERATE_DISTANCE)
            {
                break;
            }

            CollideableBase[] entities = CollideableFactory.GetEntities(data);
            if (entities != null)
            {
                foreach (CollideableBase c in entities)
                {
                    // Factory positions are treated as relative to the chunk, so the chunk's world
                    // position is added before parenting.
                    c.transform.position += transform.position;
                    c.transform.parent = m_entityRootNode.transform;
                    c.SetActive();
                    c.Initialize();
                    m_entities.Add(c);
                }
            }

            // The cursor advances even when the factory returns null, so each data entry is tried
            // only once.
            ++m_collideableIndex;
        }
    }

    private void SetState(State state)
    {
        m_timer = 0.0f;
        m_state = state;

        switch (m_state)
        {
            case State.ACTIVE:
                // Entering ACTIVE is the only transition that raises an event.
                EventManager.RaiseChunkEntered(this);
                break;
        }
    }

    ///
    /// UpdatePropAnimations method
    /// Start any animations that haven't yet started if we are in the right state.
    /// 
    private void UpdatePropAnimations()
    {
        // Once the timer reaches MAX_PROP_ANIMATION_START, the start loop is skipped for good.
        if (m_animationStartTimer >= MAX_PROP_ANIMATION_START)
        {
            // Animations have finished triggering.
            return;
        }

        m_animationStartTimer += Time.deltaTime;

        for (int i = 0; i < m_propsAnimations.Length; i++)
        {
            // The isPlaying check avoids restarting an animation that is already running.
            if (m_animationStartTimer > m_propsAnimationTimes[i] && !m_propsAnimations[i].isPlaying)
            {
                m_propsAnimations[i].Play();
            }
        }
    }
}
