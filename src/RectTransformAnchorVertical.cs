/// <summary>
/// Vertical anchoring of a RectTransform; Stretch spans the parent's full height.
/// </summary>
public enum RectTransformAnchorVertical
{
    Top,
    Middle,
    Bottom,
    Stretch
}
