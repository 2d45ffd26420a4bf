/*
 * Runs the download mode panel as one awaited prompt. It wires the radio buttons so that turning
 * one on silently turns the others off, wires confirm and cancel to a completion source, shows the
 * panel and then waits for the first button press. Confirm writes the selected mode into the
 * stored preference and yields true, while cancel yields false. The subscriptions and the panel
 * last only for this one prompt and are torn down in the finally block.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;
using Zenject;

namespace MelvoRio.CantWaitToLearn.DownloadMode
{
    /// <summary>
    /// Shows the download mode panel with the current mode selected and, on confirm, keeps the
    /// selected mode. Returns whether a mode was confirmed.
    /// </summary>
    public class LaunchDownloadModeCommand
    {
        public class Factory : PlaceholderFactory<LaunchDownloadModeCommand> { }

        [Inject] private readonly DownloadModeView view;
        [Inject] private readonly DownloadModeModel downloadModeModel;

        public async UniTask<bool> PromptDownloadModeSelection(bool canCancel, bool backBtnActive)
        {
            var result = new UniTaskCompletionSource<bool>();
            var subscriptions = new CompositeDisposable();
            foreach (var radioButton in view.RadioButtons)
            {
                radioButton.OnSelected.Subscribe(selected =>
                {
                    // SetSelected with notify false keeps the other buttons from raising
                    // OnSelected in turn, so this handler cannot set itself off again.
                    foreach (var other in view.RadioButtons.Where(b => b != selected)) other.SetSelected(false, false);
                }).AddTo(subscriptions);
            }
            view.ConfirmButton.OnClickAsObservable().Subscribe(_ =>
            {
                var selected = view.RadioButtons.FirstOrDefault(b => b.IsSelected);
                if (selected != null) downloadModeModel.DownloadMode = selected.DownloadMode;
                result.TrySetResult(true);
            }).AddTo(subscriptions);
            view.CancelButton.OnClickAsObservable().Subscribe(_ => result.TrySetResult(false)).AddTo(subscriptions);

            view.Show(downloadModeModel.DownloadMode);
            view.ShowCancelButton(canCancel || backBtnActive);
            try
            {
                return await result.Task;
            }
            finally
            {
                subscriptions.Dispose();
                view.Hide();
            }
        }
    }
}
