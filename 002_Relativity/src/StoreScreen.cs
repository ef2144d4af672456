/*
 * Runs the in-app store screen. Init builds the item list from numbered finance settings plus the
 * unlock and E Doubler items, hands it to the purchase manager and subscribes to Facebook friend
 * recommendations. OnActivate builds the UI and fills its buttons. Every frame, Update handles
 * clicks and delivers newly bought items by comparing purchased counts with counts saved in
 * persistent data. It rebuilds the buttons whenever the number of available items changes. Static
 * helpers report the full-game unlock and the E Doubler multiplier so code outside the screen can
 * read them.
 */
using UnityEngine;
using System.Collections.Generic;
using Priralin;

public class StoreScreen : GameScreen
{
    public const string unlockFullGameId = "com.priralin.relativityzero.unlock";
    public static string edoublerItemId = "com.priralin.relativityzero.edoubler";
    private UIControl_Container storeRoot;
    private UIControl_Label removeAdsText;
    /// <summary>
    /// Available-item count seen at the last rebuild; Update compares it each frame to detect new
    /// store data.
    /// </summary>
    private int lastAvailableCount = 0;
    /// <summary>
    /// Chooses where Back goes: back into the game, or to the front end.
    /// </summary>
    public bool fromGame = false;

    private static string FullIapId(string suffix)
    {
        // The prefix key depends on whether this is the free build. For example, prefix "p.q" and
        // suffix "gold" give "p.q.gold".
        string prefix = FinanceSettings.fileContents.GetString((GameSettings.isFree) ? "store_iap_prefix_free" : "store_iap_prefix", string.Empty);
        return prefix + "." + suffix;
    }

    public override void Init()
    {
        base.Init();
        List<InAppPurchaseItemData> items = new List<InAppPurchaseItemData>();

        // Reads the consecutive keys store_iap_id_0, store_iap_id_1 and so on, and stops at the
        // first missing index, so a gap in the numbering ends the list.
        for (int i = 0; FinanceSettings.fileContents.ContainsKey("store_iap_id_" + i); i++)
        {
            string id = FinanceSettings.fileContents.GetString("store_iap_id_" + i, string.Empty);
            id = FullIapId(id);

            InAppPurchaseItemData item = new InAppPurchaseItemData(
                id,
                FinanceSettings.fileContents.GetString("store_iap_title_" + i, string.Empty),
                string.Empty,
                FinanceSettings.fileContents.GetString("store_iap_price_" + i, string.Empty),
                FinanceSettings.fileContents.GetString("store_iap_currency_" + i, string.Empty),
                true
                 );
            items.Add(item);
        }

        // The unlock item is registered only in free builds; the E Doubler below is registered in
        // every build.
        if (GameSettings.isFree)
        {
            InAppPurchaseItemData item = new InAppPurchaseItemData(
                unlockFullGameId,
                "Unlock",
                "Unlock full game",
                "1.98",
                "USD",
                false
                 );
            items.Add(item);
        }

        {
            InAppPurchaseItemData item = new InAppPurchaseItemData(
                edoublerItemId,
                "E Doubler",
                string.Empty,
                "1.99",
                "USD",
                false
                );
            items.Add(item);
        }

        // The manager receives every item at once. The title, price and currency strings given
        // here are the ones set up at registration.
        InAppPurchaseManager.Get().InitWithItems(items.ToArray());
        Facebook.newFriendsRecommendedDelegate += NewFacebookFriendsRecommended;
	}

    public override void OnActivate()
    {
		// HACK to unload textures and meshes
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // storeRoot must be set before UpdateStoreButtons runs, because every lookup there
        // searches under it.
        storeRoot = UISystem.CreateControl<UIControl_Container>("store_root");
        game.ui.Add(storeRoot);
        UpdateStoreButtons();
        // Taken after the first fill so that Update rebuilds only when the manager's item count
        // changes later.
        lastAvailableCount = InAppPurchaseManager.Get().GetAvailableItemCount();

        // The restore button is hidden on Android; UpdateButtonClicks tolerates its absence
        // through a null check.
        if (Application.platform == RuntimePlatform.Android)
        {
            UIControl_Button restoreButton = storeRoot.FindControl<UIControl_Button>("store:restore", true);
            if (restoreButton != null) restoreButton.visible = false;
        }

        removeAdsText = storeRoot.FindControl<UIControl_Label>("store:removeads", true);
    }

