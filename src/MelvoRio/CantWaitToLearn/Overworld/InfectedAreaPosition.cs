using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Overworld
{
    /// <summary>
    /// The infected area around a point of interest, shown while its situation is unsolved.
    /// </summary>
    public class InfectedAreaPosition : MonoBehaviour
    {
        public bool Active { get; set; }
        public float OriginalRadius { get; set; }
    }
}
