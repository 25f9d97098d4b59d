/*
 * Runs the options screen. Tab radio buttons each swap a single panel into a scroll list, toggle
 * buttons flip SettingsManager flags and redraw their PackedSprite, and OK or back closes the
 * screen. Start wires the input delegates, empties the list, prunes two rows out of the settings
 * panel, shows that panel, removes the toggle buttons' renderers and syncs each toggle to the
 * stored setting. Every tab handler calls PrepareList before adding its panel, so the list is
 * emptied before each panel goes in. Closing reactivates an optional pause overlay with Pause
 * false, deactivates this object and then raises EventOptionsClose.
 */
using System;
using UnityEngine;

public class OptionsController : MonoBehaviour 
{
    /// <summary>
    /// Optional; when set, closing the options re-shows it with its Pause flag cleared.
    /// </summary>
    public GameObject _pauseOverlay;
    /// <summary>
    /// Carries the UIScrollList that shows whichever panel the selected tab adds.
    /// </summary>
    public GameObject _settingList;

    public UIRadioBtn _settingsButton;
    public UIRadioBtn _helpButton;
    public UIRadioBtn _comboButton;
    public UIRadioBtn _creditsButton;
    public UIRadioBtn _aboutButton;

    public UIButton _bgMusicButton;
    public UIButton _crowdButton;
    public UIButton _soundButton;
    public UIButton _contentButton;
    public UIButton _intermissionButton;
    public UIButton _communityButton;
    public UIButton _friendsButton;
    public UIButton _gameButton;
    public UIButton _violenceButton;

    /// <summary>
    /// SwitchButton writes _onTextId or _offTextId straight into a toggle's SpriteText.
    /// </summary>
    [TextId]
    public string _onTextId;
    [TextId]
    public string _offTextId;

    public PackedSprite _bgMusicImage;
    public PackedSprite _crowdImage;
    public PackedSprite _soundImage;
    public PackedSprite _intermissionImage;
    public PackedSprite _communityImage;
    public PackedSprite _friendsImage;
    public PackedSprite _gameImage;
    public PackedSprite _violenceImage;

    public UIButton _okButton;

    public GameObject _settingsPannelContent;
    public GameObject _helpPannelContent;
    public GameObject _creditsPannelContent;
    public GameObject _aboutPannelContent;
    public GameObject _comboContent;

    /// <summary>
    /// Raised after the screen closes by OK or back; it is null-checked, so having no subscriber is
    /// fine.
    /// </summary>
    public Action EventOptionsClose;

    private void Start()
    {
        _settingsButton.AddInputDelegate(OnSettings);
        _helpButton.AddInputDelegate(OnHelp);
        _creditsButton.AddInputDelegate(OnCredits);
        _aboutButton.AddInputDelegate(OnAbout);
        _okButton.AddInputDelegate(OnOk);
        _comboButton.AddInputDelegate(OnCombo);

        _bgMusicButton.AddInputDelegate(OnBgMusic);
        _crowdButton.AddInputDelegate(OnCrowdButton);
        _soundButton.AddInputDelegate(OnSoundButton);
        _contentButton.AddInputDelegate(OnContentButton);
        _intermissionButton.AddInputDelegate(OnIntermissionButton);
        _gameButton.AddInputDelegate(OnGameButton);
        _violenceButton.AddInputDelegate(OnViolenceButton);

        // Empties the list first so the settings panel is its only item.
        PrepareList();

        _settingsPannelContent.SetActiveRecursively(true);

        // Drops the SocialTitle row with Divider1 and the ViolenceControl row with Divider3,
        // closing the gaps. This runs only in Start, and OnSettings later re-adds the already
        // pruned panel.
        RemoveItemInOptions("SocialTitle", 1);
        RemoveItemInOptions("ViolenceControl", 3);

        _settingList.GetComponent<UIScrollList>().AddItem(_settingsPannelContent.GetComponent<UIListItemContainer>());

        // The toggle buttons keep taking input but lose their Renderer. Their on/off state is
        // shown by the separate PackedSprite images synced next.
        DisableToggleRenderers();

        // Each toggle image is set from the stored setting, so the screen opens matching current
        // values.
        SwitchButton(_bgMusicImage, SettingsManager.Instance.BGMEnabled);
        SwitchButton(_crowdImage, SettingsManager.Instance.CrowdFeedback);
        SwitchButton(_soundImage, SettingsManager.Instance.SFXEnabled);
        SwitchButton(_intermissionImage, SettingsManager.Instance.BuyingConfirmation);
        SwitchButton(_gameImage, SettingsManager.Instance.PushNotificationsEnabled);        
        SwitchButton(_violenceImage, SettingsManager.Instance.ViolenceEnabled);
    }


