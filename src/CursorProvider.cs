/*
 * Sets the hardware cursor from CursorData: Zenject injects the data through Initialize, and each
 * named setter passes one texture and hotspot pair to Unity's Cursor.SetCursor.
 */
using UnityEngine;
using Zenject;

public class CursorProvider : MonoBehaviour
{
    CursorData cursorData;

    void Awake()
    {
        // The tag must be defined in the project's Tag Manager, or Unity reports an error here.
        gameObject.tag = "CursorProvider";
    }

    [Inject]
    public void Initialize(CursorData cursorData) {
        this.cursorData = cursorData;
    }

    public void SetCursor(Texture2D cursorTexture, Vector2 hotspot)
    {
        Cursor.SetCursor(cursorTexture, hotspot, CursorMode.Auto);
    }

    public void SetDefaultCursor()
    {
        // The named setters read cursorData, so they need Initialize to have run first; before
        // injection they throw a NullReferenceException.
        SetCursor(cursorData.defaultCursor, cursorData.defaultHotspot);
    }

    public void SetPointerCursor()
    {
        SetCursor(cursorData.pointerCursor, cursorData.pointerHotspot);
    }

    public void SetGrabCursorOpen()
    {
        SetCursor(cursorData.grabCursorOpen, cursorData.grabCursorOpenHotspot);
    }

    public void SetGrabCursorClose()
    {
        SetCursor(cursorData.grabCursorClose, cursorData.grabCursorCloseHotspot);
    }
}
