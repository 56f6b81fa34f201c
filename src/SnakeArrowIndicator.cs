/*
 * Drives an on-screen arrow that points toward one snake while that snake is off camera. In the
 * GAME state, each Update projects the snake into viewport space and decides whether to show the
 * arrow. A shown arrow gets a crown sprite if its snake holds one of the first three ids in
 * GameManager.listedIds. The arrow is then clamped to the canvas edge and turned outward from the
 * screen center. SetSnake must run before the first Update, since it assigns the snake and sets
 * the colour, name and crown height.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SnakeArrowIndicator : MonoBehaviour
{
    #region VARIABLES

    [HideInInspector] public Snake mySnake;
    private TextMeshProUGUI snakeNameText;

    private RectTransform 
        thisRectTransform,
        crownRectTransform;
    /// <summary>
    /// Distance unit for the near-snake range. It is multiplied by the camera controller's
    /// offsetFactor, so an offsetFactor of 2 shows arrows for snakes within 180 units of the
    /// player.
    /// </summary>
    private float viewportOffset = 90f;
    private Vector2
        tempViewportPoint,
        tempAnchoredPosition;

    private Image 
        thisImage,
        crownImage;
    public Sprite goldCrownSprite;
    public Sprite silverCrownSprite;
    public Sprite bronzeCrownSprite;

    /// <summary>
    /// viewportArrowOffset is the margin kept from each canvas edge, in canvas units. angleToCamera
    /// is recomputed every frame in CheckAndUpdate.
    /// </summary>
    private float
        viewportArrowOffset,
        angleToCamera;

    private Vector3 tempAnchoredPos;

    #endregion

    #region UNITY FUNCTIONS

    private void Awake()
    {
        thisRectTransform = GetComponent<RectTransform>();
        thisImage = GetComponent<Image>();
        snakeNameText = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        crownImage = transform.GetChild(1).GetComponent<Image>();
        crownRectTransform = crownImage.GetComponent<RectTransform>();

        // The margin is half the arrow's width plus 20, so a 60-wide arrow is kept 50 units in
        // from every edge.
        viewportArrowOffset = thisRectTransform.sizeDelta.x / 2 + 20f;
        thisRectTransform.localScale = Vector3.one;
    }

    private void OnEnable()
    {
        // The indicator starts hidden; Awake has already cached the image, text and crown that
        // this touches.
        SetActive(false);
    }

    private void Update()
    {
        // In any other state, or once the snake is dead, the arrow is hidden rather than left at
        // its last position.
        if(GameManager.Instance.gameState == GameManager.GameState.GAME && !mySnake.isDead)
        {
            CheckAndUpdate();
        }
        else
        {
            SetActive(false);
        }
    }

    #endregion

    private void CheckAndUpdate()
    {
        tempViewportPoint = GameManager.Instance.gameCamera.WorldToViewportPoint(mySnake.transform.position);
        // Signed angle in the Y-Z plane between the camera-to-snake offset and up. It is compared
        // with the camera's X rotation to decide whether the viewport point must be mirrored.
        angleToCamera = Vector2.SignedAngle(new Vector2(GameManager.Instance.gameCamera.transform.position.z - mySnake.transform.position.z, GameManager.Instance.gameCamera.transform.position.y - mySnake.transform.position.y), Vector2.up);
        // When mirrored, the point is reflected through the viewport center, so x 0.2 becomes 0.8
        // and y 0.9 becomes 0.1.
        if(angleToCamera > GameManager.Instance.gameCamera.transform.eulerAngles.x)
        {
            tempViewportPoint.x = 1.0f - tempViewportPoint.x;
            tempViewportPoint.y = 1.0f - tempViewportPoint.y;
        }     

        // A point strictly inside 0..1 on both axes is on screen, so no arrow is needed.
        if(tempViewportPoint.x > 0 && tempViewportPoint.x < 1.0f && tempViewportPoint.y > 0 && tempViewportPoint.y < 1.0f)
        {
            SetActive(false);
        }
        else if(mySnake.id == GameManager.Instance.listedIds[0] || mySnake.id == GameManager.Instance.listedIds[1] || mySnake.id == GameManager.Instance.listedIds[2] || Vector3.Distance(GameManager.Instance.player.transform.position, mySnake.transform.position) <= (GameManager.Instance.cameraController.offsetFactor * viewportOffset))
        {
            // This is reached only for an off-screen snake that is in the first three listedIds or
            // within offsetFactor × viewportOffset of the player. List position 0, 1 or 2 picks
            // gold, silver or bronze, and a snake that is only nearby shows no crown.
            if (mySnake.id == GameManager.Instance.listedIds[0])
                ActivateCrown(goldCrownSprite);
            else if (mySnake.id == GameManager.Instance.listedIds[1])
                ActivateCrown(silverCrownSprite);
            else if (mySnake.id == GameManager.Instance.listedIds[2])
                ActivateCrown(bronzeCrownSprite);
            else
                DisableCrown();

            SetActive(true);
            SetArrowPositionAndRotation();
        }
        else
        {
            SetActive(false);
        }
    }

    /// <summary>
    /// Maps the viewport point onto the canvas, clamped to the margin on each axis. With a
    /// 1080-wide canvas and a 50 margin, x below 50/1080 ≈ 0.046 pins to 50, x above ≈ 0.954 pins
    /// to 1030, and x 0.5 gives 540.
    /// </summary>
    private void SetArrowPositionAndRotation()
    {
        // X
        if (tempViewportPoint.x < viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.x)
        {
            tempAnchoredPosition.x = viewportArrowOffset;
        }
        else if (tempViewportPoint.x > 1.0f - (viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.x))
        {
            tempAnchoredPosition.x = GameManager.Instance.canvasRectTransform.sizeDelta.x - viewportArrowOffset;
        }
        else
        {
            tempAnchoredPosition.x = tempViewportPoint.x * GameManager.Instance.canvasRectTransform.sizeDelta.x;
        }

        // Y
        if (tempViewportPoint.y < viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.y)
        {
            tempAnchoredPosition.y = viewportArrowOffset;
        }
        else if (tempViewportPoint.y > 1.0f - (viewportArrowOffset / GameManager.Instance.canvasRectTransform.sizeDelta.y))
        {
            tempAnchoredPosition.y = GameManager.Instance.canvasRectTransform.sizeDelta.y - viewportArrowOffset;
        }
        else
        {
            tempAnchoredPosition.y = tempViewportPoint.y * GameManager.Instance.canvasRectTransform.sizeDelta.y;
        }

        thisRectTransform.anchoredPosition = tempAnchoredPosition;
        // The rotation uses the unclamped point's offset from the viewport center, measured from
        // the right axis, so the arrow faces outward; a point at (1.5, 0.5) gives 0 degrees.
        thisRectTransform.localRotation = Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, tempViewportPoint - Vector2.one / 2.0f));
    }

    public void SetSnake(Snake snake)
    {
        mySnake = snake;

        // Default skins take their colour from the shared snakeProperties entry at
        // defaultSkinPropertyIndex, and other skins from their own properties. The name text
        // reuses the same colour.
        if (mySnake.equippedSkin.isDefaultSkin)
            thisImage.color = GameManager.Instance.snakeProperties[mySnake.defaultSkinPropertyIndex].targetEatMaterial.color;
        else
            thisImage.color = mySnake.equippedSkin.properties.targetEatMaterial.color;

        snakeNameText.text = mySnake.snakeName;
        snakeNameText.color = thisImage.color;

        // Crown height adds 20 per character in the first half of the name (integer division),
        // plus half the crown's width and 15. A five-letter name counts 2 characters, so a 50-wide
        // crown sits at y = 40 + 25 + 15 = 80.
        tempAnchoredPos = crownRectTransform.anchoredPosition;
        float total = 0f;
        string half = mySnake.snakeName.Substring(0, mySnake.snakeName.Length / 2);
        foreach (char c in half)
        {
            total += 20;
        }
        tempAnchoredPos.y = total + (crownRectTransform.sizeDelta.x / 2 + 15);

        crownRectTransform.anchoredPosition = tempAnchoredPos;
    }

    private void SetActive(bool isActive)
    {
        // Each enabled flag is written only when it differs. Hiding also turns the crown off,
        // while showing leaves the crown to ActivateCrown or DisableCrown.
        if (thisImage.enabled != isActive)
        {
            thisImage.enabled = isActive;
        }

        if (snakeNameText.enabled != isActive)
            snakeNameText.enabled = isActive;

        if(!isActive && crownImage.enabled)
            crownImage.enabled = false;
    }

    private void ActivateCrown(Sprite sprite)
    {
        if(!crownImage.enabled)
            crownImage.enabled = true;

        crownImage.sprite = sprite;
    }

    private void DisableCrown()
    {
        if(crownImage.enabled)
            crownImage.enabled = false;
    }
}
