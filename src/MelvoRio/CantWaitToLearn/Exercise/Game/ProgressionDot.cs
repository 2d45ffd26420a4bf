/*
 * UI marker for one step in a row of steps. It labels itself with its position among its siblings,
 * and callers turn its highlight on or off and swap its number for a check mark.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Exercise.Game
{
    public class ProgressionDot : MonoBehaviour
    {
        [SerializeField] private Image activeDot;
        [SerializeField] private TMP_Text count;
        [SerializeField] private Image checkMark;

        private void Start()
        {
            // The label is one-based, so the third child, at index 2, shows "3".
            var index = transform.GetSiblingIndex();
            count.text = $"{index + 1}";
            
            // Only the first dot turns on its highlight at start.
            if (index == 0) SetActive(true); 
        }

        public void SetActive(bool active)
        {
            activeDot.gameObject.SetActive(active);
        }

        public void SetChecked(bool check)
        {
            count.gameObject.SetActive(!check);
            checkMark.enabled = check;
        }
    }
}
