using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Screen that handles the selection of final worlds.
/// </summary>
public class WorldSelectScreen : MenuScreen {

	private const float SCREEN_FADEIN_TIME = 0.5f;
	
	private const float SCREEN_FADEOUT_TIME = 0.5f;
	
	/// <summary>
	/// Horizontal distance between world buttons, in panel units; the third button shown (index 2)
	/// sits at x = 928.
	/// </summary>
	private const float WORLD_BUTTONS_SPACING = 464.0f;

	public GameObject m_worldButtonPrefab;
	
	// Exit actions.
	private enum ExitAction {
	
		SELECT_WORLD,
		BACK
	}
	
	// States.
	private enum State {
	
		ENTER,
		IDLE,
		PURCHASE,
		EXIT
	}
	
	private ExitAction m_exitAction;
	
	private State m_state;

	// Animation timer.
	private float m_timer;
    private float m_timerSample;
	
	private string m_selectedWorld;
	
	// UI elements.
	private List<GameObject> m_worldButtons;
	
	private UISprite m_overlay;
	
	private Transform m_dragPanelRoot;
	
	private GameObject m_storeOverlay;
	
	private UIDraggablePanel m_dragPanel;
	
	// Colors
	private readonly Color COLOR_OPAQUE = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    
    private readonly Color COLOR_TRANSPARENT = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	
	// Create a static reference to the last selected world ID.
	public static string lastSelectedWorld = string.Empty;
	
	// Initialize UI components.
	public override void Awake()
	{
		base.Awake();
		
		m_overlay = UnityEx.FindComponentInChild<UISprite>(this.gameObject, "Overlay");
		
		m_dragPanelRoot = this.transform.FindChild("WorldDraggablePanel");
		
		m_dragPanel = m_dragPanelRoot.GetComponent<UIDraggablePanel>();
		
        m_storeOverlay = this.transform.FindChild("StoreOverlay").gameObject;
	}
    
    public override void OnEnable()
    {
        base.OnEnable();
        
        // Subscriptions are paired with OnDisable so that a disabled screen receives no store
        // callbacks and the handlers are never added twice.
        StoreManager.OnStoreTransactionEnded += HandlePurchaseComplete;
        StoreManager.OnStoreTransactionRestored += HandlePurchaseRestored;

    }

    public override void OnDisable()
    {
        base.OnDisable();
        
        StoreManager.OnStoreTransactionEnded -= HandlePurchaseComplete;
        StoreManager.OnStoreTransactionRestored -= HandlePurchaseRestored;
    }
	
	/// <summary>
	/// Show the component.
	/// </summary>
	/// <param name='param'>
	/// No param required.
	/// </param>
	public override void Show(string param)
	{
		base.Show(param);
        
		// Buttons are built before SetState(ENTER) because ENTER centres the panel on a button,
		// and does nothing if no button exists yet.
		SetupWorldButtons();
		
		SetState(State.ENTER);
    }
	
	public override void Hide()
	{
		base.Hide();
	
	    TearDownWorldButtons();
	}
	
	/// <summary>
	/// Update the state machine.
	/// </summary>
	public override void Update() 
	{
		base.Update();
        
        m_timer += Time.realtimeSinceStartup - m_timerSample;
        m_timerSample = Time.realtimeSinceStartup;
        
        switch (m_state)
        {
            case State.ENTER:
                
                // Fade in.
                
                float alpha = Mathf.Clamp01(m_timer / SCREEN_FADEIN_TIME);
                m_overlay.color = Color.Lerp(COLOR_OPAQUE, COLOR_TRANSPARENT, alpha);

                if (alpha == 1.0f)
                {
                    SetState(State.IDLE);
                }

                break;
            case State.IDLE:
               	
               	// Escape and space do the same as the back button and a click on the centred
               	// world.
               	if (Input.GetKeyDown(KeyCode.Escape))
               	{
               		m_exitAction = ExitAction.BACK;
               		
               		SetState(State.EXIT);
               	}
               	else if (Input.GetKeyDown(KeyCode.Space))
               	{
               		WorldData selectedWorld = WorldManager.GetWorldById(m_selectedWorld);
               		
               		if (selectedWorld != null) {
               			EnterWorld(selectedWorld);
               		}
               	}

                break;
            case State.EXIT:
                
                // Fade in.
                
                alpha = Mathf.Clamp01(m_timer / SCREEN_FADEOUT_TIME);
                m_overlay.color = Color.Lerp(COLOR_TRANSPARENT, COLOR_OPAQUE, alpha);
                
                if (alpha == 1.0f)
                {
                	switch (m_exitAction)
                	{
                		case ExitAction.SELECT_WORLD:
                			
                			lastSelectedWorld = m_selectedWorld;
                		
                			m_menuManager.SetScreen("LevelSelectScreen", m_selectedWorld);                  
                		
                			break;
                		case ExitAction.BACK:
                			
                			m_menuManager.SetScreen("MainMenuScreen");                  
                			
                			break;
                	}
                }
                
                break;
        }
	}
	
