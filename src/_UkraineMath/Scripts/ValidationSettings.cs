/*
 * Shared 8-bit RGBA outline colours that mark input fields as valid or invalid.
 */
using UnityEngine;

namespace _UkraineMath.Scripts
{
    public static class ValidationSettings
    {
        public static Color VALID_OUTLINE_COLOR = new Color32(90, 145, 186, 255);
        public static Color INVALID_OUTLINE_COLOR = new Color32(255, 122, 122, 255);
    }
}
