/*
 * Mode selection screen for Elimination, SoloRun and Classic. Awake wires each button to log
 * analytics and start its mode through GameManager.ClickedPlayButton, and caches the buttons'
 * RectTransforms. OnEnable refreshes best results from the save state and quest texts from the
 * game config. When the start-bigger reward is ready it hides the exit button and slides in a
 * thanks banner. It then reparents the three buttons into slots picked by config indices, so
 * config decides their on-screen order.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DalraVo.TransportLayer;

public class SelectModePanel : Panel {
    public Button exitButton;

    public Button eliminationButton;
    public Button soloRunButton;
    public Button classicButton;
    public TextMeshProUGUI eliminationLevelText;
    public TextMeshProUGUI eliminationBestScoreText;

    public TextMeshProUGUI soloRunBestPercentageText;
    public TextMeshProUGUI classicWinCountText;

    public TextMeshProUGUI soloRunQuestText;
    public TextMeshProUGUI classicQuestText;
    public GameObject rewardedNotification;
    public RectTransform thanksBannerRectTransform;
    /// <summary>
    /// Slots for the mode buttons; the config indices must be within this array's length or
    /// OnEnable throws an IndexOutOfRangeException.
    /// </summary>
    public Transform[] buttonParentTransformArray;

    /// <summary>
    /// Cached in Awake so OnEnable can snap each button to its new slot without repeated
    /// GetComponent calls.
    /// </summary>
    RectTransform classicButtonRectTransform;
    RectTransform soloRunButtonRectTransform;
    RectTransform eliminationButtonRectTransform;
    Vector2 tempAnchoredPos;

    private void Awake() {
        exitButton.onClick.AddListener(()=> {
            UIManager.Instance.ReturnToPreviousPanel();
            AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SelectMode_Exit, AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "Exit");
        });
        eliminationButton.onClick.AddListener(()=> {
            // When the reward is ready, a StartBigger event is sent in addition to the plain mode
            // event, so one click logs two events.
            if(GameManager.Instance.isStartBiggerReady) {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SelectMode_EliminationStartBigger, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("SelectMode", "EliminationStartBigger");
            }
            // Each mode passes its name and a fixed number: 0 for Elimination, 1 for SoloRun, 2
            // for Classic.
            GameManager.Instance.ClickedPlayButton("Elimination", 0);
            AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SelectMode_Elimination, AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "Elimination");
        });
        soloRunButton.onClick.AddListener(()=> {
            if(GameManager.Instance.isStartBiggerReady) {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SelectMode_SoloRunStartBigger, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("SelectMode", "SoloRunStartBigger");
            }
            GameManager.Instance.ClickedPlayButton("SoloRun", 1);
            AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SelectMode_SoloRun, AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "SoloRun");
        });
        classicButton.onClick.AddListener(()=> {
            if(GameManager.Instance.isStartBiggerReady) {
                AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SelectMode_ClassicStartBigger, AnalyticPlatform.Firebase);
                AnalyticUtility.LogUI_ButtonEvent("SelectMode", "ClassicStartBigger");
            }
            GameManager.Instance.ClickedPlayButton("Classic", 2);
            AnalyticUtility.SendEvent(AnalyticUtility.AnalyticsKeys.UI_Button_SelectMode_Classic, AnalyticPlatform.Firebase);
            AnalyticUtility.LogUI_ButtonEvent("SelectMode", "Classic");
        });

        classicButtonRectTransform = classicButton.GetComponent<RectTransform>();
        soloRunButtonRectTransform = soloRunButton.GetComponent<RectTransform>();
        eliminationButtonRectTransform = eliminationButton.GetComponent<RectTransform>();
    }

    private void OnEnable() {
        // Read from the save state on every enable, so results from the last game appear when the
        // panel reopens.
        eliminationLevelText.text = SaveManager.Instance.state.bestLevel.ToString();
        eliminationBestScoreText.text = GameManager.Instance.ScoreToString(SaveManager.Instance.state.bestScore);
        // Same leading-percent format as elsewhere, e.g. 87.54 is shown as "%87.5".
        soloRunBestPercentageText.text = string.Format("%{0:0.0}", SaveManager.Instance.state.bestFreeModePercentage);
        classicWinCountText.text = SaveManager.Instance.state.totalWinsInClassicMode.ToString();

        // The round time is cast to int, which truncates, so 59.9 seconds is shown as 59.
        soloRunQuestText.text = string.Format("在 {0} 秒内销毁%100份地图！", (int)GameManager.Instance.gameConfig.freeModeRoundTime);
        classicQuestText.text = string.Format("与 {0} 名玩家进行比赛！", GameManager.Instance.gameConfig.oneLevelModePlayerCount);

        if(GameManager.Instance.isStartBiggerReady) {
            exitButton.gameObject.SetActive(false);
            // The thanks banner is reset off-screen to the left by its width plus 300 and slides
            // in over 0.25s on every enable.
            rewardedNotification.SetActive(true);
            tempAnchoredPos = thanksBannerRectTransform.anchoredPosition;
            tempAnchoredPos.x = -thanksBannerRectTransform.sizeDelta.x - 300f;
            thanksBannerRectTransform.anchoredPosition = tempAnchoredPos;
            thanksBannerRectTransform.DOAnchorPosX(0, 0.25f);
        } else {
            exitButton.gameObject.SetActive(true);
            rewardedNotification.SetActive(false);
        }

        // SetParent keeps the world position by default, so the anchoredPosition reset below is
        // what moves each button to its new slot's anchor.
        classicButton.transform.SetParent(buttonParentTransformArray[GameManager.Instance.gameConfig.classicButtonIndex]);
        soloRunButton.transform.SetParent(buttonParentTransformArray[GameManager.Instance.gameConfig.soloRunButtonIndex]);
        eliminationButton.transform.SetParent(buttonParentTransformArray[GameManager.Instance.gameConfig.eliminationButtonIndex]);

        classicButtonRectTransform.anchoredPosition = Vector2.zero;
        soloRunButtonRectTransform.anchoredPosition = Vector2.zero;
        eliminationButtonRectTransform.anchoredPosition = Vector2.zero;
    }
}
