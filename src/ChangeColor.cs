/*
 * Steps the saved default-skin colour index forward or back through
 * GameManager.Instance.snakeProperties, wrapping at both ends, then saves it and refreshes the
 * skins panel, the main panel's preview and this object's images. The images read the saved index,
 * so saving must come before the refresh calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeColor : MonoBehaviour
{
    [Header("DefalutSkin Color Change Buttons")]
    public Button changeColorNextButton;
    public Button changeColorPreviousButton;

    [Header("DefalutSkin Color Images")]
    public Image defaultSnakeImage;
    public Image defaultSkinBackgroundImage;

    [Header("Change Color Image")]
    public Image colorBack;
    public Image colorFront;
    
    private void Awake()
    {
        changeColorNextButton.onClick.AddListener(()=> ChangeDefaultSkinColor(true));
        changeColorPreviousButton.onClick.AddListener(()=> ChangeDefaultSkinColor(false));
    }

    public void ChangeDefaultSkinColor(bool isNext)
    {
        var index = SaveManager.Instance.state.defaultSkinColorId;

        if(isNext)
        {
            index++;
            // This wraps past the end, so with 5 entries index 4 becomes 0.
            index %= GameManager.Instance.snakeProperties.Length;
        }
        else
        {
            index--;

            // This wraps below zero, so with 5 entries index 0 becomes 4.
            if (index < 0)
            {
                index += GameManager.Instance.snakeProperties.Length;
            }
        }

        SaveManager.Instance.SetDefaultSkinColor(index);
        UIManager.Instance.skinsPanel.SetDefaultSkinSnakeProperties();
        UIManager.Instance.mainPanel.SetChooseSkinSnake(UIManager.Instance.skinsPanel.lastViewedSkin);
        SetChangeColorImage();
        SetDefaultSkin();
    }

    public void SetChangeColorImage()
    {
        // Both swatch colours come from the entry at the saved index, which must be within
        // snakeProperties.
        colorBack.color = GameManager.Instance.snakeProperties[SaveManager.Instance.state.defaultSkinColorId].leaderboardBottomColor;
        colorFront.color = GameManager.Instance.snakeProperties[SaveManager.Instance.state.defaultSkinColorId].leaderboardFrontColor;
    }

    public void SetDefaultSkin()
    {
        defaultSkinBackgroundImage.color = GameManager.Instance.snakeProperties[SaveManager.Instance.state.defaultSkinColorId].leaderboardFrontColor;
        defaultSnakeImage.sprite = GameManager.Instance.snakeProperties[SaveManager.Instance.state.defaultSkinColorId].skinControllerSprite;
    }
}
