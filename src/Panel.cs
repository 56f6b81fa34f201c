/*
 * Base component for UI panels. It holds the panel's type, whether it always shows as a popup, a
 * hidden flag for whether it currently is one, and a filter image object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Panel : MonoBehaviour
{
	public enum Type
	{
		None = 0,
		Game = 10,
		TimeOut = 20,
		Objective = 30,
		Main = 40,
		Tutorial = 50,
		Rate = 60,
		Settings = 70,
		Revive = 80,
		Screenshot = 90,
		Skins = 100,
		SkinUnlock = 110,
		ConnectionLost = 120,
		LevelUp = 130,
		WatchSkinAdPanel = 140,
		TrySkinPanel = 150,
		LockUI = 160,
		Empty = 170,
		First = 180,
		OfferSkin = 190,
		SelectMode = 200,
		RewardedNotification = 220,
		Versus = 230
	}

	public Type panelType;

	public bool isAlwaysPopup = false;

	[HideInInspector]
	public bool isCurrentlyPopup = false;

	public GameObject filterImage;
}
