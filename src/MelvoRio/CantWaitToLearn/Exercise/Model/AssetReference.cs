/*
 * Serializable record naming an asset and giving its file path and type.
 */
using System;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    [Serializable]
    public class AssetReference
    {
        public string Name { get; set; }
        public string FilePath { get; set; }
        public string FileType { get; set; }
    }
}
