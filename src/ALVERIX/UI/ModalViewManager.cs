using UnityEngine;

namespace ALVERIX.UI
{
    /// <summary>
    /// Shows each modal as a new copy of its modal template, removed once hidden. A template
    /// placed under the manager stays hidden.
    /// </summary>
    public class ModalViewManager : MonoBehaviour
    {
        [SerializeField] private ModalView _modalPrefab;

        private void Awake()
        {
            if (_modalPrefab.transform.IsChildOf(transform))
            {
                _modalPrefab.gameObject.SetActive(false);
            }
        }

        public ModalView Show(ModalViewData data)
        {
            var modal = Instantiate(_modalPrefab, transform);
            modal.OnHide += () => Destroy(modal.gameObject);
            modal.Show(data);
            return modal;
        }
    }
}
