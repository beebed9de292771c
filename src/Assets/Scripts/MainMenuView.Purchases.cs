/*
 * Runs the main menu's purchase flow: the unlock-all-levels popup, the points shop, starting a
 * purchase on whichever billing backend the GConst build flags select, showing a status message
 * while a transaction is pending, and applying the result when a billing callback arrives. Points
 * live in preferences under the "L.U.P." key: level unlocks subtract from it and consumed point
 * products add to it. Waiting is timed by the PurchaseWaitingTimer coroutine, which is started by
 * its string name so the failure and cancel handlers can stop it with StopCoroutine using the same
 * string. Opening the levels popup disables three back buttons, and each of the popup's button
 * handlers re-enables them before hiding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	/// <summary>
	/// Coroutine that shows the loading animation in place of the checkmark for checkmarkHideDelay
	/// seconds. It then shows the checkmark set to value, but only if the find-match button is
	/// still active in the hierarchy; otherwise the loading animation is left active.
	/// </summary>
	private IEnumerator ShowCheckmarkDelayed( bool value )
	{
		showingMatchMakingLoadingAnimation = true;
		checkmarkAcceptMultiplayerMatches.SetActive( false );
		checkmarkLoadingAnimation.SetActive( true );

		yield return new WaitForSeconds( checkmarkHideDelay );

		// Cleared after the wait whether or not the checkmark is updated below.
		showingMatchMakingLoadingAnimation = false;

		if ( buttonGCFindMatch.gameObject.activeInHierarchy )
		{
			checkmarkLoadingAnimation.SetActive( false );
			checkmarkAcceptMultiplayerMatches.SetActive( value );
		}
	}

	private void OnButtonGCFindMatchClicked( System.Object sender, EventArgs eventArgs )
	{
		// The preference defaults to true, so the first press on a device shows the warning.
		// Because the flag is written false before the popup opens, later presses skip this
		// branch. The first press does not toggle findMatchPressed.
		if ( PrefsWriter.GetValue<bool>( "FIRST_TIME_PRESSING_AUTOMATCH_2", true ) )
		{
			PrefsWriter.SetValue<bool>( "FIRST_TIME_PRESSING_AUTOMATCH_2", false );
			popUpWindow.SetTitle( Language.Instance.GetText( "WARNING" ) );
			popUpWindow.SetMessage( Language.Instance.GetText( "THIS_WILL_STOP_SINGLEPLAYER" ) );
			popUpWindow.SetBackGroundButtonAction( OnPopUpHideClicked );
			popUpWindow.gameObject.SetActive( true );
		}
		else
		{
			// Presses are ignored while the loading animation is visible, for example during the
			// wait in ShowCheckmarkDelayed.
			if ( !checkmarkLoadingAnimation.activeInHierarchy )
			{
				var networkReachability = Application.internetReachability;
				// Toggled before the network check, so it flips even when FindMatch is deferred to
				// the popup below.
				findMatchPressed = !findMatchPressed;

				// On mobile data a notice is shown and FindMatch runs only when the popup's
				// background button is pressed. Wi-Fi and NotReachable both take the else branch
				// and call FindMatch at once.
				if ( networkReachability == NetworkReachability.ReachableViaCarrierDataNetwork )
				{
					popUpWindow.SetBackGroundButtonAction( FindMatch );
					popUpWindow.SetTitle( string.Empty );
					popUpWindow.SetMessage( Language.Instance.GetText( "FOR_BEST_EXPERIENCE_WIFI_IS_RECOMMENDED" ) );
					popUpWindow.gameObject.SetActive( true );
				}
				else
				{
					FindMatch( null, null );
				}
			}
		}
	}

	private void FindMatch( System.Object sender, EventArgs eventArgs )
	{
	}

	private void CancelProgrammaticRequest()
	{
		isProgrammaticRequest = false;
	}

	/// <summary>
	/// True shows the buy-levels offer and false hides the popup if it exists. Under
	/// GConst.ChinaMobile no popup is used: the billing view opens and the level select is backed
	/// out of instead.
	/// </summary>
	private void ShowBuyMoreLevelsMessage( bool value )
	{
		if ( value )
		{
			if ( GConst.ChinaMobile )
			{
				CmBillingAndroid.Instance.RunBillingView( true, false, "com.zenvavo.muffinknightfree.alllevels" );
				OnButtonBackLevelSelectClicked( this, EventArgs.Empty );
			}
			else
			{
				// The popup is created once and cached. Later calls only reactivate it, so the
				// event subscriptions and excludeButtons additions below run only on the first
				// show.
				if ( popupBuyAllLevels )
				{
					popupBuyAllLevels.gameObject.SetActive( true );
				}
				else
				{
					// The prefab is chosen by flag in this order: Ouya, then Amazon IAP, then the
					// default.
					if ( GConst.OuyaBuild )
					{
						popupBuyAllLevels = ( PopUpScreenshotsLevels )Instantiate( popupBuyAllLevelsOuyaPrefab );
						// The price label is set only if the Ouya product has already been
						// received. priceInCents is divided by 100, so 299 gives "$2.99".
						if ( moreLevelsOuyaProduct != null )
							popupBuyAllLevels.buttonUnlockAllLevels.buttonText.SetText( Language.Instance.GetText( "UNLOCK" ) + "\n$" + moreLevelsOuyaProduct.priceInCents / 100.0f, true );
					}
					else if ( GConst.UseAmazonIAP )
					{
						popupBuyAllLevels = ( PopUpScreenshotsLevels )Instantiate( popupBuyAllLevelsAmazonPrefab );
					}
					else
					{
						popupBuyAllLevels = ( PopUpScreenshotsLevels )Instantiate( popupBuyAllLevelsPrefab );
					}
					popupBuyAllLevels.gameObject.AddNewTextMeshesToLanguageUpdates();
					popupBuyAllLevels.buttonDismissPopup.clicked += OnButtonDismissPopupClicked;

					if ( GConst.UseAmazonIAP )
					{
						// In Amazon IAP builds the full-version button only closes the popup.
						popupBuyAllLevels.buttonGetFullVersion.clicked += OnButtonDismissPopupClicked;
					}
					else
					{
						popupBuyAllLevels.buttonGetFullVersion.clicked += OnButtonGetFullVersionClicked;
					}

					if ( popupBuyAllLevels.buttonUnlockAllLevels )
					{
						popupBuyAllLevels.buttonUnlockAllLevels.clicked += OnButtonUnlockAllLevelsClicked;
					}

					buttonBackLevelSelect.excludeButtons.Add( popupBuyAllLevels.buttonDismissPopup );
					buttonPlayLevelSelect.excludeButtons.Add( popupBuyAllLevels.buttonDismissPopup );

					if ( buttonGCFindMatch )
					{
						buttonGCFindMatch.excludeButtons.Add( popupBuyAllLevels.buttonDismissPopup );

						if ( popupBuyAllLevels.buttonGetFullVersion )
							buttonGCFindMatch.excludeButtons.Add( popupBuyAllLevels.buttonGetFullVersion );

						buttonGCFindMatch.excludeButtons.Add( popupBuyAllLevels.buttonUnlockAllLevels );
					}

					if ( popupBuyAllLevels.buttonGetFullVersion )
					{
						buttonBackLevelSelect.excludeButtons.Add( popupBuyAllLevels.buttonGetFullVersion );
						buttonPlayLevelSelect.excludeButtons.Add( popupBuyAllLevels.buttonGetFullVersion );
					}

					if ( popupBuyAllLevels.buttonUnlockAllLevels )
					{
						buttonBackLevelSelect.excludeButtons.Add( popupBuyAllLevels.buttonUnlockAllLevels );
						buttonPlayLevelSelect.excludeButtons.Add( popupBuyAllLevels.buttonUnlockAllLevels );
					}

					// Runs only when both buttons exist, because it reads each one's parent
					// transform.
					if ( popupBuyAllLevels.buttonGetFullVersion && popupBuyAllLevels.buttonUnlockAllLevels )
					{
						GConst.PrepForKorean( popupBuyAllLevels.buttonGetFullVersion.transform.parent, popupBuyAllLevels.buttonUnlockAllLevels.transform.parent.gameObject, -1.023897f );
					}
				}

				// Disabled on every show. OnButtonGetFullVersionClicked,
				// OnButtonUnlockAllLevelsClicked and OnButtonDismissPopupClicked turn them back
				// on.
				buttonBackLevelSelect.enabled = false;
				buttonBackLevelSelectGC.enabled = false;
				buttonBackLevelSelectWL.enabled = false;

				// textUnlockAllLevelsPrice is filled by PopulateDemoPopUpPricesOuya, so a price
				// that arrives after the popup was built appears the next time it opens.
				if ( popupBuyAllLevels.buttonUnlockAllLevels )
					popupBuyAllLevels.buyLevelsText.SetText( textUnlockAllLevelsPrice, true );
			}
		}
		else if ( popupBuyAllLevels )
		{
			popupBuyAllLevels.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Scans the product list for the all-levels id and caches its label, for example 199 cents
	/// becomes "1.99 USD". If the popup already exists, its text is updated immediately. If several
	/// entries match, the last one wins.
	/// </summary>
	private void PopulateDemoPopUpPricesOuya( List<OuyaSDK.Product> productList )
	{
		foreach ( OuyaSDK.Product product in productList )
		{
			if ( product.identifier == "com.zenvavo.muffinknightfree.alllevels" )
			{
				textUnlockAllLevelsPrice = Language.Instance.GetText( "UNLOCK" ) + "\n" + product.priceInCents / 100.0f + " USD";

				if ( popupBuyAllLevels )
					popupBuyAllLevels.buyLevelsText.SetText( textUnlockAllLevelsPrice, true );
			}
		}
	}

	/// <summary>
	/// Re-reads the stored points on every call, whether showing or hiding, so the label reflects
	/// the latest total when the group next appears.
	/// </summary>
	public void ShowBuyPointsMenu( bool b )
	{
		TweenKnights();

		if ( buyPointsMenuCurrentPoints )
			buyPointsMenuCurrentPoints.SetText( Language.Instance.GetText( "POINTS" ) + "\n" + PrefsWriter.GetValueCS<int>( "L.U.P.", 0 ), true );

		groupBuyPointsMenu.SetActive( b );
	}

	public void ShowBuyPointsMenu( bool b, GameObject a )
	{
		TweenKnights();

		if ( buyPointsMenuCurrentPoints )
			buyPointsMenuCurrentPoints.SetText( Language.Instance.GetText( "POINTS" ) + "\n" + PrefsWriter.GetValueCS<int>( "L.U.P.", 0 ), true );

		groupBuyPointsMenu.SetActive( b );
	}

	/// <summary>
	/// Labels the five point buttons from an Ouya product list. Any product whose id matches none
	/// of the five is ignored.
	/// </summary>
	public void ShowBuyPointsMenuOuya( bool b, List<OuyaSDK.Product> l = null )
	{
		TweenKnights();

		if ( buyPointsMenuCurrentPoints )
			buyPointsMenuCurrentPoints.SetText( Language.Instance.GetText( "POINTS" ) + "\n" + PrefsWriter.GetValueCS<int>( "L.U.P.", 0 ), true );
		if ( l != null )
		{
			// Sorts the caller's list in place, ascending by price. Buttons are matched by
			// identifier, not by position.
			l.Sort( delegate( OuyaSDK.Product p1, OuyaSDK.Product p2 )
			{
				double d = Convert.ToDouble( p1.priceInCents );
				double d2 = Convert.ToDouble( p2.priceInCents );
				return d.CompareTo( d2 );
			} );

			for ( int i = 0; i < l.Count; i++ )
			{
				// A price of 499 cents gives "$4.99" after the product name.
				string text = Language.Instance.GetText( "BUY" ) + " " + l[i].name + "\n$" + (l[i].getPriceInCents() / 100.0f);
				if ( l[i].identifier == "com.zenvavo.muffinknight.5points.m" )
				{
					buttonBuyPoints5.buttonText.SetText( text, true );
				}
				else if ( l[i].identifier == "com.zenvavo.muffinknight.15points.m" )
				{
					buttonBuyPoints15.buttonText.SetText( text, true );
				}
				else if ( l[i].identifier == "com.zenvavo.muffinknight.25points.m" )
				{
					buttonBuyPoints25.buttonText.SetText( text, true );
				}
				else if ( l[i].identifier == "com.zenvavo.muffinknight.50points.m" )
				{
					buttonBuyPoints50.buttonText.SetText( text, true );
				}
				else if ( l[i].identifier == "com.zenvavo.muffinknight.100points.m" )
				{
					buttonBuyPoints100.buttonText.SetText( text, true );
				}
			}
		}
	}

	/// <summary>
	/// "$" is put in front of the price, as in "$4.99". Any other code goes after the price, with a
	/// space, as the symbol CurrencyTable returns. currencyString must not be null, because Equals
	/// is called on it.
	/// </summary>
	private string GetPriceAndCurrency( string price, string currencyString )
	{
		if ( currencyString.Equals( "$" ) )
		{
			return currencyString + price;
		}
		else
		{
			return price + " " + CurrencyTable.GetSymbolStringforCurrency( currencyString );
		}
	}

	private void OnButtonGetFullVersionClicked( System.Object sender, System.EventArgs eventArgs )
	{
		buttonBackLevelSelect.enabled = true;
		buttonBackLevelSelectGC.enabled = true;
		buttonBackLevelSelectWL.enabled = true;
		Application.OpenURL( "market://details?id=com.zenvavo.muffinknight" );
		ShowBuyMoreLevelsMessage( false );
	}

	/// <summary>
	/// Starts the all-levels purchase on the backend chosen by flag in this order: ChinaMobile,
	/// Ouya, Amazon IAP, then Google billing. It then leaves any LAN or multiplayer session, hides
	/// both level-select menus and shows the waiting status.
	/// </summary>
	private void OnButtonUnlockAllLevelsClicked( System.Object sender, System.EventArgs eventArgs )
	{
		buttonBackLevelSelect.enabled = true;
		buttonBackLevelSelectGC.enabled = true;
		buttonBackLevelSelectWL.enabled = true;

		if ( GConst.ChinaMobile )
		{
			CmBillingAndroid.Instance.RunBillingView( true, false, "com.zenvavo.muffinknightfree.alllevels" );
		}
		else if ( GConst.OuyaBuild )
		{
			OuyaSDK.requestPurchase( new OuyaSDK.Purchasable( "com.zenvavo.muffinknightfree.alllevels" ) );
		}
		else if ( GConst.UseAmazonIAP )
		{
		}
		else
		{
			GoogleIAB.purchaseProduct( "com.zenvavo.muffinknightfree.alllevels" );
		}

		if ( lanBroadcastService )
		{
			lanBroadcastService.StopBroadCasting();
		}

		MultiplayerDisconnect();
		ShowLevelSelectMenu( false );
		ShowLevelSelectMenuWL( false, false );
		ShowWaitingForTransaction( true );
		ShowBuyMoreLevelsMessage( false );
	}

	private void OnButtonDismissPopupClicked( System.Object sender, System.EventArgs eventArgs )
	{
		buttonBackLevelSelect.enabled = true;
		buttonBackLevelSelectGC.enabled = true;
		buttonBackLevelSelectWL.enabled = true;
		ShowBuyMoreLevelsMessage( false );
	}

	/// <summary>
	/// ActivateStatusMessage toggles the whole status group first. A message is chosen only when
	/// value is true, and the timeout starts only when a billing backend is available. Calling with
	/// false does not stop a running PurchaseWaitingTimer.
	/// </summary>
	public void ShowWaitingForTransaction( bool value )
	{
		ActivateStatusMessage( value );

		if ( value )
		{
			if ( GConst.OuyaBuild )
			{
				if ( OuyaSDK.isIAPInitComplete() )
				{
					// Started by name so that OnPurchaseFailed and OnPurchaseCancelled can stop it
					// with StopCoroutine("PurchaseWaitingTimer").
					StartCoroutine( "PurchaseWaitingTimer", 30.0f );
					buttonPurchaseFinish.gameObject.SetActive( false );
					purchaseStatusMessage.SetText( Language.Instance.GetText( "WAIT_FOR_TRANSACTION_TO_FINISH" ), true );
				}
				else
				{
					purchaseStatusMessage.SetText( Language.Instance.GetText( "YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS" ), true );
				}
			}
			else if ( GConst.UseAmazonIAP )
			{
				purchaseStatusMessage.SetText( Language.Instance.GetText( "YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS" ), true );
			}
			else if ( google_billing_supported )
			{
				StartCoroutine( "PurchaseWaitingTimer", 30.0f );
				buttonPurchaseFinish.gameObject.SetActive( false );
				purchaseStatusMessage.SetText( Language.Instance.GetText( "WAIT_FOR_TRANSACTION_TO_FINISH" ), true );
			}
			else
			{
				purchaseStatusMessage.SetText( Language.Instance.GetText( "YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS" ), true );
			}
		}
	}

	/// <summary>
	/// Counts down one frame at a time using Time.deltaTime, which is scaled by Time.timeScale. In
	/// the second half it appends the whole seconds left. With a timeout of 30, the count first
	/// appears after 15 seconds, and a remaining 14.2 shows as 15. On expiry it shows the timeout
	/// text and the finish button.
	/// </summary>
	private IEnumerator PurchaseWaitingTimer( float timeout )
	{
		float timer = timeout;
		while ( timer > 0 )
		{
			timer -= Time.deltaTime;
			if ( timer < ( timeout / 2.0f ) )
			{
				purchaseStatusMessage.SetText( Language.Instance.GetText( "WAIT_FOR_TRANSACTION_TO_FINISH" ) + Mathf.CeilToInt( timer ), true );
			}

			yield return null;
		}

		purchaseStatusMessage.SetText( Language.Instance.GetText( "PURCHASE_TAKING_TO_LONG" ), true );
		buttonPurchaseFinish.gameObject.SetActive( true );
	}

	/// <summary>
	/// Same countdown with no visible count. The Ouya product-list request in
	/// OnButtonBuyPointsPressed starts it with 40 seconds.
	/// </summary>
	private IEnumerator ConnectingToServerWaitingTimer( float timeout )
	{
		float timer = timeout;
		while ( timer > 0 )
		{
			timer -= Time.deltaTime;
			yield return null;
		}

		purchaseStatusMessage.SetText( Language.Instance.GetText( "CANNOT_CONNECT_TO_SERVER" ), true );
		buttonPurchaseFinish.gameObject.SetActive( true );
	}

	private void OnBuyPointsPressed( System.Object sender, EventArgs ea )
	{
		string a = sender.ToString();
		String[] expectedStrings = { "Button_5Points (Button)", "Button_15Points (Button)", "Button_25Points (Button)", "Button_50Points (Button)", "Button_100Points (Button)", "Button_100Points_add1 (Button)", "Button_100Points_add2 (Button)", "Button_100Points_add3 (Button)" };
		int index = 0;
		for ( int j = 0; !(j == expectedStrings.Length); j++ )
		{
			UnityEngine.Debug.Log( "buttonObjName = " + expectedStrings[j] + "senderName = " + a );

			if ( expectedStrings[j].Equals( a ) )
			{
				index = j;
				UnityEngine.Debug.Log( "buttonObjName = " + expectedStrings[j] );
			}
		}

		UnityEngine.Debug.Log( "just 5%%%%%%%%%%%!!!!!!!!!!!!! senderName = " + a + "index = " + index );

	}

	/// <summary>
	/// Passes the raw result string unchanged to the PurchaseAndroid singleton.
	/// </summary>
	public void payCallBack( string payResult )
	{
		PurchaseAndroid.getInstance().payCallBack( payResult );
	}

	private void OnButtonBuyPoints5Pressed( System.Object sender, EventArgs ea )
	{
	}

	private void OnButtonBuyPoints15Pressed( System.Object sender, EventArgs ea )
	{
	}

	private void OnButtonBuyPoints25Pressed( System.Object sender, EventArgs ea )
	{
	}

	private void OnButtonBuyPoints50Pressed( System.Object sender, EventArgs ea )
	{
	}

	private void OnButtonBuyPoints100Pressed( System.Object sender, EventArgs ea )
	{
	}

	public void purchaseSuccess( string code )
	{
		UnityEngine.Debug.Log( "code= " + code );
		int index = int.Parse( code );
		if ( index < 0 || index > 7 )
		{
			index = 0;
		}
		string points = PurchaseAndroid.getInstance().getPayInfByIndex(index).pointNum;
	}

	public void purchaseFailed( string code )
	{
	}

	/// <summary>
	/// GetComponentsInChildren with true includes inactive children and the parent's own Transform.
	/// This toggles the entire subtree under the status message's parent, including that parent.
	/// </summary>
	private void ActivateStatusMessage( bool value )
	{
		Component[] components = purchaseStatusMessage.transform.parent.GetComponentsInChildren<Transform>( true );

		foreach ( Component component in components )
		{
			component.gameObject.SetActive( value );
		}
	}

	/// <summary>
	/// Starts a points purchase. The backend is chosen in this order: Amazon IAP, the Chinese-only
	/// build, Google billing on non-Ouya builds, then Ouya if its IAP is ready. Every branch that
	/// cannot buy shows the not-allowed text with the finish button visible, so the user can leave.
	/// </summary>
	private void PurchaseProduct( string productId )
	{
		ActivateStatusMessage( true );

		if ( GConst.UseAmazonIAP )
		{
			ShowBuyPointsMenu( false );

			buttonPurchaseFinish.gameObject.SetActive( true );
			purchaseStatusMessage.SetText( Language.Instance.GetText( "YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS" ), true );
		}
		else if ( GConst.ChineseOnlyBuild )
		{
		}
		else if ( !GConst.OuyaBuild )
		{
			if ( google_billing_supported )
			{
				// The purchase request is sent before the shop is hidden. The 30-second timer runs
				// until a failure or cancel handler stops it by name, or until it runs out.
				GoogleIAB.purchaseProduct( productId );
				ShowBuyPointsMenu( false );

				buttonPurchaseFinish.gameObject.SetActive( false );
				purchaseStatusMessage.SetText( Language.Instance.GetText( "WAIT_FOR_TRANSACTION_TO_FINISH" ), true );
				StartCoroutine( "PurchaseWaitingTimer", 30.0f );
			}
			else
			{
				ShowBuyPointsMenu( false );

				buttonPurchaseFinish.gameObject.SetActive( true );
				purchaseStatusMessage.SetText( Language.Instance.GetText( "YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS" ), true );
			}
		}
		else if ( OuyaSDK.isIAPInitComplete() )
		{
			OuyaSDK.requestPurchase( ( OuyaSDK.Purchasable )productId );
			ShowBuyPointsMenuOuya( false );

			StartCoroutine( "PurchaseWaitingTimer", 30.0f );
			
			buttonPurchaseFinish.gameObject.SetActive( false );
			purchaseStatusMessage.SetText( Language.Instance.GetText( "WAIT_FOR_TRANSACTION_TO_FINISH" ), true );
		}
		else
		{
			ShowBuyPointsMenu( false );

			buttonPurchaseFinish.gameObject.SetActive( true );
			purchaseStatusMessage.SetText( Language.Instance.GetText( "YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS" ), true );
		}
	}

	/// <summary>
	/// In demo-levels mode, scroll items at index 4 and above open the buy-levels offer instead.
	/// Otherwise a confirmation is shown: an unlock offer if the player can afford the level, or a
	/// buy-points offer if not.
	/// </summary>
	private void OnButtonForceUnlockPressed( System.Object sender, EventArgs ea )
	{
		if ( GConst.DemoModeLevels && levelSelectScrollList.SelectedItem.Index >= 4 )
		{
			ShowBuyMoreLevelsMessage( true );
		}
		else
		{
			var playerPoints = PrefsWriter.GetValueCS<int>( "L.U.P.", 0 );
			// Scroll index 0 maps to GConst.Level value 2, so index 3 selects level 5.
			// OnAcceptUnlockLevel reads this field later.
			selectedLevel = levelSelectScrollList.SelectedItem.Index + 2;
			var levelUnlockCost = GConst.levelInfo[( GConst.Level )selectedLevel].levelUnlockCost;
			var message = Language.Instance.GetText( "SCENE" ) + " " + Language.Instance.GetText( GConst.levelInfo[( GConst.Level )selectedLevel].levelNameKey );

			// With a cost of 10 and 4 points, the shortfall passed to the format string is 6.
			if ( levelUnlockCost > playerPoints )
			{
				ShowConfirmStatusMessage( Language.Instance.GetText( "BUY_SOME_POINTS" ), string.Format( Language.Instance.GetText( "YOU_HAVE_INSUFICIENT_POINTS_TO_UNLOCK" ), message, levelUnlockCost - playerPoints ),
				                          OnAcceptBuyMorePoints, OnDeclineUnlockLevelorBuyPoints );
				// The list is hidden while the confirmation is up. Every accept and decline
				// handler turns it back on.
				levelSelectScrollList.gameObject.SetActive( false );
			}
			else
			{
				ShowConfirmStatusMessage( Language.Instance.GetText( "UNLOCK_AWESOME_LEVEL" ), string.Format( Language.Instance.GetText( "YOU_ARE_ABOUT_TO_UNLOCK" ), playerPoints, message, levelUnlockCost ),
				                          OnAcceptUnlockLevel, OnDeclineUnlockLevelorBuyPoints );
				levelSelectScrollList.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Depends on selectedLevel having been set by OnButtonForceUnlockPressed. Points are re-read
	/// here and not checked again, because this handler is attached only when cost did not exceed
	/// points.
	/// </summary>
	private void OnAcceptUnlockLevel( System.Object sender, EventArgs args )
	{
		var playerPoints = PrefsWriter.GetValueCS<int>( "L.U.P.", 0 );
		var levelUnlockCost = GConst.levelInfo[( GConst.Level )selectedLevel].levelUnlockCost;

		// The event index is offset from the level value, so level 5 sends 16.
		int index = selectedLevel + 11;
		PurchaseAndroid.getInstance().SendEevent( index, string.Empty, string.Empty, string.Empty );

		PrefsWriter.SetValueCSPM<bool>( "LevelUnlocked" + GConst.levelInfo[( GConst.Level )selectedLevel].sceneName, true );
		// For example, 12 points minus a cost of 10 stores 2.
		playerPoints -= levelUnlockCost;

		PrefsWriter.SetValueCS<int>( "L.U.P.", playerPoints );

		EnableDisableSliderElements( levelSelectScrollList, true );
		// Re-selects the current item so the scroll list's handler picks up the new unlocked
		// state.
		OnLevelScrollistSelectedItemChanged( levelSelectScrollList.SelectedItem, null );

		popUpMessage.Hide();
		levelSelectScrollList.gameObject.SetActive( true );
	}

	private void OnDeclineUnlockLevelorBuyPoints( System.Object sender, EventArgs args )
	{
		popUpMessage.Hide();
		levelSelectScrollList.gameObject.SetActive( true );
	}

	/// <summary>
	/// Restores the level list, then opens the shop. The shop usually hides the level-select menu
	/// again through ShowLevelSelectMenu(false).
	/// </summary>
	private void OnAcceptBuyMorePoints( System.Object sender, EventArgs args )
	{
		levelSelectScrollList.gameObject.SetActive( true );
		popUpMessage.Hide();
		OnButtonBuyPointsPressed( sender, args );
	}

	/// <summary>
	/// Reconfigures the single shared popUpMessage, replacing any handlers it held before, then
	/// shows it with the description-and-confirm window and pop sound.
	/// </summary>
	private void ShowConfirmStatusMessage( string title, string description, System.EventHandler onPositiveButtonPressed, System.EventHandler onNegativeButtonPressed )
	{
		popUpMessage.title = title;
		popUpMessage.description = description;
		popUpMessage.onPositiveButtonPressed = onPositiveButtonPressed;
		popUpMessage.onNegativeButtonPressed = onNegativeButtonPressed;
		popUpMessage.popUpWindow = popupWithDescriptionAndConfirmButtons;
		popUpMessage.soundAppear = soundPop;
		popUpMessage.Show();
	}

	public void OnButtonBuyPointsPressed()
	{
		m_shopBackToMainMenu = true;
		OnButtonBuyPointsPressed( null, null );
		ShowMainMenu( false );
	}

	/// <summary>
	/// Routes the shop request by flag. LmMob builds show the offer wall and return. Amazon IAP and
	/// the default path need network reachability. The Chinese-only build opens the shop without
	/// checking the network.
	/// </summary>
	private void OnButtonBuyPointsPressed( System.Object sender, EventArgs args )
	{
		Debug.Log( "jin ru jian ting bing qie fa huo la1!!!!!!!!!!!" );
		if ( GConst.UseChineseLmMob )
		{
			LmMobAndroidConnector.Instance.ShowOfferWall();
			return;
		}
		if ( GConst.UseAmazonIAP )
		{
			ShowLevelSelectMenu( false );

			if ( Application.internetReachability != NetworkReachability.NotReachable )
			{
				ShowBuyPointsMenu( true );
			}
			else
			{
				buttonPurchaseFinish.gameObject.SetActive( true );
				purchaseStatusMessage.gameObject.SetActive( true );
				purchaseStatusMessage.SetText( Language.Instance.GetText( "CHECK_NETWORK_REACHABILITY" ), true );
			}
		}
		else if ( GConst.ChineseOnlyBuild )
		{
			ShowLevelSelectMenu( false );

			ShowBuyPointsMenu( true );
		}
		else
		{
			ShowLevelSelectMenu( false );

			if ( Application.internetReachability != NetworkReachability.NotReachable )
			{
				if ( GConst.OuyaBuild )
				{
					if ( OuyaSDK.isIAPInitComplete() )
					{
						// On Ouya, prices must be fetched first. The 40-second timer and the
						// "connecting" text cover the wait, and ouyaProductsToBuy is cleared so a
						// previous list is not used.
						StartCoroutine( "ConnectingToServerWaitingTimer", 40.0f );
						ShowLevelSelectMenu( false );
						ouyaProductsToBuy = null;
						List<OuyaSDK.Purchasable> l = new List<OuyaSDK.Purchasable>();
						foreach ( string identifier in OuyaGameObject.Singleton.Purchasables )
						{
							l.Add( new OuyaSDK.Purchasable( identifier ) );
						}

						OuyaSDK.requestProductList( l );
						// Marks why the product list was requested, for the code that handles the
						// Ouya product-list response.
						ouyaRequestType = OuyaRequestType.BUY_POINTS;

						buttonPurchaseFinish.gameObject.SetActive( false );
						purchaseStatusMessage.gameObject.SetActive( true );
						purchaseStatusMessage.SetText( Language.Instance.GetText( "CONNECTING_TO_SERVER" ), true );
					}
					else
					{
						ShowLevelSelectMenu( false );

						buttonPurchaseFinish.gameObject.SetActive( true );
						purchaseStatusMessage.gameObject.SetActive( true );
						purchaseStatusMessage.SetText( Language.Instance.GetText( "YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS" ), true );
					}
				}
				else
				{
					// Non-Ouya builds set up the market products and open the shop straight away.
					InitMarketWithProducts();
					ShowBuyPointsMenu( true );
				}
			}
			else
			{
				buttonPurchaseFinish.gameObject.SetActive( true );
				purchaseStatusMessage.gameObject.SetActive( true );
				purchaseStatusMessage.SetText( Language.Instance.GetText( "CHECK_NETWORK_REACHABILITY" ), true );
			}
		}
	}

	/// <summary>
	/// Stops the pending-purchase countdown by name and shows the finish button so the status
	/// screen can be closed.
	/// </summary>
	public void OnPurchaseFailed( string error )
	{
		StopCoroutine( "PurchaseWaitingTimer" );
		purchaseStatusMessage.SetText( "Purchase failed", true );
		buttonPurchaseFinish.gameObject.SetActive( true );
	}

	public void OnPurchaseFailedAndroid( string error )
	{
		OnPurchaseFailed( error );
	}

	/// <summary>
	/// The product id is forwarded as the error argument of OnPurchaseCancelled.
	/// </summary>
	public void OnPurchaseCancelledAndroid( string productId, string payload )
	{
		OnPurchaseCancelled( productId );
	}

	public void OnPurchaseCancelled( string error )
	{
		StopCoroutine( "PurchaseWaitingTimer" );
		purchaseStatusMessage.SetText( "PURCHASE_CANCELED", true );
		buttonPurchaseFinish.gameObject.SetActive( true );
	}

	/// <summary>
	/// The all-levels and all-characters products turn off their demo-mode preferences. Any other
	/// product is consumed, and its points are credited only later, in OnConsumeSuccessfull.
	/// inPurchase stays true until ShowTransactionStatusAndroid resets it.
	/// </summary>
	private void OnPurchaseSuccessfullAndroid( GooglePurchase purchase )
	{
		inPurchase = true;

		if ( purchase.productId.Equals( "com.zenvavo.muffinknightfree.alllevels" ) )
		{
			purchaseStatusMessage.SetText( "YOU_PURCHASED_MORE_LEVELS", true );

			PrefsWriter.SetValue<bool>( "DEMO_MODE_LVLS", false );

			// The finish button appears only if no pop-up window is open and the status message is
			// visible.
			if ( !popUpWindow.gameObject.activeInHierarchy && purchaseStatusMessage.gameObject.activeInHierarchy )
			{
				buttonPurchaseFinish.gameObject.SetActive( true );
			}
		}
		else if ( purchase.productId.Equals( "com.zenvavo.muffinknightfree.allcharacters" ) )
		{
			purchaseStatusMessage.SetText( "YOU_PURCHASED_OTHER_CHARACTERS", true );

			PrefsWriter.SetValue<bool>( "DEMO_MODE_CHARACTERS", false );

			if ( !popUpWindow.gameObject.activeInHierarchy && purchaseStatusMessage.gameObject.activeInHierarchy )
			{
				buttonPurchaseFinish.gameObject.SetActive( true );
			}
		}
		else
		{
			GoogleIAB.consumeProduct( purchase.productId );
		}
	}

	/// <summary>
	/// Syncs local state with the purchases the query returns. Owned unlock products clear their
	/// demo flags. Any other owned purchase is added to consumingProducts and consumed, which
	/// credits its points through OnConsumeSuccessfull.
	/// </summary>
	private void OnQueryProductsSuccessfull( List<GooglePurchase> purchases, List<GoogleSkuInfo> catalog )
	{
		var mc = true;
		var mc2 = true;

		foreach ( GooglePurchase googlePurchase in purchases )
		{
			if ( googlePurchase.productId.Equals( "com.zenvavo.muffinknightfree.alllevels" ) )
			{
				mc = false;
			}
			else if ( googlePurchase.productId.Equals( "com.zenvavo.muffinknightfree.allcharacters" ) )
			{
				mc2 = false;
			}
			else
			{
				consumingProducts.Add( googlePurchase.productId );
				GoogleIAB.consumeProduct( googlePurchase.productId );
			}
		}

		// mc and mc2 only ever go from true to false, so these preferences are cleared here but
		// never set back to true.
		if ( !mc )
		{
			PrefsWriter.SetValue<bool>( "DEMO_MODE_LVLS", false );
		}

		if ( !mc2 )
		{
			PrefsWriter.SetValue<bool>( "DEMO_MODE_CHARACTERS", false );
		}
	}

	/// <summary>
	/// Maps a consumed product to a point amount: a literal 5 for the first, product2Points to
	/// product5Points for the rest. The ids are distinct, so at most one branch runs. An unknown id
	/// credits nothing.
	/// </summary>
	private void OnConsumeSuccessfull( GooglePurchase purchase )
	{
		var productId = purchase.productId;

		if ( productId.Equals( "com.zenvavo.muffinknight.5points.m" ) )
		{
			ShowTransactionStatusAndroid( 5 );
		}

		if ( productId.Equals( "com.zenvavo.muffinknight.15points.m" ) )
		{
			ShowTransactionStatusAndroid( product2Points );
		}

		if ( productId.Equals( "com.zenvavo.muffinknight.25points.m" ) )
		{
			ShowTransactionStatusAndroid( product3Points );
		}

		if ( productId.Equals( "com.zenvavo.muffinknight.50points.m" ) )
		{
			ShowTransactionStatusAndroid( product4Points );
		}

		if ( productId.Equals( "com.zenvavo.muffinknight.100points.m" ) )
		{
			ShowTransactionStatusAndroid( product5Points );
		}
	}

	/// <summary>
	/// Adds the points to the stored total, for example 12 plus 15 stores 27. It then hides the
	/// shop, shows the status message and clears inPurchase.
	/// </summary>
	private void ShowTransactionStatusAndroid( int points )
	{
		ShowBuyPointsMenu( false );

		ActivateStatusMessage( true );

		var playerPoints = PrefsWriter.GetValueCS<int>( "L.U.P.", 0 );

		playerPoints += points;

		PrefsWriter.SetValueCS<int>( "L.U.P.", playerPoints );

		var message = Language.Instance.GetText( "YOU_HAVE_PURCHASED" ) + " " + points + " " + Language.Instance.GetText( "POINTS" );
		purchaseStatusMessage.SetText( message, true );

		if ( !popUpWindow.gameObject.activeInHierarchy && purchaseStatusMessage.gameObject.activeInHierarchy )
		{
			buttonPurchaseFinish.gameObject.SetActive( true );
		}

		inPurchase = false;
	}
}
