using UnityEngine;

namespace Syvovo.UIPanel
{
    /// <summary>
    /// A part of a UI panel that is announced to its panel through UINewSubPanelEvent.
    /// </summary>
    public class UISubPanel : MonoBehaviour
    {
    }
}
