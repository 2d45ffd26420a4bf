/*
 * Summary panel that echoes the student's entered name, age and gender while registration goes on.
 * It starts hidden on Start; Show and Hide switch the object on and off, and Show moves the header
 * 120 units left while Hide puts it back at zero.
 */
using TMPro;
using UnityEngine;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class DataPanel : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private Polyglot.LocalizedTextMeshProUGUI _ageText;
        [SerializeField] private Polyglot.LocalizedTextMeshProUGUI _genderText;
        [SerializeField] private RectTransform _headerRect;
        [SerializeField] private GameObject _badge;

        public void Start() {
            Hide();
        }

        public void UpdateAge(string age) {
            // Age goes through the localized key, so the surrounding wording is translated and the
            // number is inserted as its parameter.
            _ageText.Key = "login-age";
            _ageText.SetParameters(age);
        }

        public void UpdateName(string name) {
            _nameText.text = name;
        }

        public void UpdateGender(string gender) {
            _genderText.transform.parent.gameObject.SetActive(true);
            _genderText.Key = gender;
        }

        public void Hide() {
            _headerRect.anchoredPosition = Vector2.zero;
            gameObject.SetActive(false);
        }

        public void Show() {
            _headerRect.anchoredPosition = new Vector2(-120, 0);
            gameObject.SetActive(true);
        }

        public void ShowBadge() {
            _badge.SetActive(true);
        }
    }
}
