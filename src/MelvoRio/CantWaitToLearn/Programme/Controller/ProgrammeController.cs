/*
 * Builds the programme buttons on Start, passing for each programme whether its content has an
 * update, and wires the taps. Selecting runs RequestProgrammeChangeCommand and loads the user's
 * game world scene on success. Updating runs the downloadable content update for that one
 * programme and refreshes its button. Back loads the account entry scene. Both actions share the
 * busy flag, so only one runs at a time.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Syvovo.ScreenTransition;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Controller
{
    /// <summary>
    /// The programme selection screen: a button per programme (with its update button when its
    /// content has an update); choosing one requests the change and opens its game world.
    /// </summary>
    public class ProgrammeController : MonoBehaviour
    {
        [Inject] private readonly ProgrammeView view;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private readonly RequestProgrammeChangeCommand.Factory requestProgrammeChangeFactory;
        [Inject] private readonly LaunchDownloadableContentCommand.Factory launchDownloadContentFactory;
        [Inject] private readonly IUserService userService;
        [Inject] private readonly ZenjectSceneLoader sceneLoader;
        [Inject(Id = LoaderInstances.GlobalLoader)] private readonly FadeLoaderView globalLoaderView;

        /// <summary>
        /// Taps that arrive while a selection or update is in progress are dropped, not queued.
        /// </summary>
        private bool busy;

        private void Start()
        {
            var programmes = programmeLibrary.Programmes;
            // The second list runs parallel to programmes; a programme without a content status
            // counts as having no update.
            view.CreateButtons(programmes, programmes.Select(p => remoteContentService.GetProgrammeContentStatus(p)?.HasUpdate ?? false).ToList());
            foreach (var button in view.ProgrammeButtons)
            {
                // Read once per button so each subscription keeps the programme it was created
                // with.
                var programme = button.Programme;
                // AddTo(this) ends these subscriptions when this component's GameObject is
                // destroyed.
                button.TappedButton.Subscribe(_ => SelectProgramme(programme).Forget()).AddTo(this);
                button.TappedUpdateButton.Subscribe(_ => UpdateProgramme(programme).Forget()).AddTo(this);
            }
            view.BackButton.OnClickAsObservable().Subscribe(_ => sceneLoader.LoadSceneAsync(SceneHelper.AccountEntry)).AddTo(this);
            // The global loader is hidden once the buttons exist, revealing this screen.
            globalLoaderView.HideAsync().Forget();
        }

        private async UniTaskVoid SelectProgramme(Model.Programme programme)
        {
            if (busy) return;
            busy = true;
            try
            {
                var result = await requestProgrammeChangeFactory.Create(programme).Execute();
                // On success the scene load takes over and the loader is left as it is; any other
                // result hides the global loader so this screen shows again.
                if (result == RequestProgrammeChangeCommand.ProgrammeChangeResult.Success)
                {
                    await sceneLoader.LoadSceneAsync(userService.GameworldScene);
                    return;
                }
                await globalLoaderView.HideAsync();
            }
            finally
            {
                // Cleared in finally even if a command throws; otherwise every later tap would be
                // ignored.
                busy = false;
            }
        }

        private async UniTaskVoid UpdateProgramme(Model.Programme programme)
        {
            if (busy) return;
            busy = true;
            try
            {
                await launchDownloadContentFactory.Create().ExecuteUpdate(true, new[] { programme });
                await globalLoaderView.HideAsync();
                var button = view.ProgrammeButtons.FirstOrDefault(b => b.Programme == programme);
                // The update flag is read again from the content status, so the update button
                // hides once the update has landed and stays if it has not.
                if (button != null) button.ShowUpdate(remoteContentService.GetProgrammeContentStatus(programme)?.HasUpdate ?? false);
            }
            finally
            {
                busy = false;
            }
        }
    }
}
