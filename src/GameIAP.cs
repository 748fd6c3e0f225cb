/*
 * Drives the purchase screen. Init wires the buy, restore, close and ads buttons, writes the store
 * price and hides the page index, which OnDestroy shows again. Buying and restoring freeze input
 * and raise a darkness before calling IAB.Purchase. The result comes back as a message in
 * CatchMessage_This: success unlocks the full account, and failure lowers the darkness and
 * unfreezes. Each path to Close first sets onKillMessage to the next level or the main menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameIAP : Game
{
	private GameObject buttonIAP = null;
	private GameObject buttonRestore = null;
	private GameObject buttonExit = null;
	private GameObject buttonAds = null;

    private static Dictionary<string, int> prices = null;

	#region Init / Go / Update
	
	protected override void Init()
	{
		if (pageIndex != null)
			pageIndex.SetActive (false);
		
		// buttons attach
		buttonIAP = findWithNameDeep("button-iap");
		buttonRestore = findWithNameDeep("button-restore");
		buttonAds = findWithNameDeep("button-ads");

		// The buy button must exist; the restore and ads buttons are wired only if found.
		buttonIAP.GetComponent<TouchObject>().onTapActionExtern = onBuy;
		if (buttonRestore != null)
			buttonRestore.GetComponent<TouchObject>().onTapActionExtern = onRestore;
		Menu.attachTapAction (gameObject, "button-close", onExit);
		if (buttonAds != null)
			buttonAds.GetComponent<TouchObject>().onTapActionExtern = onAds;

		// set price caption
		var price = getPrice();
		if (price != null)
			MenuClass.SetText(gameObject, "txt-cost", price);

		if (buttonRestore != null)
			buttonRestore.SetActive (false);
	}

	private bool HasMoreAdsLevels()
	{
		// True while the unlocked count is below any entry in FREE_LEVELS_COUNTS.
		for (int i = 0; i < ACCOUNT.FREE_LEVELS_COUNTS.Length; ++i)
			if (ACCOUNT.GetLevelsUnlocked() < ACCOUNT.FREE_LEVELS_COUNTS [i])
				return true;
		return false;
	}

	//-------------------------------
	public override void Go()
	{
		base.Go();

        SoundStartPlay();
    }
	
	void OnDestroy()
	{
		if (pageIndex != null)
			pageIndex.SetActive (true);
	}
	
	#endregion


	//----------------------------------------
	#region IAP


	private string getPrice()
	{
		string price = null;
        price = IAB.GetProductPrice(IAB.ID0);
		
		// Strips zero cents in either decimal style: "4.00" becomes "4" and "4,00" becomes "4".
		price = price.Replace (".00", string.Empty);
		price = price.Replace (",00", string.Empty);
		Debug.Log ("GameIAP.getPrice=" + price);
		
		return price;
	}
	
	private void setButton(string buttonName, System.Action action)
	{
		var button = findWithNameDeep (buttonName);
		if (button != null)
		{
			var tapObject = button.GetComponent<TouchObject>();
			tapObject.onTouchActionExtern = action;
		}	
	}

    private void startPurchase()
    {
        IAB.Purchase(IAB.ID0);
    }

    private void startRestore()
    {
        IAB.Purchase(IAB.ID0);
    }
	

	#endregion
	
	
	//----------------------------------------
	#region EVENT HANDLERS

	private void onAds()   { onAdsGo(); }
	private void onAdsGo()
	{
		// Unlocks one level past the last level index and shows a banner before moving on.
		int lastLevelIndex = LEVELS.GetLastLevelIndex ();
		ACCOUNT.UpdateLevelsUnlocked (lastLevelIndex + 1);

		BANNER.Create ();
		onNextLevel ();
	}


	private void onBuy()   { onBuyGo(); }
	private void onBuyGo()
	{
		freeze();
        // Input stays frozen until a failure message unfreezes it or success closes the screen.
        PUBLIC.riseDarkness(startPurchase);
	}

	private void onRestore()
	{
		// Restore goes through MenuEnterCode with the localized parent-control code, which is
		// given onRestoreGo to continue.
		var code = RecordLocalization.getStringLoc("parent-control").getString();
		MenuEnterCode.EnterCode (onRestoreGo, null, code);
	}
	private void onRestoreGo()
	{
		freeze ();
        PUBLIC.riseDarkness(startRestore);
	}

	private void onFail()
	{
        PUBLIC.downDarkness(unfreeze);
	}

	private void onSuccess()
	{
		// Success restores the levels and marks the account full before moving to the next level.
		LEVELS.RestoreLevels ();
		ACCOUNT.SetFull ();
		
		onNextLevel ();
	}

	private void onNextLevel()
	{
        // Looks up the level after closedPageId; null sends the player to the main menu.
        var nextLevel = LEVELS.GetNextLevel(closedPageId);
		if (nextLevel != null)
		{
			onKillMessage = "MESSAGE_OPEN_GAME:" + nextLevel.id;
		}
		else
		{
			onKillMessage = MESSAGE_MAIN_MENU;
		}
		Debug.Log ("GameIAP --- onSuccess: " + onKillMessage);
		Close ();
	}

	private void onExit()
	{
		onKillMessage = MESSAGE_MAIN_MENU;
		Close ();
	}

	protected override void onAndroidEscape ()
	{
		Debug.Log ("onAndroidEscape");
		onExit ();
	}

	protected override void CatchMessage_This (string message)
	{
		Debug.Log ("GameIAP --- CatchMessage: " + message);
		// Purchase and restore share handlers: either completion calls onSuccess and either
		// failure calls onFail. Other messages are ignored.
		switch (message) {
		case "IAP_RESTORE_COMPLETE":		onSuccess();		break;
		case "IAP_PURCHASE_COMPLETE":		onSuccess();		break;
		case "IAP_PURCHASE_FAILED":			onFail ();		    break;
		case "IAP_RESTORE_FAILED":			onFail ();		    break;
		}
	}

	#endregion

}