    /// <summary>
    /// Each control is looked up by id before it is created, so repeat calls from Update refresh
    /// labels without adding duplicates.
    /// </summary>
    private void UpdateStoreButtons()
    {
        // The Facebook invite panel appears only when a positive reward is configured and the app
        // store is Facebook.
        if (FinanceSettings.fileContents.GetInt("store_e_per_3fb_friends", 0) > 0
            && Middleware.GetAppStore() == AppStore.FaceBook)
        {
            UIControl_Container facebookRecommend = storeRoot.FindControl<UIControl_Container>("facebook_recommend", true);
            if (facebookRecommend == null)
            {
                facebookRecommend = UISystem.CreateControl<UIControl_Container>("facebook_recommend");
                UIControl_Grid grid = storeRoot.FindControl<UIControl_Grid>("store:grid", true);
                grid.Add(facebookRecommend);
            }
        }

        {
            UIControl_Container eDoublerControl = storeRoot.FindControl<UIControl_Container>("e_doubler", true);
            if (eDoublerControl == null)
            {
                eDoublerControl = UISystem.CreateControl<UIControl_Container>("e_doubler");
                UIControl_Grid grid = storeRoot.FindControl<UIControl_Grid>("store:grid", true);
                grid.Add(eDoublerControl);
            }

            if (eDoublerControl != null)
            {
                InAppPurchaseItemData item = InAppPurchaseManager.Get().GetAvailableItemData(edoublerItemId);
                if (item != null)
                {
                    eDoublerControl.FindControl<UIControl_Label>("pricetag", true).text = item.currency + " " + item.price;
                }
                else
                {
                    // Shows "..." until the manager has price data for the item; a later rebuild,
                    // triggered by a change in available count, fills in the real price.
                    eDoublerControl.FindControl<UIControl_Label>("pricetag", true).text = "...";
                }
            }
        }

        for (int i = 0; FinanceSettings.fileContents.ContainsKey("store_iap_id_" + i); i++)
        {
            UIControl_Container container = storeRoot.FindControl<UIControl_Container>("iapbutton_" + i, true);
            if (container == null)
            {
                // Each button is made from the shared "store:iap_button" template. It is given a
                // unique info and then the id "iapbutton_i", which later FindControl calls depend
                // on.
                container = UISystem.CreateControl<UIControl_Container>("store:iap_button");
                container.MakeInfoUnique();
                container.info.id = "iapbutton_" + i;

                UIControl_Grid grid = storeRoot.FindControl<UIControl_Grid>("store:grid", true);
                grid.Add(container);
            }

            container.FindControl<UIControl_Label>("title", true).text = FinanceSettings.fileContents.GetString("store_iap_title_" + i, "(no iap title)");
            // The amount label shows the raw einsteinium setting string; UpdateDeliverItems parses
            // the same key when crediting.
            container.FindControl<UIControl_Label>("amount", true).text = FinanceSettings.fileContents.GetString("store_iap_einsteinium_" + i, "(no iap title)");
            container.FindControl<UIControl_DrawCall>("limited_offer_badge", true).visible = FinanceSettings.fileContents.GetBool("store_iap_limited_offer_" + i, false);

            InAppPurchaseItemData item = InAppPurchaseManager.Get().GetAvailableItemData(FullIapId(FinanceSettings.fileContents.GetString("store_iap_id_" + i, string.Empty)));
            if (item != null)
            {
                container.FindControl<UIControl_Label>("pricetag", true).text = item.currency + " " + item.price;
            }
            else
            {
                container.FindControl<UIControl_Label>("pricetag", true).text = "...";
            }

            UIControl_Sprite icon = container.FindControl<UIControl_Sprite>("iap_icon", true);
            if (icon != null)
            {
                // A new info whose baseInfo is the template's info is wrapped around the icon, so
                // the sprite id "iap_i" is set on this icon's own object and the shared info stays
                // unchanged.
                UIControlInfo clone = new UIControlInfo();
                clone.baseInfo = icon.info;
                icon.info = clone;
                icon.info.spriteId = "iap_" + i;
            }

            UIControl_Grid grid2 = storeRoot.FindControl<UIControl_Grid>("store:grid", true);
            grid2.Realign();
        }

        // The true argument forces the unlock button's price tag to refresh along with the other
        // prices.
        UpdateUnlockGameButton(true);
    }

