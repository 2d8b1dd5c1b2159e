/*
 * Single persistent in-app purchase manager driven by a state machine. Awake starts billing
 * initialization, and the Billing.Init callback moves to WAITING_FOR_DATA or straight to READY.
 * Update waits for Game data, then the product request is made, and the product listing or a
 * timeout ends in READY. Purchase and RestorePurchases only start from READY. Results are reported
 * through the static events, and restored purchases unlock worlds and save the profile.
 */
using System.Collections.Generic;

using UnityEngine;

public class StoreManager: MonoBehaviour
{
	private const string ANDROID_PUBLIC_KEY = "YOUR_ANDROID_PUBLIC_KEY";
	/// <summary>
	/// Seconds. In INITIALIZING_BILLING and FETCHING_PRODUCTS, Update adds Time.deltaTime to
	/// m_timer and moves to READY once this is exceeded, even without a Billing reply.
	/// </summary>
	private const float FETCH_TIMEOUT = 10.0f;

	/// <summary>
	/// Before Awake runs, m_initState holds the default value, UNINITIALIZED.
	/// </summary>
	private enum InitState 
	{
		UNINITIALIZED,
		INITIALIZING_BILLING,
		WAITING_FOR_DATA,
		FETCHING_PRODUCTS,
		PURCHASING,
		RESTORING_PURCHASES,
		READY
	}

	/// <summary>
	/// Set by the first Awake; all static members reach the store through this instance.
	/// </summary>
	private static StoreManager m_instance;
	
	/// <summary>
	/// Passed to Billing.RequestProducts when product fetching starts.
	/// </summary>
	private readonly string[] ANDROID_PRODUCT_IDS = new string[] 
	{
		"level_pack_01",
		"level_pack_02"
	};
	
	private readonly string[] IOS_PROUDCT_IDS = new string[] 
	{
		"level_pack_01",
		"level_pack_02"
	};
	
	/// <summary>
	/// Replaced by the list received in HandleProductDataRecieved; HasProduct and GetProduct treat
	/// null as having no products.
	/// </summary>
	private List<IAPProduct> m_products;
	
	private InitState m_initState;
	
	/// <summary>
	/// Reset to zero by every SetInitState, so each timed state gets the full FETCH_TIMEOUT.
	/// </summary>
	float m_timer;
	
	/// <summary>
	/// Set by Purchase before Billing.Purchase runs, because the completion callback only receives
	/// a success flag and reads the product from here.
	/// </summary>
	private IAPProduct m_purchaseTarget;
	
	public delegate void StoreTransactionEnded(bool result, IAPProduct product);
	public delegate void StoreTransactionRestored(string product);
	
	public static event StoreTransactionEnded OnStoreTransactionEnded;
	public static event StoreTransactionRestored OnStoreTransactionRestored;

	#region Properties
	/// <summary>
	/// True as soon as an instance exists, even if billing is unsupported or still initializing.
	/// </summary>
	public static bool Available
	{
		get
		{
			return m_instance != null;
		}
	}
	
	/// <summary>
	/// Only READY counts; while PURCHASING or fetching, this is false, so new purchases are
	/// refused.
	/// </summary>
	public static bool Ready
	{
		get
		{
			if (m_instance == null)
			{
				return false;
			}
			return m_instance.m_initState == InitState.READY;
		}
	}

	/// <summary>
	/// Each check guards the next one; the result is true only with a non-null, non-empty product
	/// list.
	/// </summary>
	public static bool HasProducts
	{
		get
		{
			if (m_instance == null)
			{
				return false;
			}
			if (m_instance.m_products == null)
			{
				return false;
			}
			if (m_instance.m_products.Count == 0)
			{
				return false;
			}
			return true;
		}
	}
	#endregion

	#region Init

