/*
 * Handles the rate popup's two buttons. Each one logs analytics and clears the time-out panel's
 * rate-popup flag, then either rates the game with the argument true or closes the popup through
 * GameManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RatePanel : Panel
{
	public Button rateButton;
	public Button closeButton;

	void Awake()
	{
		rateButton.onClick.AddListener(() =>
		{
			AnalyticUtility.SendEvent("UI_Button_RatePopup_Rate", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("RatePopup", "Rate");

			UIManager.Instance.timeOutPanel.isShowingRatePopup = false;
			GameManager.Instance.RateGame(true);

		});
		closeButton.onClick.AddListener(() =>
		{
			AnalyticUtility.SendEvent("UI_Button_RatePopup_Close", default(DalraVo.TransportLayer.AnalyticPlatform));
			AnalyticUtility.LogUI_ButtonEvent("RatePopup", "Close");

			UIManager.Instance.timeOutPanel.isShowingRatePopup = false;
			GameManager.Instance.CloseRatePopup();
		});
	}
}
