/*
 * Drives one store or inventory card. A fill call stores a StoreData (or an equipped ItemData) and
 * the player profile, hides every label, sprite and button, and then turns back on only the parts
 * that fit the item's type and the player's state: owned, equipped, affordable or subscribed.
 * Equippable cards show their stat scaled by the profile's proportions, with an up or down arrow
 * against the item the player has equipped in the same slot. Cost checks made while filling are
 * kept in fields and read back when the buy button is tapped. Taps on the buy, IAP, compare and
 * owned buttons raise the public events and set an interaction flag, so a later FillDataSuccess
 * can show a feedback text on that card.
 */
using UnityEngine;

public class ItemCardController : MonoBehaviour 
{
	//-------------------------------------------------------------------------
	private StoreData           _storeItemData       = null;
	/// <summary>
	/// For store equippables this is the item the profile has in the same slot; it is the baseline
	/// for the stat arrow and is what EventDetailPopup receives. For the ItemData overload of
	/// FillData it is the shown item itself.
	/// </summary>
	private ItemEquippable      _equippedItem        = null;
	private PlayerProfile       _playerProfile       = null;
	
	/// <summary>
	/// False until SetItemBonus has filled _lblBonus1. It is reset on each setup so the first bonus
	/// of an item goes to _lblBonus1 and the later ones go to _lblBonus2.
	/// </summary>
	private bool                _firstBonus          = false;
	/// <summary>
	/// Amount still missing to buy the item, set by SetupButton. Above zero, OnBuy raises
	/// EventNotEnoughCurrency instead of EventBuy; for example, a hard cost of 5 with 3 owned gives
	/// 2.
	/// </summary>
	private int                 _currencyDelta       = 0;
	/// <summary>
	/// Currency the missing amount is counted in. SetupButton resets it to NONE before checking the
	/// cost.
	/// </summary>
	private CurrencyType        _currencyTypeNeeded  = CurrencyType.SoftCurrency;
	
	[TextId]
	public string               _statHp;
	[TextId]
	public string               _statAttack;
	[TextId]
	public string               _statStamina;
	[TextId]
	public string               _statSkill;
	[TextId]
	public string               _bonusXp;
		
	[TextId]
	public string               _bonusSc;
		
	[TextId]
	public string               _bonusCritical;
	
	[TextId]
	public string               _bonusNeckBreaker;
	
	[TextId]
	public string               _bonusDecapitation;
	
	private GameObject          _itemIcon            = null;
	
	public Transform            _itemIconAnchor      = null;
	
	public Transform            _promoBadgeAnchor0   = null;
	public Transform            _promoBadgeAnchor1   = null;
	
	private GameObject          _promoBadge0         = null;
	private GameObject          _promoBadge1         = null;
	
	public SpriteText           _lblItemName         = null;
	public SpriteText           _lblCurrency         = null;
	public SpriteText           _lblStat             = null;
	public SpriteText           _lblStatValue        = null;
	public SpriteText           _lblOwned            = null;
	public SpriteText           _lblAmount           = null;
	public SpriteText           _lblBonus1           = null;
	public SpriteText           _lblBonus2           = null;
	
	[TextId]
	public string               _equippedTextId;
	
	[TextId]
	public string               _addedTextId;
	
	public TextFeedback         _textFeedBack        = null;
	
	/// <summary>
	/// Text id, or literal text for subscriptions, chosen by SetupTextFeedback and handed to
	/// _textFeedBack.
	/// </summary>
	private string              _cardFeedbackText;
	
	/// <summary>
	/// Set by a tap on any card button and cleared on each setup and by FreeData. FillDataSuccess
	/// shows feedback only while it is set.
	/// </summary>
	private bool                _interacted          = false;
	
	public PackedSprite[]       _bg                  = null;
	public PackedSprite         _bgEffect            = null;
	public PackedSprite         _statUp              = null;
	public PackedSprite         _statDown            = null;
	public PackedSprite         _lineRight           = null;
	public PackedSprite         _vorpal              = null;
	
	public UIButton             _btnBuy              = null;
	public UIButton             _btnCompare          = null;
	public UIButton             _btnEquipped         = null;
	public UIButton             _btnOwned            = null;
	public UIButton             _btnBuyIAP           = null;
	
	/// <summary>
	/// Owned potion counts above this are shown as 99.
	/// </summary>
	private const int           _potionMax           = 99;
	
	/// <summary>
	/// Controls whether not-owned equippables and subscriptions show the compare button. Only the
	/// three-argument FillData changes it; the other fill calls keep the last value.
	/// </summary>
	private bool                _showCompareButton   = true;        
	
	public Color                _statUpColor         = Color.green;
	public Color                _statDownColor       = Color.red;
	public Color                _equippedColor       = Color.grey;
	
