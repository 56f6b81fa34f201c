/*
 * Presents a randomly picked locked skin as an offer. On enable it shows that skin's background,
 * title and snake preview, then scales the shine and background in, revealing the close button
 * after one second. Close hides the preview, returns to the previous panel and clears the time-out
 * panel's offer flag; outside free mode it also resumes that panel's sequence. The watch button
 * passes control to GameManager.jiesuopifu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OfferSkinPanel : Panel
{
    public Button closeButton;
    public Button watchButton;

    public RectTransform shineRectTransform;

    public Transform backgroundTransform;

    public Image skinBackgroundImage;

    public TextMeshProUGUI skinTitleText;

    public SkinController lastOfferSkin;

    private void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            Close();

            AnalyticUtility.SendEvent("UI_Button_OfferSkinPanel_Close", default(DalraVo.TransportLayer.AnalyticPlatform));
            AnalyticUtility.LogUI_ButtonEvent("OfferSkinPanel", "Close");
        });

        watchButton.onClick.AddListener(() =>
        {
            GameManager.Instance.jiesuopifu();
        });
    }

    private void OnEnable()
    {
        // A null result closes the panel at once and returns before any of the animation setup
        // runs.
        if (SaveManager.Instance.GetRandomLockedSkinController() != null)
        {
            SetSkin(SaveManager.Instance.GetRandomLockedSkinController());
        }
        else
        {
            Close();
            return;
        }

        // Both parts start at zero scale so that the sequence below grows them into view.
        shineRectTransform.localScale = Vector2.zero;
        backgroundTransform.localScale = Vector3.zero;

        UIManager.Instance.timeOutPanel.OpenParticle(TimeOutPanel.ParticleType.Star);

        // The close button stays hidden for the first second, so the offer cannot be dismissed at
        // once.
        closeButton.gameObject.SetActive(false);
        DOVirtual.DelayedCall(1f, () => { closeButton.gameObject.SetActive(true); });

        // Join starts the background scale alongside the shine's, and its 0.1s delay means both
        // finish within 0.4s.
        DOTween.Sequence().Append(shineRectTransform.DOScale(1f, .3f))
		                  .Join(backgroundTransform.DOScale(1f, .3f).SetDelay(.1f));
    }

    void Update()
    {
        shineRectTransform.RotateAround(shineRectTransform.position, Vector3.forward, -5f * Time.deltaTime);
    }

    public void SetSkin(SkinController skinController)
    {
        // The offered skin is stored on GameManager, where other code can read which skin was
        // offered.
        GameManager.Instance.lastOfferSkin = skinController;

        skinBackgroundImage.sprite = skinController.backgroundImage.sprite;
        skinBackgroundImage.color = skinController.backgroundImage.color;

        GameManager.Instance.chooseColorObjects.SetActive(true);
        // The main panel's skin preview is reused to show the offered snake, which is why
        // chooseColorObjects is turned on just before.
        UIManager.Instance.mainPanel.chooseSkin.SetSnake(skinController);
        skinTitleText.SetText(skinController.skinTitleText.text);
    }

    private void Close()
    {
        GameManager.Instance.chooseColorObjects.SetActive(false);
        UIManager.Instance.timeOutPanel.CloseCurrentParticle();
        UIManager.Instance.ReturnToPreviousPanel();

        // Clearing this flag lets the time-out panel show later popups. ContinuePanelSequence is
        // then called only when the game is not in free mode.
        UIManager.Instance.timeOutPanel.isShowingSpecialOfferOrSkinUnlocked = false;

        if (GameManager.Instance.gameType != GameManager.GameType.FREE_MODE)
        {
            UIManager.Instance.timeOutPanel.ContinuePanelSequence();
        }
    }

	void ToastText(){
    	AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
		AndroidJavaObject currentActivity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");     
		AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");      
		currentActivity.Call ("runOnUiThread",
		                      new AndroidJavaRunnable (() => {
		                                               Toast.CallStatic<AndroidJavaObject>("makeText",context,"敬请期待！",Toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
		                                               }));
    }
}
