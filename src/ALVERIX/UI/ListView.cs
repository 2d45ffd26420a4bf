/*
 * Builds rows by copying the item template under the container, or under the view itself when no
 * container is set. Each copy is activated and recorded in Items. ClearAll destroys every recorded
 * row and empties the list. Show and Hide toggle the whole view.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.UI
{
    /// <summary>
    /// A list of rows made from an item template under a container. A template placed in the
    /// list itself stays hidden.
    /// </summary>
    public abstract class ListView<TItem> : MonoBehaviour where TItem : ListViewItem
    {
        [SerializeField] private TItem _itemPrefab;
        [SerializeField] private Transform _container;

        public List<TItem> Items { get; } = new List<TItem>();

        protected virtual void Awake()
        {
            // A template stored outside this view's hierarchy is left untouched; only one inside
            // would show as a stray row.
            if (_itemPrefab != null && _itemPrefab.transform.IsChildOf(transform))
            {
                _itemPrefab.gameObject.SetActive(false);
            }
        }

        public TItem CreateItem()
        {
            var item = Instantiate(_itemPrefab, _container != null ? _container : transform);
            // Needed because the copy keeps the template's state, and Awake may have hidden that
            // template.
            item.gameObject.SetActive(true);
            Items.Add(item);
            return item;
        }

        public virtual void ClearAll()
        {
            foreach (var item in Items)
            {
                // Rows already destroyed elsewhere compare equal to null in Unity and are skipped.
                if (item != null) Destroy(item.gameObject);
            }
            Items.Clear();
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
