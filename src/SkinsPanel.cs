/*
 * Drives a skin picker screen: a horizontal snap scroller lists the game's skins, and a side area
 * shows the unlock route, progress and action buttons for whichever skin is in view. Awake wires
 * every button once. OnEnable then rebuilds the view from the saved selection, and ViewSkin sets
 * lastViewedSkin, which the select, coin-unlock and watch-ad paths and the per-frame cooldown poll
 * all read. Watch-ad unlocks store a count and a last-watch time per skin through SaveManager, and
 * SetWatchAdUI turns these into a counter and a countdown. Two short DOTween fades show
 * load-failure and not-enough-coins notices, and Android toasts report coin grants and lack of
 * network.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using TMPro;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class SkinsPanel : Panel
{
    public HorizontalScrollSnap scrollSnap;
    public ChangeColor changeColor;
    public GameObject descriptionPanel, changeColorPanel, watchAdCooldownPanel;
    public Button facebookButton, twitterButton, instagramButton, youtubeButton, tryButton, watchAdButton, selectButton, exitButton, closePanelButton, unlockWithCoinButton;
    public TextMeshProUGUI descriptionText, progressText, cooldownText,unlockWithCoinText, coinText;
    public Image failedToLoadImage, notEnoughCoinsImage;
    [HideInInspector]
    public SkinController lastViewedSkin;
    /// <summary>
    /// Scratch reference used only by SetDefaultSkinSnakeProperties.
    /// </summary>
    SkinController tempSkinController;
    /// <summary>
    /// Each notice's running tween is kept so a repeat trigger can kill it before starting a new
    /// one, rather than letting two fades fight over the same image.
    /// </summary>
    DG.Tweening.Sequence descriptionPanelSequence, failedToLoadSequence, notEnoughCoinsSequence;
    /// <summary>
    /// Shared scratch colour; both notice methods overwrite it before use.
    /// </summary>
    Color tempColor;
    private void Awake()
    {
        // Gives the object a fixed name, so code that looks objects up by name can reach it, for
        // instance to deliver VedioReward's string argument.
        this.gameObject.name = "VIDEOREWARD";
        exitButton.onClick.AddListener(delegate
        {
            Debug.LogError("----exitButton-click----");
            UIManager.Instance.ReturnToPreviousPanel();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Exit", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Exit");
        });
        selectButton.onClick.AddListener(delegate
        {
            Debug.LogError("----selectButton-click----");
            SelectSkin(lastViewedSkin.UUID);
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Select", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Select");

        });
        facebookButton.onClick.AddListener(delegate
        {
            Debug.LogError("----facebookButton-click----");
            AndroidJavaClass ClassObject = new AndroidJavaClass("com.valretec.hcrjjsxd.game.vivo.AdManager");
            ClassObject.CallStatic("PlayInsert");
            GameManager.Instance.LikeFacebook();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Facebook", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Facebook");
        });
        twitterButton.onClick.AddListener(delegate
        {
            Debug.LogError("----twitterButton-click----");
            AndroidJavaClass ClassObject = new AndroidJavaClass("com.valretec.hcrjjsxd.game.vivo.AdManager");
            ClassObject.CallStatic("PlayInsert");
            GameManager.Instance.FollowTwitter();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Twitter", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Twitter");
        });
        instagramButton.onClick.AddListener(delegate
        {
            Debug.LogError("----instagramButton-click----");
            AndroidJavaClass ClassObject = new AndroidJavaClass("com.valretec.hcrjjsxd.game.vivo.AdManager");
            ClassObject.CallStatic("PlayInsert");
            GameManager.Instance.FollowInstagram();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Instagram", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Instagram");
        });
        youtubeButton.onClick.AddListener(delegate
        {
            Debug.LogError("----youtubeButton-click----");
            GameManager.Instance.SubscribeYoutube();
            AndroidJavaClass ClassObject = new AndroidJavaClass("com.valretec.hcrjjsxd.game.vivo.AdManager");
            ClassObject.CallStatic("PlayInsert");
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Youtube", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Youtube");
        });
        // Grants 50 coins directly when any network is reachable, whether carrier data or local
        // network, and shows a toast; with no network it only shows the no-network toast. Other
        // reachability values do nothing.
        tryButton.onClick.AddListener(delegate
        {
            Debug.LogError("----tryButton-click----");
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    ToastTextNonet();
                //没连通
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    AndroidJavaClass ClassObject = new AndroidJavaClass("com.valretec.hcrjjsxd.game.vivo.AdManager");
                    ClassObject.CallStatic("PlayInsert");

                    SaveManager.Instance.AddCoinsToTotalCoins(50);
                    UpdateCoinText();

                    ToastText();

                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    AndroidJavaClass ClassObject1 = new AndroidJavaClass("com.valretec.hcrjjsxd.game.vivo.AdManager");
                    ClassObject1.CallStatic("PlayInsert");
                    SaveManager.Instance.AddCoinsToTotalCoins(50);
                    UpdateCoinText();

                    ToastText();
                    break;
                default:
                    break;
            }

        });
        watchAdButton.onClick.AddListener(delegate
        {
            Debug.LogError("----watchAdButton-click----");
            AndroidJavaClass ClassObject = new AndroidJavaClass("com.valretec.hcrjjsxd.game.vivo.AdManager");
            ClassObject.CallStatic("PlayInsert");
            // Goes through the panel instance held by UIManager rather than this, so the handler
            // runs on whichever instance UIManager holds.
            UIManager.Instance.skinsPanel.WatchAd_Handler();
        });
        closePanelButton.onClick.AddListener(delegate {
            Debug.LogError("----closePanelButton-click----");
            UIManager.Instance.ReturnToPreviousPanel();
            AnalyticUtility.SendEvent("UI_Button_SkinsPanel_Exit", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
            AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "Exit");

        });
        unlockWithCoinButton.onClick.AddListener(delegate
        {
            Debug.LogError("----unlockWithCoinButton-click----");
            // Only when the balance covers the price are the coins removed, the skin unlocked and
            // the label refreshed, in that order. Otherwise the not-enough-coins fade plays and
            // nothing is spent.
            if (SaveManager.Instance.IsCoinEnough(lastViewedSkin.coinCountToUnlock))
            {
                AnalyticUtility.SendEvent($"UI_Button_SkinsPanel_UnlockWithCoin_{lastViewedSkin.skinTitleText.text}", DalraVo.TransportLayer.AnalyticPlatform.GameAnalytics);
                AnalyticUtility.LogUI_ButtonEvent("SkinsPanel", "UnlockWithCoin", lastViewedSkin.skinTitleText.text);

                SaveManager.Instance.RemoveCoinsToTotalCoins(lastViewedSkin.coinCountToUnlock);
                GameManager.Instance.UnlockSkinWithCoin(lastViewedSkin);
                UpdateCoinText();
            }
            else ShowNotEnoughCoins();
        });

    }

    void ToastText()
    {
        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        // Android widgets must be touched on the activity's UI thread, so the toast is built and
        // shown inside runOnUiThread rather than on Unity's thread; it uses the application
        // context and the short display length.
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            Toast.CallStatic<AndroidJavaObject>("makeText", context, "获得50金币！", Toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
        }));
    }

    public void VedioReward(string ag)
    {
        //暂时针对播放一个方法，达到激励视屏看广告结束效果。
        if ("playCompleted".Equals(ag))
        {
            Debug.Log("======VedioReward===========");
            UIManager.Instance.skinsPanel.WatchAd_Handler();
        }

    }

    void ToastTextNonet()
    {
        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            Toast.CallStatic<AndroidJavaObject>("makeText", context, "网络未连接！", Toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
        }));
    }
    /// <summary>
    /// Rebuilding from the saved selection each time the panel opens resets lastViewedSkin, the
    /// buttons and the scroll position, and hides both notice images in case a fade was cut off
    /// when the panel last closed.
    /// </summary>
    void OnEnable()
    {
        SetSelectedSkinOnUI();
        changeColor.SetChangeColorImage();
        changeColor.SetDefaultSkin();
        failedToLoadImage.gameObject.SetActive(false);
        notEnoughCoinsImage.gameObject.SetActive(false);
        UpdateCoinText();
    }

    void Update()
    {
        // Polls only while the skin is locked with a watch-ad route and the button is hidden,
        // meaning a cooldown is running. Once the cooldown passes, SetWatchAdUI shows the button
        // and the poll stops.
        if (lastViewedSkin.isLocked && lastViewedSkin.watchAdCount > 0)
        {
            if (!watchAdButton.gameObject.activeSelf)
            {
                DateTime coolDownTime = SaveManager.Instance.GetSkinLastAdTime(lastViewedSkin.UUID).AddHours(lastViewedSkin.watchAdCooldown);
                if (coolDownTime <= DateTime.Now)
                {
                    SetWatchAdUI(lastViewedSkin);
                }
                else
                {
                    // The remaining span is turned into a DateTime just to format it as a clock.
                    // For example, 45 minutes left shows "00 : 45 : 00".
                    cooldownText.text = new DateTime((coolDownTime - DateTime.Now).Ticks).ToString("HH : mm : ss");
                }
            }
        }
    }
    /// <summary>
    /// Sets the selected skin on the UI.
    /// </summary>
    public void SetSelectedSkinOnUI()
    {
        // FindIndex gives -1 when the saved UUID matches no skin, and the code then falls back to
        // the first skin. skinsList must therefore hold at least one skin, or the indexing below
        // throws.
        int selectedSkinIndex = GameManager.Instance.skinsList.FindIndex(s => s.UUID == SaveManager.Instance.state.selectedSkinUUID);
        if (selectedSkinIndex < 0)
        {
            selectedSkinIndex = 0;
        }
        scrollSnap.StartingScreen = selectedSkinIndex;
        ViewSkin(selectedSkinIndex);
        SelectSkin(GameManager.Instance.skinsList[selectedSkinIndex].UUID);
        // StartCoroutine needs an active object, so the scroll jump is skipped when the panel is
        // hidden; StartingScreen above still covers the next open.
        if (gameObject.activeSelf)
        {
            StartCoroutine(GoToScreen(selectedSkinIndex));
        }
    }

    IEnumerator GoToScreen(int skinIndex)
    {
        // Waits one frame so the scroller has laid out its pages before jumping to the chosen one.
        yield return null;
        scrollSnap.GoToScreen(skinIndex);
    }

    /// <summary>
    /// Views the skin on the UI simulation pass the index.
    /// </summary>
    /// <param name="skinIndex">Skin index.</param>
    public void ViewSkin(int skinIndex)
    {
        // An out-of-range index leaves the whole UI unchanged, including lastViewedSkin.
        if (0 <= skinIndex && skinIndex < GameManager.Instance.skinsList.Count)
        {
            // Every optional control is hidden first, so each branch below only has to turn on
            // what applies to this skin.
            descriptionPanel.SetActive(false);
            progressText.gameObject.SetActive(false);
            changeColorPanel.SetActive(false);
            facebookButton.gameObject.SetActive(false);
            twitterButton.gameObject.SetActive(false);
            instagramButton.gameObject.SetActive(false);
            youtubeButton.gameObject.SetActive(false);
            tryButton.gameObject.SetActive(false);
            watchAdButton.gameObject.SetActive(false);
            selectButton.gameObject.SetActive(false);
            watchAdCooldownPanel.SetActive(false);
            unlockWithCoinButton.gameObject.SetActive(false);


            // Every skin is shrunk and only the viewed one is enlarged, so exactly one skin looks
            // focused.
            for (int i = 0; i < GameManager.Instance.skinsList.Count; i++)
            {
                GameManager.Instance.skinsList[i].DescaleSkinForNonView();
            }
            SkinController viewedSkin = GameManager.Instance.skinsList[skinIndex];


            viewedSkin.ScaleSkinForView();


            lastViewedSkin = viewedSkin;
            // Branches in priority order: the default skin gets colour change and select. A locked
            // skin gets its description and at most one unlock route. Any other skin is unlocked
            // and only gets select.
            if (viewedSkin.isDefaultSkin == true)
            {
                changeColorPanel.SetActive(true);
                selectButton.gameObject.SetActive(true);

            }
            else if (viewedSkin.isLocked == true)
            {
                descriptionPanel.SetActive(true);
                if (descriptionPanelSequence != null && descriptionPanelSequence.IsActive())
                {
                    descriptionPanelSequence.Kill();
                }
                // A quick pop: the panel scales to half size in 0.1 s, then back to full in 0.1 s;
                // an earlier pop still running is killed first so scales do not stack.
                descriptionPanelSequence = DOTween.Sequence().Append(descriptionPanel.transform.DOScale(0.5f, 0.1f)).Append(descriptionPanel.transform.DOScale(1f, 0.1f));
                descriptionText.SetText(viewedSkin.description);


                // Only the first matching flag decides the route shown, so a skin with several
                // flags shows just the earliest one in this chain.
                if (viewedSkin.isFacebookSkin)
                {
                    facebookButton.gameObject.SetActive(true);
                }
                else if (viewedSkin.isTwitterSkin)
                {
                    twitterButton.gameObject.SetActive(true);
                }
                else if (viewedSkin.isInstagramSkin)
                {
                    instagramButton.gameObject.SetActive(true);
                }
                else if (viewedSkin.isYoutubeSkin)
                {
                    youtubeButton.gameObject.SetActive(true);
                }
                else if (viewedSkin.watchAdCount > 0)
                {
                    SetWatchAdUI(viewedSkin);
                }
                else
                {
                    progressText.gameObject.SetActive(true);
                    tryButton.gameObject.SetActive(true);

                    // Shows the player's progress from saved state against the skin's target,
                    // using the first target that is above zero. For example, saved wins 7 against
                    // a target of 20 reads "7/20". The best-level case shows only the saved best
                    // level, not the target.
                    if (viewedSkin.bestLevel > 0)
                    {
                        progressText.SetText("最佳:  " + SaveManager.Instance.state.bestLevel);
                    }
                    else if (viewedSkin.totalWinsCount > 0)
                    {
                        progressText.SetText(SaveManager.Instance.state.totalWinsCount + "/" + viewedSkin.totalWinsCount);
                    }
                    else if (viewedSkin.claimBadgeCount > 0)
                    {
                        // One is subtracted from the saved badge list count before display. For
                        // example, a list of 3 against a target of 5 reads "2/5".
                        progressText.SetText((SaveManager.Instance.state.unlockedBadgeIndexList.Count - 1) + "/" + viewedSkin.claimBadgeCount);
                    }
                    else if (viewedSkin.gameOpenedDaysCount > 0)
                    {
                        progressText.SetText(SaveManager.Instance.state.gameOpenedDaysCount + "/" + viewedSkin.gameOpenedDaysCount);
                    }
                    else if (viewedSkin.totalWinsInClassicMode > 0)
                    {
                        progressText.SetText(SaveManager.Instance.state.totalWinsInClassicMode + "/" + viewedSkin.totalWinsInClassicMode);
                    }
                    else if (viewedSkin.soloModePercentage > 0)
                    { 
                        // The percent sign is literal text placed before a one-decimal number, so
                        // 73.4 reads "%73.4".
                        progressText.SetText(string.Format("最佳:  %{0:0.0}", SaveManager.Instance.state.bestFreeModePercentage));
                    }
       
                }
                // Coin unlock is checked apart from the chain above, so its button can appear next
                // to any other locked-skin route.
                if(viewedSkin.canUnlockWithCoin == true)
                {
                    unlockWithCoinButton.gameObject.SetActive(true);
                    unlockWithCoinText.text = viewedSkin.coinCountToUnlock.ToString();
                }

            }
            else
            {
                selectButton.gameObject.SetActive(true);
            }
        }
    }

    public void SelectSkin(string skinUUID)
    {
        // Deselecting all skins first keeps a single selected skin. If no skin has the UUID, Find
        // returns null and the call throws after all skins were already deselected.
        for (int i = 0; i < GameManager.Instance.skinsList.Count; i++)
        {
            GameManager.Instance.skinsList[i].DeselectSkin();
        }
        GameManager.Instance.skinsList.Find(x => x.UUID == skinUUID).SelectSkin();
    }

    public void WatchAd_Handler()
    {

        Debug.LogError("----WatchAd_Handler----");
        // Leaves the panel first, then records the watch: the count goes up by one and the current
        // time is stored, which starts the cooldown. For example, 2 of 3 becomes "3/3".
        UIManager.Instance.ReturnToPreviousPanel();

        SaveManager.Instance.SetSkinWatchAdCount(lastViewedSkin.UUID, SaveManager.Instance.GetSkinWatchAdCount(lastViewedSkin.UUID) + 1);
        SaveManager.Instance.SetSkinLastAdTime(lastViewedSkin.UUID, DateTime.Now);
        SetWatchAdUI(lastViewedSkin);
    }

    public void SetWatchAdUI(SkinController viewedSkin)
    {
        // Both the button and the countdown are hidden before one is shown, so this can be called
        // again at any time, as Update does.
        watchAdCooldownPanel.SetActive(false);
        watchAdButton.gameObject.SetActive(false);
        progressText.gameObject.SetActive(true);
        progressText.SetText(SaveManager.Instance.GetSkinWatchAdCount(viewedSkin.UUID) + "/" + viewedSkin.watchAdCount);
        // The skin's cooldown is measured in hours from the stored last watch time. For example, a
        // last watch at 10:00 with a 2-hour cooldown shows the button from 12:00 and, at 11:15, a
        // countdown of "00 : 45 : 00".
        DateTime coolDownTime = SaveManager.Instance.GetSkinLastAdTime(viewedSkin.UUID).AddHours(viewedSkin.watchAdCooldown);
        if (coolDownTime <= DateTime.Now)
        {
            watchAdButton.gameObject.SetActive(true);
        }
        else
        {
            watchAdCooldownPanel.SetActive(true);
            cooldownText.text = new DateTime((coolDownTime - DateTime.Now).Ticks).ToString("HH : mm : ss");
        }
    }
    public void SetDefaultSkinSnakeProperties()
    {
        // Gives the default skin the properties entry picked by the saved colour id; the list must
        // contain a default skin and the id must be a valid index into snakeProperties.
        tempSkinController = GameManager.Instance.skinsList.Find(x => x.isDefaultSkin);
        tempSkinController.properties = GameManager.Instance.snakeProperties[SaveManager.Instance.state.defaultSkinColorId];
    }

    public void ShowFailedToLoad()
    {
        if (failedToLoadSequence != null && failedToLoadSequence.IsActive())
        {
            failedToLoadSequence.Kill();
        }
        // The image starts fully transparent and active, fades in over 0.3 s, holds 1.5 s, fades
        // out over 0.3 s and is then hidden, about 2.1 s in all. Killing a running sequence does
        // not fire its OnComplete, so the image stays active for the restart.
        tempColor = failedToLoadImage.color;
        tempColor.a = 0;
        failedToLoadImage.color = tempColor;
        failedToLoadImage.gameObject.SetActive(true);
        failedToLoadSequence = DOTween.Sequence().Append(failedToLoadImage.DOFade(1, 0.3f)).Append(failedToLoadImage.DOFade(0, 0.3f).SetDelay(1.5f)).OnComplete(delegate
            {
                failedToLoadImage.gameObject.SetActive(false);
            });
    }

    public void ShowNotEnoughCoins()
    {
        if (notEnoughCoinsSequence != null && notEnoughCoinsSequence.IsActive())
        {
            notEnoughCoinsSequence.Kill();
        }
        // Same fade timing as ShowFailedToLoad, applied to the not-enough-coins image.
        tempColor = notEnoughCoinsImage.color;
        tempColor.a = 0;
        notEnoughCoinsImage.color = tempColor;
        notEnoughCoinsImage.gameObject.SetActive(true);
        notEnoughCoinsSequence = DOTween.Sequence().Append(notEnoughCoinsImage.DOFade(1, 0.3f)).Append(notEnoughCoinsImage.DOFade(0, 0.3f).SetDelay(1.5f)).OnComplete(delegate
            {
                notEnoughCoinsImage.gameObject.SetActive(false);
            });
    }

    public void UpdateCoinText()
    {
        // GameManager formats the saved total, so the label matches whatever SaveManager currently
        // holds after coins are added or spent.
        coinText.text = GameManager.Instance.GetCoinString(SaveManager.Instance.GetTotalCoins());
    }
}
