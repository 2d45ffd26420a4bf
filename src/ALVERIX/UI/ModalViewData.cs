using UnityEngine;

namespace ALVERIX.UI
{
    /// <summary>
    /// What a modal says: title, message and the text of its close button.
    /// </summary>
    public class ModalViewData : ScriptableObject
    {
        public string Title;
        public string Message;
        public string ButtonText = "OK";
    }
}
