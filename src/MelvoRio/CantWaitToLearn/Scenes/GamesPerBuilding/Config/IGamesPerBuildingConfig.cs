/*
 * Config that holds the grades list for the games-per-building scene.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding.Config
{
    public interface IGamesPerBuildingConfig
    {
        List<Grade> Grades { get; }
    }
}
