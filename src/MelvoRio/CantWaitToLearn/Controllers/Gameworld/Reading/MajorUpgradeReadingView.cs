using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Controllers.Gameworld.Reading {
    /// <summary>
    /// Only the parent transform the upgrade copy is placed under.
    /// </summary>
    public class MajorUpgradeReadingView : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {

        }
    }
}