	/// <summary>
	/// Sets the state.
	/// </summary>
	/// <param name='state'>
	/// Which state to set.
	/// </param>
	private void SetState(State state)
	{
        m_state = state;
        m_timer = 0.0f;
        m_timerSample = Time.realtimeSinceStartup;
		
        switch (state)
        {
            case State.ENTER:
				
                m_overlay.color = COLOR_OPAQUE;
				
				NGUITools.SetActive(m_storeOverlay, false);
				
				// Always center on the last world.
				m_selectedWorld = WorldManager.GetLastUnlockedWorldId();
				
				CenterOnWorld(m_selectedWorld);

                break;
            case State.IDLE:
            
            	NGUITools.SetActive(m_storeOverlay, false);

                break;
            case State.PURCHASE:
                
                NGUITools.SetActive(m_storeOverlay, true);

                break;
            case State.EXIT:
                
                m_overlay.color = COLOR_TRANSPARENT;
				
                NGUITools.SetActive(m_storeOverlay, false);

                break;
        }
	}
	
	/// <summary>
	/// What to do when we GUI "button" is clicked.
	/// </summary>
	/// <param name='button'>
	/// Which button was clicked.
	/// </param>
	public override void OnClick(GameObject button)
	{
        // Clicks outside IDLE are dropped, so the purchase overlay and the fades cannot start a
        // second purchase or exit.
        if (m_state != State.IDLE)
            return;
		
		base.OnClick(button);
		
        switch (button.name)
        {
        	// Back button.
        	case "ButtonBack":
        		
                m_exitAction = ExitAction.BACK;

                SetState(State.EXIT);

                return;
                
            // World button.
            default:
            	
            	// The world id is the name of the button's parent, which is the root named in
            	// SetupWorldButtons; an unknown name gives null and the click is ignored.
            	WorldData selectedWorld = WorldManager.GetWorldById(button.transform.parent.name);
            	
            	if (selectedWorld != null) {
            		EnterWorld(selectedWorld);
            	}
            
            	return;
        }
	}
	
	/// <summary>
	/// Handle the entering of a selected world. World is either selected if presently unlocked, or we prompt for purchase if it is locked.
	/// </summary>
	/// <param name='selectedWorld'>
	/// Which world was selected? World data structure will not be null.
	/// </param>
	private void EnterWorld(WorldData selectedWorld)
	{
		// If selected world is is not locked, go to it.
		
		if (!selectedWorld.Locked)
		{
			m_selectedWorld = selectedWorld.WorldId;
			
			m_exitAction = ExitAction.SELECT_WORLD;
			
			SetState(State.EXIT);
		}
		// Otherwise, if it is for sale, prompt for purchase.
		else if (selectedWorld.ForSale)
		{
            BeginPurchaseFlow(selectedWorld);
		}
	}
	
