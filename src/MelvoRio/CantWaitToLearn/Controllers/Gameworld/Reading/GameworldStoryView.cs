using System.Collections.Generic;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Gameworld.Reading
{
    /// <summary>
    /// The reading world's story picture, with the objects of its major upgrades.
    /// </summary>
    public class GameworldStoryView : MonoBehaviour
    {
        public List<GameObject> majorUpgradeObjects = new List<GameObject>();
        public ParticleSystem UnlockMajorUpgradeParticleSystem;
    }
}
