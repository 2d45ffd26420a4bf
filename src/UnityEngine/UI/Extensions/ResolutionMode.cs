using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Resolution for segments.
    /// </summary>
    public enum ResolutionMode { None, PerSegment , PerLine}
}
