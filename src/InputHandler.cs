/*
 * Turns the held finger (or mouse button) into the player's steering direction on the ground:
 * the drag from where the press started, screen x to world x and screen y to world z. The start
 * point trails the finger once the drag is longer than GameConfigs.maxJoystickSize, so turning
 * back answers at once. No touch, or a press that has not moved yet, gives Vector3.zero, and
 * PlayerController then keeps its last direction.
 */
using UnityEngine;

public static class InputHandler
{
    static bool isHeld;
    static Vector2 dragOrigin;
    static int lastFrame = -1;

    public static Vector3 Get3DInput()
    {
        Vector2 position;
        bool began;
        bool held = GetPointer(out position, out began);

        // A press that began now, or calls that stopped for a while (input unread outside the
        // game), start a new drag.
        if (!held || !isHeld || began || Time.frameCount > lastFrame + 5)
        {
            dragOrigin = position;
        }
        isHeld = held;
        lastFrame = Time.frameCount;

        if (!held)
        {
            return Vector3.zero;
        }

        Vector2 drag = position - dragOrigin;
        float maxSize = GameManager.Instance != null ? GameManager.Instance.gameConfig.maxJoystickSize : 0f;

        if (maxSize > 0f && drag.magnitude > maxSize)
        {
            dragOrigin = position - drag.normalized * maxSize;
        }

        if (drag.sqrMagnitude < 1f)
        {
            return Vector3.zero;
        }

        return new Vector3(drag.x, 0f, drag.y);
    }

    static bool GetPointer(out Vector2 position, out bool began)
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            position = touch.position;
            began = touch.phase == TouchPhase.Began;
            return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
        }

        position = Input.mousePosition;
        began = Input.GetMouseButtonDown(0);
        return Input.GetMouseButton(0);
    }
}
