/*
 * A Unity panel that hides itself on Start, appends given messages as lines to a text label when
 * shown, and clears them when hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace _UkraineMath.Scripts.StudentRegistration.Controller
{
    public class ErrorPanel : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI errorText;

        public void Start()
        {
            gameObject.SetActive(false);
        }

        public void Show(List<string> messages)
        {
            // Text is appended, not replaced, so lines from earlier Show calls remain until Hide
            // empties the label.
            foreach (var message in messages)
            {
                errorText.text += message + "\n";
            }

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            errorText.text = "";
            gameObject.SetActive(false);
        }
    }
}
