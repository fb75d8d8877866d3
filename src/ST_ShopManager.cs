/*
 * Drives the ship shop screen: a single static instance that the product slots call back into,
 * plus buttons to buy, equip, watch a rewarded ad or restore purchases. Start loads the ship
 * table, selects the equipped ship, restores the time of the last rewarded ad from PlayerPrefs and
 * draws the slots, gem count, detail panel and ad button. Every purchase, selection or restore
 * ends by refreshing the scroll view and detail panel so they reflect the table. Rewarded ads
 * grant gems and start a ten minute cooldown, counted down by a coroutine that re-enables the ad
 * button when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Advertisements;
using System;
using System.Globalization;
using Toast.Analytics;

public class ST_ShopManager : MonoBehaviour 
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static ST_ShopManager Instance { get { return s_instance; } }
    private static ST_ShopManager       s_instance;

    public UnityEngine.EventSystems.EventSystem     eventSystem;
    public ST_ShopScrollView            shopScrollView;
    public Text                         hasDiaText;
    public CanvasGroup                  canvasGroup;

    public Button                       buyButton;
    public GameObject                   diaObj;
    public GameObject                   grayDiaObj;
    public Text                         priceText;
    public Button                       equipButton;
    public Button                       adButton;
    public Text                         adDelayText;
    public Button                       restoreButton;
    
    public Image                        selectSpaceship;

    /// <summary>
    /// Start of the ad cooldown; the ad button stays disabled until ten minutes after it.
    /// </summary>
    private DateTime                    adShowTime;
    /// <summary>
    /// Handle of the running countdown; a non-null value means one is active, which stops
    /// RefreshADButton from starting a second.
    /// </summary>
    private Coroutine                   _updateADTimeRoutine;

    void Awake()
    {
        if(s_instance == null)
            s_instance  = this;
        
        _SetDragThreshold();
    }

    void _SetDragThreshold()
    {
        if(eventSystem)
        {
            // Half a centimetre in pixels: dpi / 2.54 is pixels per centimetre, so 320 dpi gives
            // 320 / 2.54 / 2 ≈ 62.99, truncated to 62, and smaller pointer moves are not treated
            // as drags.
            eventSystem.pixelDragThreshold  = (int)(1.0f * Screen.dpi / 2.54f / 2);
        }
    }

	void Start () 
    {
        SpaceShipTable.LoadTable();
        // The equipped ship starts as the selected one, so the detail panel shows it first.
        SpaceShipTable.SelectSpaceShip(SpaceShipTable.equipSpaceShip);

        // With no saved time the default is 20 minutes ago, already past the ten minute cooldown,
        // so the first ad is available at once. This format must match the one OnClickADButton
        // saves.
        adShowTime      = DateTime.ParseExact(PlayerPrefs.GetString("ShowADTime", Timef.time.AddMinutes(-20).ToString("yyyyMMddHHmmss")), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

        shopScrollView.Show();
        RefreshDiaText();
        RefreshData();
        RefreshADButton();
        
        // Invoked by name after 1 second, then every 5 seconds.
        InvokeRepeating("PlaySpaceshipSound", 1, 5);
	}

    IEnumerator _UpdateADDelayTime()
    {
        while (CheckADShowDelay())
        {
            // Remaining cooldown; e.g. 3 minutes 7 seconds left shows 3:7.
            TimeSpan     tempTime    = adShowTime.AddMinutes(10) - Timef.time;
            adDelayText.text = string.Format("{0}:{1}",tempTime.Minutes, tempTime.Seconds);
            yield return new WaitForSeconds(1);
        }
        // Clearing the handle before refreshing lets a later cooldown start a new countdown.
        _updateADTimeRoutine    = null;
        RefreshADButton();
    }

    void PlaySpaceshipSound()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.shop_effect.ToString(), false);
    }
	
    public void RefreshDiaText()
    {
        hasDiaText.text = string.Format("<color=#{0}>{1}</color>", GameVariables.green, GameVariables.playerHighestGemScore);
    }

    public void RefreshData()
    {
        if(SpaceShipTable.selectSpaceShip != null)
        {
            // Unowned ships show the gray image and the buy button; owned ones show the equip
            // button.
            selectSpaceship.sprite  = SpaceShipTable.selectSpaceShip.IsBuy ? SpaceShipTable.selectSpaceShip.image : SpaceShipTable.selectSpaceShip.grayImage;
            selectSpaceship.SetNativeSize();
            if(SpaceShipTable.selectSpaceShip.IsBuy)
            {
                equipButton.gameObject.SetActive(true);
                buyButton.gameObject.SetActive(false);
            }
            else
            {
                equipButton.gameObject.SetActive(false);
                buyButton.gameObject.SetActive(true);

                if(SpaceShipTable.selectSpaceShip.priceType == SpaceShipData.PriceType.inapp)
                {
                    // Store purchases are allowed only while the purchase client is connected;
                    // otherwise the price is grayed.
                    bool    isConnected = UM_InAppPurchaseManager.Client.IsConnected;
                    diaObj.SetActive(false);
                    grayDiaObj.SetActive(false);
                    buyButton.interactable  = isConnected;
                    BillingManager.ProductDetailInfo   detailInfo  = BillingManager.GetProductDetailInfo(SpaceShipTable.selectSpaceShip.productId);
                    priceText.text          = string.Format("<color=#{0}>{1} {2}</color>", isConnected ? GameVariables.white : GameVariables.gray, detailInfo.priceCurrencyCode, detailInfo.price);
                }
                else
                {
                    // Gem purchases need at least the price; e.g. 20 gems against a price of 25
                    // disables buy and shows the gray gem icon.
                    bool    hasDia              = GameVariables.playerHighestGemScore >= SpaceShipTable.selectSpaceShip.price;
                    diaObj.SetActive(hasDia);
                    grayDiaObj.SetActive(!hasDia);
                    buyButton.interactable   = hasDia;
                    priceText.text          = string.Format("<color=#{0}>{1}</color>", hasDia ? GameVariables.white : GameVariables.gray, SpaceShipTable.selectSpaceShip.price);
                }
            }
        }
        else
        {
            equipButton.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(false);
        }
    }

    public void SelectSpaceShip(SpaceShipData data)
    {
        // Selection goes through the table first, so the refreshes below read the new choice.
        SpaceShipTable.SelectSpaceShip(data);
        RefreshData();
        shopScrollView.Refresh();
    }

    public void RefreshADButton()
    {
        // The ad button appears only when an ad is ready; during the cooldown it stays visible but
        // disabled, with the countdown text shown.
        adButton.gameObject.SetActive(Advertisement.IsReady());
        if (Advertisement.IsReady())
        {
            adButton.interactable   = !CheckADShowDelay();
            adDelayText.gameObject.SetActive(CheckADShowDelay());
            // Starts the countdown only if none is running, so repeated refreshes don't stack
            // coroutines.
            if(CheckADShowDelay() && _updateADTimeRoutine == null)
            {
                _updateADTimeRoutine    = StartCoroutine("_UpdateADDelayTime");
            }
        }
        // Restoring purchases is offered only on iPhone.
        restoreButton.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
    }

    public bool CheckADShowDelay()
    {
        // True until ten minutes after the last finished ad; e.g. an ad finished at 12:00 keeps
        // the button disabled through 12:10.
        return adShowTime.AddMinutes(10) >= Timef.time;
    }

    public void OnClickEquipButton()
    {
        if (SpaceShipTable.selectSpaceShip == null)
        {
            return;
        }

        // Equipping needs an owned ship; only the slots are refreshed, since the detail panel does
        // not depend on which ship is equipped.
        if (SpaceShipTable.selectSpaceShip.IsBuy)
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.shop_select.ToString(), false);
            SpaceShipTable.EquipSpaceShip(SpaceShipTable.selectSpaceShip);
            shopScrollView.Refresh();
        }
    }

    public void OnClickBuyButton()
    {
        if (SpaceShipTable.selectSpaceShip == null)
        {
            return;
        }

        if (!SpaceShipTable.selectSpaceShip.IsBuy)
        {
            if (SpaceShipTable.selectSpaceShip.priceType == SpaceShipData.PriceType.dia)
            {
                // Too few gems does nothing here; RefreshData already disables the buy button in
                // that case.
                if (GameVariables.playerHighestGemScore >= SpaceShipTable.selectSpaceShip.price)
                {
                    SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.btn_buy.ToString(), false);
                    SpaceShipTable.selectSpaceShip.BuySuccess();
                    // The new balance is saved under the same highestGemScore key that
                    // PlayerSelectCanvas writes.
                    GameVariables.playerHighestGemScore -= SpaceShipTable.selectSpaceShip.price;
                    PlayerPrefs.SetInt("highestGemScore", GameVariables.playerHighestGemScore);
                    shopScrollView.Refresh();
                    RefreshDiaText();
                    RefreshData();
                }
            }
            else if (SpaceShipTable.selectSpaceShip.priceType == SpaceShipData.PriceType.inapp)
            {
                // The store purchase completes asynchronously; the ship is marked owned only when
                // the callback reports success, and a failure leaves the screen unchanged.
                BillingManager.BuyItem(SpaceShipTable.selectSpaceShip.productId, delegate(bool success, string message)
                {
                    if(success)
                    {
                        SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.btn_buy.ToString(), false);
                        SpaceShipTable.selectSpaceShip.BuySuccess();
                        shopScrollView.Refresh();
                        RefreshData();
                    }
                });
            }
        }
    }

    public void OnClickADButton()
    {
        if (Advertisement.IsReady())
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.btn_main.ToString(), false);
            ShowOptions     options     = new ShowOptions();
            options.resultCallback      = delegate(ShowResult result)
            {
                // Only a fully watched ad rewards: it restarts the cooldown, saves its time in the
                // format Start parses, and adds 5 gems.
                if (result == ShowResult.Finished)
                {
                    SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.dia_get.ToString(), false);
                    adShowTime      = Timef.time;
                    PlayerPrefs.SetString("ShowADTime", adShowTime.ToString("yyyyMMddHHmmss"));
                    GameAnalytics.traceEvent("UNITY_AD", "UNITY_AD_Finish", string.Empty, string.Empty, 1);
                    // The increment happens inside the argument, so the saved value is the new
                    // total.
                    PlayerPrefs.SetInt("highestGemScore", GameVariables.playerHighestGemScore += 5);
                    UIManager.Instance.SetGemScore();
                    RefreshDiaText();
                }
                // Runs for every result, so a skipped or failed ad still updates the button state.
                RefreshADButton();
            };
            GameAnalytics.traceEvent("UNITY_AD", "UNITY_AD_Show", string.Empty, string.Empty, 1);
            Advertisement.Show("rewardedVideo",options);
        }
    }

    public void OnClickBackButton()
    {
        // Input is blocked before the fade, so no further clicks reach the shop during the
        // transition.
        canvasGroup.interactable        = false;
        canvasGroup.blocksRaycasts      = false;
        SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.btn_main.ToString(), false);
        ScreenFaderSingleton.Instance.FadeAndLoadPlayerSelectScene();
    }

    public void OnClickRestoreButton()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Subscribed before the restore starts; OnRestoreFinished unsubscribes itself, and the
            // loading indicator is hidden with the same tag it was shown with.
            UM_InAppPurchaseManager.Client.OnRestoreFinished    += OnRestoreFinished;
            Loading.Enable("RestorePurchase");
            UM_InAppPurchaseManager.Client.RestorePurchases();
		}
    }

    void OnRestoreFinished(UM_BaseResult result)
    {
        UM_InAppPurchaseManager.Client.OnRestoreFinished    -= OnRestoreFinished;
        Loading.Disable("RestorePurchase");
        // Slots and the detail panel are redrawn only after a successful restore.
        if(result.IsSucceeded)
        {
            shopScrollView.Refresh();
            RefreshData();
        }
    }
}