	public System.Action<StoreData>                                  EventBuy                 = null;
	public System.Action<StoreData, CurrencyType, float>             EventNotEnoughCurrency   = null; // (StoreData, currentType, deltaCurrencyNeeded)
	public System.Action<ItemData>                                   EventEquip               = null;
	public System.Action<ItemData, StoreData>                        EventDetailPopup         = null; // (equipped, storeItem)
	
	//-------------------------------------------------------------------------
	public StoreData StoreItemData
	{
		get { return this._storeItemData; }
	}
	
	public UIButton BtnBuy
	{
		get { return this._btnBuy; }
	}
	
	//-------------------------------------------------------------------------
	public void Awake()
	{
		// Hides the visible parts but leaves the button colliders on, which is why each input
		// handler also checks renderer.enabled before acting. The background stays hidden until
		// the first fill.
		this.HideComponents( false );
		this.SetBgVisibile( false );
	}
	
	//-------------------------------------------------------------------------
	public void Start()
	{
		// Only these four buttons get handlers; _btnEquipped is shown on equipped cards but raises
		// no event.
		this._btnBuy.AddInputDelegate( this.OnBuy );
		this._btnBuyIAP.AddInputDelegate( this.OnBuyIAP );
		this._btnCompare.AddInputDelegate( this.OnCompare );
		this._btnOwned.AddInputDelegate( this.OnEquip );
	}
	
	//-------------------------------------------------------------------------
	public void FillData( StoreData storeItemData, PlayerProfile playerProfile, bool showCompareButton )
	{
		// Stores the compare-button choice before the shared fill so the setup path can read it.
		this._showCompareButton = showCompareButton;
		this.FillDataIternal( storeItemData, playerProfile, false );
	}
	
	//-------------------------------------------------------------------------
	public void FillDataSuccess( StoreData storeItemData, PlayerProfile playerProfile )
	{
		// Called after a buy or equip has gone through. It passes success so a feedback text
		// appears if this card was tapped since its last setup.
		this.FillDataIternal( storeItemData, playerProfile, true );
	}

	//-------------------------------------------------------------------------
	public void FillData( StoreData storeItemData, PlayerProfile playerProfile )
	{
		// Keeps the _showCompareButton value from the last three-argument call.
		this.FillDataIternal( storeItemData, playerProfile, false );
	}
	
	//-------------------------------------------------------------------------
	private void FillDataIternal( StoreData storeItemData, PlayerProfile playerProfile, bool success )
	{
		// Feedback runs before the new data and profile are stored and before SetupStoreItem hides
		// everything. This order matters because SetupTextFeedback reads the previous
		// _playerProfile and whether _btnEquipped was visible after the last fill. SetupStoreItem
		// then clears _interacted.
		if( this._interacted && success == true ) // interacted and card changed
		{
			this.SetupTextFeedback( storeItemData );
		}
	
		// Stored after the feedback step; SetupStoreItem and each type setup read these fields.
		this._storeItemData  = storeItemData;
		this._playerProfile  = playerProfile;
		
		this.SetupStoreItem();
	}
	
	//-------------------------------------------------------------------------
	private void SetupTextFeedback( StoreData storeItemData )
	{
		// Picks the feedback text by item type. An equippable gets the equipped text only when the
		// player owns it, the profile now has it equipped and _btnEquipped was hidden on the last
		// setup, meaning it has just been equipped. Potions, currency and stat modifiers get the
		// added text, and subscriptions get a literal string.
		ItemData.ItemType type = ItemData.GetItemType( storeItemData.ItemData );
		
		switch( type )
		{
		case ItemData.ItemType.Equippable:
		{
				// has the item?
				if( this._playerProfile.PlayerInventory.GetItemAmount( storeItemData.ItemData ) >= 1 )
				{
					// was the equip button visible?
					if( this._playerProfile.IsEquipped(storeItemData.ItemData) && this._btnEquipped.renderer.enabled == false )
					{
						this._cardFeedbackText = this._equippedTextId;
					}
				} 
				else
				{
					// do nothing, it's bought not equip
				}
		}
			break;
		case ItemData.ItemType.Potion:
		{
			this._cardFeedbackText = this._addedTextId;
		}
			break;
		case ItemData.ItemType.Currency:
		{
			this._cardFeedbackText = this._addedTextId;
		}
			break;
		case ItemData.ItemType.StatsModifier:
		{
			this._cardFeedbackText = this._addedTextId;
		}
			break;
		case ItemData.ItemType.Subscription:
		{
			this._cardFeedbackText = "Joined";
		}
			break;
		}
		
		this._textFeedBack.SetText( this._cardFeedbackText );
		this._textFeedBack.Show();
	}
	
	//-------------------------------------------------------------------------
	public void FillData( ItemData itemData, PlayerProfile playerProfile )
	{
		// The cast requires an ItemEquippable. This overload shows the item on its own, with no
		// price, badges or comparison arrow.
		this._equippedItem   = (ItemEquippable)itemData;
		this._playerProfile  = playerProfile;
		
		this.SetupItemEquipped();
	}
	
