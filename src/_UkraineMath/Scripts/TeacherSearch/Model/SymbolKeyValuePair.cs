/*
 * Pairs a code character with the sprite shown for it in the symbol picker.
 */
using System;
using UnityEngine;

namespace _UkraineMath.Scripts.TeacherSearch.Model
{
    [Serializable]
    public class SymbolKeyValuePair
    {
        public char Key;
        public Sprite Value;
    }
}
