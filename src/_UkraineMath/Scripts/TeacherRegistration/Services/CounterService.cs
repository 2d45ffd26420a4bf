/*
 * Keeps a one-based step counter that starts at 1, increments without an upper bound and never
 * drops below 1; for example, calling Decrement at 1 leaves it at 1.
 */
using _UkraineMath.Scripts.Registration.View;
using UnityEngine;

namespace _UkraineMath.Scripts.TeacherRegistration.Services
{
    public class CounterService
    {
        private int currentStepIndex;

        public CounterService()
        {
            currentStepIndex = 1;
        }

        public int GetCurrentStepIndex()
        {
            return currentStepIndex;
        }

        public void IncrementStep()
        {
            currentStepIndex++;
        }

        public void DecrementStep()
        {
            if (currentStepIndex > 1)
            {
                currentStepIndex--;
            }
        }
    }
}
