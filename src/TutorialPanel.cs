/*
 * Drives the tutorial overlay: a skip button that ends the tutorial through GameManager, a hint
 * text that pops in and out, a finish message that scales up, and a controls hint whose canvas
 * group fades. Every open method first forces the hidden state (zero alpha or scale) and then
 * activates the object, so its tween always starts from nothing. Close methods deactivate the
 * object only once their 0.2-second tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class TutorialPanel : Panel
{
    public Button skipTutorialButton;
    public TextMeshProUGUI tutorialEatText;
    public CanvasGroup controlsAnimationCanvasGroup;
    public CanvasGroup controlsAnimationCanvasGroupWeb;
    private CanvasGroup ControlsAnimationCanvasGroup => controlsAnimationCanvasGroup;
    public Transform tutorialFinishText;
    Color tempColor;
    GameObject controlsInfo;
    Sequence tutorialTextCloseSequence, controlsInfoCloseSequence;

    private void Awake()
    {
        skipTutorialButton.onClick.AddListener(() => GameManager.Instance.tutorialLines.FinishTutorial(true));

        // Cached once so OpenControlsInfo and CloseControlsInfo toggle the same object whose
        // canvas group alpha they tween.
        controlsInfo = ControlsAnimationCanvasGroup.gameObject;
    }

    public void TutorialTextOpenAnim()
    {
        tempColor = tutorialEatText.color;
        tempColor.a = 0;
        tutorialEatText.color = tempColor;
        // Resetting scale and alpha first means a repeated call replays the pop from nothing
        // rather than from wherever the text stood.
        tutorialEatText.transform.localScale = Vector3.zero;

        tutorialTextCloseSequence.Kill();
        tutorialEatText.gameObject.SetActive(true);
        DOTween.Sequence()
            .Append(tutorialEatText.transform.DOScale(Vector3.one, 0.2f))
            .Join(tutorialEatText.DOFade(1, 0.2f));
    }

    public void TutorialTextCloseAnim()
    {
        tutorialTextCloseSequence = DOTween.Sequence()
            .Append(tutorialEatText.transform.DOScale(0, 0.2f))
            .Join(tutorialEatText.DOFade(0, 0.2f))
            .OnComplete(() => tutorialEatText.gameObject.SetActive(false));
    }

    public void ShowTutorialFinishText()
    {
        tutorialFinishText.localScale = Vector3.zero;

        tutorialFinishText.gameObject.SetActive(true);
        tutorialFinishText.DOScale(Vector3.one, 0.5f);
    }

    public void HideTutorialFinishText()
    {
        tutorialFinishText.gameObject.SetActive(false);
    }

    public void OpenControlsInfo()
    {
        // Alpha is zeroed before activation so the hint never shows at full opacity for a frame
        // before the fade starts.
        controlsAnimationCanvasGroup.alpha = 0;
        controlsInfoCloseSequence.Kill();
        controlsInfo.SetActive(true);
        DOTween.Sequence()
            .Append(DOTween.To(() => controlsAnimationCanvasGroup.alpha, x => controlsAnimationCanvasGroup.alpha = x, 1, 0.2f));
    }

    public void CloseControlsInfo()
    {
        controlsInfoCloseSequence = DOTween.Sequence()
            .Append(DOTween.To(() => controlsAnimationCanvasGroup.alpha, x => controlsAnimationCanvasGroup.alpha = x, 0, 0.2f)
                .OnComplete(() => controlsInfo.SetActive(false)));
    }
}
