/*
 * Shows a skin-unlock popup. SetSkin fills in the background, title and banner; enabling the panel
 * plays a star particle and a scale-in animation that unlocks the OK button. Meanwhile Update
 * spins the shine at shineSpeed, which a second sequence eases from -50 to -5 degrees per second.
 * Pressing OK hides the particles, returns control to GameManager and logs analytics.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using DalraVo.TransportLayer;

public class SkinUnlockPanel : Panel
{
    public Image backgroundImage;
    public Button okButton;
    public GameObject particleImage;
    public GameObject bannerImage;
    public GameObject bannerForInfoImage;
    public GameObject tickImage;
    public RectTransform bannerShineRectTransform;
    public RectTransform parentTransform;
    public TextMeshProUGUI infoText, skinTitleText;


    float scaleUpAnimTime = 0.2f;
    float shineMaxSpeed = -50;
    float shineMinSpeed = -5;
    float shineSpeed;


    private void Awake()
    {
        okButton.onClick.AddListener(() =>

        {
            particleImage.SetActive(false);
            UIManager.Instance.timeOutPanel.CloseCurrentParticle();
            GameManager.Instance.CheckAndShowSkinUnlocked(
                GameManager.Instance.lastSkinUnlockIsPopup);

            // SetSkin turns chooseColorObjects on; they are hidden again here unless the current
            // panel is Main.
            if (UIManager.Instance.GetCurrentPanelType() != Panel.Type.Main)
                GameManager.Instance.chooseColorObjects.SetActive(false);

            AnalyticUtility.SendEvent("UI_Button_SkinUnlocked_Continue", new AnalyticPlatform[1]);
            AnalyticUtility.LogUI_ButtonEvent("SkinUnlocked", "Continue");
        });
    }

    private void OnEnable()
    {
        // Both scales are reset to zero on every enable, so each showing animates again from
        // nothing.
        bannerShineRectTransform.localScale = Vector2.zero;
        parentTransform.localScale = Vector3.zero;
        UIManager.Instance.timeOutPanel.OpenParticle(TimeOutPanel.ParticleType.Star);
        particleImage.SetActive(true);
        tickImage.SetActive(false);
        // The button stays disabled until the first sequence completes, about 0.4 s later: the
        // parent scale waits 0.1 s, then runs for 0.3 s.
        okButton.interactable = false;

        DOTween.Sequence()
            .Append(bannerShineRectTransform.DOScale(1f, 0.3f))
            .Join(parentTransform.DOScale(1, 0.3f).SetDelay(0.1f))
            .OnComplete(() =>
            {
                okButton.interactable = true;
                // The final true makes the tick delay ignore Time.timeScale.
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    tickImage.SetActive(true);
                }, true);
            });

        // for shine effect
        shineSpeed = shineMaxSpeed;
        // With the 1/3 s sequence delay and the 0.2 s inner delay, the spin starts slowing roughly
        // 0.53 s after enabling.
        DOTween.Sequence()
            .Append(bannerShineRectTransform.DOScale(1f, scaleUpAnimTime * 2f).SetDelay(1f))
            .Join(DOTween.To(() => shineSpeed, x => shineSpeed = x, shineMinSpeed, 0.3f)
                .SetDelay(0.2f))
            .SetDelay(1f / 3f);
    }

    void Update()
    {
        bannerShineRectTransform.RotateAround(bannerShineRectTransform.position, Vector3.forward, shineSpeed * Time.deltaTime);
    }

    public void SetSkin(SkinController skin, bool showQuestText = true)
    {
        backgroundImage.sprite = skin.backgroundImage.sprite;
        backgroundImage.color = skin.backgroundImage.color;

        GameManager.Instance.chooseColorObjects.SetActive(true);
        UIManager.Instance.mainPanel.chooseSkin.SetSnake(skin);
        skinTitleText.SetText(skin.skinTitleText.text);

        // With the default true, the info banner and unlock text show; otherwise only the plain
        // banner is switched on.
        if (showQuestText)
        {
            bannerImage.gameObject.SetActive(false);
            bannerForInfoImage.gameObject.SetActive(true);
            infoText.gameObject.SetActive(true);
            infoText.SetText(skin.unlockedInfo);
        }
        else
        {
            bannerForInfoImage.gameObject.SetActive(false);
            bannerImage.gameObject.SetActive(true);
        }

    }
}
