/*
 * Animates one bar of the level-completed leaderboard. OnEnable collapses the bar and moves the
 * item to the start of its parent's child order. SetProperties, called after that, colours, names
 * and places the bar from the snake's placement and score. It then tweens the bar open while the
 * score text counts up from zero. Lower placements get larger y offsets and smaller fonts.
 * Eliminated snakes other than the one in placement 0 get a skull icon popped in when the tween
 * ends.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelCompletedLeaderboardItem : MonoBehaviour
{
	public RectTransform barRectTransform;

	public RectTransform scoreRectTransform;


	public TextMeshProUGUI nameText;

	public TextMeshProUGUI nameShadowText;

	public TextMeshProUGUI scoreText;

	public Image barFrontImage;

	public Image barBottomImage;

	public GameObject playerIndicatorObject;

	private RectTransform thisRectTransform;

	private RectTransform playerIndicatorRectTransform;

	private RectTransform skullIconRectTransform;

	private Image skullImage;

	[HideInInspector]
	public int snakeId;

	/// <summary>
	/// Both fonts scale linearly from these maxima at placement 0 down to the minima at the last
	/// listed placement.
	/// </summary>
	private int maxScoreFontSize = 62;

	private int minScoreFontSize = 42;

	private int maxNameFontSize = 40;

	private int minNameFontSize = 26;

	private int realPlacementId;

	private float animTime = 1f;

	private float playerIndicatorOffsetForSkull = 110f;

	private float playerIndicatorOffsetForCrown = 40f;

	/// <summary>
	/// The y offset for the last-placed bar and for any bar whose score is zero or less. The last
	/// bar gets half of it once the final level has been reached.
	/// </summary>
	private Vector2 lastItemAnchoredPos = new Vector2(0f, 330f);

	private Vector2 scoreAnchoredPos = Vector2.zero;

	private Vector2 barScale = Vector2.one;

	private Vector2 barAnchoredPos;

	private Color tempColor;

	private void Awake()
	{
		thisRectTransform = GetComponent<RectTransform>();
		playerIndicatorRectTransform = playerIndicatorObject.GetComponent<RectTransform>();
	}

	private void OnEnable()
	{
		// Each time the item is shown, the bar starts with zero height and the score label starts
		// at y 330, so the tween in SetProperties always grows from the same point.
		barScale.y = 0f;
		barRectTransform.localScale = barScale;
		scoreAnchoredPos.y = 330f;
		scoreRectTransform.anchoredPosition = scoreAnchoredPos;
		barAnchoredPos.y = 0f;
		barRectTransform.anchoredPosition = barAnchoredPos;
		thisRectTransform.offsetMin = Vector2.zero;
		thisRectTransform.offsetMax = Vector2.zero;
		SetActivePlayerIndicator(false);
		transform.SetAsFirstSibling();
		transform.localScale = Vector3.one;
	}

	public void SetProperties(Snake snake, int placementId, bool eliminated)
	{
		realPlacementId = placementId;
		snakeId = snake.id;
		if (snake.equippedSkin.isDefaultSkin)
		{
			barFrontImage.color = GameManager.Instance.snakeProperties[snake.defaultSkinPropertyIndex].leaderboardFrontColor;
			barBottomImage.color = GameManager.Instance.snakeProperties[snake.defaultSkinPropertyIndex].leaderboardBottomColor;
		}
		else
		{
			barFrontImage.color = snake.equippedSkin.properties.leaderboardFrontColor;
			barBottomImage.color = snake.equippedSkin.properties.leaderboardBottomColor;
		}
		string snakeName = snake.snakeName;
		// Names longer than seven characters are cut to seven plus a dot, so "Anaconda9" becomes
		// "Anacond.".
		if (snakeName.Length > 7)
		{
			snakeName = string.Format("{0}.", snakeName.Substring(0, 7));
		}
		nameText.text = snakeName;
		nameShadowText.text = snakeName;
		SetScoreText(snake.score);
		// The leader keeps a zero offset, and its player indicator is moved down by the crown
		// offset of 40.
		if (placementId == 0)
		{
			barAnchoredPos = Vector2.zero;
			playerIndicatorRectTransform.anchoredPosition = new Vector2(0f, barAnchoredPos.y - playerIndicatorOffsetForCrown);
		}
		else if (placementId == GameManager.Instance.snakeList.Count - 1)
		{
			// This is true once currentLevelCount reaches the number of configured levels, and
			// then the last bar sits at y 165 instead of 330.
			if (GameManager.Instance.currentLevelCount >= GameManager.Instance.gameConfig.levelConfigList.Count)
			{
				barAnchoredPos = lastItemAnchoredPos / 2f;
			}
			else
			{
				barAnchoredPos = lastItemAnchoredPos;
			}
			if (eliminated)
			{
				playerIndicatorRectTransform.anchoredPosition = new Vector2(0f, barAnchoredPos.y - playerIndicatorOffsetForSkull);
			}
			else
			{
				playerIndicatorRectTransform.anchoredPosition = new Vector2(0f, barAnchoredPos.y);
			}
		}
		else
		{
			if (snake.score <= 0)
			{
				barAnchoredPos = lastItemAnchoredPos;
			}
			else
			{
				// The offset is proportional to the gap from the top score. With listed scores
				// from 100 down to 20 and a score of 60, y is 330 / 80 * 40 = 165. Max(1, …) keeps
				// the divisor from being zero when the top and bottom scores are equal.
				barAnchoredPos.y = lastItemAnchoredPos.y / (float)Mathf.Max(1, GameManager.Instance.listedScores[0] - GameManager.Instance.listedScores[GameManager.Instance.listedScores.Count - 1]) * (float)(GameManager.Instance.listedScores[0] - snake.score);
			}
			if (eliminated)
			{
				playerIndicatorRectTransform.anchoredPosition = new Vector2(0f, barAnchoredPos.y - playerIndicatorOffsetForSkull);
			}
			else
			{
				playerIndicatorRectTransform.anchoredPosition = new Vector2(0f, barAnchoredPos.y);
			}
		}
		// The score label ends up halfway along the bar's offset.
		scoreAnchoredPos.y = barAnchoredPos.y / 2f;
		if (placementId != 0)
		{
			// Each non-leader placement takes the skull at the same index from the time-out panel
			// and moves it to the bar's final position.
			skullIconRectTransform = UIManager.Instance.timeOutPanel.leaderboardSkullRectTransformArray[placementId];
			skullImage = skullIconRectTransform.GetComponent<Image>();
			skullIconRectTransform.anchoredPosition = barAnchoredPos;
		}
		// For example, with 5 listed ids and placement 2, the score font is 62 - 20 / 4 * 2 = 52
		// and the name font is 40 - 14 / 4 * 2 = 33.
		scoreText.fontSize = (float)maxScoreFontSize - (float)(maxScoreFontSize - minScoreFontSize) / (float)(GameManager.Instance.listedIds.Count - 1) * (float)realPlacementId;
		nameText.fontSize = (float)maxNameFontSize - (float)(maxNameFontSize - minNameFontSize) / (float)(GameManager.Instance.listedIds.Count - 1) * (float)realPlacementId;
		nameShadowText.fontSize = nameText.fontSize;
		int tempScore = 0;
		// tempScore counts from 0 up to the snake's score over the same animTime, and the
		// sequence's OnUpdate writes it into the score text each frame.
		DOTween.To(() => tempScore, delegate(int x)
		{
			tempScore = x;
		}, snake.score, animTime);
		DOTween.Sequence().Append(barRectTransform.DOScaleY(1f, animTime)).Join(barRectTransform.DOAnchorPos(barAnchoredPos, animTime))
			.Join(scoreRectTransform.DOAnchorPos(scoreAnchoredPos, animTime))
			.OnUpdate(delegate
			{
				SetScoreText(tempScore);
			})
			.OnComplete(delegate
			{
				// The skull starts invisible at scale zero. After a 0.2 s delay it grows to 1.5
				// while fading in, then settles to scale 1 over 0.1 s.
				if (eliminated)
				{
					tempColor = skullImage.color;
					tempColor.a = 0f;
					skullImage.color = tempColor;
					skullIconRectTransform.localScale = Vector3.zero;
					skullIconRectTransform.gameObject.SetActive(true);
					DOTween.Sequence().Append(skullIconRectTransform.DOScale(1.5f, 0.2f).SetDelay(0.2f)).Join(skullImage.DOFade(1f, 0.1f))
						.Append(skullIconRectTransform.DOScale(1f, 0.1f));
				}
			});
	}

	public void SetActivePlayerIndicator(bool isActive)
	{
		playerIndicatorObject.SetActive(isActive);
	}

	private void SetScoreText(int score)
	{
		scoreText.text = GameManager.Instance.ScoreToString(score);
	}
}
