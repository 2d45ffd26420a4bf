/*
 * Registers a transient factory, so each Create call on EndOfYearCelebrationCommand.Factory builds
 * a new command.
 */
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Celebration.Context
{
    public class CelebrationInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindFactory<EndOfYearCelebrationCommand, EndOfYearCelebrationCommand.Factory>()
                .AsTransient();
        }
    }
}
