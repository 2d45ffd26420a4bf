using System;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Onboarding
{
    /// <summary>
    /// One entry of a ShapesMap: a shape's type and size with its picture.
    /// </summary>
    [Serializable]
    public class Shape
    {
        public ShapeType Type;
        public ShapeSize Size;
        public Sprite Sprite;
    }
}
