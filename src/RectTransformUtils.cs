/*
 * Extension helpers for RectTransform that set anchors from horizontal and vertical enum choices,
 * and change the pivot while shifting localPosition so the rect keeps its place.
 */
using UnityEngine;

public static class RectTransformUtils
{
    public static void SetAnchorHorizontal(this RectTransform rt, RectTransformAnchorHorizontal anchorHorizontal)
    {
        // Right, Center and Left pin both anchors to 1, 0.5 or 0, and any other value gives min 0
        // and max 1, stretching across the parent. The vertical anchors and the offsets are left
        // untouched.
        float anchorMinX = anchorHorizontal == RectTransformAnchorHorizontal.Right ? 1 : anchorHorizontal == RectTransformAnchorHorizontal.Center ? 0.5f : anchorHorizontal == RectTransformAnchorHorizontal.Left ? 0.0f : 0;
        float anchorMaxX = anchorHorizontal == RectTransformAnchorHorizontal.Right ? 1 : anchorHorizontal == RectTransformAnchorHorizontal.Center ? 0.5f : anchorHorizontal == RectTransformAnchorHorizontal.Left ? 0.0f : 1;
        rt.anchorMin = new Vector2(anchorMinX, rt.anchorMin.y);
        rt.anchorMax = new Vector2(anchorMaxX, rt.anchorMax.y);
    }

    public static void SetAnchor(this RectTransform rt, RectTransformAnchorHorizontal anchorHorizontal, RectTransformAnchorVertical anchorVertical)
    {
        float anchorMinX = anchorHorizontal == RectTransformAnchorHorizontal.Right ? 1 : anchorHorizontal == RectTransformAnchorHorizontal.Center ? 0.5f : anchorHorizontal == RectTransformAnchorHorizontal.Left ? 0.0f : 0;
        float anchorMaxX = anchorHorizontal == RectTransformAnchorHorizontal.Right ? 1 : anchorHorizontal == RectTransformAnchorHorizontal.Center ? 0.5f : anchorHorizontal == RectTransformAnchorHorizontal.Left ? 0.0f : 1;
        // Top, Middle and Bottom map to 1, 0.5 and 0 the same way, and any other value stretches
        // from 0 to 1.
        float anchorMinY = anchorVertical == RectTransformAnchorVertical.Top ? 1 : anchorVertical == RectTransformAnchorVertical.Middle ? 0.5f : anchorVertical == RectTransformAnchorVertical.Bottom ? 0 : 0;
        float anchorMaxY = anchorVertical == RectTransformAnchorVertical.Top ? 1 : anchorVertical == RectTransformAnchorVertical.Middle ? 0.5f : anchorVertical == RectTransformAnchorVertical.Bottom ? 0 : 1;
        rt.anchorMin = new Vector2(anchorMinX, anchorMinY);
        rt.anchorMax = new Vector2(anchorMaxX, anchorMaxY);
    }
    
    
    public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
    {
        // The offset is the pivot change times the scaled sizeDelta, rotated by the z angle.
        // Example: sizeDelta 200x100, scale 1, no rotation and pivot (0.5,0.5) to (0,0) give
        // offset (100,50), so localPosition drops by (100,50) and the rect stays put.
        var prevPivot = rectTransform.pivot - pivot;
        
        float deltaX = prevPivot.x * rectTransform.sizeDelta.x * rectTransform.localScale.x;
        float deltaY = prevPivot.y * rectTransform.sizeDelta.y * rectTransform.localScale.y;
        // Uses the world z rotation, in radians; x and y rotation are ignored.
        float rotation = rectTransform.rotation.eulerAngles.z * Mathf.PI / 180f;
        
        Vector2 offset = new(
            Mathf.Cos(rotation) * deltaX - Mathf.Sin(rotation) * deltaY,
            Mathf.Sin(rotation) * deltaX + Mathf.Cos(rotation) * deltaY
        );
        
        rectTransform.pivot = pivot;
        rectTransform.localPosition -= (Vector3)offset;
    }
}
