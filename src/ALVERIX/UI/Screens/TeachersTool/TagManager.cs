using System;
using System.Collections.Generic;
using Polyglot;
using UnityEngine;

namespace ALVERIX.UI.Screens.TeachersTool
{
    /// <summary>
    /// Row of dashboard tags naming the current selection (lesson, student, exercise).
    /// </summary>
    public class TagManager : MonoBehaviour
    {
        [SerializeField] private TagView _tagPrefab;

        public List<TagView> Tags { get; } = new List<TagView>();

        public event Action<string> TagClicked;

        public void ClearAll()
        {
            Tags.ForEach(tag => Destroy(tag.gameObject));
            Tags.Clear();
        }

        /// <summary>
        /// A key text is localized first; addIcon is put before the text.
        /// </summary>
        public void AddTag(string id, string text, bool isKey = false, string addIcon = null)
        {
            var tag = Instantiate(_tagPrefab, transform);
            tag.name = id;
            tag.Init(id, (addIcon ?? string.Empty) + (isKey ? Localization.Get(text) : text));
            tag.Clicked += OnTagClicked;
            Tags.Add(tag);
        }

        private void OnTagClicked(string id)
        {
            TagClicked?.Invoke(id);
        }
    }
}
