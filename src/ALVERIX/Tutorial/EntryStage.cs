/*
 * Runs the tutorial's opening: blocks input, shows the background at once, plays a start sound,
 * fades the greeting in, waits a second, plays the first configured step, then fades the greeting
 * out.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine.UI;

namespace ALVERIX.Tutorial
{
    public class EntryStage : TutorialScriptStage
    {
        public EntryStage(TutorialController controller, TutorialScript context) : base(controller, context)
        {
        }

        public override async UniTask Play()
        {
            // Making the blocker a raycast target stops clicks reaching the UI underneath.
            Controller.RaycastBlock.image.raycastTarget = true;
            // A duration of zero makes the background fully opaque immediately.
            await Controller.TutorialBackground.DOFade(1, 0);
            Controller.AudioSource.PlayOneShot(Controller.Config.TutorialStartedSound);
            await Controller.GreetingsTextCanvasGroup.DOFade(1, Controller.Config.AnimationFadeTime).ToUniTask();
            await UniTask.Delay(1000);
            await Context.PlayStep(Controller.Config.Steps[0]);
            await Controller.GreetingsTextCanvasGroup.DOFade(0, Controller.Config.AnimationFadeTime).ToUniTask();
        }
    }
}
