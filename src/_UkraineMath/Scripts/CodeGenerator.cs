/*
 * Builds a random five-character code from the digits 1 to 6, such as "35162". Each call creates a
 * new Random.
 */
using System;

namespace _UkraineMath.Scripts
{
    public static class CodeGenerator
    {
        public static string Next()
        {
            var rand = new Random();
            var chars = new[] { '1', '2', '3', '4', '5', '6' };
            var s = new char[5];

            for (var i = 0; i < 5; i++)
            {
                // The upper bound is exclusive, so the index runs from 0 to 5.
                s[i] = chars[rand.Next(0, chars.Length)];
            }

            return new string(s);
        }
    }
}
