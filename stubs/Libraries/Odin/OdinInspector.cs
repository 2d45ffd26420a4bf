// Stand-in for Sirenix Odin Inspector (Sirenix.OdinInspector): the serialized base classes and the
// inspector dropdown list the game uses. Odin only changes how the editor shows and saves data, so at
// run time these are the plain Unity base types.
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject { }

    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;
        public ValueDropdownItem(string text, T value) { Text = text; Value = value; }
        public override string ToString() => Text ?? Value?.ToString() ?? "";
    }

    // The items an inspector dropdown offers; each item has a label and a value.
    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value) => Add(new ValueDropdownItem<T>(text, value));
        public void Add(T value) => Add(new ValueDropdownItem<T>(value?.ToString() ?? "", value));
    }
}