    public static bool HasUnlockedFullGame()
    {
        // Paid builds count as unlocked; free builds need at least one purchase of the unlock
        // item.
        if (!GameSettings.isFree) return true;
        return InAppPurchaseManager.Get().GetPurchasedQuantity(StoreScreen.unlockFullGameId) > 0;
    }

    public override void OnDeactivate()
    {
        // Clears all UI, including storeRoot. OnActivate creates a new one next time.
        game.ui.RemoveAll();
    }

    private bool ButtonClicked(string id)
    {
        UIControl_Button button = storeRoot.FindControl<UIControl_Button>(id, true);
        // Returns false when the button does not exist.
        if (button != null && button.ClickedOnce())
        {
            return true;
        }
        return false;
    }

    private void UpdateButtonClicks()
    {
        // Also counts as busy when the manager lists no items, so the buttons stay disabled until
        // item data is present.
        bool anyPendingTransactions = InAppPurchaseManager.Get().CountPendingTransactions() != 0 || InAppPurchaseManager.Get().GetAvailableItemCount() == 0;
        for (int i = 0; FinanceSettings.fileContents.ContainsKey("store_iap_id_" + i); i++)
        {
            // Relies on UpdateStoreButtons having created a container for every index this loop
            // visits.
            UIControl_Button button = storeRoot.FindControl<UIControl_Container>("iapbutton_" + i, true).FindControl<UIControl_Button>(true);
            if (!anyPendingTransactions)
            {
                if (!button.enabled)
                {
                    button.enabled = true;
                }

                if (button.Clicked() && InAppPurchaseManager.Get().GetAvailableItemCount() > 0)
                {
                    InAppPurchaseManager.Get().RequestPurchase(FullIapId(FinanceSettings.fileContents.GetString("store_iap_id_" + i, string.Empty)));
                }
            }
            else
            {
                if (button.enabled)
                {
                    button.enabled = false;
                }
            }
        }

        UIControl_Button restoreButton = storeRoot.FindControl<UIControl_Button>("store:restore", true);
        // Restore runs only when nothing is pending and the button exists.
        if (restoreButton != null && !anyPendingTransactions && restoreButton.ClickedOnce())
        {
            InAppPurchaseManager.Get().RestorePurchases();
        }
    }

    public static int eMultiplier 
    { 
        get 
        {
            // Returns 2 once any E Doubler is owned and 1 otherwise, including while the manager
            // is not available.
            if (InAppPurchaseManager.Get() != null && InAppPurchaseManager.Get().GetPurchasedQuantity(StoreScreen.edoublerItemId) > 0) return 2;
            return 1;
        }
    }

    /// <summary>
    /// Delivery is tracked per full item id. PersistentData stores how many units have been
    /// credited, and any shortfall against the manager's purchased count is delivered here.
    /// </summary>
    private void UpdateDeliverItems()
    {
        for (int i = 0; FinanceSettings.fileContents.ContainsKey("store_iap_id_" + i); i++)
        {
            string id = FinanceSettings.fileContents.GetString("store_iap_id_" + i, string.Empty);
            id = FullIapId(id);

            int purchasedQuantity = InAppPurchaseManager.Get().GetPurchasedQuantity(id);
            // The full IAP id is also the persistent-data key, so the delivered count is saved
            // between sessions.
            int deliveredQuantity = PersistentData.GetInt(id, 0);

            if (deliveredQuantity < purchasedQuantity)
            {
                // A gap larger than one is logged, but the code below still credits one
                // einsteinium amount and then sets the saved count to the full purchased quantity.
                if (purchasedQuantity - deliveredQuantity != 1)
                {
                    Debug.LogError("Delivered more than 1 unit. How can this be?");
                    Analytics.LogEvent("Error: delivered more than 1 unit");
                }

                int einsteinium = 0;
                // For example, purchased 3 and delivered 2 with a setting of "500" adds 500, and 3
                // is saved. A non-numeric or zero setting credits nothing, but the unit is still
                // marked as delivered.
                if (System.Int32.TryParse(FinanceSettings.fileContents.GetString("store_iap_einsteinium_" + i, string.Empty), out einsteinium) && einsteinium > 0)
                {
                    game.ownedEinsteinium += einsteinium;
                }

                // Track the unique purchased ID event
                Analytics.LogEvent("Deliver_" + id.Substring(id.Length - 5));

                // Track the equivalent Flurry event name
                Analytics.LogEvent("DeliverIAP");

                // Update persistent data
                PersistentData.SetInt(id, purchasedQuantity);
            }
        }
    }

