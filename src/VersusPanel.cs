/*
 * Plays the head-to-head intro before a classic match. SetTopAndBottomSnake fills in skins, names,
 * win counts and name colours. Each time the panel is enabled, every element is reset to an
 * off-screen or hidden state and the open sequence brings it in. Two seconds after opening
 * completes, the close sequence reverses it and then starts the classic game timer through
 * GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class VersusPanel : Panel
{
    public TextMeshProUGUI topInfoNameText;
    public TextMeshProUGUI topInfoWinsText;
    public TextMeshProUGUI bottomInfoNameText;
    public TextMeshProUGUI bottomInfoWinsText;
    public Image bannerLeftImage;
    public Image bannerRightImage;
    public Image topSnakeImage;
    public Image bottomSnakeImage;
    RectTransform topSnakeRectTransform;
    RectTransform bottomSnakeRectTransform;
    public Image versusIconImage;
    public RectTransform topInfoRectTransform;
    public RectTransform bottomInfoRectTransform;
    Vector2 tempAnchoredPos;
    Color tempColor;
    /// <summary>
    /// Length in seconds of both sequences; the icon and name-text fades use half of it, 0.125 s at
    /// this value.
    /// </summary>
    float animTime = 0.25f;

    float topInfoFirstAnchoredPosX;
    float bottomInfoFirstAnchoredPosX;
    float topSnakeFirstAnchoredPosX;
    float bottomSnakeFirstAnchoredPosX;
    float topInfoLastAnchoredPosX;
    float bottomInfoLastAnchoredPosX;
    float topSnakeLastAnchoredPosX;
    float bottomSnakeLastAnchoredPosX;

    Sequence panelSequence;

    private void Awake()
    {
        topSnakeRectTransform = topSnakeImage.GetComponent<RectTransform>();
        bottomSnakeRectTransform = bottomSnakeImage.GetComponent<RectTransform>();

        // On-screen positions are read from the layout here, before ResetValues first moves
        // anything, and serve as the open sequence's targets.
        topInfoLastAnchoredPosX = topInfoRectTransform.anchoredPosition.x;
        bottomInfoLastAnchoredPosX = bottomInfoRectTransform.anchoredPosition.x;
        topSnakeLastAnchoredPosX = topSnakeRectTransform.anchoredPosition.x;
        bottomSnakeLastAnchoredPosX = bottomSnakeRectTransform.anchoredPosition.x;

        // Each element starts its own width plus 200 units beyond the side it enters from, so a
        // 400-wide top info block starts at -600. Top info enters from the left and bottom info
        // from the right. Each snake image enters from the side opposite its info block.
        topInfoFirstAnchoredPosX = -topInfoRectTransform.sizeDelta.x - 200;
        bottomInfoFirstAnchoredPosX = bottomInfoRectTransform.sizeDelta.x + 200;
        topSnakeFirstAnchoredPosX = topSnakeRectTransform.sizeDelta.x + 200;
        bottomSnakeFirstAnchoredPosX = -bottomSnakeRectTransform.sizeDelta.x - 200;
    }

    private void OnEnable()
    {
        // Every enable replays the whole intro, and the hidden state must be in place before the
        // open tweens capture their start values.
        ResetValues();
        OpenPanel();
    }

    private void ResetValues()
    {
        tempAnchoredPos = topInfoRectTransform.anchoredPosition;
        tempAnchoredPos.x = topInfoFirstAnchoredPosX;
        topInfoRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = bottomInfoRectTransform.anchoredPosition;
        tempAnchoredPos.x = bottomInfoFirstAnchoredPosX;
        bottomInfoRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = topSnakeRectTransform.anchoredPosition;
        tempAnchoredPos.x = topSnakeFirstAnchoredPosX;
        topSnakeRectTransform.anchoredPosition = tempAnchoredPos;

        tempAnchoredPos = bottomSnakeRectTransform.anchoredPosition;
        tempAnchoredPos.x = bottomSnakeFirstAnchoredPosX;
        bottomSnakeRectTransform.anchoredPosition = tempAnchoredPos;

        // Only alpha is cleared, keeping the colour set by SetTopAndBottomSnake. The wins text
        // takes the name text's colour at zero alpha.
        tempColor = topInfoNameText.color;
        tempColor.a = 0;
        topInfoNameText.color = tempColor;
        topInfoWinsText.color = tempColor;

        tempColor = bottomInfoNameText.color;
        tempColor.a = 0;
        bottomInfoNameText.color = tempColor;
        bottomInfoWinsText.color = tempColor;

        tempColor = versusIconImage.color;
        tempColor.a = 0;
        versusIconImage.color = tempColor;
        // The versus icon starts three times its size and invisible, then shrinks to 1 while
        // fading in.
        versusIconImage.transform.localScale = Vector3.one * 3;

        bannerLeftImage.fillAmount = 0;
        bannerRightImage.fillAmount = 0;
    }

    private void OpenPanel()
    {
        // Every tween is joined to the first, so they all start together and last animTime. The
        // name-text fades carry a delay of half animTime, while the wins texts fade over the full
        // time.
        panelSequence = DOTween.Sequence()
            .Append(bannerLeftImage.DOFillAmount(1, animTime))
            .Join(bannerRightImage.DOFillAmount(1, animTime))
            .Join(versusIconImage.transform.DOScale(1, animTime))
            .Join(versusIconImage.DOFade(1, animTime / 2))
            .Join(topInfoRectTransform.DOAnchorPosX(topInfoLastAnchoredPosX, animTime))
            .Join(topSnakeRectTransform.DOAnchorPosX(topSnakeLastAnchoredPosX, animTime))
            .Join(topInfoNameText.DOFade(1, animTime / 2).SetDelay(animTime / 2))
            .Join(topInfoWinsText.DOFade(1, animTime))
            .Join(bottomInfoRectTransform.DOAnchorPosX(bottomInfoLastAnchoredPosX, animTime))
            .Join(bottomSnakeRectTransform.DOAnchorPosX(bottomSnakeLastAnchoredPosX, animTime))
            .Join(bottomInfoNameText.DOFade(1, animTime / 2).SetDelay(animTime / 2))
            .Join(bottomInfoWinsText.DOFade(1, animTime))
            .OnComplete(() => {
                //done panel animations
                DOVirtual.DelayedCall(2, delegate
                {
                    // The finished intro stays on screen for two seconds before it closes.
                    ClosePanel();
                });
            });
    }

    private void ClosePanel()
    {
        // Mirrors OpenPanel back to the start positions, scale and fill, with the name texts
        // fading out without delay. The timer coroutine runs on GameManager, so it keeps going if
        // this panel is disabled.
        panelSequence = DOTween.Sequence()
            .Append(bannerLeftImage.DOFillAmount(0, animTime))
            .Join(bannerRightImage.DOFillAmount(0, animTime))
            .Join(versusIconImage.transform.DOScale(3, animTime))
            .Join(versusIconImage.DOFade(0, animTime / 2))
            .Join(topInfoRectTransform.DOAnchorPosX(topInfoFirstAnchoredPosX, animTime))
            .Join(topSnakeRectTransform.DOAnchorPosX(topSnakeFirstAnchoredPosX, animTime))
            .Join(topInfoNameText.DOFade(0, animTime / 2))
            .Join(topInfoWinsText.DOFade(0, animTime))
            .Join(bottomInfoRectTransform.DOAnchorPosX(bottomInfoFirstAnchoredPosX, animTime))
            .Join(bottomSnakeRectTransform.DOAnchorPosX(bottomSnakeFirstAnchoredPosX, animTime))
            .Join(bottomInfoNameText.DOFade(0, animTime / 2))
            .Join(bottomInfoWinsText.DOFade(0, animTime))
            .OnComplete(() => {
                //done panel animations
                GameManager.Instance.StartCoroutine(GameManager.Instance.StartGameTimerForClassic());
            });
    }

    /// <summary>
    /// Calling this before the panel is enabled lets ResetValues keep these colours while zeroing
    /// their alpha.
    /// </summary>
    public void SetTopAndBottomSnake(Snake topSnake, Snake bottomSnake, int topSnakeWinsCount, int bottomSnakeWinsCount)
    {
        topSnakeImage.sprite = topSnake.equippedSkin.unlockedSkinImage.sprite;
        bottomSnakeImage.sprite = bottomSnake.equippedSkin.unlockedSkinImage.sprite;
        topInfoNameText.text = topSnake.snakeName;
        topInfoWinsText.text = string.Format("获胜 : {0}", topSnakeWinsCount);
        bottomInfoNameText.text = bottomSnake.snakeName;
        bottomInfoWinsText.text = string.Format("获胜 : {0}", bottomSnakeWinsCount);

        // A default skin takes its colour from GameManager's snakeProperties at the snake's
        // defaultSkinPropertyIndex; any other skin uses its own properties. Either way the wins
        // text copies the name colour.
        if(topSnake.equippedSkin.isDefaultSkin)
        {
            topInfoNameText.color = GameManager.Instance.snakeProperties[topSnake.defaultSkinPropertyIndex].explosionDarkParticle;
            topInfoWinsText.color = topInfoNameText.color;
        }
        else
        {
            topInfoNameText.color = topSnake.equippedSkin.properties.explosionDarkParticle;
            topInfoWinsText.color = topInfoNameText.color;
        }

        if (bottomSnake.equippedSkin.isDefaultSkin)
        {
            bottomInfoNameText.color = GameManager.Instance.snakeProperties[bottomSnake.defaultSkinPropertyIndex].explosionDarkParticle;
            bottomInfoWinsText.color = bottomInfoNameText.color;
        }
        else
        {
            bottomInfoNameText.color = bottomSnake.equippedSkin.properties.explosionDarkParticle;
            bottomInfoWinsText.color = bottomInfoNameText.color;
        }
    }
}
