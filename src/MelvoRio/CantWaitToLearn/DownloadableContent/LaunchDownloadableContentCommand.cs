/*
 * Runs one of the download controller's four entry modes behind the global loader and returns the
 * user's result. Each Execute method shows the loader while the controller prepares its panel,
 * then hides it so the panel can be used, then hands off to WaitAndClose. WaitAndClose waits on
 * the controller's completion source and shows the loader again. If a finished download included
 * the current programme, it resets that programme's content. It then closes the panel and returns
 * the result.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using Zenject;

namespace MelvoRio.CantWaitToLearn.DownloadableContent
{
    using Programme = MelvoRio.CantWaitToLearn.Programme.Model.Programme;

    public class LaunchDownloadableContentCommand
    {
        public class Factory : PlaceholderFactory<LaunchDownloadableContentCommand> { }

        [Inject] protected DownloadableContentController downloadableContentController;
        [Inject] protected IEventDispatcher eventDispatcher;
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;
        [Inject] protected ProgrammeLibrary programmeLibrary;
        [Inject] protected ResetCurrentProgrammeContentCommand.Factory resetCurrentProgrammeContentFactory;

        public async UniTask<DownloadContentResult> ExecuteDownloadSelection(bool canCancel, bool canContinueWithoutDownloading = false)
        {
            // The loader covers the content-status refresh that the controller awaits before it
            // shows the panel.
            await globalLoaderView.ShowAsync();
            await downloadableContentController.OpenDownloadSelection(canCancel, canContinueWithoutDownloading);
            await globalLoaderView.HideAsync();

            return await WaitAndClose();
        }

        public async UniTask<DownloadContentResult> ExecutePreSelectedDownload(bool canCancel, Dictionary<Programme, List<string>> gradesToDownloadPerProgramme)
        {
            await globalLoaderView.ShowAsync();
            await downloadableContentController.OpenPreSelectedDownload(canCancel, gradesToDownloadPerProgramme);
            await globalLoaderView.HideAsync();

            return await WaitAndClose();
        }

        public async UniTask<DownloadContentResult> ExecuteDownloadConfirmationForGrades(bool canCancel, Dictionary<Programme, List<string>> gradesToDownloadPerProgramme)
        {
            await globalLoaderView.ShowAsync();
            await downloadableContentController.OpenDownloadConfirmationForGrades(canCancel, gradesToDownloadPerProgramme);
            await globalLoaderView.HideAsync();

            return await WaitAndClose();
        }

        public async UniTask<DownloadContentResult> ExecuteUpdate(bool canCancel, IEnumerable<Programme> programmesToUpdate)
        {
            await globalLoaderView.ShowAsync();
            await downloadableContentController.OpenUpdate(canCancel, programmesToUpdate);
            await globalLoaderView.HideAsync();

            return await WaitAndClose();
        }

        private async UniTask<DownloadContentResult> WaitAndClose()
        {
            // This completes when the user confirms, cancels, a download ends or fails, or a newer
            // request aborts this one.
            var result = await downloadableContentController.WaitForCompletion();

            // This is true only for a finished download whose programme list holds the current
            // programme's Id. Cancelled, aborted and failed results leave content untouched.
            // Example: a current Id of 3 with downloaded Ids {1, 3} gives true.
            bool hasAffectedCurrentProgramme = result.State == DownloadContentResult.ResultState.DownloadFinished 
                && programmeLibrary.HasCurrentProgramme
                && System.Linq.Enumerable.Any(result.DownloadedProgrammes, p => p.Id == programmeLibrary.CurrentProgramme.Id);

            // The loader stays visible when this method returns, because nothing here hides it
            // again.
            await globalLoaderView.ShowAsync();

            // Always reset the current programme if one of the programmes was updated
            if (hasAffectedCurrentProgramme)
            {
                await resetCurrentProgrammeContentFactory.Create().Execute();
            }

            await downloadableContentController.Close();

            return result;
        }
    }
}
