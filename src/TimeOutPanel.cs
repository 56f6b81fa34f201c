/*
 * Shows the end-of-round result screen, credits the round's coins, and plays the reveal animation
 * in stages with DOTween. OnEnable runs four steps in order: it refreshes the coin label, credits
 * the reward, resets every animated element to its start pose with mode-specific texts, then
 * starts the first animation. In free mode that animation goes straight to the coin stage. In the
 * other modes it runs on through ShowPlayerIndicatorAndTrophyAnim and
 * CheckPopupsAndContinuePanelSequence into ContinuePanelSequence, and that can end in the
 * claim-badge countdown. Each stage stores its sequence in the shared panelSequence field, and
 * every button kills that sequence before acting. Particle effects are tracked on a stack so that
 * closing one brings back the one opened before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class TimeOutPanel : Panel {

    /// <summary>
    /// Each of these buttons gets its click handler in Awake, and every handler first calls
    /// KillPanelSequence.
    /// </summary>
    public Button nextLevelButton;
    public Button claimBadgeButton;
    public Button menuButton;
    public Button retryFreeModeButton;
    public Button giveUpButton;

    public GameObject bannerObject;
    public GameObject hiddenBannerObject;
    public GameObject nextLevelButtonsObject;
    public GameObject menuButtonsObject;
    public GameObject timerObject;
    public GameObject timerWarningObject;
    public GameObject bannerShineObject;
    public GameObject versusWinsIconObject;
    public GameObject leaderboard;
    public GameObject coinParticleCameraObject;
    public GameObject coinGainParticleCameraObject;
    public GameObject coinWindZoneMinObject;
    public GameObject coinWindZoneMaxObject;
    public GameObject coinParticleImageObject;
    public GameObject coinGainParticleImageObject;
    public GameObject versusObjects;
    public GameObject versusWinsCup;

    public TextMeshProUGUI bannerLevelText;
    public TextMeshProUGUI completedText;
    public TextMeshProUGUI timerStaticText;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI eliminatedText;
    public TextMeshProUGUI nextLevelText;
    public TextMeshProUGUI versusWinsText;
    public TextMeshProUGUI tipText;
    public TextMeshProUGUI badgeNameText;
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI gainedCoinText;

    public RectTransform leaderboardParentRectTransform;
    public RectTransform snakeRectTransform;
    public RectTransform bannerShineRectTransform;
    public RectTransform buttonsRectTransform;
    public RectTransform tipBannerRectTransform;
    public RectTransform claimBadgeRectTransform;
    public RectTransform nextLevelButtonsContainerRectTransform;
    public RectTransform coinSlotRectTransform;
    public RectTransform versusSnakeCrownRectTranform;
    public RectTransform versusWinsCountRectTransform;

    public Image trophyImage;
    public Image badgeImage;
    public Image versusSnakeImage;
    public Image eliminatedIconImage;

    /// <summary>
    /// Slot i is the parent of the pooled leaderboard item for listedIds index i. The skull array
    /// is indexed in parallel with it.
    /// </summary>
    public Transform[] leaderboardPositionArray;
    public RectTransform[] leaderboardSkullRectTransformArray;

    /// <summary>
    /// This class only ever sets this flag to true. While it is true, ContinuePanelSequence does
    /// not start the claim-badge countdown.
    /// </summary>
    [HideInInspector]
    public bool isShowingRatePopup;
    /// <summary>
    /// While this is true, CheckPopupsAndContinuePanelSequence does not call ContinuePanelSequence
    /// itself. The coin and claim-badge stage is then not started from there.
    /// </summary>
    [HideInInspector]
    public bool isShowingSpecialOfferOrSkinUnlocked;
    [HideInInspector]
    public bool dontStopParticle;
    /// <summary>
    /// PrepareForAnim resets this and sets it when the player's placement falls outside the
    /// surviving snakes. ContinuePanelSequence then refuses to offer a badge.
    /// </summary>
    [HideInInspector]
    public bool isFailedOnClassic;

    [SerializeField]
    private GameObject particleCameraObject;
    [SerializeField]
    private GameObject particleImageObject;
    [SerializeField]
    private GameObject starParticle;
    [SerializeField]
    private GameObject rainParticle;

    /// <summary>
    /// Holds the pooled items spawned in ShowPlayerIndicatorAndTrophyAnim so that
    /// DeleteAllLevelCompletedLeaderboardItems can return them to the pool.
    /// </summary>
    private List<LevelCompletedLeaderboardItem> levelCompletedLeaderboardItemList = new List<LevelCompletedLeaderboardItem>();
    private RectTransform[] leaderboardPositionRectTransformArray;
    private RectTransform bannerLevelTextRectTransform;
    private RectTransform completedTextRectTransform;
    private RectTransform eliminatedTextRectTransform;
    private RectTransform particleImageRectTransform;
    private RectTransform bannerRectTransform;
    private RectTransform versusWinsIconRectTransform;
    private RectTransform menuButtonRectTransform;
    private RectTransform versusSnakeRectTransform;
    private Snake tempSnake;
    /// <summary>
    /// Each stage reassigns this field. KillPanelSequence can only stop the sequence stored here at
    /// that moment, not the fire-and-forget tweens started beside it.
    /// </summary>
    private Sequence panelSequence;
    private GameObject tempObject;
    private LevelCompletedLeaderboardItem tempLeaderboardItem;
    private Color tempColor;
    private Vector2 tempAnchoredPos;
    private Vector2 claimBadgeButtonFirstAnchoredPos;
    private Vector2 tempSizeDelta;
    /// <summary>
    /// Set when the claim-badge button is shown. It decides whether the next-level handler skips
    /// the badge quest and whether the countdown runs.
    /// </summary>
    private bool isShowingClaimReward;
    /// <summary>
    /// The coin total before this round's reward. CheckGainedCoin records it and
    /// UpdateCoinTextWithAnim counts up from it.
    /// </summary>
    private int tempCoinCount;
    private int gainedCoinCount;
    private float snakeAnimTime = 1f;
    private float scaleUpAnimTime = 0.2f;
    private float scaleDownAnimTime = 0.1f;
    private float textScaleUpValue = 1.2f;
    private float imageScaleUpValue = 1.5f;
    /// <summary>
    /// Used as an x offset that pushes buttons and the claim-badge block off screen, 2000 units to
    /// the right or left of their resting place.
    /// </summary>
    private float leaderboardAnchoredPosOffset = 2000f;
    /// <summary>
    /// Rotation speed of the banner shine in degrees per second, applied in Update. It starts at
    /// shineMaxSpeed (-50) and StartPanelAnim tweens it to shineMinSpeed (-5), so the shine spins
    /// fast and then settles.
    /// </summary>
    private float shineSpeed;
    private float shineMaxSpeed = -50f;
    private float shineMinSpeed = -5f;
    /// <summary>
    /// Height in pixels above the safe area, computed once in Awake. Top-anchored elements are
    /// shifted down by it.
    /// </summary>
    private float safeAreaTopPadding;
    private float leaderboardParentLastAnchoredPosY = 735f;
    private float bannerShineMinAnchoredPosY = -680f;
    private float bannerShineMaxAnchoredPosY = -520f;
    private float particleImageMinAnchoredPosY = -200f;
    private float bannerFirstAnchoredPosY = -240f;
    private float inGameLeaderboardItemMinSizeX = 126f;
    private float inGameLeaderboardItemMaxSizeX = 190f;
    private float tipBannerMinAnchoredPosY = -20f;
    private float tipBannerMaxAnchoredPosY = 350f;
    private float versusIconFirstAnchoredPosX;
    private float versusWinsIconFirstAnchoredPosX;
    private float snakeImageFirstAnchoredPosX;
    private float snakeImageLastAnchoredPosX = -220f;
    private float snakeCrownImageFirstAnchoredPosY;
    private float snakeCrownImageLastAnchoredPosY = -770f;
    private float snakeImageFirstAnchoredPosY;
    private float snakeImageLastAnchoredPosY;
    private float versusWinsCountWonAnchoredPosY = -70f;
    private float versusWinsCountLoseAnchoredPosY = 100f;
    private float coinSlotTopAnchoredPosY = -126f;
    private float coinSlotMidAnchoredPosY = -480f;
    private float coinSlotBottomAnchoredPosY = -570f;
    private float coinSlotAnchoredPosX = -30f;

    /// <summary>
    /// The top entry is the particle that is visible now. Entries below it are restored in order as
    /// CloseCurrentParticle pops.
    /// </summary>
    private Stack<ParticleType> openedParticles = new Stack<ParticleType>();
    /// <summary>
    /// The snake graphic starts far off screen at x -2001 and sweeps to x 4280 during the first
    /// snakeAnimTime second.
    /// </summary>
    private Vector2 snakeFirstAnchoredPos = new Vector2(-2001f, 354f);
    private Vector2 snakeLastAnchoredPos = new Vector2(4280f, 650f);
    /// <summary>
    /// Used by CheckGainedCoin to split the gained-coin label into its first line and the rest.
    /// </summary>
    private string[] lineSeparator = new string[] { "\n" };

    public enum ParticleType
    {
        Star = 0,
        Rain
    }

    /// <summary>
    /// Runs once. It wires the button handlers, caches RectTransforms that the animations reuse,
    /// and captures the start positions that PrepareForAnim restores on each enable.
    /// </summary>
    void Awake()
    {
        nextLevelButton.onClick.AddListener(() =>
        {
            // Kill(false) stops the running stage without firing its OnComplete. A later stage
            // such as the countdown or a popup therefore cannot start after the player has left
            // the panel.
            KillPanelSequence();
            GameManager.Instance.CloseTimeOutPanelForNextLevel();
            // Two events are sent: one tagged with the level number and one generic.
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_NextLevel_Level" + GameManager.Instance.currentLevelCount, default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_NextLevel", default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "NextLevel");
            // The badge quest is skipped only when a claim offer was on screen and GameManager no
            // longer reports that the claim may be shown.
            if (isShowingClaimReward && !GameManager.Instance.canShowClaimReward)
            {
                GameManager.Instance.SkipBadgeQuest();
            }
        });
        claimBadgeButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_ClaimBadge", default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "ClaimBadge");
            // An empty panel replaces this one, then a rewarded ad is requested with the first
            // configured ad unit and the "claimBadge" placement. The reward itself is not handled
            // in this class.
            UIManager.Instance.ShowPanel(Panel.Type.Empty, false, false);
            AdUtility.ShowRewardedAd(DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id, "claimBadge");
        });
        menuButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_MainMenu", default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "MainMenu");
            GameManager.Instance.GameOver(true, true);
        });
        retryFreeModeButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_FreeModeRetry", default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "FreeModeRetry");
            GameManager.Instance.RetryFreeMode();
        });
        giveUpButton.onClick.AddListener(() =>
        {
            KillPanelSequence();
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_GiveUp_Level" + GameManager.Instance.currentLevelCount, default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.SendEvent("UI_Button_LevelCompleted_GiveUp", default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.LogUI_ButtonEvent("LevelCompleted", "GiveUp");
            GameManager.Instance.GameOver(true, true);
        });

        bannerLevelTextRectTransform = bannerLevelText.GetComponent<RectTransform>();
        completedTextRectTransform = completedText.GetComponent<RectTransform>();
        eliminatedTextRectTransform = eliminatedText.GetComponent<RectTransform>();
        particleImageRectTransform = particleImageObject.GetComponent<RectTransform>();
        bannerRectTransform = bannerObject.GetComponent<RectTransform>();
        versusWinsIconRectTransform = versusWinsIconObject.GetComponent<RectTransform>();
        menuButtonRectTransform = menuButton.GetComponent<RectTransform>();
        versusSnakeRectTransform = versusSnakeImage.GetComponent<RectTransform>();

        // Built in parallel with leaderboardPositionArray so that DisableEmptyLeaderboardPosition
        // can resize slots by the same index.
        leaderboardPositionRectTransformArray = new RectTransform[leaderboardPositionArray.Length];

        for (int i = 0; i < leaderboardPositionRectTransformArray.Length; i++)
        {
            leaderboardPositionRectTransformArray[i] = leaderboardPositionArray[i].GetComponent<RectTransform>();
        }

        // PrepareForAnim restores the claim-badge block to this position, because the countdown's
        // end animation slides it off to the left.
        claimBadgeButtonFirstAnchoredPos = claimBadgeRectTransform.anchoredPosition;
        versusIconFirstAnchoredPosX = versusWinsIconRectTransform.anchoredPosition.x;
        // The wins icon starts its own width plus 200 to the left of zero. For example, a 300-wide
        // icon starts at x -500, and ShowPlayerIndicatorAndTrophyAnim slides it to 0.
        versusWinsIconFirstAnchoredPosX = -versusWinsIconRectTransform.sizeDelta.x - 200f;
        // The snake image and crown start off screen by their size plus 200. The image's lowered y
        // is 50 below its resting y and is used for the bounce.
        snakeImageFirstAnchoredPosX = versusSnakeRectTransform.sizeDelta.x + 200f;
        snakeCrownImageFirstAnchoredPosY = versusSnakeCrownRectTranform.sizeDelta.y + 200f;
        snakeImageFirstAnchoredPosY = versusSnakeRectTransform.anchoredPosition.y;
        snakeImageLastAnchoredPosY = snakeImageFirstAnchoredPosY - 50f;

        // Screen height minus the safe area's height and its bottom offset gives the inset at the
        // top. For example, 2436 - 2202 - 102 = 132.
        safeAreaTopPadding = Screen.height - SetPanelBounds.GetSafeArea().height - SetPanelBounds.GetSafeArea().y;
    }

    /// <summary>
    /// Order matters here. The label first shows the old total, and CheckGainedCoin then stores
    /// that same total in tempCoinCount before crediting the reward. The later count-up therefore
    /// runs from the old value to the new one.
    /// </summary>
    void OnEnable()
    {
        UpdateCoinText();
        // Check and add gained coin
        CheckGainedCoin();
        PrepareForAnim();
        StartPanelAnim();
    }

    private void Update()
    {
        // Rotates the shine about its own position on the screen-facing axis, scaled by frame time
        // so the speed is in degrees per second.
        bannerShineRectTransform.RotateAround(bannerShineRectTransform.position, Vector3.forward, shineSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Only one of the two effects is visible at a time, and the particle camera is switched on.
    /// The type is pushed so a later close can restore whatever was shown before.
    /// </summary>
    public void OpenParticle(ParticleType particleType)
    {
        rainParticle.SetActive(false);
        starParticle.SetActive(false);
        particleCameraObject.SetActive(true);

        if (particleType == ParticleType.Star)
        {
            starParticle.SetActive(true);
        }
        else
        {
            rainParticle.SetActive(true);
        }
        openedParticles.Push(particleType);
    }

    /// <summary>
    /// Pops the top effect and shows the one now on top. With one entry or none, the stack is
    /// cleared and the particle camera is switched off. For example, pushing Rain and then Star
    /// leaves Rain visible after one close. One call removes only one entry.
    /// </summary>
    public void CloseCurrentParticle()
    {
        rainParticle.SetActive(false);
        starParticle.SetActive(false);

        if (openedParticles.Count > 1)
        {
            openedParticles.Pop();
            ParticleType newType = openedParticles.Peek();
            if (newType == ParticleType.Star)
            {
                starParticle.SetActive(true);
            }
            else
            {
                rainParticle.SetActive(true);
            }
        }
        else
        {
            openedParticles.Clear();
            particleCameraObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts every animated element back in its start pose, then sets the texts, particles and
    /// visible button set for the current game type and result. It must run before StartPanelAnim,
    /// whose tweens assume these start values.
    /// </summary>
    private void PrepareForAnim()
    {
        // Pushes the bottom buttons off screen to the right at x 2000. The coin stage later slides
        // them to 0.
        tempAnchoredPos = buttonsRectTransform.anchoredPosition;
        tempAnchoredPos.x = leaderboardAnchoredPosOffset;
        buttonsRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = bannerShineRectTransform.anchoredPosition;
        tempAnchoredPos.y = bannerShineMaxAnchoredPosY;
        bannerShineRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = bannerRectTransform.anchoredPosition;
        tempAnchoredPos.y = bannerFirstAnchoredPosY;
        bannerRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = leaderboardParentRectTransform.anchoredPosition;
        tempAnchoredPos.y = 0f;
        leaderboardParentRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = tipBannerRectTransform.anchoredPosition;
        tempAnchoredPos.y = tipBannerMaxAnchoredPosY;
        tipBannerRectTransform.anchoredPosition = tempAnchoredPos;

        // The coin slot starts to the right by its width plus 200, and later slides in to
        // coinSlotAnchoredPosX.
        tempAnchoredPos = coinSlotRectTransform.anchoredPosition;
        tempAnchoredPos.x = coinSlotRectTransform.sizeDelta.x + 200f;
        coinSlotRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = versusWinsIconRectTransform.anchoredPosition;
        tempAnchoredPos.x = versusWinsIconFirstAnchoredPosX;
        versusWinsIconRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = versusSnakeCrownRectTranform.anchoredPosition;
        tempAnchoredPos.y = snakeCrownImageFirstAnchoredPosY;
        versusSnakeCrownRectTranform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = versusSnakeRectTransform.anchoredPosition;
        tempAnchoredPos.x = snakeImageFirstAnchoredPosX;
        versusSnakeRectTransform.anchoredPosition = tempAnchoredPos;

        // Default skins take their sprite from snakeProperties at the player's default index.
        // Other skins use the unlocked skin's image.
        if (GameManager.Instance.player.equippedSkin.isDefaultSkin)
        {
            versusSnakeImage.sprite = GameManager.Instance.snakeProperties[GameManager.Instance.player.defaultSkinPropertyIndex].skinControllerSprite;
        }
        else
        {
            versusSnakeImage.sprite = GameManager.Instance.player.equippedSkin.unlockedSkinImage.sprite;
        }

        tempColor = bannerLevelText.color;
        tempColor.a = 0f;
        bannerLevelText.color = tempColor;

        tempColor = completedText.color;
        tempColor.a = 0f;
        completedText.color = tempColor;

        tempColor = gainedCoinText.color;
        tempColor.a = 0f;
        gainedCoinText.color = tempColor;

        tempColor = eliminatedIconImage.color;
        tempColor.a = 0f;
        eliminatedIconImage.color = tempColor;

        // The gained-coin label starts invisible at zero scale. The eliminated icon starts
        // transparent at three times its size, and the versus animation scales and fades it to 1.
        gainedCoinText.transform.localScale = Vector3.zero;
        eliminatedIconImage.transform.localScale = Vector3.one * 3f;

        isFailedOnClassic = false;
        bannerObject.SetActive(false);
        hiddenBannerObject.SetActive(false);
        bannerLevelTextRectTransform.localScale = Vector2.zero;
        completedTextRectTransform.localScale = Vector2.zero;
        snakeRectTransform.anchoredPosition = snakeFirstAnchoredPos;
        timerObject.SetActive(false);
        shineSpeed = shineMaxSpeed;
        bannerShineObject.SetActive(true);
        bannerShineRectTransform.localScale = Vector2.zero;
        // Clears the particle left from the previous showing before this round's result picks a
        // new one.
        CloseCurrentParticle();
        particleImageObject.SetActive(false);
        retryFreeModeButton.gameObject.SetActive(false);
        leaderboard.SetActive(true);
        eliminatedTextRectTransform.localScale = Vector2.zero;
        menuButton.interactable = true;
        giveUpButton.interactable = true;
        nextLevelButton.interactable = true;
        claimBadgeButton.interactable = true;
        claimBadgeRectTransform.gameObject.SetActive(false);
        isShowingClaimReward = false;
        coinParticleImageObject.SetActive(false);
        coinGainParticleImageObject.SetActive(false);
        versusObjects.SetActive(false);

        if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
        {
            retryFreeModeButton.gameObject.SetActive(true);
            leaderboard.SetActive(false);
            // Shows the free-mode percentage with one decimal after a percent sign. For example,
            // 57.26 becomes "%57.3".
            bannerLevelText.text = string.Format("%{0:0.0}", GameManager.Instance.player.totalFreeModePercentage);
            completedText.text = "已破坏!";
            versusWinsIconObject.SetActive(false);
            nextLevelButtonsObject.SetActive(false);
            menuButtonsObject.SetActive(true);
        }
        else
        {
            // Shows as many leaderboard slots as there are entries in snakeList.
            DisableEmptyLeaderboardPosition(GameManager.Instance.snakeList.Count);

            // The particle image is placed at the safe-area inset so it starts just below the
            // notch region.
            tempAnchoredPos = particleImageRectTransform.anchoredPosition;
            tempAnchoredPos.y = safeAreaTopPadding;
            particleImageRectTransform.anchoredPosition = tempAnchoredPos;

            claimBadgeRectTransform.anchoredPosition = claimBadgeButtonFirstAnchoredPos;
            trophyImage.transform.localScale = Vector2.zero;

            // Places 1 to 3 get fixed labels, and every other place is formatted as "{n}th", so 7
            // gives "7th".
            if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
            {
                if (GameManager.Instance.playerPlacement == 1)
                {
                    bannerLevelText.text = "1名";
                }
                else if (GameManager.Instance.playerPlacement == 2)
                {
                    bannerLevelText.text = "2名";
                }
                else if (GameManager.Instance.playerPlacement == 3)
                {
                    bannerLevelText.text = "3名";
                }
                else
                {
                    bannerLevelText.text = string.Format("{0}th", GameManager.Instance.playerPlacement);
                }
                completedText.text = "放置!";
            }
            else
            {
                // A level count up to the number of configured levels is a regular level, and
                // reaching the last one makes the next step a duel. Any count beyond the list is
                // versus play: the leaderboard is hidden and the wins counter shows
                // currentLevelCount.
                if (GameManager.Instance.currentLevelCount <= GameManager.Instance.gameConfig.levelConfigList.Count)
                {
                    if (GameManager.Instance.currentLevelCount == GameManager.Instance.gameConfig.levelConfigList.Count)
                    {
                        nextLevelText.text = "下一场决斗";
                    }
                    else
                    {
                        nextLevelText.text = "下一关卡";
                    }
                    versusWinsIconObject.SetActive(false);
                }
                else
                {
                    leaderboard.SetActive(false);
                    versusObjects.SetActive(true);
                    nextLevelText.text = "下一场决斗";
                    versusWinsText.text = GameManager.Instance.currentLevelCount.ToString();
                    versusWinsIconObject.SetActive(true);
                }

                if (GameManager.Instance.IsInEliminationVersusMode())
                {
                    bannerLevelText.text = "你";
                }
                else
                {
                    bannerLevelText.text = string.Format("关卡 {0}", GameManager.Instance.currentLevelCount);
                }

                // The player fails when placed below the survivors. For example, 10 listed snakes
                // with 4 eliminated leave 6 survivors, so place 7 fails and place 6 wins.
                if (GameManager.Instance.playerPlacement > GameManager.Instance.listedIds.Count - GameManager.Instance.eliminatedSnakeCount)
                {
                    // Failed
                    isFailedOnClassic = true;
                    if (GameManager.Instance.IsInEliminationVersusMode())
                    {
                        completedText.text = "输了!";
                        versusWinsCup.SetActive(false);
                        tempAnchoredPos = versusWinsCountRectTransform.anchoredPosition;
                        tempAnchoredPos.y = versusWinsCountLoseAnchoredPosY;
                        versusWinsCountRectTransform.anchoredPosition = tempAnchoredPos;
                    }
                    else
                    {
                        completedText.text = "失败!";
                    }
                    // A failure shows rain and hides the shine. Stars are kept for the top three
                    // winners further down.
                    OpenParticle(ParticleType.Rain);
                    particleImageObject.SetActive(true);
                    bannerShineObject.SetActive(false);
                }
                else
                {
                    // Won
                    if (GameManager.Instance.IsInEliminationVersusMode())
                    {
                        completedText.text = "胜利!";
                        versusWinsCup.SetActive(true);
                        tempAnchoredPos = versusWinsCountRectTransform.anchoredPosition;
                        tempAnchoredPos.y = versusWinsCountWonAnchoredPosY;
                        versusWinsCountRectTransform.anchoredPosition = tempAnchoredPos;
                    }
                    else
                    {
                        completedText.text = "完成!";
                    }

                    if (GameManager.Instance.playerPlacement < 4)
                    {
                        OpenParticle(ParticleType.Star);
                        particleImageObject.SetActive(true);
                    }
                    else
                    {
                        CloseCurrentParticle();
                        particleImageObject.SetActive(false);
                    }
                }
            }
            // Once the last configured level is reached and versus mode is disabled,
            // isSkippedLevel is forced off, so the menu buttons show instead of the next-level
            // ones.
            if (GameManager.Instance.currentLevelCount >= GameManager.Instance.gameConfig.levelConfigList.Count && !GameManager.Instance.gameConfig.isVersusModeEnabled)
            {
                GameManager.Instance.player.isSkippedLevel = false;
            }

            if (GameManager.Instance.player.isSkippedLevel)
            {
                nextLevelButtonsObject.SetActive(true);
                menuButtonsObject.SetActive(false);
            }
            else
            {
                nextLevelButtonsObject.SetActive(false);
                menuButtonsObject.SetActive(true);
            }

            tempColor = trophyImage.color;
            tempColor.a = 0f;
            trophyImage.color = tempColor;

            tempColor = eliminatedText.color;
            tempColor.a = 0f;
            eliminatedText.color = tempColor;
        }
        SendAnalyticsEvents();
    }

    /// <summary>
    /// Builds the opening animation. A first sequence sweeps the snake, shows the banner a third of
    /// the way in (about 0.33 s), pops the shine to 1.5 and back, and slows its spin. panelSequence
    /// is then reassigned to a second sequence that scales in the banner texts, so only that second
    /// one carries OnComplete and can be killed.
    /// </summary>
    private void StartPanelAnim()
    {
        panelSequence = DOTween.Sequence()
             .Append(snakeRectTransform.DOAnchorPos(snakeLastAnchoredPos, snakeAnimTime))
             .InsertCallback(snakeAnimTime / 3f, () =>
             {
                 bannerObject.SetActive(true);
                 hiddenBannerObject.SetActive(true);
             })
             .Insert(snakeAnimTime / 3f, bannerShineRectTransform.DOScale(imageScaleUpValue, scaleUpAnimTime))
             .Join(bannerShineRectTransform.DOScale(1f, scaleUpAnimTime * 2f).SetDelay(1f))
             .Join(DOTween.To(() => { return shineSpeed; }, x => { shineSpeed = x; }, shineMinSpeed, 0.3f).SetDelay(0.2f));

        panelSequence = DOTween.Sequence().Append(bannerLevelTextRectTransform.DOScale(textScaleUpValue, scaleUpAnimTime));

        // The tip appears only in classic mode while levels remain. For example, 10 configured
        // levels with the current level at 7 show 3.
        if (GameManager.Instance.gameType == GameManager.GameType.CLASSIC && GameManager.Instance.currentLevelCount < GameManager.Instance.gameConfig.levelConfigList.Count)
        {
            int remainingLevelCount = GameManager.Instance.gameConfig.levelConfigList.Count - GameManager.Instance.currentLevelCount;
            tipText.text = string.Format("{0} {1} 至对战模式!", remainingLevelCount, remainingLevelCount <= 1 ? "关卡" : "关卡");
            panelSequence.Join(tipBannerRectTransform.DOAnchorPosY(tipBannerMinAnchoredPosY, scaleUpAnimTime));
        }

        panelSequence.Join(bannerLevelText.DOFade(1f, scaleUpAnimTime / 2f))
             .Append(bannerLevelTextRectTransform.DOScale(1f, scaleDownAnimTime))
             .Append(completedTextRectTransform.DOScale(textScaleUpValue, scaleUpAnimTime))
             .Join(completedText.DOFade(1f, scaleUpAnimTime / 2f))
             .Append(completedTextRectTransform.DOScale(1f, scaleDownAnimTime))
             .SetDelay(snakeAnimTime / 2f);

        // Free mode has no leaderboard stage, so its completion handles popups and then goes
        // straight to the coin stage.
        if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
        {
            panelSequence.OnComplete(() =>
            {
                if (GameManager.Instance.GetUnlockedSkin() != null)
                {
                    GameManager.Instance.CheckAndShowSkinUnlocked(true);
                }
                else
                {
                    bool showSpecialOffer = false;
                    // The offer is due when the combined classic and solo play count is nonzero
                    // and a multiple of the gap. With a gap of 5, counts of 5 and 10 qualify. The
                    // zero check keeps a count of 0 from matching.
                    if (!SaveManager.Instance.IsAllSkinsUnlocked() && (SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode != 0) && ((SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode) % GameManager.Instance.gameConfig.soloAndClassicModeSpecialOfferGap) == 0)
                    {
                        showSpecialOffer = true;
                    }

                    // The offer panel opens only when a rewarded video is ready on the first ad
                    // unit.
                    if (showSpecialOffer && DalraVo.TransportLayer.TransportLayer.AdManager.HasRewardedVideo(DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id))
                    {
                        UIManager.Instance.ShowPanel(Panel.Type.OfferSkin, true, false);
                    }
                }

                // The rate panel is shown at most once. The PlayerPrefs flag is set right after it
                // opens, and the menu button is disabled for the first half second.
                if (GameManager.Instance.playCount >= GameManager.Instance.gameConfig.ratePopupShowPlayCount && !GameManager.Instance.isRated && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                {
                    isShowingRatePopup = true;
                    menuButton.interactable = false;
                    UIManager.Instance.ShowPanel(Panel.Type.Rate, false, false);
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        menuButton.interactable = true;
                    });
                    PlayerPrefs.SetInt("RatePopUpShowed", 1);
                }

                // Without a claim offer, the coin slot sits at the top position and uses the
                // larger wind zone.
                tempAnchoredPos = coinSlotRectTransform.anchoredPosition;
                tempAnchoredPos.y = coinSlotTopAnchoredPosY;
                coinSlotRectTransform.anchoredPosition = tempAnchoredPos;
                coinWindZoneMinObject.SetActive(false);
                coinWindZoneMaxObject.SetActive(true);
                coinSlotRectTransform.DOAnchorPosX(coinSlotAnchoredPosX, 0.3f);

                // Coin stage: the gained label pops in, holds 1.5 s and pops out, and the coin
                // particles start. After 0.5 s the counter runs up from tempCoinCount. The buttons
                // then slide in over 1 s after a further 1 s delay.
                panelSequence = DOTween.Sequence().AppendCallback(() =>
                {
                    DOTween.Sequence().Append(gainedCoinText.transform.DOScale(1f, 0.2f)).Join(gainedCoinText.DOFade(1f, 0.1f)).Append(gainedCoinText.transform.DOScale(0f, 0.2f).SetDelay(1.5f)).Join(gainedCoinText.DOFade(0f, 0.1f));
                    coinParticleCameraObject.SetActive(true);
                    coinParticleImageObject.SetActive(true);
                    coinGainParticleImageObject.SetActive(true);
                }).Append(DOVirtual.DelayedCall(0.5f, () =>
                {
                    UpdateCoinTextWithAnim(tempCoinCount);
                    coinGainParticleCameraObject.SetActive(true);
                })).Append(buttonsRectTransform.DOAnchorPosX(0f, 1f).SetDelay(1f));
            });
        }
        else
        {
            panelSequence.OnComplete(() =>
            {
                ShowPlayerIndicatorAndTrophyAnim();
            });
        }
    }

    /// <summary>
    /// Second half of the result flow for non-free modes. It decides whether to offer the badge
    /// claim, moves the layout to make room for it, runs the coin stage, then slides in the buttons
    /// and starts the countdown when a claim is shown.
    /// </summary>
    public void ContinuePanelSequence()
    {
        Debug.LogError("----TimeOutPanel_ContinuePanelSequence----");

        // One-level mode earns a badge only for first place. Classic earns one for places 1 to 3,
        // unless the player was counted as failed.
        bool isBadgeEarned = false;
        if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
        {
            if (GameManager.Instance.playerPlacement == 1)
            {
                isBadgeEarned = true;
            }
        }
        else if (GameManager.Instance.gameType == GameManager.GameType.CLASSIC && GameManager.Instance.playerPlacement < 4 && !isFailedOnClassic)
        {
            isBadgeEarned = true;
        }

        // The claim is offered only while badges remain, the round was not failed, and either a
        // badge was earned or GameManager allows a claim. The allowance is used up here even if no
        // video is ready.
        if (!SaveManager.Instance.IsUnlockedAllBadges() && !isFailedOnClassic && (isBadgeEarned || GameManager.Instance.canShowClaimReward))
        {
            Debug.LogError("----TimeOutPanel_(!SaveManager.Instance.IsUnlockedAllBadges() && !this.isFailedOnClassic && (flag || GameManager.Instance.canShowClaimReward))----");
            GameManager.Instance.canShowClaimReward = false;
            if (DalraVo.TransportLayer.TransportLayer.AdManager.HasRewardedVideo(DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id))
            {
                isShowingClaimReward = true;
                claimBadgeRectTransform.gameObject.SetActive(true);
                // Name and sprite come from the badge quest at the saved next index, so that index
                // must be within badgeQuestList.
                badgeNameText.text = string.Format("{0} 徽章", GameManager.Instance.gameConfig.badgeQuestList[SaveManager.Instance.state.nextBadgeQuestIndex].badgeName);
                badgeImage.sprite = GameManager.Instance.gameConfig.badgeQuestList[SaveManager.Instance.state.nextBadgeQuestIndex].badgeUISprite;
            }
            else
            {
                claimBadgeRectTransform.gameObject.SetActive(false);
            }
        }
        else
        {
            claimBadgeRectTransform.gameObject.SetActive(false);
        }

        // Starts a fresh stage sequence, and the earlier stage's reference is dropped.
        panelSequence = DOTween.Sequence();

        // When the claim is shown, the coin slot moves lower (to the bottom position in versus)
        // and uses the smaller wind zone. The leaderboard moves up to y 735, the banner drops by
        // the safe-area inset, and both button groups are pushed 2000 to the right.
        if (claimBadgeRectTransform.gameObject.activeSelf)
        {
            tempAnchoredPos = coinSlotRectTransform.anchoredPosition;
            if (GameManager.Instance.IsInEliminationVersusMode())
            {
                tempAnchoredPos.y = coinSlotBottomAnchoredPosY;
            }
            else
            {
                tempAnchoredPos.y = coinSlotMidAnchoredPosY;
            }

            coinSlotRectTransform.anchoredPosition = tempAnchoredPos;
            coinWindZoneMinObject.SetActive(true);
            coinWindZoneMaxObject.SetActive(false);

            panelSequence.Append(leaderboardParentRectTransform.DOAnchorPosY(leaderboardParentLastAnchoredPosY, 0.7f));
            // Outside versus mode, the shine and particles follow the leaderboard upward. Versus
            // mode leaves them in place.
            if (!GameManager.Instance.IsInEliminationVersusMode())
            {
                panelSequence.Join(bannerShineRectTransform.DOAnchorPosY(bannerShineMinAnchoredPosY, 0.7f)).Join(particleImageRectTransform.DOAnchorPosY(particleImageMinAnchoredPosY + safeAreaTopPadding, 0.7f));
            }

            panelSequence.Append(bannerRectTransform.DOAnchorPosY(bannerFirstAnchoredPosY + safeAreaTopPadding, 0.2f).SetEase(Ease.Linear))
              .Join(nextLevelButtonsContainerRectTransform.DOAnchorPosX(leaderboardAnchoredPosOffset, 0.7f))
              .Join(menuButtonRectTransform.DOAnchorPosX(menuButtonRectTransform.anchoredPosition.x + leaderboardAnchoredPosOffset, 0.7f))
              .Join(coinSlotRectTransform.DOAnchorPosX(coinSlotAnchoredPosX, 0.3f));
        }
        else
        {
            tempAnchoredPos = coinSlotRectTransform.anchoredPosition;
            tempAnchoredPos.y = coinSlotTopAnchoredPosY;
            coinSlotRectTransform.anchoredPosition = tempAnchoredPos;
            coinWindZoneMinObject.SetActive(false);
            coinWindZoneMaxObject.SetActive(true);
            coinSlotRectTransform.DOAnchorPosX(coinSlotAnchoredPosX, 0.3f);
        }

        // Same coin stage as free mode, but the buttons come in after a 0.2 s delay.
        panelSequence.AppendCallback(() =>
         {
             DOTween.Sequence().Append(gainedCoinText.transform.DOScale(1f, 0.2f)).Join(gainedCoinText.DOFade(1f, 0.1f)).Append(gainedCoinText.transform.DOScale(0f, 0.2f).SetDelay(1.5f)).Join(gainedCoinText.DOFade(0f, 0.1f));
             coinParticleCameraObject.SetActive(true);
             coinParticleImageObject.SetActive(true);
         }).Append(DOVirtual.DelayedCall(0.5f, () =>
           {
               UpdateCoinTextWithAnim(tempCoinCount);
               coinGainParticleCameraObject.SetActive(true);
               coinGainParticleImageObject.SetActive(true);
           })).Append(buttonsRectTransform.DOAnchorPosX(0f, 1f).SetDelay(0.2f));

        // With a claim on screen, both button groups come back from their 2000 offset. The
        // countdown starts unless the rate popup is up.
        panelSequence.OnComplete(() =>
        {
            if (isShowingClaimReward)
            {
                DOTween.Sequence()
                .Append(nextLevelButtonsContainerRectTransform.DOAnchorPosX(0f, 0.7f))
                .Join(menuButtonRectTransform.DOAnchorPosX(menuButtonRectTransform.anchoredPosition.x - leaderboardAnchoredPosOffset, 0.7f));
                if (!isShowingRatePopup)
                {
                    StartCoroutine(StartTimerForClaimBadge());
                }
            }
        });
    }

    /// <summary>
    /// Counts down 7.5 s of frame time and shows the number only for the last 5 s, with one
    /// decimal, so 4.96 shows "5.0s". It then slides the claim block off to the left, returns the
    /// banner, hides the coin slot and moves the leaderboard, shine and particles back down.
    /// </summary>
    private IEnumerator StartTimerForClaimBadge()
    {
        // The warning text and icon appear when no further claim is allowed. Otherwise the plain
        // text is used.
        if (!GameManager.Instance.canShowClaimReward)
        {
            timerStaticText.text = "        最后的机会！";
            timerWarningObject.SetActive(true);
        }
        else
        {
            timerStaticText.text = "搞定！";
            timerWarningObject.SetActive(false);
        }

        float totalTimerDuration = 7.5f;
        while (totalTimerDuration > 0f)
        {
            if (totalTimerDuration <= 5f)
            {
                timerObject.SetActive(true);
                timerText.text = string.Format("{0:0.0}s", totalTimerDuration);
            }
            // Time.deltaTime follows the time scale, so pausing time also pauses the countdown.
            totalTimerDuration -= Time.deltaTime;
            yield return null;
        }

        timerObject.SetActive(false);

        DOTween.Sequence()
        .Append(claimBadgeRectTransform.DOAnchorPosX(-leaderboardAnchoredPosOffset, 1f))
        .Join(bannerRectTransform.DOAnchorPosY(bannerFirstAnchoredPosY, 0.2f).SetEase(Ease.Linear))
        .Join(coinSlotRectTransform.DOAnchorPosX(coinSlotRectTransform.sizeDelta.x + 200f, 0.3f))
        .Append(leaderboardParentRectTransform.DOAnchorPosY(0f, 1f))
        .Join(bannerShineRectTransform.DOAnchorPosY(bannerShineMaxAnchoredPosY, 1f))
        .Join(particleImageRectTransform.DOAnchorPosY(safeAreaTopPadding, 1f));
    }

    /// <summary>
    /// Switches every slot on or off and always hides the skulls of slots 1 and up. The skull at
    /// index 0 is never touched, and the skull array must be at least as long as the slot array.
    /// </summary>
    public void SetActiveAllLeaderboardPositioItems(bool isActive)
    {
        for (int i = 0; i < leaderboardPositionArray.Length; i++)
        {
            leaderboardPositionArray[i].gameObject.SetActive(isActive);

            if (i != 0)
                leaderboardSkullRectTransformArray[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides all slots, then shows the first aliveSnakeCount of them at one width: 190 for five or
    /// fewer snakes, otherwise 126. The height is copied from slot 0. A count larger than the slot
    /// array throws.
    /// </summary>
    public void DisableEmptyLeaderboardPosition(int aliveSnakeCount)
    {
        SetActiveAllLeaderboardPositioItems(false);

        float sizeX = inGameLeaderboardItemMinSizeX;

        if (aliveSnakeCount <= 5)
        {
            sizeX = inGameLeaderboardItemMaxSizeX;
        }

        tempSizeDelta = leaderboardPositionRectTransformArray[0].sizeDelta;
        tempSizeDelta.x = sizeX;

        for (int i = 0; i < aliveSnakeCount; i++)
        {
            leaderboardPositionRectTransformArray[i].sizeDelta = tempSizeDelta;
            leaderboardPositionArray[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns each spawned item to the pool. ShowPlayerIndicatorAndTrophyAnim clears the list
    /// before it spawns new items.
    /// </summary>
    public void DeleteAllLevelCompletedLeaderboardItems()
    {
        for (int i = 0; i < levelCompletedLeaderboardItemList.Count; i++)
        {
            PoolManager.Instance.Despawn(GameManager.LevelCompletedLeaderboardItemPoolName, levelCompletedLeaderboardItemList[i].gameObject);
        }
    }

    private void KillPanelSequence()
    {
        if (panelSequence != null && panelSequence.IsActive())
            panelSequence.Kill(false);
    }

    /// <summary>
    /// Adds the mode's base reward plus the extra from the first matching tier of parallel
    /// threshold and amount arrays. For example, placement thresholds [1,3,5] with extras
    /// [50,30,10] give +30 for place 2. Placement tiers match with &lt;=, so they need ascending
    /// order. Free-mode percentage tiers match with &gt;=, so they need descending order.
    /// </summary>
    private void CheckGainedCoin()
    {
        tempCoinCount = SaveManager.Instance.GetTotalCoins();
        gainedCoinCount = 0;

        if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
        {
            gainedCoinCount += GameManager.Instance.coinParameters.rewardCoinForClassicMode;

            for (int i = 0; i < GameManager.Instance.coinParameters.classicPlacementForExtraCoin.Length; i++)
            {
                if (GameManager.Instance.playerPlacement <= GameManager.Instance.coinParameters.classicPlacementForExtraCoin[i])
                {
                    gainedCoinCount += GameManager.Instance.coinParameters.extraCoinForClassicPlacement[i];
                    break;
                }
            }
            GameManager.Instance.SendDeadEventsForOneLevelMode();
        }
        else if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
        {
            gainedCoinCount += GameManager.Instance.coinParameters.rewardCoinForSoloRun;

            for (int i = 0; i < GameManager.Instance.coinParameters.soloPercentageForExtraCoin.Length; i++)
            {
                if (GameManager.Instance.player.totalFreeModePercentage >= GameManager.Instance.coinParameters.soloPercentageForExtraCoin[i])
                {
                    gainedCoinCount += GameManager.Instance.coinParameters.extraCoinForSoloPercentage[i];
                    break;
                }
            }
            GameManager.Instance.SendDeadEventsForSoloMode();
        }
        else if (GameManager.Instance.gameType == GameManager.GameType.CLASSIC)
        {
            gainedCoinCount += GameManager.Instance.coinParameters.rewardCoinForEliminationLevel;

            for (int i = 0; i < GameManager.Instance.coinParameters.eliminationPlacementForExtraCoin.Length; i++)
            {
                if (GameManager.Instance.playerPlacement <= GameManager.Instance.coinParameters.eliminationPlacementForExtraCoin[i])
                {
                    gainedCoinCount += GameManager.Instance.coinParameters.extraCoinForEliminationPlacement[i];
                    break;
                }
            }
            GameManager.Instance.SendDeadEventsForElimination();
        }

        // The reward is credited at once. Only the label animation is delayed.
        SaveManager.Instance.AddCoinsToTotalCoins(gainedCoinCount);
        // Rewrites the first line as "+amount" and keeps the text after the first newline. The
        // existing label must contain a newline, or indexing the split result throws.
        gainedCoinText.text = string.Format("+{0}\n{1}", gainedCoinCount, gainedCoinText.text.Split(lineSeparator, StringSplitOptions.None)[1]);
    }

    public void UpdateCoinText()
    {
        coinText.text = GameManager.Instance.GetCoinString(SaveManager.Instance.GetTotalCoins());
    }

    /// <summary>
    /// Pulses the label three times and counts it from the given value up to the saved total over
    /// 0.5 s. For example, 120 to 145. The coin particle cameras switch off after 1.2 s.
    /// </summary>
    public void UpdateCoinTextWithAnim(int coin)
    {
        int totalCoin = SaveManager.Instance.GetTotalCoins();
        DOTween.Sequence().Append(coinText.transform.DOScale(1.1f, 0.1f)).Append(coinText.transform.DOScale(1f, 0.1f)).SetLoops(3);
        DOTween.To(() => { return coin; }, x => { coin = x; }, totalCoin, 0.5f)
            .OnUpdate(() =>
            {
                coinText.text = GameManager.Instance.GetCoinString(coin);
            });
        DOVirtual.DelayedCall(1.2f, () =>
        {
            coinParticleCameraObject.SetActive(false);
            coinGainParticleCameraObject.SetActive(false);
        });
    }

    private void SendAnalyticsEvents()
    {
        // Sends events only on the first play, with a separate zero-score variant for each mode.
        if (GameManager.Instance.playCount == 1)
        {
            if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
            {
                if (GameManager.Instance.player.score <= 0)
                {
                    AnalyticUtility.SendEvent("GD_Player_FirstPlay_ClassicModeZeroScore");
                    AnalyticUtility.LogGD_PlayerEvent("FirstPlay", "ClassicModeZeroScore");
                }
                else
                {
                    AnalyticUtility.SendEvent("GD_Player_FirstPlay_ClassicModeScore", GameManager.Instance.player.score);
                    AnalyticUtility.LogGD_PlayerEvent("FirstPlay", "ClassicModeScore", GameManager.Instance.player.score);
                }
            }
            else if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
            {
                if (GameManager.Instance.player.score <= 0)
                {
                    AnalyticUtility.SendEvent("GD_Player_FirstPlay_SoloRunZeroScore");
                    AnalyticUtility.LogGD_PlayerEvent("FirstPlay", "SoloRunZeroScore");
                }
                else
                {
                    AnalyticUtility.SendEvent("GD_Player_FirstPlay_SoloRunScore", GameManager.Instance.player.score);
                    AnalyticUtility.LogGD_PlayerEvent("FirstPlay", "SoloRunScore", GameManager.Instance.player.score);
                }
            }
            else if (GameManager.Instance.gameType == GameManager.GameType.CLASSIC)
            {
                if (GameManager.Instance.player.score <= 0)
                {
                    AnalyticUtility.SendEvent("GD_Player_FirstPlay_EliminationZeroScore");
                    AnalyticUtility.LogGD_PlayerEvent("FirstPlay", "EliminationZeroScore");
                }
                else
                {
                    AnalyticUtility.SendEvent("GD_Player_FirstPlay_EliminationScore", GameManager.Instance.player.score);
                    AnalyticUtility.LogGD_PlayerEvent("FirstPlay", "EliminationScore", GameManager.Instance.player.score);
                }
            }
        }
    }

    /// <summary>
    /// Versus play animates the player's snake, crown or eliminated icon, then the wins icon. Other
    /// modes fill the leaderboard and pop the trophy. Both paths then chain into the popup check.
    /// </summary>
    private void ShowPlayerIndicatorAndTrophyAnim()
    {
        if (GameManager.Instance.IsInEliminationVersusMode())
        {
            panelSequence = DOTween.Sequence().Append(versusSnakeRectTransform.DOAnchorPosX(snakeImageLastAnchoredPosX, 0.2f));

            // A player who advanced gets a crown drop with a small bounce of the snake. Otherwise
            // the eliminated icon slams in and the snake squashes to 0.8 and back.
            if (GameManager.Instance.player.isSkippedLevel)
            {
                panelSequence.Append(versusSnakeCrownRectTranform.DOAnchorPosY(snakeCrownImageLastAnchoredPosY - 50f, 0.4f))
                    .Join(versusSnakeRectTransform.DOAnchorPosY(snakeImageLastAnchoredPosY, 0.1f).SetDelay(0.3f))
                    .Append(versusSnakeCrownRectTranform.DOAnchorPosY(snakeCrownImageLastAnchoredPosY, 0.1f))
                    .Join(versusSnakeRectTransform.DOAnchorPosY(snakeImageFirstAnchoredPosY, 0.1f));
            }
            else
            {
                panelSequence.Append(eliminatedIconImage.transform.DOScale(1f, 0.3f).SetEase(Ease.InQuart))
                    .Join(eliminatedIconImage.DOFade(1f, 0.3f).SetEase(Ease.InQuart))
                    .Append(versusSnakeRectTransform.DOScale(0.8f, 0.1f))
                    .Append(versusSnakeRectTransform.DOScale(1f, 0.1f));
            }

            panelSequence.Append(versusWinsIconRectTransform.DOAnchorPosX(0f, 0.2f));
        }
        else
        {
            levelCompletedLeaderboardItemList.Clear();
            int eliminatedItemCount = 0;

            // Walks listedIds from the last index down and spawns an item under slot i for each id
            // that still has a snake. The first eliminatedSnakeCount items found are marked
            // eliminated. For example, 8 listed with 3 eliminated marks indexes 7, 6 and 5.
            for (int i = GameManager.Instance.listedIds.Count - 1; i >= 0; i--)
            {
                tempSnake = GameManager.Instance.snakeList.Find(x => x.id == GameManager.Instance.listedIds[i]);
                if (tempSnake != null)
                {
                    tempObject = PoolManager.Instance.Spawn(GameManager.LevelCompletedLeaderboardItemPoolName, leaderboardPositionArray[i]);
                    tempLeaderboardItem = tempObject.GetComponent<LevelCompletedLeaderboardItem>();
                    levelCompletedLeaderboardItemList.Add(tempLeaderboardItem);

                    if (eliminatedItemCount < GameManager.Instance.eliminatedSnakeCount)
                    {
                        eliminatedItemCount++;
                        tempLeaderboardItem.SetProperties(tempSnake, i, true);
                    }
                    else
                    {
                        tempLeaderboardItem.SetProperties(tempSnake, i, false);
                    }
                }
            }

            panelSequence = DOTween.Sequence()
               .Append(trophyImage.transform.DOScale(imageScaleUpValue, scaleUpAnimTime))
               .Join(trophyImage.DOFade(1f, scaleUpAnimTime / 2f))
               .Append(trophyImage.transform.DOScale(1f, scaleDownAnimTime))
               .Append(DOVirtual.DelayedCall(0.01f, () =>
               {
                   // The 0.01 s delayed call turns on the player's indicator. If the player's id
                   // is not among the spawned items, Find returns null here.
                   levelCompletedLeaderboardItemList.Find(x => x.snakeId == GameManager.Instance.player.id).SetActivePlayerIndicator(true);
               }));
        }

        // A failed player also gets the eliminated text, joined to the last step. It scales back
        // to 1 after 0.3 s.
        if (GameManager.Instance.playerPlacement > GameManager.Instance.listedIds.Count - GameManager.Instance.eliminatedSnakeCount)
        {
            panelSequence.Join(eliminatedTextRectTransform.DOScale(textScaleUpValue, scaleUpAnimTime))
                .Join(eliminatedText.DOFade(1f, scaleUpAnimTime / 2f))
                .Join(eliminatedTextRectTransform.DOScale(1f, scaleDownAnimTime).SetDelay(scaleUpAnimTime * 3f / 2f));
        }

        // CheckEliminatedSnake runs right away, while the popups and the rest of the flow wait for
        // the sequence to finish.
        panelSequence.OnComplete(CheckPopupsAndContinuePanelSequence);
        GameManager.Instance.CheckEliminatedSnake();
    }

    /// <summary>
    /// Chooses which popups to open before the coin stage. One-level mode checks skin, offer and
    /// rate. A skipped level checks rate, skin and offer in that order, and shows only the first
    /// that applies. Otherwise a skin unlock may show but the flow continues regardless.
    /// </summary>
    private void CheckPopupsAndContinuePanelSequence()
    {
        if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE)
        {
            if (GameManager.Instance.GetUnlockedSkin() != null)
            {
                GameManager.Instance.CheckAndShowSkinUnlocked(true);
                isShowingSpecialOfferOrSkinUnlocked = true;
            }
            else
            {
                bool showSpecialOffer = false;
                if (!SaveManager.Instance.IsAllSkinsUnlocked() && (SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode != 0) && ((SaveManager.Instance.state.playCountForClassic + SaveManager.Instance.state.playCountForSoloMode) % GameManager.Instance.gameConfig.soloAndClassicModeSpecialOfferGap) == 0)
                {
                    showSpecialOffer = true;
                }

                if (showSpecialOffer && DalraVo.TransportLayer.TransportLayer.AdManager.HasRewardedVideo(DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id))
                {
                    isShowingSpecialOfferOrSkinUnlocked = true;
                    UIManager.Instance.ShowPanel(Panel.Type.OfferSkin, true, false);
                }
            }

            if (GameManager.Instance.playCount >= GameManager.Instance.gameConfig.ratePopupShowPlayCount && !GameManager.Instance.isRated && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
            {
                isShowingRatePopup = true;
                menuButton.interactable = false;
                UIManager.Instance.ShowPanel(Panel.Type.Rate, false, false);
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    menuButton.interactable = true;
                });
                PlayerPrefs.SetInt("RatePopUpShowed", 1);
            }

            if (!isShowingSpecialOfferOrSkinUnlocked)
            {
                ContinuePanelSequence();
            }
        }
        else if (GameManager.Instance.player.isSkippedLevel)
        {
            // The three buttons are disabled for 1.5 s, then re-enabled as the rate panel opens.
            // ContinuePanelSequence still runs below, because this branch does not set the skin or
            // offer flag.
            if (GameManager.Instance.currentLevelCount >= GameManager.Instance.gameConfig.ratePopupShowLevel && !GameManager.Instance.isRated && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
            {
                isShowingRatePopup = true;
                claimBadgeButton.interactable = false;
                giveUpButton.interactable = false;
                nextLevelButton.interactable = false;
                DOVirtual.DelayedCall(1.5f, () =>
                {
                    claimBadgeButton.interactable = true;
                    giveUpButton.interactable = true;
                    nextLevelButton.interactable = true;
                    UIManager.Instance.ShowPanel(Panel.Type.Rate, false, false);
                });
                PlayerPrefs.SetInt("RatePopUpShowed", 1);
            }
            else if (GameManager.Instance.GetUnlockedSkin() != null)
            {
                GameManager.Instance.CheckAndShowSkinUnlocked(true);
                isShowingSpecialOfferOrSkinUnlocked = true;
            }
            else
            {
                bool showSpecialOffer = false;
                // In this path the offer is tied to specific level numbers from config rather than
                // to the play-count gap.
                for (int i = 0; i < GameManager.Instance.gameConfig.specialOfferLevelIdList.Count; i++)
                {
                    if (GameManager.Instance.currentLevelCount == GameManager.Instance.gameConfig.specialOfferLevelIdList[i] && !SaveManager.Instance.IsAllSkinsUnlocked())
                    {
                        showSpecialOffer = true;
                        break;
                    }
                }

                if (showSpecialOffer && DalraVo.TransportLayer.TransportLayer.AdManager.HasRewardedVideo(DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id))
                {
                    isShowingSpecialOfferOrSkinUnlocked = true;
                    UIManager.Instance.ShowPanel(Panel.Type.OfferSkin, true, false);
                }
            }

            if (!isShowingSpecialOfferOrSkinUnlocked)
            {
                ContinuePanelSequence();
            }
        }
        else
        {
            if (GameManager.Instance.GetUnlockedSkin() != null)
            {
                GameManager.Instance.CheckAndShowSkinUnlocked(true);
            }
            ContinuePanelSequence();
        }
    }
}
