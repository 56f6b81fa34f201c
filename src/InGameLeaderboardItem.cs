/*
 * Keeps one in-game leaderboard bar in step with its snake. SetSnake assigns the snake and colors
 * before play. While the game state is GAME, Update reads the snake's rank from
 * GameManager.listedIds, eases the bar, score label and skull icon toward heights derived from
 * rank and score, and calls CheckAndSetForNewParent. That method acts only when the rank changes:
 * it moves the item into the rank's slot, resizes the score font and tweens the offsets to zero so
 * the item slides into place.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameLeaderboardItem : MonoBehaviour 
{
    [HideInInspector]
    public Snake mySnake;
    
    public RectTransform barRectTransform;
    public RectTransform scoreRectTransform;
    public TextMeshProUGUI scoreShadowText;
    public TextMeshProUGUI scoreText;

    public Image barFrontImage;
    public Image barBottomImage;
    
    public Image hiddenBarImage;
    
    public GameObject playerIndicatorObject;

    private Transform thisTransform;
    private RectTransform thisRectTransform;
    private RectTransform skullIconRectTransform;

    /// <summary>
    /// Score font runs linearly from 62 at rank 0 down to 42 at the last rank.
    /// </summary>
    private int maxFontSize = 62;
    private int minFontSize = 42;
    private int lastPlacementId;
    private int placementId;
    private int realPlacementId;
    
    private float positionAnimTime = .5f;

    private Vector2 barAnchoredPos;
    /// <summary>
    /// Bar heights run from 30 for the leader to 220 for the lowest bar.
    /// </summary>
    private Vector2 lastItemAnchoredPos = new Vector2(0f, 220f);
    private Vector2 firstItemAnchoredPos = new Vector2(0f, 30f);
    private Vector2 scoreAnchoredPos = new Vector2(-8f, 0f);

    private Sequence positionSequence;

    void Awake()
    {
        thisTransform = transform;
        thisRectTransform = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        // -1 never equals a rank, so the next CheckAndSetForNewParent always reparents.
        lastPlacementId = -1;
        placementId = 0;
        realPlacementId = 0;
        // Unless Update has already placed the item, this snaps it into the slot of the current
        // placementId with a zero-length tween.
        DOVirtual.DelayedCall(.01f, () => CheckAndSetForNewParent(0f));
    }

    void Update()
    {
        if (GameManager.Instance.gameState == GameManager.GameState.GAME)
        {
            scoreText.text = GameManager.Instance.ScoreToString(mySnake.score);
            scoreShadowText.text = scoreText.text;

            placementId = GameManager.Instance.listedIds.IndexOf(mySnake.id);
            realPlacementId = placementId;
            
            if (placementId == 0)
            {
                barAnchoredPos = firstItemAnchoredPos;
                scoreAnchoredPos.y = 0f;
            }
            else if (placementId == GameManager.Instance.snakeList.Count - 1)
            {
                // Once currentLevelCount reaches the number of configured levels, the last-ranked
                // bar sits at half height, 110, instead of 220.
                if (GameManager.Instance.currentLevelCount >= GameManager.Instance.gameConfig.levelConfigList.Count)
                {
                    barAnchoredPos = lastItemAnchoredPos/2;
                    scoreAnchoredPos.y = 72.5f;
                }
                else
                {
                    barAnchoredPos = lastItemAnchoredPos;
                    scoreAnchoredPos.y = 145f;
                }
            }
            else
            {
                // A middle-ranked snake with no score is drawn at the bottom height like the last
                // one.
                if (mySnake.score <= 0)
                {
                    barAnchoredPos = lastItemAnchoredPos;
                    scoreAnchoredPos.y = 145f;
                }
                else
                {
                    // Linear map of the score between the top and bottom listed scores onto
                    // heights 30 to 220. Example: scores 100 and 20, snake 60: 190/80*40+30 = 125,
                    // with the score label at 62.5.
                    barAnchoredPos.y = (lastItemAnchoredPos.y - firstItemAnchoredPos.y) / Mathf.Max(1,
                        GameManager.Instance.listedScores[0] -
                        GameManager.Instance.listedScores[GameManager.Instance.listedScores.Count - 1]) *
                                       (GameManager.Instance.listedScores[0] - mySnake.score) + firstItemAnchoredPos.y;
                    scoreAnchoredPos.y = barAnchoredPos.y / 2;
                }
            }

            // Lerping by deltaTime*5 each frame eases toward the target, covering about 8 percent
            // of the gap per frame at 60 fps.
            barRectTransform.anchoredPosition = Vector2.Lerp(barRectTransform.anchoredPosition, barAnchoredPos,
                Time.deltaTime * 5f);
            scoreRectTransform.anchoredPosition = Vector2.Lerp(scoreRectTransform.anchoredPosition, scoreAnchoredPos,
                Time.deltaTime * 5f);
            
            // Rank 0 keeps whatever skull reference it last had, so the icon is left where it was.
            if (placementId != 0 && skullIconRectTransform != null)
            {
                skullIconRectTransform.anchoredPosition = Vector2.Lerp(skullIconRectTransform.anchoredPosition,
                    barAnchoredPos, Time.deltaTime * 5f);
            }

            // Cheap when the rank is unchanged, since the method returns without work.
            CheckAndSetForNewParent(positionAnimTime);
        }
    }

    public void SetSnake(Snake snake)
    {
        mySnake = snake;
        if (snake.equippedSkin.isDefaultSkin)
        {
            barFrontImage.color = GameManager.Instance.snakeProperties[mySnake.defaultSkinPropertyIndex].leaderboardFrontColor;
            barBottomImage.color = GameManager.Instance.snakeProperties[mySnake.defaultSkinPropertyIndex].leaderboardBottomColor;
            hiddenBarImage.color = GameManager.Instance.snakeProperties[mySnake.defaultSkinPropertyIndex].leaderboardFrontColor;
        }
        else
        {
            barFrontImage.color = mySnake.equippedSkin.properties.leaderboardFrontColor;
            barBottomImage.color = mySnake.equippedSkin.properties.leaderboardBottomColor;
            hiddenBarImage.color = mySnake.equippedSkin.properties.leaderboardFrontColor;
        }

        // Only the local player's snake shows the indicator.
        if (mySnake.id == GameManager.Instance.player.id)
        {
            playerIndicatorObject.SetActive(true);
        }
        else
        {
            playerIndicatorObject.SetActive(false);
        }
    }

    public void UpdateBar()
    {
        // Repeats SetSnake's coloring without touching the player indicator.
        if (mySnake.equippedSkin.isDefaultSkin)
        {
            barFrontImage.color = GameManager.Instance.snakeProperties[mySnake.defaultSkinPropertyIndex].leaderboardFrontColor;
            barBottomImage.color = GameManager.Instance.snakeProperties[mySnake.defaultSkinPropertyIndex].leaderboardBottomColor;
            hiddenBarImage.color = GameManager.Instance.snakeProperties[mySnake.defaultSkinPropertyIndex].leaderboardFrontColor;
        }
        else
        {
            barFrontImage.color = mySnake.equippedSkin.properties.leaderboardFrontColor;
            barBottomImage.color = mySnake.equippedSkin.properties.leaderboardBottomColor;
            hiddenBarImage.color = mySnake.equippedSkin.properties.leaderboardFrontColor;
        }
    }

    public void CheckAndSetForNewParent(float animTime)
    {
        if (lastPlacementId != placementId)
        {
            lastPlacementId = placementId;
            // SetParent keeps the world position, leaving the offsets nonzero; the tween below
            // brings them to zero so the item slides into the new slot. As first sibling, the item
            // draws beneath the slot's other children.
            thisTransform.SetParent(UIManager.Instance.gamePanel.leaderboardPositionArray[placementId]);
            thisTransform.SetAsFirstSibling();
            if (placementId != 0)
            {
                skullIconRectTransform = UIManager.Instance.gamePanel.leaderboardSkullRectTransformArray[placementId];
            }
            
            // Example: with 5 listed snakes, rank 2 gives 62 - 20/4*2 = 52.
            scoreText.fontSize = maxFontSize - (float)(maxFontSize - minFontSize) /
                (float)(GameManager.Instance.listedIds.Count - 1) * realPlacementId;
            scoreShadowText.fontSize = scoreText.fontSize;

            if (positionSequence != null)
            {
                // Killing the previous sequence stops two tweens from writing the offsets at once.
                positionSequence.Kill();
            }
            
            positionSequence = DOTween.Sequence();
            positionSequence
                .Append(DOTween.To(() => thisRectTransform.offsetMin, x => thisRectTransform.offsetMin = x,
                    Vector2.zero, animTime))
                .Join(DOTween.To(() => thisRectTransform.offsetMax, x => thisRectTransform.offsetMax = x, Vector2.zero,
                    animTime));
        }
    }
    
    public void SetParentToIdleLeaderboard()
    {
        // Offsets are zeroed at once, without a tween.
        thisTransform.SetParent(UIManager.Instance.gamePanel.idleLeaderboardItems);
        thisRectTransform.offsetMin = Vector2.zero;
        thisRectTransform.offsetMax = Vector2.zero;
    }
}
