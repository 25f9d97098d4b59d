/*
 * Shows a compare window with two cards built from one prefab. Init creates both cards under their
 * pivots and stores the data; the next Update then shows the window and fills the cards once, the
 * equipped card from the ItemData and the store card from the StoreData without its compare
 * button. The close button only raises EventCloseCompare.
 */
using UnityEngine;

public class ItemCompareController : MonoBehaviour 
{
    public Transform    _equippedCardPivot  = null;
    public Transform    _storeCardPivot     = null;
	public GameObject   _cardPrefab         = null;
	
	public GameObject   _window             = null;
	
	public UIButton     _btnClose           = null;
	
	public System.Action EventCloseCompare  = null;
	
	// data
	private bool                _fill            = false;
	private ItemData            _equippedItem    = null;
	private StoreData           _storeItem       = null;
	private PlayerProfile       _playerProfile   = null;
	
	// cards
	private ItemCardController  _equippedCard    = null;
	private ItemCardController  _storeCard       = null;
	
	//-------------------------------------------------------------------------
	public ItemCardController StoreCard 
	{ 
		get{ return this._storeCard; }
		set{ this._storeCard = value; }
	}
	
	//-------------------------------------------------------------------------
	public void Awake()
	{
		// Both the close button and the window are optional; with no window, the visibility steps
		// are skipped.
		if( this._btnClose != null )
		{
			this._btnClose.AddInputDelegate( this.OnClose );
		}
		
		if( this._window != null )
		{
			this.SetWindowVisible( false );
		}
	}
	
	//-------------------------------------------------------------------------
	public void Init( ItemData equippedItem, StoreData storeItem, PlayerProfile playerProfile )
	{
        // Reports the comparison through FlurryManager before the cards are built.
        FlurryManager.Instance.StoreItemCompare( equippedItem, storeItem );

        // Each card is parented to its pivot, and its transform is then reset with
        // Utils.ResetXform.
        GameObject tmp = GameObject.Instantiate(this._cardPrefab) as GameObject;
        tmp.transform.parent = this._equippedCardPivot;
		this._equippedCard = tmp.GetComponent<ItemCardController>();
        Utils.ResetXform(this._equippedCard.transform);
		
		tmp = GameObject.Instantiate(this._cardPrefab) as GameObject;
        tmp.transform.parent = this._storeCardPivot;
		this._storeCard = tmp.GetComponent<ItemCardController>();
        Utils.ResetXform(this._storeCard.transform);

		this._equippedItem   = equippedItem;
		this._storeItem      = storeItem;
		this._playerProfile  = playerProfile;
		
		// Filling is deferred to the next Update through this flag.
		this._fill = true;
	}
	
	//-------------------------------------------------------------------------
	public void OnClose(ref POINTER_INFO inf)
	{
		if( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this.EventCloseCompare != null )
		{
			this.EventCloseCompare();
		}
	}
	
	//-------------------------------------------------------------------------
	private void SetWindowVisible( bool visible )
	{
		// The true argument includes inactive children, so every renderer under the window is
		// switched.
		Renderer[] renderers = this._window.GetComponentsInChildren<Renderer>( true );
		for( int i = 0; i < renderers.Length; ++i )
		{
			renderers[i].enabled = visible;
		}
	}
	
	//-------------------------------------------------------------------------
	public void Update()
	{
		// Runs once per Init; the flag is cleared first.
		if( this._fill == true )
		{
			this._fill = false;
			
			if( this._window != null )
			{
				this.SetWindowVisible( true );
			}
			
			// CompareMode comes after each fill because the fill hides the divider line.
			this._equippedCard.FillData( this._equippedItem, this._playerProfile );
			this._equippedCard.CompareMode();
				
			// The false argument hides the compare button on the card shown inside the compare
			// window.
			this._storeCard.FillData( this._storeItem, this._playerProfile, false );
			this._storeCard.CompareMode();
		}
	}
}
