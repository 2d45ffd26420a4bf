/*
 * Game button with an id and a homework flag. It is set up from a lock state and a config, and can
 * stop its animation and set progress asynchronously.
 */
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    public interface IGameButton
    {
        string Id { get; }

        bool IsHomework { get; set; }
        void Initialize(bool lessonLocked, ButtonConfig config);
        void StopAnimation();
        UniTask SetProgress(float progress, int currentIndex);
    }
}
