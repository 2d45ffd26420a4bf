/*
 * An asset, created from the asset menu, that holds the traceable letter prefabs the views search
 * by character.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    [CreateAssetMenu(menuName = "ALVERIX/Traceable Letters Collection")]
    public class TraceableLettersCollection : SerializedScriptableObject
    {
        public List<TraceableLetter> TraceableLetters;
    }
}