	//-------------------------------------------------------------------------
	public void FreeData()
	{
		// Clears the feedback state, so a later FillDataSuccess shows nothing until the card is
		// tapped again.
		this._cardFeedbackText = string.Empty;
	
		this._interacted = false;
	}
	
	//-------------------------------------------------------------------------
	public void CompareMode()
	{
		// Every setup hides _lineRight, so this must be called after the fill, as the compare
		// window does.
		this._lineRight.renderer.enabled = true;
	}
	
	//-------------------------------------------------------------------------
	private void SetBgVisibile( bool visible )
	{
		// Turns each sprite in _bg on or off; an empty array does nothing.
		for( int i = 0; i < this._bg.Length; ++i )
		{
			this._bg[i].renderer.enabled = visible;
		}
	}
	
	//-------------------------------------------------------------------------
	private void HideComponents( bool disableCollider )
	{
		// Resets the card to blank. It hides each label, sprite and button, plus the ButtonCard
		// parts of four buttons, and returns the stat value color to white so a card without an
		// arrow shows white. Colliders are turned off only when asked; each setup asks, so only
		// the buttons it turns back on receive taps.
		this._lblItemName.renderer.enabled 		= false;		
		this._lblCurrency.renderer.enabled 		= false;
		this._lblAmount.renderer.enabled   		= false;
		this._lblStat.renderer.enabled     		= false;
		this._lblStatValue.renderer.enabled     = false;
		this._lblOwned.renderer.enabled    		= false;
		this._lblBonus1.renderer.enabled   		= false;
		this._lblBonus2.renderer.enabled   		= false;
		
		this._lineRight.renderer.enabled   		= false;
		this._vorpal.renderer.enabled      		= false;
		this._statUp.renderer.enabled      		= false;
		this._statDown.renderer.enabled    		= false;
		
		this._btnBuy.renderer.enabled      		= false;
		this._btnBuyIAP.renderer.enabled   		= false;
		this._btnCompare.renderer.enabled  		= false;
		this._btnEquipped.renderer.enabled 		= false;
		this._btnOwned.renderer.enabled    		= false;
		
		if( disableCollider )
		{
			this._btnBuy.collider.enabled      	= false;
			this._btnBuyIAP.collider.enabled   	= false;
			this._btnCompare.collider.enabled  	= false;
			this._btnEquipped.collider.enabled 	= false;
			this._btnOwned.collider.enabled    	= false;
		}
		
		this._btnBuy.GetComponent<ButtonCard>().HideComponents();
		this._btnBuyIAP.GetComponent<ButtonCard>().HideComponents();
		this._btnEquipped.GetComponent<ButtonCard>().HideComponents();
		this._btnOwned.GetComponent<ButtonCard>().HideComponents();
		
		this._lblStatValue.Color = Color.white;
	}
	
	//-------------------------------------------------------------------------
	private void SetupStoreItem()
	{
		// reset
		this.HideComponents( true );
		// Each fill starts from the blank state so nothing from the previous item stays visible.
		this.SetBgVisibile( true );
		
		this._firstBonus     = false;
		this._interacted     = false;
	
		// item data
		this._lblItemName.renderer.enabled = true;
		this._lblItemName.Text = this._storeItemData.ItemData.Name;
		
		
		// The icon is replaced only when the item has a thumbnail prefab, and the previous
		// instance is destroyed first so the anchor holds one icon. With a null prefab the earlier
		// icon is left as it was. The color is set to white because equipped store items tint it
		// with _equippedColor.
		if( this._storeItemData.ItemData.ThumbImagePrefab != null )
		{
			if( this._itemIcon != null )
			{
				GameObject.Destroy( this._itemIcon );
			}
			this._itemIcon = GameObject.Instantiate( this._storeItemData.ItemData.ThumbImagePrefab ) as GameObject;
			this._itemIcon.transform.parent = this._itemIconAnchor;
        	this._itemIcon.transform.localPosition = Vector3.zero;
			this._itemIcon.GetComponent<SimpleSprite>().Color 		= Color.white;
			this._itemIcon.renderer.enabled                   		= true;
		}
	
		// bg highlight
		if( this._storeItemData.CardBgColor != Color.white )
		{
			// White counts as no card color, so the category color is used instead.
			this._bgEffect.Color = this._storeItemData.CardBgColor;
		}
		else
		{
			this._bgEffect.Color = this._storeItemData.CategoryColor;
		}

		// Type-specific parts are added last; a type not listed keeps only the name, icon and
		// background.
		ItemData.ItemType type = ItemData.GetItemType( this._storeItemData.ItemData );
		
		switch( type )
		{
		case ItemData.ItemType.Equippable:
			this.SetupStoreItemEquippable();
			break;
		case ItemData.ItemType.Potion:
			this.SetupStoreItemPotion();
			break;
		case ItemData.ItemType.Currency:
			this.SetupStoreItemCurrency();
			break;
		case ItemData.ItemType.Subscription:
			this.SetupStoreItemSubscription();
			break;
		case ItemData.ItemType.StatsModifier:
			this.SetupStoreItemStatsModifier();
			break;
		}
	}
	
