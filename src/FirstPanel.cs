/*
 * Sets up the first menu's controls. Pressing play starts the tutorial, sends two analytics events
 * and, after eight seconds, creates a bottom-centre 320x50 banner from the first configured banner
 * unit. Finishing an edit of the name field saves the typed name.
 */
using DalraVo.TransportLayer;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FirstPanel : Panel
{
	public Button playButton;

	public TMP_InputField nameInputField;

	public GameObject title;

	private void Awake()
	{
		playButton.onClick.AddListener(delegate
		{
			GameManager.Instance.StartTutorial();
			// The final true makes DOTween ignore Time.timeScale, so the banner still appears
			// after eight real seconds even if game time is slowed or paused.
			DOVirtual.DelayedCall(8f, delegate
			{
				TransportLayer.AdManager.CreateBanner(TransportLayer.MoPubAdManagerConfig.BannerAdUnits[0].id, AdPosition.BottomCenter, BannerType.Size320x50);
			}, true);
			AnalyticUtility.SendEvent("UI_Button_FirstMenu_Play", new AnalyticPlatform[1]);
			AnalyticUtility.LogUI_ButtonEvent("FirstMenu", "Play");
		});
		nameInputField.onEndEdit.AddListener(delegate
		{
			GameManager.Instance.SavePlayerName(nameInputField.text);
		});
	}
}
