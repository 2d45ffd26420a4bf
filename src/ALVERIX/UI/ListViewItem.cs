using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI
{
    /// <summary>
    /// One row of a ListView, with a toggle for selection and a key that search matches.
    /// </summary>
    public abstract class ListViewItem : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;

        public Toggle Toggle => _toggle;

        public abstract string SearchKey { get; }
    }
}
