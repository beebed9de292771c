/*
 * Handles part of the main menu's life cycle: it resets the online multiplayer flags when
 * matchmaking is cancelled, finishes or fails, and tears down event subscriptions and SDK
 * listeners when the view is destroyed. The local and online mode buttons store a PlayMode in
 * PrefsWriter, then hand off to shared multiplayer handlers. The Ouya store callbacks turn product
 * and purchase results into status text, demo-flag changes and a visible finish button, and each
 * stops the PurchaseWaitingTimer coroutine. PollHostList is a coroutine that mirrors the received
 * LAN host list into pooled buttons and drops hosts that have gone quiet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
    /// <summary>
    /// Puts every online multiplayer flag and the received scroll position back to their starting
    /// values so a new session begins with nothing left over from the last one; the matchmaker
    /// cancel and find-match finish and fail handlers all call it.
    /// </summary>
    public void ResetOnlineMultiplayerVariables()
    {
		receivedScrollPos = 0f;
		invitedToPlay = false;
        initiatedOnlineMultiplayer = false;
       	IsOnlineMultiPlayerServer = false;
		isOnlineServer = false;
        isGCInterface = false;
        findMatchPressed = false;
        showLevelSelect = false;
        showLevelSelectAck = false;

        // Only Steam builds also reset the flags held by SteamController.
        if (GConst.SteamBuild)
        {
            SteamController.Instance.ResetFlags();
        }
    }

	/// <summary>
	/// State is reset before the online mode menu is shown again, so the menu reopens with cleared
	/// flags.
	/// </summary>
	private void OnMatchmakerCancelled()
    {
        DebugConsole.LogRenrania("OnMatchmakerCancelled");
        ResetOnlineMultiplayerVariables();
        ShowOnlineModeMenu(true);
    }

	/// <summary>
	/// Only raises the flag; it stays true until ResetOnlineMultiplayerVariables clears it.
	/// </summary>
	private void OnInviteRequestWasReceived()
    {
        DebugConsole.LogRenrania("OnInviteRequestWasReceived");
		
        // need to pass this variable to online multiplayer wait for connection screen
        invitedToPlay = true;
    }

    private void OnFriendRequestControllerFinished()
    {
    }
	
    /// <summary>
    /// A finished search and a failed search both end in the same reset; the count and error values
    /// are not read.
    /// </summary>
    private void OnFindMatchFinished(int count)
    {
        DebugConsole.LogRenrania("OnFindMatchFinished");
        ResetOnlineMultiplayerVariables();
    }

    private void OnFindMatchFailed(string error)
    {
        DebugConsole.LogRenrania("OnFindMatchFailed");
        ResetOnlineMultiplayerVariables();
    }

    private void OnFindActivityForGroupFinished(int count)
    {
		
    }

    private void OnFindActivityForGroupFailed(string error)
    {
		
    }

    private void OnFindActivityFinished(int count)
    {
		
    }

    private void OnFindActivityFailed(string error)
    {
		
    }
	
    /// <summary>
    /// Undoes this view's subscriptions and listeners so the static billing events, the Ouya SDK
    /// and the menu buttons stop calling into a destroyed object.
    /// </summary>
    public void OnDestroy()
    {        
        if(GConst.SteamBuild)
        {
            RemoveSteamEventHandlers();
        }

        // Google billing events are unhooked only when the build is none of Chinese-only, Amazon
        // IAP, Ouya or Amazon streaming box.
        if (!GConst.ChineseOnlyBuild && !GConst.UseAmazonIAP && !GConst.OuyaBuild && !GConst.AmazonStreamingBox)
        {
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSuccessfullAndroid;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailedAndroid;
            GoogleIABManager.queryInventorySucceededEvent -= OnQueryProductsSuccessfull;
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeSuccessfull;
            GoogleIABManager.billingSupportedEvent -= OnGoogleBillingSupported;
        }

        // An Amazon IAP build takes the empty branch, so the Ouya listeners are unregistered only
        // on Ouya builds without Amazon IAP.
        if (GConst.UseAmazonIAP)
        {   
        }
        else if(GConst.OuyaBuild)
        {            
            OuyaSDK.unregisterGetProductsListener(this);
            OuyaSDK.unregisterPurchaseListener(this);          
        }

        lanBroadcastService.StopBroadCasting(); 
        lanBroadcastService.StopAllCoroutines();
        // customizeControlsMenu and its back button are used without a check, so both must be set;
        // the mode buttons below are each tested first and skipped when missing.
        customizeControlsMenu.buttonBack.OnButtonClick -= OnButtonBackCustomizeKeysClicked;
        if(buttonLocalVersus)
            buttonLocalVersus.clicked -= OnButtonLocalVersusClicked;
        if(buttonLocalCoop)
            buttonLocalCoop.clicked -= OnButtonLocalCoopClicked;
        if(buttonBackLocalModeMenu)
            buttonBackLocalModeMenu.clicked -= OnButtonBackLocalModeMenuClicked;
        if(buttonOnlineVersus)
            buttonOnlineVersus.clicked -= OnButtonOnlineVersusClicked;
        if(buttonOnlineCoop)
            buttonOnlineCoop.clicked -= OnButtonOnlineCoopClicked;
        if(buttonBackOnlineModeMenu)
            buttonBackOnlineModeMenu.clicked -= OnButtonBackOnlineModeMenuClicked;
    }
    
    private void OnButtonBackOnlineModeMenuClicked(object sender, EventArgs e)
    {
        ShowOnlineModeMenu(false); 
        ShowMainMenu(true);
    }

    /// <summary>
    /// The pending programmatic request is cancelled and the mode is stored before the shared
    /// online handler runs, so the handler starts with the chosen mode already saved.
    /// </summary>
    private void OnButtonOnlineCoopClicked(object sender, EventArgs e)
    {
        CancelProgrammaticRequest();
        PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
        OnButtonOnlineMultiplayerClicked(null, null);      
    }

    
    private void OnButtonOnlineVersusClicked(object sender, EventArgs e)
    {
        CancelProgrammaticRequest();
        PrefsWriter.PlayMode = PlayMode.MultiplayerVSOnline;
        OnButtonOnlineMultiplayerClicked(null, null);  
    }
    
    private void OnButtonBackLocalModeMenuClicked(object sender, EventArgs e)
    {
        ShowLocalModeMenu(false);
        ShowMainMenu(true);
    }

    /// <summary>
    /// Unlike the online buttons, the local ones cancel nothing and pass their own sender and
    /// arguments on.
    /// </summary>
    private void OnButtonLocalCoopClicked(object sender, EventArgs e)
    {
        PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPLocal;
        OnButtonLocalMultiplayerClicked(sender, e);
    }

    private void OnButtonLocalVersusClicked(object sender, EventArgs e)
    {
        PrefsWriter.PlayMode = PlayMode.MultiplayerVSLocal;                
        OnButtonLocalMultiplayerClicked(sender, e);
    }
    
    private void OnButtonMoreGamesChinaMobilePressed(object sender, EventArgs eventArgs)
    {
        SingletonClass.activity.Call("ViewMoreGame");
    }

    #region OUYA_MARKET

    /// <summary>
    /// Handles the product list in one of two ways, depending on ouyaRequestType. For a points
    /// purchase it keeps a copy of the products and opens the buy menu. Otherwise it keeps the
    /// first product whose identifier matches the levels product, or leaves moreLevelsOuyaProduct
    /// unchanged if none matches, then fills in the demo pop-up prices.
    /// </summary>
    public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products)
    {
        if (ouyaRequestType == OuyaRequestType.BUY_POINTS)
        {
            // A new list is built, so ouyaProductsToBuy does not share the list object passed in
            // by the SDK.
            ouyaProductsToBuy = new List<OuyaSDK.Product>(products);
            purchaseStatusMessage.SetText(string.Empty);
            ShowBuyPointsMenuOuya(true, products);           
        }
        else
        {
            // locate more levels product
            foreach (OuyaSDK.Product product in products)
            {
                if (product.identifier.Equals("com.zenvavo.muffinknightfree.alllevels"))
                {
                    moreLevelsOuyaProduct = product;
                    break;
                }
            }

            PopulateDemoPopUpPricesOuya(products);            
        }        
    }

    /// <summary>
    /// On failure or cancel the waiting timer is stopped and the finish button is shown, so the
    /// user can leave the purchase screen.
    /// </summary>
    public void OuyaGetProductsOnFailure(int errorCode, string errorMessage)
    {
        StopCoroutine("PurchaseWaitingTimer");
        purchaseStatusMessage.SetText("Initializing purchase failed! " + errorMessage);
        buttonPurchaseFinish.gameObject.SetActive(true);
    }

    public void OuyaGetProductsOnCancel()
    {
        StopCoroutine("PurchaseWaitingTimer");
        purchaseStatusMessage.SetText("Initializing purchase cancelled! ");
        buttonPurchaseFinish.gameObject.SetActive(true);
    }

    /// <summary>
    /// The levels and characters products each clear their own demo flag. Any other identifier goes
    /// to ShowTransactionStatusOuya. The finish button appears only while the pop-up window is
    /// inactive and the status message is visible.
    /// </summary>
    public void OuyaPurchaseOnSuccess(OuyaSDK.Product product)
    {  
        Analytics.logEvent("PURCHASE", "PRODUCT", product.identifier);
        StopCoroutine("PurchaseWaitingTimer");        

        if(product.identifier.Equals("com.zenvavo.muffinknightfree.alllevels"))
        {         
            purchaseStatusMessage.SetText("YOU_PURCHASED_MORE_LEVELS");
            PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
            if (!popUpWindow.gameObject.activeInHierarchy && purchaseStatusMessage.gameObject.activeInHierarchy)
            {
                buttonPurchaseFinish.gameObject.SetActive(true);
            }
        }
        else if(product.identifier.Equals("com.zenvavo.muffinknightfree.allcharacters"))
        {
            purchaseStatusMessage.SetText("YOU_PURCHASED_OTHER_CHARACTERS");
            PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
            if (!popUpWindow.gameObject.activeInHierarchy && purchaseStatusMessage.gameObject.activeInHierarchy)
            {
                buttonPurchaseFinish.gameObject.SetActive(true);
            }
        }
        else
        {
            ShowTransactionStatusOuya(product.identifier, true);
        }
    }

    public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
    {
        StopCoroutine("PurchaseWaitingTimer");
        // The error message and the numeric code are both shown, separated by a space.
        purchaseStatusMessage.SetText("Purchase failed! Err: " + errorMessage + " " + errorCode);
        buttonPurchaseFinish.gameObject.SetActive(true);
    }

    public void OuyaPurchaseOnCancel()
    {
        StopCoroutine("PurchaseWaitingTimer");
        purchaseStatusMessage.SetText("Purchase Cancelled!");
        buttonPurchaseFinish.gameObject.SetActive(true);
    }

    #endregion

    /// <summary>
    /// Runs once every HOST_LIST_REFRESH_RATE seconds while mustPollHostList is true, then clears
    /// the list, stops broadcasting and hides the status text.
    /// </summary>
    IEnumerator PollHostList(ObjectPool<HostButton> aHostArray, TextMesh aStatusTextMesh)
    {
        var sortGamesTime = false;
        int prevGamesCount = -1;
        int hostInfoMessagesReceivedCount = 0;
        while (mustPollHostList)
        {
            sortGamesTime = false;

            // Buttons are refilled only when the host count changes. With 2 hosts and 3 pooled
            // buttons, buttons 0 and 1 show hosts 0 and 1 and button 2 is hidden. With 5 hosts and
            // 3 buttons, all three are filled and hosts 3 and 4 get no button.
            if (prevGamesCount != hostInfoMessagesReceived.Count)
            {
                prevGamesCount = hostInfoMessagesReceived.Count;
                hostInfoMessagesReceivedCount = prevGamesCount;
                for (int hostButtonCount = 0; hostButtonCount < Mathf.Min(hostInfoMessagesReceivedCount, aHostArray.Items.Count); hostButtonCount++)
                {
                    aHostArray.Items[hostButtonCount].gameObject.SetActive(true);
                    aHostArray.Items[hostButtonCount].HostInfoProperty = hostInfoMessagesReceived[hostButtonCount];
                    aHostArray.Items[hostButtonCount].buttonText.SetText(hostInfoMessagesReceived[hostButtonCount].serverName + "\n" + Language.Instance.GetText("MAX_LEVEL_UNLOCKED") + ": " + Language.Instance.GetText(hostInfoMessagesReceived[hostButtonCount].maxLevelUnlockedName));
                }
                for (int hostButtonCount = Mathf.Min(hostInfoMessagesReceivedCount, aHostArray.Items.Count); hostButtonCount < aHostArray.Items.Count; hostButtonCount++)
                {
                    aHostArray.Items[hostButtonCount].gameObject.SetActive(false);
                }
            }
            
            // The "searching" text is visible only while the last counted host total is zero.
            aStatusTextMesh.gameObject.SetActive(hostInfoMessagesReceivedCount == 0);
            if (aStatusTextMesh.gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimateSearchingForHostMessage(aStatusTextMesh, Language.Instance.GetText("SEARCHING_FOR_HOSTS")));
            }

            // Removes at most one stale host per foreach pass and then breaks, so the list is
            // never changed while it is being enumerated. The outer loop restarts the scan until
            // the last entry is reached with nothing removed, or the list is empty.
            while (!sortGamesTime && hostInfoMessagesReceived.Count > 0)
            {
                foreach (HostInfo hostInfo in hostInfoMessagesReceived)
                {
                    DateTime dt = DateTime.Now;
                    var timeSpan = dt - hostInfo.messageReceivedTime;
                    // A host last heard from 1.2 seconds ago is past the 0.9 second limit and is
                    // removed; one heard 0.5 seconds ago stays.
                    if (timeSpan.TotalSeconds > 0.9f)
                    {
                        hostInfoMessagesReceived.Remove(hostInfo);
                        break; 
                    }

                    if (hostInfoMessagesReceived[hostInfoMessagesReceived.Count - 1].Equals(hostInfo))
                    {
                        // All the other have been checked cause is a list
                        sortGamesTime = true;
                    }
                }                
            }

            yield return new WaitForSeconds(HOST_LIST_REFRESH_RATE);
        }

        // user probably cancelled the game search     
        hostInfoMessagesReceived.Clear();
        lanBroadcastService.StopBroadCasting();
        aStatusTextMesh.gameObject.SetActive(false);       

        yield break;
    }

    private void messgae(string str)
    {      
    }

    private static void OpenStorePage(object sender, EventArgs ea)
    {
        Application.OpenURL("market://details?id=com.zenvavo.muffinknight");
    }   
}
