/*
 * Fits the attached panel to the device's safe screen area at Start by turning the pixel rectangle
 * from Screen.safeArea into fractional RectTransform anchors, and static helpers expose that
 * rectangle and its left offset.
 */
using UnityEngine;

public class SetPanelBounds : MonoBehaviour
{
    #region Variables
    private RectTransform panel;
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        panel = GetComponent<RectTransform>();
        Rect safeArea = GetSafeArea();

        ApplySafeArea(safeArea);
    }

    public static Rect GetSafeArea()
    {
        return new Rect(Screen.safeArea.x, Screen.safeArea.y, Screen.safeArea.width, Screen.safeArea.height);
    }

    void ApplySafeArea(Rect area)
    {
        // Anchors take screen fractions, so a safe area at y 80 with height 2200 on a
        // 2340-pixel-high screen gives anchor y from about 0.034 to 0.974.
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;

        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;
    }

    public static float GetSafeAreaX()
    {
        return GetSafeArea().x;
    }
}
