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

    public static Vector3 Get3DInput()
    {
        Vector2 position;
        bool began;
        bool held = GetPointer(out position, out began);

        // A press that began now, or one the last call did not see held, starts a new drag.
        if (!isHeld || began)
        {
            dragOrigin = position;
        }
        isHeld = held;

        if (!held)
        {
            return Vector3.zero;
        }

        Vector2 drag = position - dragOrigin;
        float maxSize = GameManager.Instance.gameConfig.maxJoystickSize;

        if (drag.magnitude > maxSize)
        {
            dragOrigin = position - drag.normalized * maxSize;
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