    private void DisableToggleRenderers()
    {
        Destroy(_bgMusicButton.gameObject.GetComponent<Renderer>());
        Destroy(_crowdButton.gameObject.GetComponent<Renderer>());
        Destroy(_soundButton.gameObject.GetComponent<Renderer>());
        Destroy(_intermissionButton.gameObject.GetComponent<Renderer>());
        Destroy(_gameButton.gameObject.GetComponent<Renderer>());
        Destroy(_violenceButton.gameObject.GetComponent<Renderer>());
    }

    /// <summary>
    /// Activates the list, hides the panel currently at index 0, then clears the list. Only the
    /// first item needs hiding because each tab adds a single panel.
    /// </summary>
    void PrepareList()
    {
        _settingList.SetActiveRecursively(true);

        if (_settingList.GetComponent<UIScrollList>().Count > 0)
        {
            _settingList.GetComponent<UIScrollList>().GetItem(0).gameObject.SetActiveRecursively(false);
        }

        _settingList.GetComponent<UIScrollList>().ClearList(false);
    }

    /// <summary>
    /// Removes the named row and Divider&lt;divider&gt;, then moves every row that sat below that
    /// divider up to where it starts at the nearest remaining lower-numbered divider. If the named
    /// row is missing, it returns without touching anything. It expects Divider&lt;divider&gt; to
    /// exist whenever the row does.
    /// </summary>
    void RemoveItemInOptions(string name, int divider)
    {
        UIListItemContainer container = _settingsPannelContent.GetComponent<UIListItemContainer>();
        
        Transform tItem = container.transform.FindChild(name);
        if (tItem == null)
        {
            return;
        }

        // RemoveChild runs first so the container drops the item from its own bookkeeping before
        // the object is unparented and destroyed.
        container.RemoveChild(tItem.gameObject);
        tItem.parent = null;
        DestroyObject(tItem.gameObject);

        tItem = container.transform.FindChild("Divider" + divider);
        // The removed divider's position marks the top of the gap that the rows below it will
        // close.
        Vector3 offsetPos = tItem.localPosition;

        container.RemoveChild(tItem.gameObject);
        tItem.parent = null;
        DestroyObject(tItem.gameObject);

        // Stays zero when no lower divider is found, so the rows below move up as if that divider
        // sat at the container origin.
        Vector3 nextItemPos = Vector3.zero;
        // The pre-decrement checks divider-1 down to 1. With divider 1 the loop body never runs.
        while(--divider > 0)
        {
            tItem = container.transform.FindChild("Divider" + divider);
            if (tItem != null)
            {
                nextItemPos = tItem.localPosition;
                break;
            }
        }

        // The child count is read after both removals, so only surviving children are visited.
        int max = container.transform.GetChildCount();
        for (int i = 0; i < max; ++i)
        {
            Transform t = container.transform.GetChild(i);
            // Only rows below the removed divider (smaller y) shift. With offsetPos.y = -300 and
            // nextItemPos.y = -100, a row at -350 moves to -150, a rise of 200.
            if (t.localPosition.y < offsetPos.y)
            {
                t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y - offsetPos.y + nextItemPos.y, t.localPosition.z);
            }
        }
    }

    /// <summary>
    /// Each tab handler reacts only to TAP, clears the list through PrepareList and adds its own
    /// panel's container.
    /// </summary>
    private void OnSettings(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PrepareList();

            _settingsPannelContent.SetActiveRecursively(true);
            _settingList.GetComponent<UIScrollList>().AddItem(_settingsPannelContent.GetComponent<UIListItemContainer>());
        }
    }

    private void OnHelp(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PrepareList();

            _helpPannelContent.SetActiveRecursively(true);
            _settingList.GetComponent<UIScrollList>().AddItem(_helpPannelContent.GetComponent<UIListItemContainer>());
        }
    }

    private void OnCredits(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PrepareList();

            _creditsPannelContent.SetActiveRecursively(true);
            _settingList.GetComponent<UIScrollList>().AddItem(_creditsPannelContent.GetComponent<UIListItemContainer>());
        }
    }

    private void OnAbout(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PrepareList();

            _aboutPannelContent.SetActiveRecursively(true);
            _settingList.GetComponent<UIScrollList>().AddItem(_aboutPannelContent.GetComponent<UIListItemContainer>());
        }
    }

    private void OnCombo(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PrepareList();

            _comboContent.SetActiveRecursively(true);
            _settingList.GetComponent<UIScrollList>().AddItem(_comboContent.GetComponent<UIListItemContainer>());
        }
    }

    /// <summary>
    /// When the object is already inactive, it returns early so a back press does not re-show the
    /// pause overlay or raise the close event.
    /// </summary>
    public void BackKey()
    {
        if (!gameObject.active)
        {
            return;
        }

        if (_pauseOverlay != null)
        {
            _pauseOverlay.GetComponent<PauseOverlay>().Pause = false;
            _pauseOverlay.SetActiveRecursively(true);
        }

        // The screen is deactivated before EventOptionsClose fires, so subscribers see it already
        // closed.
        gameObject.SetActiveRecursively(false);

        if(EventOptionsClose != null)
        {
            EventOptionsClose();
        }
    }

    /// <summary>
    /// Same closing steps as BackKey, triggered by a tap on OK and without the active check.
    /// </summary>
    private void OnOk(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (_pauseOverlay != null)
            {
                _pauseOverlay.GetComponent<PauseOverlay>().Pause = false;
                _pauseOverlay.SetActiveRecursively(true);
            }

            gameObject.SetActiveRecursively(false);

            if(EventOptionsClose != null)
            {
                EventOptionsClose();
            }
        }
    }


    /// <summary>
    /// Plays the "On" or "Off" animation and sets the first SpriteText under the sprite to the
    /// matching text id.
    /// </summary>
    private void SwitchButton(PackedSprite button, bool switchOn)
    {
        if (switchOn)
        {
            button.PlayAnim("On");
            SpriteText text = button.gameObject.GetComponentInChildren<SpriteText>();
            text.Text = _onTextId;
        }
        else
        {
            button.PlayAnim("Off");
            SpriteText text = button.gameObject.GetComponentInChildren<SpriteText>();
            text.Text = _offTextId;
        }
    }

    private void OnBgMusic(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Each toggle flips the stored flag, then redraws from the value read back from
            // SettingsManager rather than a local copy.
            SettingsManager.Instance.BGMEnabled = !SettingsManager.Instance.BGMEnabled;
            SwitchButton(_bgMusicImage, SettingsManager.Instance.BGMEnabled);
        }
    }

    private void OnCrowdButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SettingsManager.Instance.CrowdFeedback = !SettingsManager.Instance.CrowdFeedback;
            SwitchButton(_crowdImage, SettingsManager.Instance.CrowdFeedback);
        }
    }

    private void OnSoundButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SettingsManager.Instance.SFXEnabled = !SettingsManager.Instance.SFXEnabled;
            SwitchButton(_soundImage, SettingsManager.Instance.SFXEnabled);
        }
    }

    private void OnContentButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Opens the more-games view through PlayhavenManager; this button stores no setting.
            PlayhavenManager.Instance.ShowMoreGames();
        }
    }

    private void OnIntermissionButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // The intermission toggle maps to SettingsManager.BuyingConfirmation.
            SettingsManager.Instance.BuyingConfirmation = !SettingsManager.Instance.BuyingConfirmation;
            SwitchButton(_intermissionImage, SettingsManager.Instance.BuyingConfirmation);
        }
    }

    private void OnCommunityButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
        }
    }

    private void OnFriendsButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
        }
    }

    private void OnGameButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // The push-notification flag is shown on _gameImage.
            SettingsManager.Instance.PushNotificationsEnabled = !SettingsManager.Instance.PushNotificationsEnabled;
            SwitchButton(_gameImage, SettingsManager.Instance.PushNotificationsEnabled);

            // Registration follows the flag's new value: on registers, off unregisters.
            if (SettingsManager.Instance.PushNotificationsEnabled)
            {
                PushNotificationManager.Instance.RegisterForPushNotification();
            }
            else
            {
                PushNotificationManager.Instance.UnRegisterForPushNotification();
            }
        }
    }

    private void OnViolenceButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SettingsManager.Instance.ViolenceEnabled = !SettingsManager.Instance.ViolenceEnabled;
            SwitchButton(_violenceImage, SettingsManager.Instance.ViolenceEnabled);
        }
    }

    void Update()
    {
    }
}
