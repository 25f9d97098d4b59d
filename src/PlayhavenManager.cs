/*
 * Persistent singleton component that bridges ad and offer calls. Native results arrive as JSON
 * strings at requestDidSucceed, requestDidFail and contentDidFail, which decode them and raise
 * static events. Awake keeps the object across scenes, runs Init once per process and subscribes
 * to the featured-app load event that ShowFeatureInstall relies on.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayhavenManager : MonoBehaviour
{
	public delegate void PlayhavenDelegate( Hashtable param );
	
	public int _numberOfDefeatsToShow = 2;
	public bool _showOnLaunch = true;
	public bool _showOnStore = true;
	public bool _showOnBank = true;
	public bool _showOnMoreGames = true;
	public bool _showOnTournamentEnd = true;
	public bool _showOnTutorialDefeats = true;

	public int DefeatsInTutorialToShow
	{
		get { return _numberOfDefeatsToShow; }
	}

	static PlayhavenManager 				_instance = null;
	public static PlayhavenManager Instance
	{
		get
		{
			// Falls back to a scene search when nothing is cached or the cached object was
			// destroyed; the result can still be null.
			if (_instance == null || !_instance)
			{
				_instance = UnityEngine.Object.FindObjectOfType(typeof(PlayhavenManager)) as PlayhavenManager;
			}
			return _instance;
		}
	}
	ScreenOrientation _screenOrientation;
	static bool _bindingInitialized = false;
	
	
	void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
		_instance = this;
		// The object is renamed to its type name, PlayhavenManager.
		gameObject.name = GetType().ToString();

		// The static flag keeps Init to one call even when a later scene creates another instance.
		if (!_bindingInitialized)
		{
			Init ();
			_bindingInitialized = true;
		}
		
		StartSession();
		UpdateOrientation();

        // Subscribes on every Awake, so each instance adds its own handler; OnDestroy removes it.
        TapjoyAndroidManager.featuredAppDidLoadEvent += TapjoyFeatureReady;
	}
	
	private bool featuredAppReady = false;
    private void TapjoyFeatureReady(Hashtable param) {
		featuredAppReady = true;
    }


	public static event PlayhavenDelegate requestDidSucceedEvent;
	public static event PlayhavenDelegate requestDidFailEvent;
	public static event PlayhavenDelegate contentDidFailEvent;
	
	public void ShowFeatureInstall() 
	{
		// The first call only asks for the featured app; once the load event sets the flag, a
		// later call shows it.
		if(featuredAppReady) {
			TapjoyAndroid.showFeaturedApp();
		}
		else {
			TapjoyAndroid.getFeaturedApp();
		}
	}
     
	
	void Update()
	{
		UpdateOrientation();
	}
	
	void UpdateOrientation()
	{
	}
	
	
	void Init()
	{
	}
	
	public void StartSession()
	{
	}
	
	public void EndSession()
	{
	}
	
	public	void ShowMoreGames()
	{
	   TapjoyAndroid.showOffers();
	}
	
	
	public	void ShowOnLaunch(bool forcedShow)
	{
		ShowFeatureInstall();
	}
	
	public	void ShowOnTutorialDefeats(bool forcedShow)
	{
		ShowFeatureInstall();
	}
	
	public	void ShowOnTournamentEnd(bool forcedShow)
	{
		ShowFeatureInstall();
	}
	
	public 	void ShowOnStore(bool forcedShow)
	{
		// Only the store and bank paths check their inspector flags before making a request.
		if(_showOnStore) {
			ShowRequest("store_launch", forcedShow); 
		}
	}
	
	public 	void ShowOnBank(bool forcedShow)
	{
		if(_showOnBank) {
			ShowRequest("bank_launch", forcedShow); 
		}
	}

	
	void ShowRequest(string placement, bool forcedShow)
	{
	}

	public void requestDidSucceed( string json )
	{
	    // The null check skips decoding when no handler is subscribed and avoids invoking an empty
	    // event.
	    if( requestDidSucceedEvent != null )
			requestDidSucceedEvent( MiniJsonExtensions.hashtableFromJson( json ) );
	}
	
	
	public void requestDidFail( string json )
	{
	    if( requestDidFailEvent != null )
			requestDidFailEvent( MiniJsonExtensions.hashtableFromJson( json ) );
	}
	
	
	public void contentDidFail( string json )
	{
	    if( contentDidFailEvent != null )
			contentDidFailEvent( MiniJsonExtensions.hashtableFromJson( json ) );
	}
	
	void LongToInt(ulong number, out int high, out int low) 
	{ 
	    uint mask = 0xffffFFFF;
	    // Example: 0x0000000300000005 gives high 3 and low 5; the casts keep the bit patterns, so
	    // halves at or above 0x80000000 come out negative.
	    high = (int)(number >> 32);
	    low = (int)(number & mask);
	}
	
	void IntToLong(int high, int low, out long number) 
	{ 
	    // Casting low to uint first stops sign extension: high 1 and low -1 give 0x1FFFFFFFF,
	    // whereas a long cast would set all upper bits.
	    number = (((long)high) << 32) | ((uint)low);
	}
	
	void OnEnable()
	{
	    requestDidSucceedEvent += ListenerRequestDidSucceedEvent;
	    requestDidFailEvent += ListenerRequestDidFailEvent;
	    contentDidFailEvent += ListenerContentDidFailEvent;
	}
	
	void OnDisable()
	{
	    requestDidSucceedEvent -= ListenerRequestDidSucceedEvent;
	    requestDidFailEvent -= ListenerRequestDidFailEvent;
	    contentDidFailEvent -= ListenerContentDidFailEvent;
	}
	
	void OnDestroy()
	{
	    TapjoyAndroidManager.featuredAppDidLoadEvent -= TapjoyFeatureReady;
	}
	
	void ListenerRequestDidSucceedEvent( Hashtable param )
	{
	    Debug.Log( "requestDidSucceedEvent: " + param["hashCode"] );
	}
	
	
	void ListenerRequestDidFailEvent( Hashtable param )
	{
	    Debug.Log( "requestDidFailEvent: " + param["hashCode"] );
	}
	
	void ListenerContentDidFailEvent( Hashtable param )
	{
	    Debug.Log( "contentDidFailEvent: " + param["hashCode"] );
	}
}