    /// <summary>
    /// Does nothing unless UpdateStoreButtons created the Facebook panel.
    /// </summary>
    private void UpdateFacebookButton()
    {
        UIControl_Container facebookRecommend = storeRoot.FindControl<UIControl_Container>("facebook_recommend", true);
        if (facebookRecommend != null)
        {
            UIControl_Label amount = facebookRecommend.FindControl<UIControl_Label>("amount", true);
            if (amount != null)
            {
                // The text is rewritten and the layout realigned only when the setting differs
                // from the label, which avoids realigning every frame.
                if (amount.text != FinanceSettings.fileContents.GetString("store_e_per_3fb_friends", string.Empty))
                {
                    amount.text = FinanceSettings.fileContents.GetString("store_e_per_3fb_friends", string.Empty);
                    storeRoot.Realign();
                }
            }

            if (facebookRecommend.FindControl<UIControl_Button>(true).Clicked())
            {
                // With an open session the invite request is sent; otherwise a session with email
                // read permission is opened, and the user has to click again to send.
                if (Facebook.IsSessionOpen())
                {
                    Facebook.SendRequest(
                        "is inviting you to play",
                        null
                        );
                }
                else
                {
                    Facebook.OpenActiveSessionWithReadPermissions("email", true);
                }
            }

            UIControl_Label numberOfFriends = storeRoot.FindControl<UIControl_Label>("numberoffriends", true);
            if (numberOfFriends != null)
            {
                // The remaining invite count defaults to 3 until NewFacebookFriendsRecommended has
                // saved a value.
                var friendsToRecommend = PersistentData.GetInt("FacebookFriendsToRecommend", 3);

                numberOfFriends.text = "Invite\n" + friendsToRecommend + " friends!";
            }
        }
    }

    /// <summary>
    /// Handler subscribed in Init. It counts recommendations down from 3 and grants the configured
    /// einsteinium each time the count reaches zero or below. It then shows a summary popup.
    /// </summary>
    public void NewFacebookFriendsRecommended(string[] friendIds, string[] alreadyRecommendedIds)
    {
        if (friendIds != null)
        {
            Debug.Log("" + friendIds.Length + " friends were recommended!");

            if (friendIds.Length > 0)
            {
                Analytics.LogEvent("Recommended_Friends_" + friendIds.Length);
                var friendsToRecommend = PersistentData.GetInt("FacebookFriendsToRecommend", 3);

                // For example, a saved 3 minus 2 friends stores 1. Two more friends give -1, which
                // pays the reward and resets the count to 3. The surplus friend is not carried
                // over.
                friendsToRecommend -= friendIds.Length;

                if (friendsToRecommend <= 0)
                {
                    int einsteinium = FinanceSettings.fileContents.GetInt("store_e_per_3fb_friends", 0);
                    if (einsteinium > 0)
                    {
                        game.ownedEinsteinium += einsteinium;
                    }

                    friendsToRecommend = 3;
                }

                PersistentData.SetInt("FacebookFriendsToRecommend", friendsToRecommend);
            }
        }

        string message = string.Empty;
        if (friendIds != null && friendIds.Length > 0)
        {
            message = "Thanks for recommending the game to " + friendIds.Length + " friends!";
        }

        // Friends who were already recommended are reported in the popup but do not change the
        // counter.
        if (alreadyRecommendedIds != null && alreadyRecommendedIds.Length > 0)
        {
            if (message.Length > 0) message += "\n";
			message += "Note: " + alreadyRecommendedIds.Length + " friend(s) were already recommended.";
        }

        if (message != null && message.Length > 0)
        {
            SimplePopup.Show(message, "OK");
        }
    }

