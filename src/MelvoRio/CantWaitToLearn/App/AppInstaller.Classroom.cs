/*
 * Binds the classroom services as project-wide singletons: the experience API config and service,
 * play sessions, user statistics, online status and placements.
 */
using UnityEngine;
using MelvoRio.CantWaitToLearn.ExperienceApi.Controller;
using MelvoRio.CantWaitToLearn.ExperienceApi.Model;
using MelvoRio.CantWaitToLearn.Network;
using MelvoRio.CantWaitToLearn.Placement.Controller;
using MelvoRio.CantWaitToLearn.PlaySession.Controller;
using MelvoRio.CantWaitToLearn.User.Controllers;

namespace MelvoRio.CantWaitToLearn.App
{
    public partial class AppInstaller
    {
        partial void InstallClassroom()
        {
            // Resources.Load returns null when no asset is at the path, so a new default config is
            // bound instead of null.
            Container.Bind<IExperienceApiConfig>().FromInstance(Resources.Load<ExperienceApiConfig>(ExperienceApiConfig.ResourcePath) ?? ScriptableObject.CreateInstance<ExperienceApiConfig>()).AsSingle();
            // Bound with its interfaces as well, so Zenject runs any lifecycle interfaces it
            // implements.
            Container.BindInterfacesAndSelfTo<ExperienceApiService>().AsSingle();
            Container.BindInterfacesAndSelfTo<PlaySessionController>().AsSingle();
            Container.BindInterfacesAndSelfTo<UserStatisticsController>().AsSingle();
            Container.BindInterfacesAndSelfTo<OnlineStatusChecker>().AsSingle();
            Container.Bind<GoogleClassroomPlacementService>().AsSingle();
        }
    }
}
