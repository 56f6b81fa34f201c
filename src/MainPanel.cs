/*
 * Drives the main menu. Awake runs once, and there it wires every button, the name field and the
 * vibration toggle to game, UI, ad and social calls, with most buttons also sending a pair of
 * analytics events. OnEnable runs on every show and rebuilds the displayed state from SaveManager
 * and GameManager: the skin preview, vibration setting, equipped badge, rate button and coin
 * label. It also plays a one-time pop-in of a newly earned badge. Update spins the start-bigger
 * shine each frame, and SetForNonMobile hides mobile-only controls and moves parts of the layout.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainPanel : Panel
{
	public Button playButton;
	public Button startBiggerButton;
	public Button settingsButton;
	public Button noadsButton;
	public Button rateButton;
	public Button youtubeButton;
	public Button changeSkinButton;
	public TMP_InputField nameInputField;
	public GameObject crossPromotion;
	public GameObject gameTitle;
	public GameObject earnedBadgeObject;
	public Transform badgeContainer;
	public ChooseSkin chooseSkin;

	public GameObject settingsPopup;

	public GameObject badge;

	public Button leaderboardButton;
	public Button restoreIAPButton;
	public Button settingsPopupExitButton;
	public Toggle vibrationToggle;

	public TextMeshProUGUI badgeNameText;
	public TextMeshProUGUI earnedBadgeNameText;
	public TextMeshProUGUI coinText;

	public Image badgeImage;
	public Image earnedBadgeImage;

	public Image startBiggerAdIconImage;
	public Sprite startBiggerAdIconAndroidSprite;
	public Sprite startBiggerAdIconIOSSprite;

	public RectTransform middlePart;

	public RectTransform startBiggerShineRectTransform;
	private RectTransform vibrationRectTransform;
	private Vector2 tempAnchoredPos;

	/// <summary>
	/// Listeners are added here and not in OnEnable, because Awake runs once per object; showing
	/// the panel again therefore does not stack duplicate handlers.
	/// </summary>
	private void Awake()
	{
		playButton.onClick.AddListener(() =>
		{
			Debug.LogError("----MainPanel_playButton----");
			// The skin preview objects that OnEnable turns on are hidden before handing off, so
			// they do not stay visible behind the mode selection panel.
			GameManager.Instance.chooseColorObjects.SetActive(false);
			UIManager.Instance.timeOutPanel.CloseCurrentParticle();
			UIManager.Instance.ShowPanel(Panel.Type.SelectMode, false, false);

			AnalyticUtility.SendEvent("UI_Button_MainMenu_Play", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Play");

			// The vibration state is logged when play is pressed and read from the toggle: isOn
			// true gives the suffix On, false gives Off.
			AnalyticUtility.SendEvent("GD_Player_Vibration_" + (!vibrationToggle.isOn ? "Off" : "On"), default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogGD_PlayerEvent("Vibration", !vibrationToggle.isOn ? "Off" : "On");
		});

		startBiggerButton.onClick.AddListener(() =>
		{
			GameManager.Instance.chooseColorObjects.SetActive(false);
			UIManager.Instance.timeOutPanel.CloseCurrentParticle();
			// The empty panel is shown while the rewarded ad plays. The ad uses the first rewarded
			// unit in the config, the same unit OnEnable checks, and is passed the tag
			// startBigger.
			UIManager.Instance.ShowPanel(Panel.Type.Empty, false, false);
			AdUtility.ShowRewardedAd(DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id, "startBigger");

			AnalyticUtility.SendEvent("UI_Button_MainMenu_StartBigger", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("MainMenu", "StartBigger");
		});

		settingsButton.onClick.AddListener(() =>
		{
			settingsPopup.SetActive(true);

			AnalyticUtility.SendEvent("UI_Button_MainMenu_Settings", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Settings");
		});

		noadsButton.onClick.AddListener(() =>
		{
			AnalyticUtility.SendEvent("UI_Button_MainMenu_NoAds", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("MainMenu", "NoAds");
		});

		rateButton.onClick.AddListener(() =>
		{
			GameManager.Instance.RateGame(false);

			AnalyticUtility.SendEvent("UI_Button_MainMenu_Rate", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Rate");
		});
		settingsPopupExitButton.onClick.AddListener(() =>
		{
			settingsPopup.SetActive(false);

			AnalyticUtility.SendEvent("UI_Button_Settings_Exit", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("Settings", "Exit");
		});

		// The name is saved only once editing ends, not on every keystroke.
		nameInputField.onEndEdit.AddListener(delegate (string text) { GameManager.Instance.SavePlayerName(nameInputField.text); });

		// OnEnable's assignment of isOn also fires this when the value changes, which writes the
		// saved value straight back.
		vibrationToggle.onValueChanged.AddListener(delegate (bool action) { SaveManager.Instance.SetActiveVibration(vibrationToggle.isOn); });

		leaderboardButton.onClick.AddListener(() =>
		{
			DalraVo.TransportLayer.TransportLayer.SocialPlatformManager.ShowLeaderboards();

			AnalyticUtility.SendEvent("UI_Button_Settings_Leaderboard", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("Settings", "Leaderboard");
		});

		restoreIAPButton.onClick.AddListener(() =>
		{
			AnalyticUtility.SendEvent("UI_Button_Settings_RestoreIAP", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("Settings", "RestoreIAP");
		});

		youtubeButton.onClick.AddListener(() =>
		{
			GameManager.Instance.SubscribeYoutube();

			AnalyticUtility.SendEvent("UI_Button_MainMenu_Youtube", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("MainMenu", "Youtube");
		});

		changeSkinButton.onClick.AddListener(() =>
		{
			UIManager.Instance.timeOutPanel.CloseCurrentParticle();
			UIManager.Instance.ShowPanel(Panel.Type.Skins, false, false);

			AnalyticUtility.SendEvent("UI_Button_MainMenu_ChangeSkin", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("MainMenu", "ChangeSkin");
		});

		// PlayerPrefs.GetString returns its default when no name has been stored.
		nameInputField.text = PlayerPrefs.GetString("PlayerName");


		// The toggle's parent is raised by 100 units once. This is not repeated on later enables
		// because Awake runs only once. anchoredPosition returns a struct copy, so the copy is
		// edited and then assigned back.
		vibrationRectTransform = vibrationToggle.transform.parent.GetComponent<RectTransform>();
		tempAnchoredPos = vibrationRectTransform.anchoredPosition;
		tempAnchoredPos.y += 100f;
		vibrationRectTransform.anchoredPosition = tempAnchoredPos;

		startBiggerAdIconImage.sprite = startBiggerAdIconAndroidSprite;
	}

	/// <summary>
	/// All displayed state is re-read from saves here, so the menu reflects changes made while
	/// other panels were open.
	/// </summary>
	private void OnEnable()
	{
		GameManager.Instance.chooseColorObjects.SetActive(true);

      // When a rewarded video is ready for the first rewarded unit, a star particle is opened on
      // the time-out panel. The play, start-bigger and skin buttons close it again through
      // CloseCurrentParticle.
      if (DalraVo.TransportLayer.TransportLayer.AdManager.HasRewardedVideo(DalraVo.TransportLayer.TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id))
		{
			startBiggerButton.gameObject.SetActive(false);
			UIManager.Instance.timeOutPanel.OpenParticle(TimeOutPanel.ParticleType.Star);
       }
		else
		{
			startBiggerButton.gameObject.SetActive(false);
		}

		// The saved UUID is matched against the skin list. List.Find returns null when nothing
		// matches, and that null is passed on as it is.
		SetChooseSkinSnake(GameManager.Instance.skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID));

		vibrationToggle.isOn = SaveManager.Instance.state.isActiveVibration;

		// A negative equippedBadgeIndex means no badge is shown. Otherwise it indexes
		// badgeQuestList; for example, index 2 shows the third entry's sprite and name.
		if (SaveManager.Instance.state.equippedBadgeIndex >= 0)
		{
			badgeImage.sprite = GameManager.Instance.gameConfig.badgeQuestList[SaveManager.Instance.state.equippedBadgeIndex].badgeUISprite;
			badgeNameText.text = GameManager.Instance.gameConfig.badgeQuestList[SaveManager.Instance.state.equippedBadgeIndex].badgeName;
			badge.SetActive(true);
		}
		else
		{
			badge.SetActive(false);
		}

		SetActiveRateButton(GameManager.Instance.gameConfig.isActiveRateMainMenu);

		if (GameManager.Instance.canShowEarnedBadge)
		{
			// The flag is cleared at once so the earned-badge pop-in plays only once per award,
			// not on every later return to the menu.
			GameManager.Instance.canShowEarnedBadge = false;
			badgeContainer.localScale = Vector3.zero;
			earnedBadgeObject.SetActive(true);
			earnedBadgeImage.sprite = GameManager.Instance.gameConfig.badgeQuestList[GameManager.Instance.lastEarnedBadgeIndex].badgeUISprite;
			earnedBadgeNameText.text = GameManager.Instance.gameConfig.badgeQuestList[GameManager.Instance.lastEarnedBadgeIndex].badgeName;

			// The badge grows from zero in 0.2s, holds for 1.5s, shrinks in 0.2s and is then
			// hidden, about 1.9s in all.
			DOTween.Sequence().Append(badgeContainer.DOScale(1f, .2f))
							  .Append(badgeContainer.DOScale(0f, .2f).SetDelay(1.5f))
							  .OnComplete(() => { earnedBadgeObject.SetActive(false); });
		}
		else
		{
			earnedBadgeObject.SetActive(false);
		}

		UpdateCoinText();
	}

    void Update()
    {
        // Scaling the angle by Time.deltaTime gives a steady 5 degrees per second about the
        // shine's own position, whatever the frame rate.
        startBiggerShineRectTransform.RotateAround(startBiggerShineRectTransform.position, Vector3.forward, -5f * Time.deltaTime);
    }

	public void SetActiveRateButton(bool isActive)
	{
		rateButton.gameObject.SetActive(isActive);
	}

    /// <summary>
    /// Reduces the menu to its core controls by hiding the buttons and promotional objects listed
    /// below, then moves the middle part and the start-bigger button.
    /// </summary>
    public void SetForNonMobile()
    {
		noadsButton.gameObject.SetActive(false);
		rateButton.gameObject.SetActive(false);
		settingsButton.gameObject.SetActive(false);
		crossPromotion.SetActive(false);
		gameTitle.SetActive(false);
		youtubeButton.gameObject.SetActive(false);
		leaderboardButton.gameObject.SetActive(false);

		middlePart.anchoredPosition = new Vector2(0f, 175f);

		var startBiggerRectTransform = startBiggerButton.GetComponent<RectTransform>();
		// The current y is kept, so the button holds its vertical offset while it is re-anchored
		// to the centre and moved 600 units along x.
		var startBiggerAnchoredPositionY = startBiggerRectTransform.anchoredPosition.y;
		startBiggerRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		startBiggerRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		startBiggerRectTransform.anchoredPosition = new Vector2(600f, startBiggerAnchoredPositionY);
    }

	public void SetChooseSkinSnake(SkinController skinController)
	{
		chooseSkin.SetSnake(skinController);
	}

	public void UpdateCoinText()
	{
		// Formatting of the total coin count is left to GameManager.GetCoinString. OnEnable calls
		// this, and it is also public for outside callers.
		coinText.text = GameManager.Instance.GetCoinString(SaveManager.Instance.GetTotalCoins());
	}
}
