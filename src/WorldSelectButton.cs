/*
 * Fills a world-select button from a WorldData. It sets the world image, name and description,
 * replaces the description with a store price or an unavailable notice when the world is for sale,
 * and picks the lock, Flax and button sprites by locked and for-sale state. Awake caches the child
 * controls by name, so SetWorldData must run after it.
 */
using UnityEngine;

public class WorldSelectButton : MonoBehaviour
{
	// Description resource data.
	private const string SPRITE_LOCK_UNLOCKED =	"WSelect_World_Bubble_Open";
	private const string SPRITE_LOCK_LOCKED =	"WSelect_World_Bubble";
	private const string SPRITE_LOCK_FOR_SALE =	"WSelect_World_Bubble_Locked";
	private const string SPRITE_FLAX_LOCKED	 =	"WSelect_Unlock_Terms_Flax_NotPaid";
	private const string SPRITE_FLAX_FOR_SALE =	"WSelect_Unlock_Terms_Flax_Paid";
	
	// Button resource data.
	private const string BUTTON_LOCKED =			"WSelect_World_Name_Flax_Locked";
	private const string BUTTON_LOCKED_DOWN =		"WSelect_World_Name_Flax_Locked_Down";
	private const string BUTTON_UNLOCKED =			"WSelect_World_Name_Flax_UnLocked";
	private const string BUTTON_UNLOCKED_DOWN =		"WSelect_World_Name_Flax_UnLocked_Down";
	
	// Text resource data.
	private const string STRING_STORE_UNAVAILABLE =	"store unavailable";
	private const string STRING_PRODUCT_PRICE =		"purchase for {0}";
	
	// Controls.
	private UILabel m_labelName = null;
	private UILabel m_labelDescription = null;
	private UISprite m_spriteFlax = null;
	private UISprite m_spriteWorld = null;
	private UISprite m_spriteLock = null;
	private TweenRotation m_backgroundRotation = null;
	private UIImageButton m_button = null;

	// Awake.
	private void Awake()
	{
		m_labelName = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelName");
		m_labelDescription = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelDescription");
		m_spriteFlax = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteFlax");
		m_spriteWorld = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteWorld");
		m_spriteLock = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteLock");
		m_button = UnityEx.FindComponentInChild<UIImageButton>(gameObject, "TitleButton");
		// The rotation tween comes from the lock sprite's object, and locked worlds switch it off.
		m_backgroundRotation = m_spriteLock.GetComponent<TweenRotation>();
	}

	// World data.
	public void SetWorldData(WorldData data)
	{
		m_spriteWorld.spriteName = data.ImageResource;
		// Turns the two characters backslash and n in the data into real line breaks.
		m_labelName.text = data.WorldName.Replace("\\n", "\n");
		m_labelDescription.text = data.WorldDescription.Replace("\\n", "\n");

		if (data.ForSale)
		{
			IAPProduct product = StoreManager.GetProduct(data.Product);
			// A null product from the store lookup shows the unavailable text; otherwise the price
			// is inserted as the store gives it.
			if (product == null)
			{
				m_labelDescription.text = STRING_STORE_UNAVAILABLE;
			}
			else
			{
				m_labelDescription.text = string.Format(STRING_PRODUCT_PRICE, product.price);
			}
		}

		if(data.Locked)
		{
			if(data.ForSale)
			{	
				m_spriteLock.spriteName = SPRITE_LOCK_FOR_SALE;
				m_spriteFlax.spriteName = SPRITE_FLAX_FOR_SALE;
			}
			else
			{
				m_spriteLock.spriteName = SPRITE_LOCK_LOCKED;
				m_spriteFlax.spriteName = SPRITE_FLAX_LOCKED;
				// A locked world that is not for sale hides the Flax sprite's object, while a
				// for-sale one keeps it showing the paid variant.
				m_spriteFlax.gameObject.SetActive(false);
			}
			m_button.normalSprite = BUTTON_LOCKED;
			m_button.hoverSprite = BUTTON_LOCKED;
			m_button.pressedSprite = BUTTON_LOCKED_DOWN;
			m_button.disabledSprite = BUTTON_LOCKED;
			// The button's Background child is also set directly, so its current image matches the
			// new normal sprite.
			UnityEx.FindComponentInChild<UISprite>(m_button.gameObject, "Background").spriteName = BUTTON_LOCKED;
			m_backgroundRotation.enabled = false;
		}
		else
		{
			m_spriteLock.spriteName = SPRITE_LOCK_UNLOCKED;
			// Unlocked worlds keep the description and the Flax sprite active but fully
			// transparent.
			m_labelDescription.alpha = 0.0f;
			m_spriteFlax.alpha = 0.0f;
			m_button.normalSprite = BUTTON_UNLOCKED;
			m_button.hoverSprite = BUTTON_UNLOCKED;
			m_button.pressedSprite = BUTTON_UNLOCKED_DOWN;
			m_button.disabledSprite = BUTTON_UNLOCKED;
			UnityEx.FindComponentInChild<UISprite>(m_button.gameObject, "Background").spriteName = BUTTON_UNLOCKED;
		}
	}
}