	/// <summary>
	/// Scans the worlds list, and sets-up UI for each world.
	/// </summary>
	private void SetupWorldButtons()
	{
		m_worldButtons = new List<GameObject>();

		List<WorldData> worlds = WorldManager.Worlds;
		
		int index = 0;
		
		foreach (WorldData world in worlds)
		{
            // Worlds for sale are listed only when the store knows their product; worlds not for
            // sale are always listed.
            if (world.ForSale && !StoreManager.HasProduct(world.Product))
                continue;
                
			Debug.Log("WorldSelectScreen :: World is for sale :: id = " + world.WorldId);
            
            GameObject buttonRoot = Instantiate(m_worldButtonPrefab) as GameObject; 
            
            buttonRoot.name = world.WorldId;
            
            buttonRoot.transform.parent = m_dragPanelRoot;
            
            buttonRoot.transform.localScale = Vector3.one;
            
            // Position uses the count of buttons shown, not the world's place in the list, so
            // skipped worlds leave no gap.
            Vector3 newPosition = new Vector3(index * WORLD_BUTTONS_SPACING, 0.0f, 0.0f);
            
            buttonRoot.transform.localPosition = newPosition;
            
            UIButtonMessage buttonMessage = UnityEx.FindComponentInChild<UIButtonMessage>(buttonRoot, "TitleButton");
            
            // Sends the title button's clicks to OnClick here, where the button is identified by
            // its parent's name.
            buttonMessage.target = this.gameObject;
            
            buttonMessage.functionName = "OnClick";
            
            m_worldButtons.Add(buttonRoot);
			
			WorldSelectButton worldSelect = buttonRoot.GetComponent<WorldSelectButton>();
            
            worldSelect.SetWorldData(world);
			
			index++;
		}
	}
	
	/// <summary>
	/// Goes through a full refresh. Clears UI, and resets it by scanning (potentially new) world data.
	/// </summary>
	private void RefreshView()
	{
		// Tear-down and rebuild give a purchased or restored world a fresh button that shows its
		// new lock state.
		TearDownWorldButtons();
		
		SetupWorldButtons();
	}
	
	/// <summary>
	/// Tears down world buttons.
	/// </summary>
	private void TearDownWorldButtons()
	{
		if (m_worldButtons != null)
		{
			foreach (GameObject button in m_worldButtons)
			{
				// The list itself is kept; SetupWorldButtons replaces it with a new list.
				Destroy(button);
			}
		}
	}
	
	/// <summary>
	/// Centers on a given world by worldId.
	/// </summary>
	/// <param name='worldId'>
	/// World identifier.
	/// </param>
	private void CenterOnWorld(string worldId)
	{
		if (m_worldButtons != null)
		{
			for (int i=0; i<m_worldButtons.Count; i++)
			{
				// With duplicate ids each match moves the panel again from reset, so the last
				// match wins. For i = 2 the panel moves by -928.
				if (m_worldButtons[i].name == worldId)
				{
                    m_dragPanel.ResetPosition();
					m_dragPanel.MoveRelative(new Vector3(- i * WORLD_BUTTONS_SPACING, 0.0f, 0.0f));
				}
			}
		}
	}
	
    /// <summary>
    /// Any restored product rebuilds the whole view; the product id is not checked.
    /// </summary>
    private void HandlePurchaseRestored(string productId)
    {
    	
        RefreshView();
    }
    
	/// <summary>
	/// Handler for when the purchase flow has returned.
	/// </summary>
	/// <param name='result'>
	/// Whether or not the purchase was successful.
	/// </param>
	private void HandlePurchaseComplete(bool result, IAPProduct product)
	{
		Debug.Log("WorldSelectSreen :: Returning from purchase :: result = " + result);
		
		if (result)
		{
			WorldManager.WorldPurchased(product.productId);

			PlayerProfile.Save();
			
			RefreshView();             
		}
		
		// Returns to IDLE on success and on failure alike, which hides the store overlay.
		SetState(State.IDLE);
	}
    
    private void BeginPurchaseFlow(WorldData world)
    {
        Debug.Log("WorldSelectScreen :: Starting purchase flow");
        
        // The store overlay is shown before Purchase is called, so it is already up if the store
        // reports back at once.
        SetState(State.PURCHASE);
        
        StoreManager.Purchase(world.Product);
    }
}