	/// <summary>
	/// A later instance returns before DontDestroyOnLoad and does not replace m_instance.
	/// </summary>
	private void Awake()
	{
		if (m_instance != null)
		{
			DestroyImmediate(this);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		m_instance = this;

		// Billing init, then waiting for the game data, then the product fetch lead to READY.
		SetInitState(InitState.INITIALIZING_BILLING);

	}
	
	private void OnEnable()
	{
	}
		
	private void OnDisable()
	{
	}	

	private void Start()
	{

	}

	/// <summary>
	/// Only the waiting states need polling; other states change through Billing callbacks or
	/// direct calls.
	/// </summary>
	private void Update()
	{
		switch (m_initState)
		{
		case InitState.INITIALIZING_BILLING:
			m_timer += Time.deltaTime;
			if (m_timer > FETCH_TIMEOUT)
			{
				Debug.Log("[STORE] Initialize billing timed out.");
				SetInitState(InitState.READY);
			}
			break;

		// This state has no timeout; it stays until Game.Instance reports its data is ready.
		case InitState.WAITING_FOR_DATA:			
			if (Game.Instance.DataIsReady())
			{
				SetInitState(InitState.FETCHING_PRODUCTS);
			}
		
			break;
		
		case InitState.FETCHING_PRODUCTS:
			m_timer += Time.deltaTime;
			if (m_timer > FETCH_TIMEOUT)
			{
				Debug.Log("[STORE] Product fetch timed out.");
				SetInitState(InitState.READY);
			}
			break;
		}

	}
	
	/// <summary>
	/// Billing callbacks call back into this method, so each change resets the timer, logs the
	/// state and starts that state's work.
	/// </summary>
	private void SetInitState(InitState initState)
	{
		m_timer = 0;
		m_initState = initState;
		Debug.Log(string.Format("[STORE] Init_State = {0}", m_initState));
		
		switch (m_initState)
		{
		case InitState.UNINITIALIZED:
			m_products = new List<IAPProduct>();
			break;
		
		case InitState.INITIALIZING_BILLING:
			// If billing is supported, initialization continues to wait for game data; otherwise
			// it goes to READY with no products.
			Billing.Init(ANDROID_PUBLIC_KEY, supported => SetInitState(supported ? InitState.WAITING_FOR_DATA : InitState.READY));
			break;
		
		case InitState.FETCHING_PRODUCTS:
			Billing.RequestProducts(ANDROID_PRODUCT_IDS, HandleProductDataRecieved);
			break;
		
		case InitState.RESTORING_PURCHASES:
			// The restore request is only started here, and the state goes to READY at once.
			// Restored items arrive later through HandlePurchaseRestored.
			Billing.Restore(HandlePurchaseRestored);
			SetInitState(InitState.READY);
		
			break;
		}
	}
	#endregion
		
	#region Handling Events from IAP class
	private void HandleProductDataRecieved(List<IAPProduct> products)
	{	
		Debug.Log("[STORE] Received product listing");
		// A listing that arrives after a timeout has already set READY is ignored, so it does not
		// change state.
		if (m_initState == InitState.READY)
		{
			return;
		}
		// A null listing keeps the previous product list, but initialization still finishes in
		// READY.
		if (products != null)
		{
			Debug.Log(string.Format("[STORE] Got {0} products", products.Count));
			m_products = products;
		}
		else
		{
			Debug.Log("[STORE] Received empty product list");
		}
		SetInitState(InitState.READY);
	}
	
	private void HandlePurchaseRestored(string productId)
	{
		Debug.Log(string.Format("[STORE] Restored purchase {0}", productId));
		
		// The world is unlocked before listeners are told, and the profile is saved last so the
		// unlock is stored.
		WorldManager.WorldPurchased(productId);
					
		if (OnStoreTransactionRestored != null) OnStoreTransactionRestored(productId);

		PlayerProfile.Save();
	}
	
	private void HandlePurchaseComplete(bool success)
	{
		
		IAPProduct product = m_instance.m_purchaseTarget;
			
		Debug.Log(string.Format("[STORE] Purchase result for product {0} - {1}", product.productId, success));
		
		if (!success)
		{
			// Both outcomes return to READY so another purchase can start; the result is then
			// passed to listeners.
			SetInitState(InitState.READY);
		}
		else
		{
			SetInitState(InitState.READY);
		}
		
		RaisePurchaseCompleteEvent(success, product);
		
	}
	#endregion
	
	#region Event Manager Events
	//raise the purchase event
	private static void RaisePurchaseCompleteEvent(bool result, IAPProduct product)
	{
		if (OnStoreTransactionEnded != null)
			OnStoreTransactionEnded(result, product);
	}
	#endregion
	
	public static bool HasProduct(string productId)
	{
		
		// Reads m_instance without a null check, so it must be called after Awake has set it.
		if (m_instance.m_products == null)
			return false;
		
		// Linear search comparing productId; the first match wins.
		foreach(IAPProduct product in m_instance.m_products)
		{
			if (product.productId == productId)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static IAPProduct GetProduct(string productId)
	{
		
		if (m_instance.m_products == null)
			return null;
		
		foreach(IAPProduct product in m_instance.m_products)
		{
			if (product.productId == productId)
			{
				return product;
			}
		}
		
		return null;
	}
	
	public static void RestorePurchases()
	{
		Debug.Log("[STORE] Restore purchases requested");

		// The request is ignored when the store is not READY.
		if (Ready) m_instance.SetInitState(InitState.RESTORING_PURCHASES);
	}
	
	public static void Purchase(string productId)
	{
		Debug.Log(string.Format("[STORE] Purchase started for {0}", productId));
		
		// Each early failure raises OnStoreTransactionEnded with false and a null product, so
		// listeners must handle a null product.
		if (m_instance == null)
		{
			Debug.Log("[STORE] Purchase failed because StoreManager does not exist");
			RaisePurchaseCompleteEvent(false, null);
			return;
		}
		
		if (!Ready)
		{
			Debug.Log(string.Format("[STORE] Purchase failed because store is not ready", productId));
			RaisePurchaseCompleteEvent(false, null);
			return;
		}
		
		// The product must be in the fetched listing; IDs that were not returned by the fetch fail
		// here.
		m_instance.m_purchaseTarget = GetProduct(productId);
		
		if (m_instance.m_purchaseTarget == null)
		{
			Debug.Log(string.Format("[STORE] Purchase failed because product {0} does not exist", productId));
			RaisePurchaseCompleteEvent(false, null);
			return;
		}

		// Entering PURCHASING makes Ready false until HandlePurchaseComplete runs.
		m_instance.SetInitState(InitState.PURCHASING);
		Billing.Purchase(productId, m_instance.HandlePurchaseComplete);
	}
	
	public void ConsumeAllProducts()
	{
	}

}
