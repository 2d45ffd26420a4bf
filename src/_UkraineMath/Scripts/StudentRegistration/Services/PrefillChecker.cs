/*
 * Treats a value as prefilled when it is non-null and differs from the given default: age 0 is not
 * prefilled, 7 is.
 */
using System.Collections.Generic;
namespace _UkraineMath.Scripts.StudentRegistration.Services
{
    public static class PrefillChecker
    {
        public static bool IsPrefilled<T>(T value, T defaultValue = default)
        {
            if (value == null)
                return false;

            return !EqualityComparer<T>.Default.Equals(value, defaultValue);
        }
    }
}
