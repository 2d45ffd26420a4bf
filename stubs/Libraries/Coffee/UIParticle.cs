// Stand-in for Coffee.UIExtensions (UIParticle: particle systems drawn inside a UI canvas). The game
// only imports the namespace; this plain component keeps its one type there. No rendering here.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIParticle : MonoBehaviour { }
}
