/*
 * Shows or hides a star's filled layer through group alpha, leaving the object active.
 */
using DG.Tweening;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Exercise.Game
{
    public class StarView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup fullStarGroup;

        public void ShowFullStar(bool show)
        {
            fullStarGroup.alpha = show ? 1 : 0;
        }
    }
}
