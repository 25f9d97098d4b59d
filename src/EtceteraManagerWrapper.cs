/*
 * Asks for a store review through a localized two-button popup, then rewards the player. The popup
 * is given the handler name AwardGameCurrency and this object as its target. That handler closes
 * the popup, opens the store page and starts a two-second coroutine. The coroutine shows a credits
 * popup, adds 5 hard currency, saves the game and writes the RateGame preference. Instance and
 * Awake both cache the component found in the scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EtceteraManagerWrapper : MonoBehaviour {

    
    
    public static EtceteraManagerWrapper Instance
    {
        get
        {
            // Unity's bool conversion is false for a destroyed component, so a stale reference
            // triggers a new scene search, which yields null if no active instance exists.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(EtceteraManagerWrapper)) as EtceteraManagerWrapper;
            }
        	return _instance;
		}
    }
    
	void Awake()
	{
        if (_instance == null || !_instance)
        {
            _instance = FindObjectOfType(typeof(EtceteraManagerWrapper)) as EtceteraManagerWrapper;
        }
	}

	
	void Start () 
	{
	}

    [TextId]
    public string _reviewPopUpTitle;
    
    [TextId]
    public string _reviewPopUpDescription;  

    private static EtceteraManagerWrapper _instance;
    private string _MarketURL = "market://details?id=com.zenmetor.gladiator";
    public void ShowReviewRequest()
    {
        string title = LocaleManager.GetString(_reviewPopUpTitle);
        string decriptiontext = LocaleManager.GetString(_reviewPopUpDescription);
        // Localized strings mark line breaks with '|', so "Like it?|Rate us" becomes two lines.
        title = title.Replace("|", "\n");
        decriptiontext = decriptiontext.Replace("|", "\n");

        PopupManager.Instance.ShowTwoButtonPopup(title,
            decriptiontext,
            PopupManager.PopupType.Small,
            "Rate",
            "AwardGameCurrency",
            this,
            "Cancel");
    }

    private void AwardGameCurrency()
    {
        PopupManager.Instance.ClosePopup();
        // The coroutine runs on this object, so deactivating it within two seconds stops the
        // award, and the review is asked for again.
        StartCoroutine(CloseRateGameWnd());
        
        Application.OpenURL(_MarketURL);
    }



    IEnumerator CloseRateGameWnd()
    {       
        yield return new WaitForSeconds(2);


        PopupManager.Instance.ShowSingleButtonPopup(
            "Zenmetor-Credits Awarded",
            "Congratulations!\n You've been awarded 5 Zenmetor-Credits.",
            PopupManager.PopupType.Small,
            "Ok",
             "ClosePopUp",
            this);

        GameManager.Instance.PlayerProfile.AddHardCurrency(5);
        GameManager.Instance.Save();

        PlayerPrefs.SetInt("RateGame", 2);
        // PlayerPrefs.Save writes the key to disk right away, so the value is not lost if the app
        // is killed after the store opens.
        PlayerPrefs.Save();
    }

    private void ClosePopUp()
    {
        PopupManager.Instance.ClosePopup();
    }



}
