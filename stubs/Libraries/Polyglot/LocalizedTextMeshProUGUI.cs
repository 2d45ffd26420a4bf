// Stand-in for Polyglot's LocalizedTextMeshProUGUI: sits next to a TextMeshProUGUI and writes the
// localized text of Key (formatted with the parameters) into it: when enabled, when Key or the
// parameters change, and, while enabled, whenever Localization's table changes.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Polyglot
{
    public class LocalizedTextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] private string key = "";
        private object[] parameters = Array.Empty<object>();

        public string Key
        {
            get => key;
            set { key = value; OnLocalize(); }
        }

        // The text component on this GameObject (added if the object has none, as RequireComponent would).
        public TextMeshProUGUI Text => GetComponent<TextMeshProUGUI>() ?? gameObject.AddComponent<TextMeshProUGUI>();

        public void SetParameters(params object[] args)
        {
            parameters = args == null ? Array.Empty<object>() : (object[])args.Clone();
            OnLocalize();
        }

        private void Awake() { _ = Text; }

        private void OnEnable()
        {
            Localization.Localized -= OnLocalize;
            Localization.Localized += OnLocalize;
            OnLocalize();
        }

        private void OnDisable() => Localization.Localized -= OnLocalize;

        private void OnDestroy() => OnDisable();

        // Writes the text; an empty key leaves the text as it is.
        public void OnLocalize()
        {
            if (this == null || string.IsNullOrEmpty(key)) return;
            Text.text = parameters.Length == 0 ? Localization.Get(key) : Localization.GetFormat(key, parameters);
        }
    }
}
