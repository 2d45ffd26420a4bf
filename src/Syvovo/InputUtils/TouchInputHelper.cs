/*
 * Maps a finger id to a screen position and a pressed state by scanning Input's active touches;
 * when no touch has that id, the mouse stands in.
 */
using UnityEngine;

namespace Syvovo.InputUtils
{
    /// <summary>
    /// Reads a finger by its id, falling back to the mouse when no such touch exists.
    /// </summary>
    public static class TouchInputHelper
    {
        public static Vector2 GetTouchPosition(int fingerId)
        {
            return TryGetTouch(fingerId, out var touch) ? touch.position : (Vector2)Input.mousePosition;
        }

        public static bool IsDownTouch(int fingerId)
        {
            if (TryGetTouch(fingerId, out var touch))
            {
                return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
            }
            // A mouse press counts only while no touch exists at all, so with another finger down
            // an unknown id reads as not pressed.
            return Input.touchCount == 0 && Input.GetMouseButton(0);
        }

        private static bool TryGetTouch(int fingerId, out Touch touch)
        {
            for (var i = 0; i < Input.touchCount; i++)
            {
                touch = Input.GetTouch(i);
                if (touch.fingerId == fingerId) return true;
            }
            touch = default;
            return false;
        }
    }
}
