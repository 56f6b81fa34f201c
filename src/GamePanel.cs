/*
 * Runs the in-round HUD: the round timers, the countdown warning banner, badge and revive pop-ups,
 * the controls overlay, the tip banner and the leaderboard slots, all animated with DOTween.
 * OnEnable reads GameManager.Instance to choose the free-mode or classic layout, hides the warning
 * elements and arms the 60/30/10 second thresholds from the round length. Callers then pass the
 * remaining time to SetTimerText or SetClassicTimerText, and SetTimerText fires one-time banners
 * through RemainingTextAnim plus a countdown under 5 seconds. tempAnchoredPos, tempSizeDelta and
 * tempColor are scratch values that several methods reuse. OpenInGameUI and CloseInGameUI switch
 * between the playing layout and the between-round layout.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class GamePanel : Panel {
	public TextMeshProUGUI timerText;
	public TextMeshProUGUI respawnTimerText;
	public TextMeshProUGUI timerNameText;
	public TextMeshProUGUI remainingCountText;
	public TextMeshProUGUI warningTimerText;
	public TextMeshProUGUI earnedBadgeNameText;
	public TextMeshProUGUI tipText;
	public TextMeshProUGUI playersLeftText;
	public TextMeshProUGUI revivedText;
	public TextMeshProUGUI percentageText;
	public TextMeshProUGUI classicTimerText;

	public Image timerBackgroundImage;
	public Image timerSkullBackgroundImage;
	public Image warningTimeImage;
	public Image warningTimeBackground;
	public Image earnedBadgeImage;
	public Image timeIconImage;
	public Image barFrontImage;
	public Image barBottomImage;
	public Image hiddenBarImage;

	public GameObject controlsInfo;
	public GameObject timerParent;
	public GameObject skullObject;
	public GameObject earnedBadgeObject;
	public GameObject tipBannerObject;
	public GameObject classicModeObjects;
	public GameObject freeModeObjects;
	public GameObject classicTimerObject;

	public CanvasGroup controlsAnimationCanvasGroup;
	public CanvasGroup controlsAnimationCanvasGroupWeb;

	public Transform leaderboard;
	public Transform gainScoreParent;
	public Transform snakeArrowIndicators;
	public Transform idleLeaderboardItems;

	public RectTransform warningTimeParentRectTransform;
	public RectTransform classicTimerRectTransform;

	/// <summary>
	/// These arrays are read by slot index: position i, its RectTransform and its skull marker
	/// belong to the same leaderboard slot.
	/// </summary>
	public Transform[] leaderboardPositionArray;
	public RectTransform[] leaderboardPositionRectTransformArray;
	public RectTransform[] leaderboardSkullRectTransformArray;

	/// <summary>
	/// Each flag is armed in OnEnable and cleared by SetTimerText when its threshold is passed, so
	/// each banner shows at most once per enable.
	/// </summary>
	private bool can60sShow = false;
	private bool can30sShow = false;
	private bool can10sShow = false;

	private Tweener timerTweener;
	private Vector2 tempAnchoredPos;
	private Vector2 tempSizeDelta;
	private Color tempColor;
	private Animator warningImageAnimator;
	private Sequence controlsInfoCloseSequence;

	[HideInInspector]
	public bool isActiveInGameUI = true;

	/// <summary>
	/// Set to -1 so the first SetClassicTimerNameTextAndColor call animates unless it passes -1 as
	/// the id.
	/// </summary>
	private int lastSnakeId = -1;
	/// <summary>
	/// Max is the hidden resting Y and Min is the shown Y, so the banner slides down from -380 to
	/// -520 and back.
	/// </summary>
	private float warningTimeMaxAnchoredPosY = -380f;
	private float warningTimeMinAnchoredPosY = -520f;
	private float warningTimeAnimTime = 0.2f;

	/// <summary>
	/// DisableEmptyLeaderboardPosition uses the wider 190 when five or fewer snakes are alive and
	/// 126 otherwise.
	/// </summary>
	private float inGameLeaderboardItemMinSizeX = 126f;
	private float inGameLeaderboardItemMaxSizeX = 190f;

	private float classicTimerClassicModeAnchoredPosY = -475f;
	private float classicTimerSoloModeAnchoredPosY = -100f;

	private CanvasGroup ControlsAnimationCanvasGroup {
		get { return controlsAnimationCanvasGroup; }
	}

	private void Awake()
    {
		warningImageAnimator = warningTimeImage.GetComponent<Animator>();
		// The canvas group's object is switched on here so later alpha fades have a visible
		// target.
		ControlsAnimationCanvasGroup.gameObject.SetActive(true);
	}

	private void OnEnable() {
		// The comparisons are strictly greater-than. A 45s round arms 30 and 10 only, and a round
		// of exactly 60s also arms only 30 and 10.
		float totalTime = GameManager.Instance.roundTimer;
		if(totalTime > 60f) {
			can60sShow = true;
			can30sShow = true;
			can10sShow = true;

		} else if (totalTime > 30f) {
			can60sShow = false;
			can30sShow = true;
			can10sShow = true;
		}
		else if (totalTime > 10f) {
			can60sShow = false;
			can30sShow = false;
			can10sShow = true;
		}
		else {
			can60sShow = false;
			can30sShow = false;
			can10sShow = false;
		}

		if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
			classicModeObjects.SetActive(false);
			freeModeObjects.SetActive(true);

			barFrontImage.color = GameManager.Instance.player.equippedSkin.properties.leaderboardFrontColor;
			barBottomImage.color = GameManager.Instance.player.equippedSkin.properties.leaderboardBottomColor;
			hiddenBarImage.color = GameManager.Instance.player.equippedSkin.properties.leaderboardFrontColor;

			SetPercentageText(GameManager.Instance.player.totalFreeModePercentage);
			SetClassicTimerText(totalTime);
		} else {
			classicModeObjects.SetActive(true);
			freeModeObjects.SetActive(false);

			// Classic layout seeds the timer from the current level's round time instead of
			// roundTimer.
			SetTimerText(GameManager.Instance.GetCurrentLevelRoundTime());
		}

		warningTimerText.gameObject.SetActive(false);
		remainingCountText.gameObject.SetActive(false);
		// Fills and alphas start at zero so the first slide-in tweens grow from empty.
		warningTimeImage.fillAmount = 0f;
		timeIconImage.fillAmount = 0f;
		warningTimeBackground.fillAmount = 0f;

		tempAnchoredPos = warningTimeParentRectTransform.anchoredPosition;
		tempAnchoredPos.y = warningTimeMaxAnchoredPosY;
		warningTimeParentRectTransform.anchoredPosition = tempAnchoredPos;

		tempColor = warningTimerText.color;
		tempColor.a = 0f;
		warningTimerText.color = tempColor;

		tempColor = remainingCountText.color;
		tempColor.a = 0f;
		remainingCountText.color = tempColor;

		tipBannerObject.transform.localScale = Vector3.zero;

		if (GameManager.Instance.canShowEarnedBadge) {
			// The flag is cleared here so the badge pop-up plays only once for each badge earned.
			GameManager.Instance.canShowEarnedBadge = false;
			earnedBadgeObject.transform.localScale = Vector3.zero;
			earnedBadgeObject.SetActive(true);
			earnedBadgeImage.sprite = GameManager.Instance.gameConfig.badgeQuestList[GameManager.Instance.lastEarnedBadgeIndex].badgeUISprite;
			earnedBadgeNameText.SetText(GameManager.Instance.gameConfig.badgeQuestList[GameManager.Instance.lastEarnedBadgeIndex].badgeName);
			// Grows in 0.2s, waits 1.5s, shrinks in 0.2s, then deactivates.
			DOTween.Sequence()
				.Append(earnedBadgeObject.transform.DOScale(1f, 0.2f))
				.Append(earnedBadgeObject.transform.DOScale(0f, 0.2f).SetDelay(1.5f))
				.OnComplete(() => {
					earnedBadgeObject.SetActive(false);
				});
		}
		else {
			earnedBadgeObject.SetActive(false);
		}
		
		// Resetting the id lets the first leader of the new round animate the timer again.
		lastSnakeId = -1;
	}

	public void SetClassicTimerNameTextAndColor(string snakeName, Color snakeColor, int snakeId) {

		// Repeat calls with the same id do nothing, so calling this often does not restart the
		// swap animation.
		if(lastSnakeId != snakeId) {
			lastSnakeId = snakeId;
			// The running scale tween is killed so the new shrink does not fight a half-finished
			// grow.
			if (timerTweener != null && timerTweener.IsActive()) {
				timerTweener.Kill();
			}
			timerTweener = timerParent.transform.DOScale(0f, 0.25f).OnComplete(() => {
				// The name is cut to 7 characters plus a dot: a 13-character name becomes its
				// first 7 letters followed by ".".
				if (snakeName.Length > 7) {
					snakeName = string.Format("{0}.", snakeName.Substring(0, 7));
				}

				timerNameText.text = snakeName;
				timerNameText.color = snakeColor;
				timerBackgroundImage.color = snakeColor;
				timerSkullBackgroundImage.color = snakeColor;
				timerTweener = timerParent.transform.DOScale(1f, 0.25f);
			});
		}
	}

	public void SetClassicTimerText(float time) {
		// The cast truncates, so 59.9 shows as "59s".
		classicTimerText.SetText(string.Format("{0}s", (int)time));
	}

	public void SetTimerText(float time) {
		// Adds one after truncating, so 4.3 shows "5" and 0.5 shows "1".
		timerText.SetText(((int)time + 1).ToString());

		// Because of the else-if chain, only the highest still-armed threshold is tested per call.
		// A jump from 65 to 25 fires "60" now and "30" on the next call.
		if (can60sShow) {
			if (time < 60f) {
				can60sShow = false;
				RemainingTextAnim("60");
			}
		}

		else if (can30sShow) {
			if (time < 30f) {
				can30sShow = false;
				RemainingTextAnim("30");
			}
		}
		else if (can10sShow) {
			if (time < 10f) {
				can10sShow = false;
				RemainingTextAnim("10");
			}
		}
		

		// Time at or below zero hides the countdown. Between 0 and 5 it is shown.
		if (time <= 0f)
			warningTimerText.gameObject.SetActive(false);
		else if (time < 5f) {

			// The slide-in runs only when the text first becomes active. Later calls only refresh
			// the number.
			if (!warningTimerText.gameObject.activeSelf) {
				warningTimerText.gameObject.SetActive(true);

				DOTween.Sequence()
					.Append(warningTimeParentRectTransform.DOAnchorPosY(warningTimeMinAnchoredPosY, warningTimeAnimTime, false))
					.Join(warningTimeImage.DOFillAmount(1f, warningTimeAnimTime))
					.Join(timeIconImage.DOFillAmount(1f, warningTimeAnimTime))
					.Join(warningTimeBackground.DOFillAmount(1f, warningTimeAnimTime))
					.Join(warningTimerText.DOFade(1f, warningTimeAnimTime))
					.OnStart(() => {
						// Pulses the text to 1.3x and back after a 1s delay, with 4 loops.
						DOTween.Sequence()
						.Append(warningTimerText.transform.DOScale(1.3f, 0.1f))
						.Append(warningTimerText.transform.DOScale(1f, 0.1f))
						.SetDelay(1f)
						.SetLoops(4);
					})
					.OnComplete(() => {
						warningImageAnimator.Play(0);
					});
			}

			// Two decimals, e.g. 3.274 shows "3.27 !".
			warningTimerText.SetText(string.Format("{0:0.00} !", time));
		}
	}
	/// <summary>
	/// Shows a banner: resets alpha, slides down, fills and fades in over 0.2s, then after 3s
	/// slides back out. showWarningIcon chooses between the warning image and the time icon, but
	/// both fill amounts are tweened either way.
	/// </summary>
	private void RemainingTextAnim(string text, bool showWarningIcon = true) {
		tempColor = remainingCountText.color;
		tempColor.a = 0f;
		remainingCountText.color = tempColor;

		remainingCountText.SetText(text);
		remainingCountText.gameObject.SetActive(true);

		if (showWarningIcon) {
			warningTimeImage.gameObject.SetActive(true);
			timeIconImage.gameObject.SetActive(false);
		}
		else {
			warningTimeImage.gameObject.SetActive(false);
			timeIconImage.gameObject.SetActive(true);
		}

		DOTween.Sequence()
				.Append(warningTimeParentRectTransform.DOAnchorPosY(warningTimeMinAnchoredPosY, warningTimeAnimTime, false))
				.Join(warningTimeImage.DOFillAmount(1f, warningTimeAnimTime))
				.Join(timeIconImage.DOFillAmount(1f, warningTimeAnimTime))
				.Join(warningTimeBackground.DOFillAmount(1f, warningTimeAnimTime))
				.Join(remainingCountText.DOFade(1f, warningTimeAnimTime))
				.OnComplete(() => {
					if (showWarningIcon) {
						warningImageAnimator.Play(0);
					}
					// This hide and the slide-out sequence below both wait 3s from the same
					// completion moment.
					DOVirtual.DelayedCall(3f, () => {
						remainingCountText.gameObject.SetActive(false);
					});

					DOTween.Sequence()
						.Append(warningTimeParentRectTransform.DOAnchorPosY(warningTimeMaxAnchoredPosY, warningTimeAnimTime, false))
						.Join(warningTimeImage.DOFillAmount(0f, warningTimeAnimTime))
						.Join(timeIconImage.DOFillAmount(0f, warningTimeAnimTime))
						.Join(warningTimeBackground.DOFillAmount(0f, warningTimeAnimTime))
						.Join(remainingCountText.DOFade(0f, warningTimeAnimTime))
						.SetDelay(3f);
				});
	}

	public void StartRevivedTextAnim(string snakeName, Color snakeColor) {

		// Names over 15 characters are cut to 15 and followed by a dot before the revive label.
		if (snakeName.Length > 15) {
			revivedText.text = string.Format("{0}. 复活", snakeName.Substring(0, 15));
		} else {
			revivedText.text = string.Format("{0} 复活", snakeName);
		}

		revivedText.transform.localScale = Vector3.zero;
		revivedText.color = snakeColor;
		revivedText.gameObject.SetActive(true);

		DOTween.Sequence()
			.Append(revivedText.transform.DOScale(1f, 0.2f))
			.Append(revivedText.transform.DOScale(0f, 0.2f).SetDelay(2f))
			.OnComplete(() => { revivedText.gameObject.SetActive(false); });
	}

	public void ActiveRespawnTimerText(bool active) {
		respawnTimerText.gameObject.SetActive(active);

		if (active) {
			// The player count is written outside elimination versus mode but made visible only in
			// free mode. Passing false always hides it.
			if (!GameManager.Instance.IsInEliminationVersusMode()) {
				playersLeftText.text = string.Format("剩余{0}玩家!", GameManager.Instance.snakeList.Count);
				if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
					playersLeftText.gameObject.SetActive(true);
				}
			}
		} else {
			playersLeftText.gameObject.SetActive(false);
		}
	}

	public void SetRespawnTimerText(float time) {
		// Rounds up, so 2.1 seconds shows "3".
		respawnTimerText.text = Mathf.Ceil(time).ToString();
	}

	public void OpenControlsInfo() {
		// Alpha is reset first, and a pending close sequence is killed so its completion cannot
		// deactivate the panel just reopened.
		ControlsAnimationCanvasGroup.alpha = 0f;
		controlsInfoCloseSequence.Kill();
		controlsInfo.SetActive(true);
		DOTween.Sequence()
			.Append(DOTween.To(() => ControlsAnimationCanvasGroup.alpha, x => ControlsAnimationCanvasGroup.alpha = x, 1f, 0.2f));
	}

	public void CloseControlsInfo() {
		// Kept in a field so OpenControlsInfo can cancel it mid-fade.
		controlsInfoCloseSequence = DOTween.Sequence()
			.Append(DOTween.To(() => ControlsAnimationCanvasGroup.alpha, x => ControlsAnimationCanvasGroup.alpha = x, 0f, 0.2f)
			.OnComplete(() => { controlsInfo.SetActive(false); }));
	}

	public void OpenInGameUI() {
		isActiveInGameUI = true;
		// Free mode places the small timer at the solo Y, one-level mode at the classic Y with the
		// leaderboard, and other modes use the leader timer instead.
		if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
			classicTimerObject.SetActive(true);
			tempAnchoredPos = classicTimerRectTransform.anchoredPosition;
			tempAnchoredPos.y = classicTimerSoloModeAnchoredPosY;
			classicTimerRectTransform.anchoredPosition = tempAnchoredPos;
		} else if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE) {
			classicTimerObject.SetActive(true);
			tempAnchoredPos = classicTimerRectTransform.anchoredPosition;
			tempAnchoredPos.y = classicTimerClassicModeAnchoredPosY;
			classicTimerRectTransform.anchoredPosition = tempAnchoredPos;
			leaderboard.gameObject.SetActive(true);
			// Announces the round length with the time icon rather than the warning icon.
			RemainingTextAnim(GameManager.Instance.roundTimer.ToString(), false);
		} else {
			classicTimerObject.SetActive(false);
			leaderboard.gameObject.SetActive(true);
			// Starts at zero scale; SetClassicTimerNameTextAndColor grows it when a leader is set.
			timerParent.transform.localScale = Vector3.zero;
			timerParent.SetActive(true);
			RemainingTextAnim(GameManager.Instance.roundTimer.ToString(), false);
		}

		tipBannerObject.transform.DOScale(0f, 0.2f);
	}

	public void CloseInGameUI() {
		isActiveInGameUI = false;
		classicTimerObject.SetActive(false);
		leaderboard.gameObject.SetActive(false);
		timerParent.transform.localScale = Vector3.zero;

		if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE) {
			tipBannerObject.transform.localScale = Vector3.zero;
		}
		else if (GameManager.Instance.currentLevelCount > GameManager.Instance.gameConfig.levelConfigList.Count - 1) {
			tipBannerObject.transform.localScale = Vector3.zero;
		} else {
			// The int overload of Random.Range excludes its maximum, so every tip index is
			// reachable.
			tipText.text = GameManager.Instance.gameConfig.tipTextArray[Random.Range(0, GameManager.Instance.gameConfig.tipTextArray.Length)];
			tipBannerObject.transform.DOScale(1f, 0.2f);
		}

	}

	public void SetPercentageText(float percentage) {
		// Percent sign first and one decimal, e.g. 12.34 shows "%12.3".
		percentageText.SetText(string.Format("%{0:0.0}", percentage));
	}

	public void SetActiveAllLeaderboardPositionItems(bool isActive) {
		for (int i = 0; i < leaderboardPositionArray.Length; i++) {
			leaderboardPositionArray[i].gameObject.SetActive(isActive);
			// Slot 0's skull is left as it is. Every other skull is hidden.
			if (i != 0) {
				leaderboardSkullRectTransformArray[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Hides all slots, then shows and resizes the first aliveSnakeCount of them. Skulls mark the
	/// last eliminatedSnakeCount shown slots: with 6 alive and 2 eliminated, width is 126, slots 0
	/// to 5 show, and skulls appear on 5 and 4.
	/// </summary>
	public void DisableEmptyLeaderboardPosition(int aliveSnakeCount) {
		SetActiveAllLeaderboardPositionItems(false);
		float width = inGameLeaderboardItemMinSizeX;
		if (aliveSnakeCount <= 5) {
			width = inGameLeaderboardItemMaxSizeX;
		}

		// Keeps slot 0's height and changes only the width.
		tempSizeDelta = leaderboardPositionRectTransformArray[0].sizeDelta;
		tempSizeDelta.x = width;

		for (int i = 0; i < aliveSnakeCount; i++) {
			leaderboardPositionRectTransformArray[i].sizeDelta = tempSizeDelta;
			leaderboardPositionArray[i].gameObject.SetActive(true);
		}
		for (int i = (aliveSnakeCount - 1); i >= (aliveSnakeCount - GameManager.Instance.eliminatedSnakeCount); i--) {
			leaderboardSkullRectTransformArray[i].gameObject.SetActive(true);
		}
	}
}
