/*
 * Tracks a one-based step number: it starts at 1 and rises without limit, and DecrementStep stops
 * at 1, so decrementing at 1 leaves 1.
 */
namespace _UkraineMath.Scripts.StudentRegistration.Services
{
    public class CounterService
    {
        private int currentStepIndex;
        
        public CounterService()
        {
            currentStepIndex = 1;
        }

        public int GetCurrentStepIndex() => currentStepIndex;

        public void IncrementStep() => currentStepIndex++;

        public void DecrementStep()
        {
            if (currentStepIndex <= 1)
                return;

            currentStepIndex--;
        }
    }
}
