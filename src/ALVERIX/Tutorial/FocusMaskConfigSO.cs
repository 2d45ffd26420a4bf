/*
 * Editor asset holding the action text and the cursor and text placement that FocusMask.ShowFor
 * applies when given one.
 */
using UnityEngine;

namespace ALVERIX.Tutorial
{
    [CreateAssetMenu(fileName = "FocusMask Configuration", menuName = "FocusMask Configuration")]
    public class FocusMaskConfigSO : ScriptableObject
    {
        public Vector2 CursorOffset;
        public float CursorAngle;
        [Multiline]
        public string ActionText;
        public Vector2 TextPosition;
    }
}
