/*
 * Drives one card in the skin menu: each time it is enabled, it hides all state overlays, reads
 * the card's locked flag from saved progress (default skins are always unlocked), and shows
 * locked, selected or plain unlocked visuals. Selecting saves the UUID and reapplies the skin to
 * the player's snake. Unlocking saves the flag and hands selection to the skins panel. Two methods
 * switch the card between full and reduced scale.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkinController : MonoBehaviour
{
    public bool isDefaultSkin;
    public bool isLocked;
    public bool isFacebookSkin;
    public bool isTwitterSkin;
    public bool isYoutubeSkin;
    public bool isInstagramSkin;
    public string UUID;
    [TextArea]
    public string description;
    [TextArea]
    public string unlockedInfo;
    private Vector3 nonViewedSkinScale = new Vector3(0.7f, 0.7f, 1f);
    public Image unlockedSkinImage;
    public Image backgroundImage;
    public Transform parentForViewScale;
    public GameObject lockedSkinImage;

    public GameObject selectedImage;
    public GameObject headModel;
    public GameObject lockImage;
    public GameObject backgroundLockFilter;
    public GameObject titleLockFilter;
    public TextMeshProUGUI skinTitleText;

    public Mesh cubeMesh;

    public GameManager.SnakeProperties properties;

    public int bestLevel;
    public int totalWinsCount;
    public int claimBadgeCount;
    public int gameOpenedDaysCount;
    public int watchAdCount;
    public int watchAdCooldown;
    public int totalWinsInClassicMode;
    public float soloModePercentage;
    public bool canUnlockWithCoin;
    public int coinCountToUnlock;

    SaveState.SkinStatus skinStatus;

    private void OnEnable()
    {
        InitializeSkin();
    }

    public void InitializeSkin()
    {
        // Every overlay starts hidden so that only the branch below decides what shows, even when
        // the card is re-enabled after a state change.
        selectedImage.SetActive(false);
        unlockedSkinImage.gameObject.SetActive(false);
        lockedSkinImage.SetActive(false);
        lockImage.SetActive(false);
        backgroundLockFilter.SetActive(false);
        titleLockFilter.SetActive(false);

        if (isDefaultSkin)
            isLocked = false;
        else
        {
            skinStatus = SaveManager.Instance.state.skinStatusList.Find(s => s.UUID == UUID);
            // With no saved entry yet, a status is registered for this UUID and isLocked keeps its
            // serialized value for this pass.
            if (skinStatus == null)
            {
                SaveManager.Instance.AddSkinStatus(UUID, true);
            }
            else
            {
                isLocked = skinStatus.isLocked;
            }
        }

        // Locked wins over selected, so a locked card never shows the selection marker here, even
        // if its UUID is the saved selection.
        if (isLocked)
        {
            lockedSkinImage.SetActive(true);
            lockImage.SetActive(true);
            backgroundLockFilter.SetActive(true);
            titleLockFilter.SetActive(true);
        }
        else if (UUID == SaveManager.Instance.state.selectedSkinUUID)
        {
            unlockedSkinImage.gameObject.SetActive(true);
            selectedImage.SetActive(true);
        }
        else
        {
            unlockedSkinImage.gameObject.SetActive(true);
        }
    }

    public void SelectSkin()
    {
        SaveManager.Instance.SetSelectedSkinUUID(UUID);
        selectedImage.SetActive(true);

        unlockedSkinImage.gameObject.SetActive(true);
        lockedSkinImage.SetActive(false);
        lockImage.SetActive(false);
        backgroundLockFilter.SetActive(false);
        titleLockFilter.SetActive(false);

        // The skin is looked up in GameManager's list by the UUID just saved and applied with the
        // saved default colour id.
        GameManager.Instance.player.SetSnakeSkin(GameManager.Instance.skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID), SaveManager.Instance.state.defaultSkinColorId);
    }

    public void DeselectSkin()
    {
        // Only the marker is hidden, and the saved selection is left as it is.
        selectedImage.SetActive(false);
    }

    public void UnlockSkin()
    {
        SaveManager.Instance.SetSkinIsLocked(UUID, false);
        isLocked = false;
        // The lock flag is saved before the panel selects this UUID.
        UIManager.Instance.skinsPanel.SelectSkin(UUID);
    }

    public void ScaleSkinForView()
    {
        parentForViewScale.localScale = Vector3.one;
    }

    public void DescaleSkinForNonView()
    {
        parentForViewScale.localScale = nonViewedSkinScale;
    }
}