	//-------------------------------------------------------------------------
	private void SetupItemEquipped()
	{
		// reset
		this.HideComponents(true);
		// Same reset and icon steps as SetupStoreItem, but the equipped button is shown and there
		// are no price, badges or arrows, since there is nothing to compare against.
		this.SetBgVisibile(true);
		
		this._firstBonus     = false;
		this._interacted     = false;
	
		// item data
		this._lblItemName.renderer.enabled = true;
		this._lblItemName.Text       = this._equippedItem.Name;
		
		if( this._equippedItem.ThumbImagePrefab != null )
		{
			if( this._itemIcon != null )
			{
				GameObject.Destroy( this._itemIcon );
			}
			this._itemIcon = GameObject.Instantiate( this._equippedItem.ThumbImagePrefab ) as GameObject;
			this._itemIcon.transform.parent = this._itemIconAnchor;
        	this._itemIcon.transform.localPosition = Vector3.zero;
			this._itemIcon.GetComponent<SimpleSprite>().Color 		= Color.white;
			this._itemIcon.renderer.enabled                   		= true;
		}
		
		// A plain white background, with no card or category highlight color.
		this._bgEffect.Color = Color.white;
		
		this._btnEquipped.GetComponent<ButtonCard>().Setup();
		this._btnEquipped.renderer.enabled = true;
		this._btnEquipped.collider.enabled = true;

		// Each case sets the stat label and its value scaled by the profile, then adds the same
		// bonuses as store cards.
		ItemEquippable.EquipType type = ItemEquippable.GetEquipType(this._equippedItem);
		
		int computedVal = 0;
		switch( type )
		{
		case ItemEquippable.EquipType.Armor:
		{
			ItemArmor eqItemArmor = (ItemArmor)this._equippedItem;
		
			this._lblStat.Text       = this._statHp;
			// Displayed value is the item stat times the profile's proportion; for example, 4 hit
			// points with an Hp proportion of 10 shows 40.
			computedVal              = eqItemArmor.HitPoints * this._playerProfile.StatsProportion.Hp;
			this._lblStatValue.Text  = computedVal.ToString();
		}
			break;
		case ItemEquippable.EquipType.Helmet:
		{
			ItemHelmet eqItemHelmet = (ItemHelmet)this._equippedItem;
		
			this._lblStat.Text = this._statHp;
			computedVal        = eqItemHelmet.HitPoints * this._playerProfile.StatsProportion.Hp;
			this._lblStatValue.Text  = computedVal.ToString();
			
			if( eqItemHelmet.SoftCurrencyFactor >= 0.01f )
			{
				// Factors under 0.01 show no bonus. A factor of 0.15 rounds to 15 and reads +15%
				// followed by the localized bonus text.
				int percent = Mathf.RoundToInt( eqItemHelmet.SoftCurrencyFactor * 100.0f );
				this.SetItemBonus( "+" + percent.ToString() + "% " + LocaleManager.GetString( this._bonusSc ) );
			}
			
			if( eqItemHelmet.XpFactor >= 0.01f )
			{
				int percent = Mathf.RoundToInt( eqItemHelmet.XpFactor * 100.0f );
				this.SetItemBonus( "+" + percent.ToString() + "% " + LocaleManager.GetString( this._bonusXp ) );
			}
		}
			break;
		case ItemEquippable.EquipType.Shield:
		{
			ItemShield eqItemShield = (ItemShield)this._equippedItem;
		
			this._lblStat.Text = this._statStamina;
			computedVal        = eqItemShield.Stamina * this._playerProfile.StatsProportion.Stamina;
			this._lblStatValue.Text  = computedVal.ToString();
		}
			break;
		case ItemEquippable.EquipType.Weapon:
		{
			ItemWeapon eqItemWeapon = (ItemWeapon)this._equippedItem;
		
			this._lblStat.Text = this._statAttack;
			computedVal        = eqItemWeapon.Attack * this._playerProfile.StatsProportion.AttackPower;
			this._lblStatValue.Text  = computedVal.ToString();
			
			if( eqItemWeapon.CriticalAttackChanceFactor >= 0.01f )
			{
				int percent = Mathf.RoundToInt( eqItemWeapon.CriticalAttackChanceFactor * 100.0f );
				this.SetItemBonus( "+" + percent.ToString() + "% " + LocaleManager.GetString( this._bonusCritical ) );
			}
			
			// The vorpal marker and its bonus appear only with violence enabled. Maces get the
			// neck breaker text and other weapon types get the decapitation text.
			if( eqItemWeapon.Vorpal && SettingsManager.Instance.ViolenceEnabled )
			{
				this._vorpal.renderer.enabled = true;
				
				if( eqItemWeapon.WeaponType == ItemWeapon.WeaponTypes.Mace )
				{
					this.SetItemBonus( LocaleManager.GetString( this._bonusNeckBreaker ) );
				}
				else
				{
					this.SetItemBonus( LocaleManager.GetString( this._bonusDecapitation ) );
				}
			}
		}
			break;
		}
		
		this._lblStat.renderer.enabled          = true;
		this._lblStatValue.renderer.enabled     = true;
	}
	
