/*
 * Shows a store item's card in a compare window. Awake hides the window and hooks the close
 * button. Init creates the card and stores the item and profile, and the next Update shows the
 * window and fills the card in compare mode once. A tap on close only raises EventCloseCompare,
 * leaving the window's fate to its listener.
 */
using System;
using UnityEngine;

public class ItemDetailController : MonoBehaviour
{
    public Transform _equippedCardPivot;

    public Transform _storeCardPivot;

    public GameObject _cardPrefab;

    public GameObject _window;

    public UIButton _btnClose;

    /// <summary>
    /// Set by Init and cleared by the first Update after it, so each Init call fills the card once.
    /// </summary>
    private bool _fill;

    private StoreData _storeItem;

    private PlayerProfile _playerProfile;

    private ItemCardController _equippedCard;
    
    private ItemCardController _storeCard;

    public Action EventCloseCompare;

    public ItemCardController StoreCard
    {
        get
        {
            return _storeCard;
        }
        set
        {
            _storeCard = value;
        }
    }

    public void Awake()
    {
        if (_btnClose != null)
        {
            _btnClose.AddInputDelegate(OnClose);
        }
        if (_window != null)
        {
            SetWindowVisible(false);
        }
    }

    public void Init(StoreData storeItem, PlayerProfile playerProfile)
    {		
        // Each call creates a new card under the store pivot; calling Init twice leaves two cards,
        // with _storeCard pointing at the second.
        GameObject storeCard = Instantiate(_cardPrefab) as GameObject;
        storeCard.transform.parent = _storeCardPivot;

        _storeCard = storeCard.GetComponent<ItemCardController>();

        Utils.ResetXform(_storeCard.transform);
        _storeItem = storeItem;
        _playerProfile = playerProfile;
        _fill = true;
    }
    
    public void OnClose(ref POINTER_INFO inf)
    {            
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (EventCloseCompare != null)
            {
                EventCloseCompare();
            }
        }        
    }
    
    private void SetWindowVisible(bool visible)
    {
        // Passing true includes renderers on inactive children, so they are toggled too.
        Renderer[] renderers = _window.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = visible;
        }
    }
    
    public void Update()
    {
        if (_fill)
        {
            _fill = false;
            if (_window != null)
            {
                SetWindowVisible(true);
            }
            _storeCard.FillData(_storeItem, _playerProfile, false);
            _storeCard.CompareMode();
        }
    }
}
