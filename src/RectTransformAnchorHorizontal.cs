/// <summary>
/// Horizontal anchoring of a RectTransform; Stretch spans the parent's full width.
/// </summary>
public enum RectTransformAnchorHorizontal
{
    Left,
    Center,
    Right,
    Stretch
}