	//-------------------------------------------------------------------------
	private void SetupStoreItemEquippable()
	{
		// The equip type picks both the profile slot to compare against and the stat to show.
		ItemEquippable.EquipType type = ItemEquippable.GetEquipType((ItemEquippable)this._storeItemData.ItemData);
		ItemEquippable storeItem      = (ItemEquippable)this._storeItemData.ItemData;
		
		// Item the player has in that slot. Its stat is the baseline for the arrow, and it is what
		// the compare button sends.
		this._equippedItem = this._playerProfile.GetItemEquipped(type);
		
		// Owned items show either the equipped state or the owned button, with no badges, price or
		// compare button. Items not owned show badges, the price and, if allowed, the compare
		// button.
		if( this._playerProfile.PlayerInventory.GetItemAmount( this._storeItemData.ItemData ) >= 1 )
		{
			// Badges from an earlier fill are removed because owned items show none.
			this.CleanaupPromotionBadges();
			
			// do we have it
			if( this._equippedItem.Id == storeItem.Id )
			{
				// Equipped: the icon is tinted and the equipped button is shown, which raises no
				// event when tapped.
				this._itemIcon.GetComponent<SimpleSprite>().Color  = this._equippedColor;
				this._btnEquipped.GetComponent<ButtonCard>().Setup();
				this._btnEquipped.renderer.enabled                 = true;
				this._btnEquipped.collider.enabled                 = true;
			}
			else
			{
				// Owned but not equipped: the owned button is shown, and a tap on it raises
				// EventEquip through OnEquip.
				this._btnOwned.GetComponent<ButtonCard>().Setup();
				this._btnOwned.renderer.enabled                 = true;
				this._btnOwned.collider.enabled                 = true;
			}
		}
		else
		{
			// badges
			this.SetupPromotionBadges();
			
			// button
			this.SetupButton();
		
			// compare button - always, excepts potions
			if( this._showCompareButton == true )
			{
				// The collider is enabled along with the renderer because HideComponents(true)
				// turned it off.
				this._btnCompare.renderer.enabled = true;
				this._btnCompare.collider.enabled = true;
			}
		}
		
		// The label shows the store item's scaled stat, while the arrow compares the unscaled
		// stats of the store and equipped items.
		int computedVal = 0;
		switch( type )
		{
		case ItemEquippable.EquipType.Armor:
			
			ItemArmor storeItemArmor = (ItemArmor)storeItem;
			ItemArmor eqItemArmor    = (ItemArmor)this._equippedItem;
			
			this._lblStat.Text       = this._statHp;
			// Example: store armor with 6 HP against equipped armor with 4 HP, at proportion 10,
			// shows 60 in the up color with the up arrow.
			computedVal              = storeItemArmor.HitPoints * this._playerProfile.StatsProportion.Hp;
			this._lblStatValue.Text  = computedVal.ToString();
			
			// arrow
			this.SetStatsArrow( eqItemArmor.HitPoints, storeItemArmor.HitPoints );
			
			break;
		case ItemEquippable.EquipType.Helmet:
			
			ItemHelmet storeItemHelmet = (ItemHelmet)storeItem;
			ItemHelmet eqItemHelmet    = (ItemHelmet)this._equippedItem;
		
			this._lblStat.Text      = this._statHp;
			computedVal             = storeItemHelmet.HitPoints * this._playerProfile.StatsProportion.Hp;
			this._lblStatValue.Text = computedVal.ToString();
			
			// arrow
			this.SetStatsArrow( eqItemHelmet.HitPoints, storeItemHelmet.HitPoints );
			
			// bonus
			if( storeItemHelmet.SoftCurrencyFactor >= 0.01f )
			{
				int percent = Mathf.RoundToInt( storeItemHelmet.SoftCurrencyFactor * 100.0f );
				this.SetItemBonus( "+" + percent.ToString() + "% " + LocaleManager.GetString( this._bonusSc ) );
			}
			
			// bonus
			if( storeItemHelmet.XpFactor >= 0.01f )
			{
				int percent = Mathf.RoundToInt( storeItemHelmet.XpFactor * 100.0f );
				this.SetItemBonus( "+" + percent.ToString() + "% " + LocaleManager.GetString( this._bonusXp ) );
			}
			
			break;
		case ItemEquippable.EquipType.Shield:
			
			ItemShield storeItemShield = (ItemShield)storeItem;
			ItemShield eqItemShield    = (ItemShield)this._equippedItem;
			
			this._lblStat.Text       = this._statStamina;
			computedVal              = storeItemShield.Stamina * this._playerProfile.StatsProportion.Stamina;
			this._lblStatValue.Text  = computedVal.ToString();
			
			// arrow
			this.SetStatsArrow( eqItemShield.Stamina, storeItemShield.Stamina );
			
			break;
		case ItemEquippable.EquipType.Weapon:
			
			ItemWeapon storeItemWeapon = (ItemWeapon)storeItem;
			ItemWeapon eqItemWeapon    = (ItemWeapon)this._equippedItem;
		
			this._lblStat.Text      = this._statAttack;
			computedVal             = storeItemWeapon.Attack * this._playerProfile.StatsProportion.AttackPower;
			this._lblStatValue.Text = computedVal.ToString();
			
			// arrow
			this.SetStatsArrow( eqItemWeapon.Attack, storeItemWeapon.Attack );
			
			// bonus
			if( storeItemWeapon.CriticalAttackChanceFactor >= 0.01f )
			{
				int percent = Mathf.RoundToInt( storeItemWeapon.CriticalAttackChanceFactor * 100.0f );
				this.SetItemBonus( "+" + percent.ToString() + "% " + LocaleManager.GetString( this._bonusCritical ) );
			}
			
			// bonus
			if( storeItemWeapon.Vorpal && SettingsManager.Instance.ViolenceEnabled )
			{
				this._vorpal.renderer.enabled = true;
				
				if( storeItemWeapon.WeaponType == ItemWeapon.WeaponTypes.Mace )
				{
					this.SetItemBonus( LocaleManager.GetString( this._bonusNeckBreaker ) );
				}
				else
				{
					this.SetItemBonus( LocaleManager.GetString( this._bonusDecapitation ) );
				}
			}
			
			break;
		}
		
		this._lblStat.renderer.enabled          = true;
		this._lblStatValue.renderer.enabled     = true;
	}
	
	
	//-------------------------------------------------------------------------
	private void SetupStoreItemPotion()
	{
		// The as cast gives null for other item types; this setup is reached only for the Potion
		// type.
		ItemPotion itemPotion = this._storeItemData.ItemData as ItemPotion;
		
		// badges
		this.SetupPromotionBadges();
		
		// button
		this.SetupButton();

		// The count comes from the profile's potion entry of the same potion type, looked up by
		// name, so every store card of one potion type shows the same owned count. Types not
		// listed show 0.
		int inventoryAmount = 0;
		switch( itemPotion.Type )
		{
		case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
			inventoryAmount = this._playerProfile.PlayerInventory.GetItemAmount( this._playerProfile.GetItemPotion( "AttackPotion" ).ItemData );
			break;
        case PlayerPotionSystem.PotionTypes.Health:
			inventoryAmount = this._playerProfile.PlayerInventory.GetItemAmount( this._playerProfile.GetItemPotion( "HealthPotion" ).ItemData );
			break;
        case PlayerPotionSystem.PotionTypes.StaminaBuff:
			inventoryAmount = this._playerProfile.PlayerInventory.GetItemAmount( this._playerProfile.GetItemPotion( "StaminaPotion" ).ItemData );
			break;
		}
		
		// Example: 150 owned shows x99, and 3 owned shows x3.
		inventoryAmount = Mathf.Min( _potionMax, inventoryAmount );

		// The owned count is shown next to the price; potion cards never get the compare button.
		this._lblAmount.Text = "x" + inventoryAmount.ToString();
		this._lblAmount.renderer.enabled = true;
		this._lblOwned.renderer.enabled = true;
	}
	