    private void UpdateUnlockGameButton(bool forceUpdatePriceTag = false)
    {
        // Update the button
        UIControl_Container unlockButton = storeRoot.FindControl<UIControl_Container>("store:unlock_full_game", true);

        // In paid builds, or once the game is unlocked, the button is removed if it is present and
        // nothing else is done.
        if (!GameSettings.isFree || HasUnlockedFullGame())
        {
            if (unlockButton != null)
            {
                UIControl_Grid grid = storeRoot.FindControl<UIControl_Grid>("store:grid", true);
                grid.Remove(unlockButton);
                storeRoot.Realign();
            }

            return;
        }

        if (unlockButton == null)
        {
            unlockButton = UISystem.CreateControl<UIControl_Container>("store:unlock_full_game");
            UIControl_Grid grid = storeRoot.FindControl<UIControl_Grid>("store:grid", true);
            // The button is created the first time it is needed and inserted into the grid.
            // Creating it also forces its price tag to be filled.
            grid.Add(unlockButton, true, 0);

            storeRoot.Realign();
            forceUpdatePriceTag = true;
        }

        if (unlockButton != null)
        {
            if (forceUpdatePriceTag)
            {
                InAppPurchaseItemData item = InAppPurchaseManager.Get().GetAvailableItemData(unlockFullGameId);
                if (item != null)
                {
                    unlockButton.FindControl<UIControl_Label>("pricetag", true).text = item.currency + " " + item.price;
                }
                else
                {
                    unlockButton.FindControl<UIControl_Label>("pricetag", true).text = "...";
                }
            }

            UIControl_Button unlockInnerButton = unlockButton.FindControl<UIControl_Button>(true);
            // A purchase is requested only while no transaction is pending.
            if (unlockInnerButton != null && unlockInnerButton.Clicked() && InAppPurchaseManager.Get().CountPendingTransactions() == 0)
            {
                RequestPurchaseFullGame();
            }
        }
    }

    public static void RequestPurchaseFullGame()
    {
        InAppPurchaseManager.Get().RequestPurchase(StoreScreen.unlockFullGameId);
    }

    public static void UpdateDeliverUnlockFullGameIAP()
    {
        // The saved UnlockedFullGame flag makes the thank-you popup appear once per save, even
        // though this check runs every frame.
        if (GameSettings.isFree && PersistentData.GetInt("UnlockedFullGame", 0) == 0
            && StoreScreen.HasUnlockedFullGame())
        {
            SimplePopup.Show("Thank you for unlocking the full game!", "Continue");
            PersistentData.SetInt("UnlockedFullGame", 1);
        }
    }

    private void UpdateRemoveAdsText()
    {
        if (removeAdsText != null && removeAdsText.parent != null)
        {
            // The label is removed in paid builds or after any purchase. Setting the field to null
            // stops the check on later frames.
            if (!GameSettings.isFree || InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() > 0)
            {
                removeAdsText.parent.Remove(removeAdsText);
                removeAdsText = null;
            }
        }
    }

    private void UpdateEDoubler()
    {
        UIControl_Container eDoublerControl = storeRoot.FindControl<UIControl_Container>("e_doubler", true);

        if (eDoublerControl != null)
        {
            bool purchasedStatus = InAppPurchaseManager.Get().GetPurchasedQuantity(StoreScreen.edoublerItemId) > 0;

            UIControl_Button eDoublerButton = eDoublerControl.FindControl<UIControl_Button>(true);
            // A purchase is requested only while the E Doubler is not yet owned.
            if (eDoublerButton != null && eDoublerButton.Clicked()
                && !purchasedStatus)
            {
                InAppPurchaseManager.Get().RequestPurchase(StoreScreen.edoublerItemId);
            }

            // The badge is added only if none is present, so it is added once.
            if (purchasedStatus && eDoublerControl.FindControl<UIControl>("owned_badge", true) == null)
            {
                eDoublerControl.Add(UISystem.CreateControl<UIControl>("owned_badge"));
            }
        }
    }

    public override bool Update(float elapsed)
    {
        // Leaving returns true at once and skips the per-frame updates below.
        if (ButtonClicked("store:back") || Input.GetKeyDown(KeyCode.Escape))
        {
            if (fromGame)
            {
                game.The.ReturnToGame();
            }
            else
            {
                game.The.StartFrontEnd();
            }
            return true;
        }

        UpdateButtonClicks();
        UpdateFacebookButton();
        UpdateEDoubler();
        UpdateUnlockGameButton();
        UpdateDeliverItems();
        UpdateDeliverUnlockFullGameIAP();
        UpdateRemoveAdsText();

        // A change in the manager's available-item count, for example when store data arrives,
        // rebuilds the buttons so the prices replace "...".
        if (lastAvailableCount != InAppPurchaseManager.Get().GetAvailableItemCount())
        {
            UpdateStoreButtons();
            lastAvailableCount = InAppPurchaseManager.Get().GetAvailableItemCount();
        }

        return false;
    }
}
