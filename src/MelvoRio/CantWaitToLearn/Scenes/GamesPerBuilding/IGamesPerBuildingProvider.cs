/*
 * Gives the building config for the games-per-building scene.
 */
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    public interface IGamesPerBuildingProvider
    {
        Building GetBuildingConfig();
    }
}