	//-------------------------------------------------------------------------
	private void SetupStoreItemCurrency()
	{
		// badges
		this.SetupPromotionBadges();
		
		// button
		this.SetupButton();
	}
	
	//-------------------------------------------------------------------------
	private void SetupStoreItemSubscription()
	{
		// badges
		this.SetupPromotionBadges();
		
		// compare button -always, excepts potions
		if( this._showCompareButton == true )
		{
			// Subscriptions skip SetupButton, so they never show a currency price, only the IAP
			// button below.
			this._btnCompare.renderer.enabled = true;
			this._btnCompare.collider.enabled = true;
		}
		
		ItemSubscription ItemSubscription = (ItemSubscription)this.StoreItemData.ItemData;
		
		// The IAP button appears only while the profile has not subscribed to this ID. After
		// subscribing, the card shows just the badges and, if allowed, the compare button.
		if( !this._playerProfile.HasSubscribed( ItemSubscription.SubscriptionID ) )
		{
			this._btnBuyIAP.GetComponent<ButtonCard>().Setup();
			this._btnBuyIAP.renderer.enabled 	= true;
			this._btnBuyIAP.collider.enabled 	= true;
		}
	}
	
	//-------------------------------------------------------------------------
	private void SetupStoreItemStatsModifier()
	{
		// badges
		this.SetupPromotionBadges();
		
		// button
		this.SetupButton();
		
		// Shows one stat in the up color. When several are positive, later checks overwrite
		// earlier ones in the order attack, stamina, hit points, skill points; for example, Attack
		// 5 and HitPoints 10 show hit points 10. The value is not scaled, and with none positive
		// the stat parts stay hidden.
		ItemStatsModifier iStatsModifierItem = (ItemStatsModifier)this._storeItemData.ItemData;
		
		bool hasStat = false;
		string val  = string.Empty;
		
		// attack
		if( iStatsModifierItem.Attack > 0 )
		{
			this._lblStat.Text = this._statAttack;
			val                = iStatsModifierItem.Attack.ToString();
			hasStat            = true;
		}
		
		// jump/stamina
		if( iStatsModifierItem.Stamina > 0 )
		{
			this._lblStat.Text = this._statStamina;
			val                = iStatsModifierItem.Stamina.ToString();
			hasStat            = true;
		}
		
		// hitpoints
		if( iStatsModifierItem.HitPoints > 0 )
		{
			this._lblStat.Text = this._statHp;
			val                = iStatsModifierItem.HitPoints.ToString();
			hasStat            = true;
		}
		
		// leveling/skillPoints
		if( iStatsModifierItem.SkillPoints > 0 )
		{
			this._lblStat.Text = this._statSkill;
			val                = iStatsModifierItem.SkillPoints.ToString();
			hasStat            = true;
		}
		
		if( hasStat )
		{
			// The color is set here because HideComponents reset it to white.
			this._lblStatValue.Color = this._statUpColor;
			this._lblStatValue.Text  = val;
			
			this._lblStat.renderer.enabled      = hasStat;
			this._lblStatValue.renderer.enabled = hasStat;
			this._statUp.renderer.enabled       = hasStat;
		}
	}
	
