/*
 * Shows a timed revive or skip-level offer after a run, using either the free-mode or the classic
 * layout. Awake wires the two buttons and caches the child Images and texts, and OnEnable fills in
 * the score or completion figure, hides the exit button for two seconds, plays the opening
 * animation and starts a 7.5-second heart countdown. OK stops the countdown, hides the panel at
 * once and requests a rewarded ad. Exit, or the countdown running out, logs analytics, plays the
 * closing animation and then calls GameManager.CloseRevive. PanelAnim disables both buttons until
 * its sequence completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DalraVo.TransportLayer;

public class RevivePanel : Panel {
    #region Properties
    [Header("Panel Properties")]
    public GameObject classicModeObjects;
    public GameObject freeModeObjects;
    public Button okButton;
    public Button exitButton;

    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI completionText;
    public TextMeshProUGUI freeModeQuestionText;

    public Transform reviveHeartParent;
    public Transform background;
    public Image reviveHeartImage;

    /// <summary>
    /// Filled once in Awake and faded together by PanelAnim; graphics added to the hierarchy
    /// afterwards are not included.
    /// </summary>
    Image[] imageArray;
    TextMeshProUGUI[] textArray;

    /// <summary>
    /// Countdown to skipping the level tweens
    /// </summary>
    Sequence skipLevelHeartbeatSequence;
    /// <summary>
    /// Open or close animation; killed on re-enable so a leftover close sequence cannot complete,
    /// and run its callback, after the panel reopens.
    /// </summary>
    Sequence panelSequence;
    /// <summary>
    /// Linear drain of the heart fill from 1 to 0; its OnComplete is the timeout path that closes
    /// the panel.
    /// </summary>
    Tweener skipLevelCountdownTween;
    /// <summary>
    /// Delayed call that reveals the exit button two seconds after the panel is enabled.
    /// </summary>
    Tween exitButtonTween;
    #endregion

    #region UnityMethods
    private void Awake() {
        // The countdown is stopped first so its OnComplete cannot also close the panel and call
        // CloseRevive while the ad is being requested.
        okButton.onClick.AddListener(()=> {
            //If the level is being skipped, stop the heartbeat looping animation and kill all tweens
            KillSkipLevelCountdownTweens();
            // Hides this panel immediately, without running the closing animation.
            UIManager.Instance.ShowPanel(Type.Empty);

            if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SoloExtraTime_Watch, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("SoloExtraTime", "Watch");
                // Both modes use the first rewarded ad unit; only the placement label passed to
                // ShowRewardedAd differs, "freeModeRevive" here and "revive" in the other branch.
                MoPubAdManagerConfig.AdInfo adInfo = TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0];
                AdUtility.ShowRewardedAd(adInfo.id, "freeModeRevive");
            } else {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_LevelCompleted_SkipLevel, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "SkipLevel");
                AdUtility.ShowRewardedAd(TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id, "revive");
            }
        });

        // Unlike OK, exit waits for the closing animation and only calls CloseRevive from its
        // completion callback.
        exitButton.onClick.AddListener(()=> {
            //If the level is being skipped, stop the heartbeat looping animation and kill all tweens
            KillSkipLevelCountdownTweens();
            if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SoloExtraTime_Close, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("SoloExtraTime", "Close");
            } else {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_LevelCompleted_SkipLevelExit, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "SkipLevelExit");
            }
            PanelAnim(false, ()=> {
                GameManager.Instance.CloseRevive();
            });
        });

        // Called without includeInactive, so only components on objects active at Awake time are
        // collected; graphics under a mode root that is inactive then are not faded.
        imageArray = GetComponentsInChildren<Image>();
        textArray = GetComponentsInChildren<TextMeshProUGUI>();
    }

    private void OnEnable() {
        // Reopening mid-animation: the previous sequence and delayed call are killed so their
        // callbacks do not act on the new showing.
        if (panelSequence != null && panelSequence.IsActive()) {
            panelSequence.Kill();
        }

        if (exitButtonTween != null && exitButtonTween.IsActive()) {
            exitButtonTween.Kill();
        }

        if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
            // The format puts the percent sign first with one decimal, so 42.27 is shown as
            // "%42.3".
            completionText.text = string.Format("%{0:0.0}", GameManager.Instance.player.totalFreeModePercentage);
            classicModeObjects.SetActive(false);
            freeModeObjects.SetActive(true);
        } else {
            scoreText.text = GameManager.Instance.ScoreToString(GameManager.Instance.player.score);
            classicModeObjects.SetActive(true);
            freeModeObjects.SetActive(false);
        }

        // Hidden here and re-shown by exitButtonTween after 2 seconds, so the player cannot close
        // the offer immediately.
        exitButton.gameObject.SetActive(false);

        exitButtonTween = DOVirtual.DelayedCall(2f, ()=> {
            exitButton.gameObject.SetActive(true);
        });

        //Animate the opening of the panel
        PanelAnim(true);

        //Start the revive/skip level countdown
        StartSkipLevelButtonAnim();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Every tween is joined, so all of them start together and the whole sequence lasts 0.3s.
    /// Starting values are forced first with zero-duration fades and a direct scale (alpha 0 and
    /// scale 0 when opening, 1 and 1 when closing), so the animation begins from a known state even
    /// if a previous one was cut short. Callback runs on completion, after both buttons are made
    /// interactable again.
    /// </summary>
    void PanelAnim(bool isOpening, TweenCallback Callback = null) {
        // Both buttons stay non-interactable for the 0.3s animation, so a click cannot start a
        // second close or an ad request mid-transition.
        okButton.interactable = false;
        exitButton.interactable = false;
        panelSequence = DOTween.Sequence();
        if (isOpening) {
            background.localScale = Vector3.zero;
            for (int i = 0; i < imageArray.Length; i++) {
                // A DOFade with duration 0 sets the alpha at once rather than animating it.
                imageArray[i].DOFade(0, 0);
                panelSequence.Join(imageArray[i].DOFade(1, 0.3f));
            }

            for (int i = 0; i < textArray.Length; i++) {
                textArray[i].DOFade(0, 0);
                panelSequence.Join(textArray[i].DOFade(1, 0.3f));
            }

            panelSequence.Join(background.DOScale(1f, 0.3f));
        } else {
            background.localScale = Vector3.one;
            for (int i = 0; i < imageArray.Length; i++) {
                imageArray[i].DOFade(1, 0);
                panelSequence.Join(imageArray[i].DOFade(0, 0.3f));
            }

            for (int i = 0; i < textArray.Length; i++) {
                textArray[i].DOFade(1, 0);
                panelSequence.Join(textArray[i].DOFade(0, 0.3f));
            }

            panelSequence.Join(background.DOScale(0f, 0.3f));
        }

        panelSequence.OnComplete(()=> {
            okButton.interactable = true;
            exitButton.interactable = true;

            //When hiding the panel, invoke the callback
            if (Callback != null) Callback();
        });
    }

    /// <summary>
    /// Heartbeat: after a 0.5s delay the heart scales to 1.2 and back twice (4 yoyo loops of
    /// 0.125s), so one cycle lasts 1s, and the outer SetLoops(-1) repeats that until the sequence
    /// is killed.
    /// </summary>
    void StartSkipLevelButtonAnim() {
        // Reset so a countdown interrupted mid-pulse or part-drained starts again from full size
        // and full fill.
        reviveHeartParent.localScale = Vector3.one;
        reviveHeartImage.fillAmount = 1f;

        skipLevelHeartbeatSequence = DOTween.Sequence();

        skipLevelHeartbeatSequence.Append(
            reviveHeartParent.DOScale(new Vector3(1.2f, 1.2f, 0), 0.125f)
                .SetLoops(4, LoopType.Yoyo)
                .SetDelay(0.5f)
        ).SetLoops(-1);

        // The fill empties over 7.5s; on completion the expiry is logged, the endless heartbeat is
        // killed by hand, and the panel closes the same way as the exit button.
        skipLevelCountdownTween = reviveHeartImage.DOFillAmount(0, 7.5f).SetEase(Ease.Linear).OnComplete(()=> {
            if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SoloExtraTime_Expired, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("SoloExtraTime", "Expired");
            } else {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_LevelCompleted_SkipLevelExpired, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "SkipLevelExpired");
            }
            skipLevelHeartbeatSequence.Kill();
            //Animate the panel closing
            PanelAnim(false, ()=> {
                GameManager.Instance.CloseRevive();
            });
        });
    }

    /// <summary>
    /// IsActive is false for a tween that was never started, has completed or was already killed,
    /// so this can be called repeatedly and only kills running tweens.
    /// </summary>
    void KillSkipLevelCountdownTweens() {
        if (skipLevelCountdownTween != null && skipLevelCountdownTween.IsActive()) {
            skipLevelCountdownTween.Kill();
        }

        if (skipLevelHeartbeatSequence != null && skipLevelHeartbeatSequence.IsActive()) {
            skipLevelHeartbeatSequence.Kill();
        }
    }
    #endregion
}
