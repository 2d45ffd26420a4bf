/*
 * Treats a value as prefilled when it is neither null nor equal to the given default; for example,
 * Age 0 gives false and 12 gives true.
 */
using System.Collections.Generic;

namespace _UkraineMath.Scripts.TeacherRegistration.Services
{
    public static class PrefillChecker
    {
        public static bool IsPrefilled<T>(T value, T defaultValue = default(T))
        {
            if (value is null)
                return false;

            return !EqualityComparer<T>.Default.Equals(value, defaultValue);
        }
    }
}