	//-------------------------------------------------------------------------
	private void SetupButton()
	{
		// Chooses one price in the order hard currency, soft currency, IAP, then free. A shortfall
		// is recorded rather than disabling the button, so the button stays tappable and OnBuy
		// decides which event to raise.
		this._currencyDelta      = 0;
		this._currencyTypeNeeded = CurrencyType.NONE;

		if( this._storeItemData.BuyCost.HardCurrency > 0 )
		{
			this._btnBuy.GetComponent<ButtonCard>().Setup( true, this._storeItemData.BuyCost.HardCurrency );
			this._btnBuy.renderer.enabled = true;
			this._btnBuy.collider.enabled = true;
			
			if( this._playerProfile.CurrentHardCurrency < this._storeItemData.BuyCost.HardCurrency )
			{
				// Example: a cost of 10 hard with 7 owned records 3 missing in HardCurrency.
				this._currencyDelta      = this._storeItemData.BuyCost.HardCurrency - this._playerProfile.CurrentHardCurrency;
				this._currencyTypeNeeded = CurrencyType.HardCurrency;
			}
			
		}
		else if( this._storeItemData.BuyCost.SoftCurrency > 0 )
		{
			this._btnBuy.GetComponent<ButtonCard>().Setup( false, this._storeItemData.BuyCost.SoftCurrency );
			this._btnBuy.renderer.enabled = true;
			this._btnBuy.collider.enabled = true;
			
			if( this._playerProfile.CurrentSoftCurrency < this._storeItemData.BuyCost.SoftCurrency )
			{
				this._currencyDelta      = this._storeItemData.BuyCost.SoftCurrency - this._playerProfile.CurrentSoftCurrency;
				this._currencyTypeNeeded = CurrencyType.SoftCurrency;
			}
		}
		else if( this._storeItemData.IapCost.IsValid() == true )
		{
			// The IAP path leaves the delta at zero; its taps go through OnBuyIAP.
			this._btnBuyIAP.GetComponent<ButtonCard>().Setup();
			this._btnBuyIAP.renderer.enabled 	= true;
			this._btnBuyIAP.collider.enabled 	= true;
		}
		else
		{
			// With no cost of any kind, the buy button shows a price of 0 and a tap raises
			// EventBuy directly.
			this._btnBuy.GetComponent<ButtonCard>().Setup( false, 0 );
			this._btnBuy.renderer.enabled = true;
			this._btnBuy.collider.enabled = true;
		}
	}
	
