using System;
using System.Text;

namespace _UkraineMath.Scripts.Helpers
{
    public class RandomEmailGenerator
    {
        private static readonly Random _random = new();
        private static readonly string _chars = "abcdefghijklmnopqrstuvwxyz0123456789";

        public static string Next(int usernameLength = 8, string domain = "example", string topLevelDomain = "com")
        {
            var username = NextString(usernameLength);

            return $"{username}@{domain}.{topLevelDomain}";
        }

        private static string NextString(int length)
        {
            // A length of 0 gives an empty username. A negative length makes the StringBuilder
            // constructor throw ArgumentOutOfRangeException.
            var stringBuilder = new StringBuilder(length);

            for (var i = 0; i < length; i++)
            {
                stringBuilder.Append(_chars[_random.Next(_chars.Length)]);
            }

            return stringBuilder.ToString();
        }
    }
}
