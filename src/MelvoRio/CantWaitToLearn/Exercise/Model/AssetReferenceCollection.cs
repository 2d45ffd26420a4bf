/*
 * Serializable wrapper around a list of asset references, which starts out null.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{

    [Serializable]
    public class AssetReferenceCollection
    {
        public List<AssetReference> AssetReferences { get; set; }
    }
}