	//-------------------------------------------------------------------------
	private void SetStatsArrow( float eqItemStat, float cardItemStat )
	{
		// Arrow and color go by raw stats. Equal stats show no arrow and keep the white value set
		// by HideComponents.
		if( eqItemStat > cardItemStat )
		{
			this._statDown.renderer.enabled  = true;
			this._lblStatValue.Color         = this._statDownColor;
		}
		else if( eqItemStat < cardItemStat )
		{
			this._statUp.renderer.enabled    = true;
			this._lblStatValue.Color         = this._statUpColor;
		}
		else
		{
			// same
		}
	}
	
	//-------------------------------------------------------------------------
	private void CleanaupPromotionBadges()
	{
		// Destroys both badge instances if present.
		this.CleanPromotionBadge( ref this._promoBadge0 );
		this.CleanPromotionBadge( ref this._promoBadge1 );
	}
	
	//-------------------------------------------------------------------------
	private void CleanPromotionBadge( ref GameObject promoBadge )
	{
		if( promoBadge != null )
		{
			GameObject.Destroy( promoBadge );
		}
	}
	
	//-------------------------------------------------------------------------
	private void SetupPromotionBadges()
	{
		this.CleanaupPromotionBadges();
		
		// badges
		this.PromotionBadge( ref this._promoBadge0, this._storeItemData.PromoBadge0, ref this._promoBadgeAnchor0 );
		this.PromotionBadge( ref this._promoBadge1, this._storeItemData.PromoBadge1, ref this._promoBadgeAnchor1 );
	}
	
	//-------------------------------------------------------------------------
	private void PromotionBadge( ref GameObject promoBadge, GameObject storeDataPromoBadge, ref Transform anchor )
	{
		// A null badge prefab leaves that slot empty.
		if( storeDataPromoBadge != null )
		{
			promoBadge = GameObject.Instantiate( storeDataPromoBadge ) as GameObject;
			promoBadge.transform.parent = anchor;
			
			// Resetting local scale, position and rotation after parenting makes the badge sit
			// exactly on its anchor at prefab size.
			promoBadge.transform.localScale    = Vector3.one;
			promoBadge.transform.localPosition = Vector3.zero;
			promoBadge.transform.localEulerAngles = Vector3.zero;
		}
	}
	
	//-------------------------------------------------------------------------
	private void SetItemBonus( string val )
	{
		// The first call fills _lblBonus1 and every later call writes _lblBonus2, so a third bonus
		// replaces the second. A weapon with both critical chance and vorpal fills both labels.
		if( !this._firstBonus )
		{
			this._firstBonus = true;
			
			this._lblBonus1.Text = val;
			this._lblBonus1.renderer.enabled = true;
		}
		else
		{
			this._lblBonus2.Text = val;
			this._lblBonus2.renderer.enabled = true;
		}
	}
	
	//-------------------------------------------------------------------------
	public void OnBuyIAP(ref POINTER_INFO inf)	
	{
		// Acts only on a tap while the IAP button is visible, since its collider can still be on
		// before the first fill.
		if( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnBuyIAP.renderer.enabled == true )
		{
			this._interacted = true;
			
			if( this.EventBuy != null )
			{
				this.EventBuy( this._storeItemData );
			}
		}
	}
	
	//-------------------------------------------------------------------------
	public void OnBuy(ref POINTER_INFO inf)	
	{
		// Uses the delta recorded by SetupButton. A shortfall raises EventNotEnoughCurrency with
		// the currency type and amount and leaves _interacted unset, so no feedback follows.
		if( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnBuy.renderer.enabled == true )
		{
			if( this._currencyDelta > 0 )
			{
				if( this.EventNotEnoughCurrency != null )
				{
					this.EventNotEnoughCurrency( this._storeItemData, this._currencyTypeNeeded, this._currencyDelta );
				}
			}
			else
			{
				this._interacted = true;
				
				if( this.EventBuy != null )
				{
					this.EventBuy( this._storeItemData );
				}
			}
		}
	}
	
	//-------------------------------------------------------------------------
	public void OnCompare(ref POINTER_INFO inf)	
	{
		// Sends the item equipped in the same slot together with the store item, so the listener
		// can open the comparison.
		if( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnCompare.renderer.enabled == true )
		{
			this._interacted = true;
			
			if( this.EventDetailPopup != null )
			{
				this.EventDetailPopup( this._equippedItem, this._storeItemData );
			}
		}
	}
	
	//-------------------------------------------------------------------------
	public void OnEquip(ref POINTER_INFO inf)	
	{
		// The owned button equips the store item; the equipped feedback can then follow on
		// FillDataSuccess.
		if( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnOwned.renderer.enabled == true )
		{
			this._interacted = true;
			
			if( this.EventEquip != null )
			{
				this.EventEquip( this._storeItemData.ItemData );
			}
		}
	}
	
	//-------------------------------------------------------------------------
	public enum CurrencyType
	{
		/// <summary>
		/// SetupButton sets NONE when nothing is missing.
		/// </summary>
		SoftCurrency = 0,
		HardCurrency,
		IAP,
		
		NONE,
	}
	
}
