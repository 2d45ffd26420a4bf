using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ALVERIX.UI
{
    /// <summary>
    /// A page that a ViewManager shows one at a time; showing activates its GameObject.
    /// </summary>
    public abstract class View : MonoBehaviour
    {
        public virtual UniTask Show()
        {
            gameObject.SetActive(true);
            return UniTask.CompletedTask;
        }

        public virtual UniTask Hide()
        {
            gameObject.SetActive(false);
            return UniTask.CompletedTask;
        }
    }
}
