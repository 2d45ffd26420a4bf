/*
 * Base component for registration steps, each flagged as prefilled or not and set up with the
 * process controller through Initialize.
 */
using _UkraineMath.Scripts.Registration.Controller;
using UnityEngine;

namespace _UkraineMath.Scripts.Registration.View
{
    public abstract class RegistrationStep : MonoBehaviour
    {
        public bool IsPreFilled { get; set; }
        public abstract void Initialize(RegistrationProcessController manager);
    }
}
