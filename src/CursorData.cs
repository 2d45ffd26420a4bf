/*
 * Asset with a texture and click hotspot for each of four cursor states (default, pointer, open
 * grab, closed grab), which CursorProvider reads.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CursorData", menuName = "ALVERIX/Cursor/CursorData", order = 1)]
public class CursorData : ScriptableObject
{
    //assign in inspector
    public Texture2D defaultCursor;
    /// <summary>
    /// Each hotspot is handed to Cursor.SetCursor as the pixel offset of the click point from the
    /// texture's top-left corner.
    /// </summary>
    public Vector2 defaultHotspot;
    public Texture2D pointerCursor;
    public Vector2 pointerHotspot;
    public Texture2D grabCursorOpen;
    public Vector2 grabCursorOpenHotspot;
    public Texture2D grabCursorClose;
    public Vector2 grabCursorCloseHotspot;
}
