/*
 * Asset that groups a list of Shape entries under a string id.
 */
using System.Collections.Generic;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Onboarding;

public class ShapesMap : ScriptableObject
{
    public string ShapeMapId;
    public List<Shape> Shapes;
}
