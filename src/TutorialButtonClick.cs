/*
 * Loops a button sprite between its normal image and a "_Down" variant. The normal image is held
 * for m_upDuration seconds and the down image for m_downDuration seconds, both measured in real
 * time.
 */
using UnityEngine;

public class TutorialButtonClick : MonoBehaviour {

	public float m_upDuration;
	
	public float m_downDuration;

	private string m_upSprite;
	
	private string m_downSprite;

	private UISprite m_sprite;
	
	private enum State {
		UP,
		DOWN
	}
	
	private float m_timer;
    private float m_timerSample;
	
	private State m_state;
	
	void Awake()
	{
		m_sprite = UnityEx.FindComponentInChild<UISprite>(this.gameObject, "SpriteButton");
		// The up name is whatever the sprite shows at Awake, and the down name adds a suffix; for
		// example "Tap" becomes "Tap_Down".
		m_upSprite = m_sprite.spriteName;
		m_downSprite = m_upSprite + "_Down";
	}
	
	void Update()
	{
        m_timer += Time.realtimeSinceStartup - m_timerSample;
		m_timerSample = Time.realtimeSinceStartup;
        
        switch (m_state)
		{
			case State.UP:
				
				if (m_timer >= m_upDuration)
				{
					SetState(State.DOWN);
				}
				
				break;
			case State.DOWN:
			
				if (m_timer >= m_downDuration)
				{
					SetState(State.UP);
				}
				
				break;
		}
	}
	
	private void SetState(State state)
	{
		m_timer = 0.0f;
		
		m_timerSample = Time.realtimeSinceStartup;
        
        m_state = state;

	    switch (state)
		{
			case State.UP:
				m_sprite.spriteName = m_upSprite;
				break;
			case State.DOWN:
				m_sprite.spriteName = m_downSprite;
				break;
		}
	}
}
